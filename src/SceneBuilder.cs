/*
 * Recreates the scene in code. Build clears the previous scene through Host and adds a mouse. It
 * then builds the camera rig, the canvas UI, the input object and the Handler between
 * Host.BeginLoad and Host.EndLoad. Inside that window, adding components wakes nothing, so every
 * Host.Set field write lands before any Awake; EndLoad then wakes each active object in creation
 * order. The public fields hand Program the controls its commands press or change directly, and
 * SceneAssets supplies the ScriptableObjects that Handler is given.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// What the Unity scene and its prefabs hold, built in plain C#: every serialized field is set
/// before Awake, as the scene loader does. Objects are created in script execution order, so
/// UIManager starts before Handler.
/// </summary>
public class SceneBuilder
{
    /// <summary>
    /// Written into Handler's seed field at load.
    /// </summary>
    public const int DefaultSeed = 1234;

    public Handler handler;
    public UIManager uiManager;
    public CameraControl cameraControl;
    public Camera mainCamera;
    public GameObject input;
    public Slider slider;
    public TMP_InputField seedField;
    public Toggle trackToggle;
    public Toggle effectsToggle;
    public Toggle factionsToggle;
    public TMP_Dropdown typeDropdown;
    public PresentationHandler presentation;
    public SceneAssets assets;

    /// <summary> Destroys the last scene and loads a new one. </summary>
    public static SceneBuilder Build()
    {
        // Destroys the previous scene's root objects, coroutines and pending invokes and resets
        // the clock, so a new build starts at frame 0.
        Host.Clear();
        // Program's click, drag and zoom commands write to Mouse.current, so a mouse device has to
        // exist.
        InputSystem.AddDevice<Mouse>();
        var scene = new SceneBuilder();
        // While this load is open, ComponentAdded and ActiveChanged wake nothing, which lets the
        // Build methods call Host.Set after each object already exists.
        Host.BeginLoad();
        scene.BuildCamera();
        scene.BuildUI();
        // Program.Send delivers its action messages to this object through SendMessage, so the
        // InputHandler here receives them.
        scene.input = new GameObject("Input", typeof(InputHandler));
        scene.BuildHandler();
        // EndLoad wakes only objects that are active in the hierarchy, so the inactive slides stay
        // asleep.
        Host.EndLoad();
        return scene;
    }

    void BuildCamera()
    {
        // The same material serves as both the render skybox and the camera's base skybox, and
        // Look prints it by name; the white skybox is a separate material.
        var baseSkybox = new Material("Skybox");
        RenderSettings.skybox = baseSkybox;
        cameraControl = new GameObject("Camera Rig", typeof(CameraControl)).GetComponent<CameraControl>();
        // The rig sits 150 units up, with yaw and tilt on separate child transforms, Rotate then
        // Tilt, and the camera under Tilt.
        cameraControl.transform.position = new Vector3(0, 150, 0);
        Transform rotate = Child("Rotate", cameraControl.transform).transform;
        Transform tilt = Child("Tilt", rotate).transform;
        mainCamera = Child("Main Camera", tilt, typeof(Camera)).GetComponent<Camera>();
        // Host.Set writes the private serialized fields the inspector would fill.
        Host.Set(cameraControl, "rotateTrans", rotate);
        Host.Set(cameraControl, "tiltTrans", tilt);
        Host.Set(cameraControl, "baseSkyBox", baseSkybox);
        Host.Set(cameraControl, "whiteSkyBox", new Material("White Skybox"));
    }

    void BuildUI()
    {
        // This is the RectTransform root that every UI object hangs under.
        Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        uiManager = Child("UI Manager", canvas, typeof(UIManager)).GetComponent<UIManager>();
        Host.Set(uiManager, "frameText", Child("Frame Text", canvas, typeof(TMP_Text)).GetComponent<TMP_Text>());
        Host.Set(uiManager, "seedText", Child("Seed Text", canvas, typeof(TMP_Text)).GetComponent<TMP_Text>());
        // The faction text sits inside an Image panel, so Look lists the panel whenever it is
        // shown.
        Transform factionPanel = Child("Faction Panel", canvas, typeof(Image)).transform;
        Host.Set(uiManager, "factionText", Child("Faction Text", factionPanel, typeof(TMP_Text)).GetComponent<TMP_Text>());
        GameObject factionButtons = Child("Faction Buttons", canvas);
        // UIManager gets the faction buttons as a GameObject, not as a component.
        Host.Set(uiManager, "factionsButtons", factionButtons);

        slider = Child("Timeline Slider", canvas, typeof(Slider)).GetComponent<Slider>();
        seedField = Child("Seed Field", canvas, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        trackToggle = Child("Track Toggle", canvas, typeof(Toggle)).GetComponent<Toggle>();
        typeDropdown = Child("Type Dropdown", canvas, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
        // Adds one option per ObjectType name, sorted by enum value; Program's goto finds options
        // by these names.
        foreach (string typeName in System.Enum.GetNames(typeof(ObjectType)))
        {
            typeDropdown.options.Add(new TMP_Dropdown.OptionData(typeName));
        }
        effectsToggle = Child("Effects Toggle", canvas, typeof(Toggle)).GetComponent<Toggle>();
        factionsToggle = Child("Factions Toggle", canvas, typeof(Toggle)).GetComponent<Toggle>();
        // These listeners stand in for the inspector's event wiring. The new value is ignored, and
        // UIManager is given each toggle through its own fields below.
        trackToggle.onValueChanged.AddListener(on => uiManager.ToggleValueChanged());
        effectsToggle.onValueChanged.AddListener(on => uiManager.ShowAllEffectsToggle());
        factionsToggle.onValueChanged.AddListener(on => uiManager.FactionsToggling());

        // Selected is given the track toggle's GameObject rather than the Toggle component.
        var selected = Child("Selected Panel", canvas, typeof(Image), typeof(Selected)).GetComponent<Selected>();
        Host.Set(selected, "selectedText", Child("Selected Text", selected.transform, typeof(TMP_Text)).GetComponent<TMP_Text>());
        Host.Set(selected, "selectedRing", Child("Selected Ring", selected.transform, typeof(Image)).GetComponent<Image>());
        Host.Set(selected, "trackToggle", trackToggle.gameObject);
        var tooltip = Child("Tooltip Panel", canvas, typeof(Image), typeof(Tooltip)).GetComponent<Tooltip>();
        Host.Set(tooltip, "tooltipText", Child("Tooltip Text", tooltip.transform, typeof(TMP_Text)).GetComponent<TMP_Text>());
        Host.Set(tooltip, "highlightRing", Child("Highlight Ring", tooltip.transform, typeof(Image)).GetComponent<Image>());

        // The same control objects that Program drives are handed to UIManager, so a value Program
        // sets is the one UIManager holds.
        Host.Set(uiManager, "slider", slider);
        Host.Set(uiManager, "selected", selected);
        Host.Set(uiManager, "seedInputField", seedField);
        Host.Set(uiManager, "toggle", trackToggle);
        Host.Set(uiManager, "dropdown", typeDropdown);
        Host.Set(uiManager, "showAllToggle", effectsToggle);
        Host.Set(uiManager, "factionsToggle", factionsToggle);

        // hiddenY and showingY are the presentation's two y positions, -600 and 0.
        presentation = Child("Presentation", canvas, typeof(RectTransform), typeof(PresentationHandler)).GetComponent<PresentationHandler>();
        Host.Set(presentation, "hiddenY", -600f);
        Host.Set(presentation, "showingY", 0f);
        var slides = new List<SlideLogic>();
        // The overview slide only zooms to 200 on enable. The gatherer slide also auto-plays
        // between frames 100 and 300, tracks and selects a Gatherer with x and z offsets of 5 and
        // 10, and uses the white skybox.
        SlideLogic overview = Slide("Overview", "A seeded space economy: settlers found settlements on resource spots.");
        Host.Set(overview, "zoomOnEnable", true);
        Host.Set(overview, "zoomValue", 200f);
        slides.Add(overview);
        SlideLogic gatherers = Slide("Gatherers", "Gatherers probe for a spot, mine it and sell the resource to a refiner.");
        Host.Set(gatherers, "autoPlay", true);
        Host.Set(gatherers, "clampFrames", true);
        Host.Set(gatherers, "startFrame", 100);
        Host.Set(gatherers, "endFrame", 300);
        Host.Set(gatherers, "zoomOnEnable", true);
        Host.Set(gatherers, "zoomValue", 40f);
        Host.Set(gatherers, "trackAndSelect", true);
        Host.Set(gatherers, "toTrack", ObjectType.Gatherer);
        Host.Set(gatherers, "xTrackOffset", 5f);
        Host.Set(gatherers, "zTrackOffset", 10f);
        Host.Set(gatherers, "useWhiteSkybox", true);
        slides.Add(gatherers);
        Host.Set(presentation, "slides", slides);
    }

    SlideLogic Slide(string title, string contentText)
    {
        // Each slide is a title text with a SlideLogic and a hidden content child. The slide
        // itself is left inactive, so EndLoad does not wake it and its Awake waits until it is
        // first activated.
        GameObject slide = Child(title, presentation.transform, typeof(SlideLogic), typeof(TMP_Text));
        slide.GetComponent<TMP_Text>().text = title;
        GameObject content = Child(title + " Content", slide.transform, typeof(TMP_Text));
        content.GetComponent<TMP_Text>().text = contentText;
        content.SetActive(false);
        slide.SetActive(false);
        var slideLogic = slide.GetComponent<SlideLogic>();
        Host.Set(slideLogic, "content", content);
        return slideLogic;
    }

    void BuildHandler()
    {
        // The assets are built inside the load as well, before Handler's fields point at them.
        assets = new SceneAssets();
        handler = new GameObject("Handler", typeof(Handler)).GetComponent<Handler>();
        Host.Set(handler, "seed", DefaultSeed);
        Host.Set(handler, "maxFrames", 10000);
        Host.Set(handler, "useSkippingSystem", true);
        Host.Set(handler, "skipValue", 100);
        Host.Set(handler, "amountOfResourceSpots", 40);
        Host.Set(handler, "amountOfData", 60);
        Host.Set(handler, "amountOfSettlers", 4);
        // Collider radii differ per prefab: 3 for moveable, 5 for fixed and 2 for data objects.
        Host.Set(handler, "moveableObjectPrefab", Prefab("Moveable Object", typeof(MoveableObject), 3));
        Host.Set(handler, "fixedObjectPrefab", Prefab("Fixed Object", typeof(FixedObject), 5));
        Host.Set(handler, "dataObjectPrefab", Prefab("Data Object", typeof(DataObject), 2));
        Host.Set(handler, "traderConfigs", assets.trader);
        Host.Set(handler, "gathererConfigs", assets.gatherer);
        Host.Set(handler, "refinerConfigs", assets.refiner);
        Host.Set(handler, "resourceSpotConfigs", assets.resourceSpot);
        Host.Set(handler, "stationConfigs", assets.station);
        Host.Set(handler, "settlerConfigs", assets.settler);
        Host.Set(handler, "dataConfigs", assets.data);
        Host.Set(handler, "baseFactionParameters", assets.baseFaction);
        Host.Set(handler, "factionParameters", assets.factions);
    }

    /// <summary> A prefab asset: renderers, a mouse collider and the Object subclass. </summary>
    static GameObject Prefab(string name, System.Type objectType, float colliderRadius)
    {
        // Every prefab carries all three renderers, which Program's Look reads from every Object
        // it lists.
        var prefab = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider),
            typeof(LineRenderer), typeof(TrailRenderer), objectType);
        prefab.GetComponent<SphereCollider>().radius = colliderRadius;
        // MakePrefab marks the object and its children as assets and removes them from the scene,
        // so they are never woken, updated or found by FindAll; only clones made from them join
        // the scene.
        Host.MakePrefab(prefab);
        return prefab;
    }

    static GameObject Child(string name, Transform parent, params System.Type[] componentTypes)
    {
        var child = new GameObject(name, componentTypes);
        // Passing false keeps the child's local position and rotation as created instead of
        // preserving its world placement.
        child.transform.SetParent(parent, false);
        return child;
    }
}
