/*
 * Drives the simulation HUD as a scene singleton. While enabled it listens to the static Actions
 * events and refreshes the frame label, timeline slider, seed label, skip progress and faction
 * statistics panel. The slider pauses automatic updates while it is being dragged, and on release
 * it asks Handler to jump to the chosen frame. The tracking methods keep the Selected component,
 * the tracking toggle and CameraControl pointing at the same object. Actions is a set of static
 * delegate fields that any code can raise or subscribe to.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using System;

public class UIManager : MonoBehaviour
{


    // Singleton //

    public static UIManager Instance { get; private set; }

    // Singleton //


    [SerializeField] TMP_Text frameText;
    [SerializeField] TMP_Text seedText;
    [SerializeField] TMP_Text factionText;
    /// <summary>
    /// Not serialized; Start looks it up on the parent chain of factionText, and UpdateFactionUI
    /// recolours it.
    /// </summary>
    Image factionUIBG;
    [SerializeField] Slider slider;
    [SerializeField] Selected selected;
    [SerializeField] TMP_InputField seedInputField;

    [SerializeField] Toggle toggle;
    [SerializeField] TMP_Dropdown dropdown;
    [SerializeField] Toggle showAllToggle;
    [SerializeField] Toggle factionsToggle;
    [SerializeField] GameObject factionsButtons;
    /// <summary>
    /// True between SliderDown and SliderUp, so new-frame updates do not move the handle away from
    /// the user's drag.
    /// </summary>
    bool beingDragged = false;
    public bool trackingActive { get; private set; } = false;
    public bool factionsEnabled { get; private set; } = false;
    public bool showAllEffects { get; private set; } = false;
    public ObjectType trackedType { get; private set; }

    int displayFaction = 0; // 0 = All Factions (Global View), 1-4 = Global Faction Types.


    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Only this component is destroyed, not its GameObject, and the first registered
            // instance stays in Instance.
            Destroy(this);
        }
        else
        {
            Instance = this;

        }

    }
    private void OnEnable()
    {
        // These subscriptions are matched one for one in OnDisable, so the static delegates stop
        // calling this manager once it is disabled.
        Actions.NewFrame += UpdateUIOnNewFrame;
        Actions.SimulationInitialized += OnSimInitialized;

        Actions.Skipping += OnSkip;
        Actions.SeedSet += UpdateSeedUI;
    }

    private void OnDisable()
    {
        Actions.NewFrame -= UpdateUIOnNewFrame;
        Actions.SimulationInitialized -= OnSimInitialized;

        Actions.Skipping -= OnSkip;
        Actions.SeedSet -= UpdateSeedUI;
    }

    private void Start()
    {
        factionUIBG = factionText.GetComponentInParent<Image>();
        // The slider's range runs up to Handler's frame limit, which keeps SliderUp from
        // requesting a frame beyond it.
        slider.maxValue = Handler.Instance.MaxFrames;
    }

    void UpdateUIOnNewFrame(int frame)
    {
        frameText.text = "Frame: " + frame;

        // The handle is moved only when the frame has changed and the user is not holding it.
        if (slider.value != frame)
        {
            if (!beingDragged)
            {
                slider.value = frame;
            }

        }
        UpdateFactionUI();

    }

    public void Reset()
    {
        // A reset request is ignored while a skip is in progress.
        if (Handler.Instance.skipping)
        {
            return;
        }
        Handler.Instance.StartSimFromZero();
    }

    private void OnSimInitialized(Object obj)
    {
        // With faction mode on, the panel starts on faction 1; otherwise it starts on the global
        // totals at index 0.
        if (Handler.Instance.factionModeActive)
        {
            displayFaction = 1;
        }
        else
        {
            displayFaction = 0;
        }

        UpdateFactionUI();
    }

    void UpdateFactionUI()
    {
        factionsButtons.SetActive(Handler.Instance.factionModeActive);

        // This stays 0 when faction mode is off, so the panel then shows totals whatever
        // displayFaction holds.
        int displayedFaction = 0;
        int totalSettlements = 0;
        int totalTraders = 0;
        int totalGatherers = 0;
        int totalSettlers = 0;

        // Logic: Only show specific faction data if Faction Mode is active AND we are in "Global Faction" mode (display > 0).
        // Otherwise (Natural mode or Mixed Global mode), we calculate totals.

        if (Handler.Instance.factionModeActive)
        {
             displayedFaction = displayFaction;
        }

        if (displayedFaction > 0)
        {
            // Specific Faction View
            factionUIBG.color = Handler.Instance.factions[displayedFaction].color;
            // Example: with displayFaction at 2, the panel shows faction 2's name, colour and its
            // own four counts.
            factionText.text = Handler.Instance.factions[displayedFaction].factionName + ":" +
                "\nSettlements: " + Handler.Instance.factions[displayedFaction].numberOfObjectsOfTypeInFaction[ObjectType.Station] +
                "\nGatherers: " + Handler.Instance.factions[displayedFaction].numberOfObjectsOfTypeInFaction[ObjectType.Gatherer] +
                "\nTraders: " + Handler.Instance.factions[displayedFaction].numberOfObjectsOfTypeInFaction[ObjectType.Trader] +
                "\nSettlers: " + Handler.Instance.factions[displayedFaction].numberOfObjectsOfTypeInFaction[ObjectType.Settler];
        }
        else if (displayedFaction == 0)
        {
            // Global / All Factions View (or Global Mixed Mode)
            // We sum up stats across all factions for a global view.
            
            for (int i = 0; i < Handler.Instance.factions.Count; i++)
            {
                // The totals add up every entry in factions, index 0 included.
                totalSettlements += Handler.Instance.factions[i].numberOfObjectsOfTypeInFaction[ObjectType.Station];
                totalTraders += Handler.Instance.factions[i].numberOfObjectsOfTypeInFaction[ObjectType.Trader];
                totalGatherers += Handler.Instance.factions[i].numberOfObjectsOfTypeInFaction[ObjectType.Gatherer];
                totalSettlers += Handler.Instance.factions[i].numberOfObjectsOfTypeInFaction[ObjectType.Settler];
            }

            // The global view takes its title and colour from factions[0], and its Active Data
            // count comes from faction 0 alone.
            factionUIBG.color = Handler.Instance.factions[displayedFaction].color;

            factionText.text = Handler.Instance.factions[displayedFaction].factionName + ":" +
                "\nSettlements: " + totalSettlements +
                "\nGatherers: " + totalGatherers +
                "\nTraders: " + totalTraders +
                "\nSettlers: " + totalSettlers +
                "\nActive Data: " + Handler.Instance.factions[0].numberOfObjectsOfTypeInFaction[ObjectType.Data];
        }
    }

    public void SelectFaction(bool forward)
    {
        if (forward)
        {
            displayFaction++;
            // The index cycles through five values; from 4 it goes to 5 % 5 = 0, the global view.
            displayFaction %= 5; // 0,1,2,3,4 -> All, 1, 2, 3, 4.
        }
        else
        {
            displayFaction--;
            if (displayFaction < 0)
            {
                // Stepping back from 0 wraps around to 4.
                displayFaction = 4;
            }
        }

        UpdateFactionUI();
    }

    void OnSkip(int percent, float target)
    {
        frameText.text = "Skipping to: " + target + " Loading... " + percent + "%";
    }

    void UpdateSeedUI(int seed)
    {
        seedText.text = "Seed:\n" + seed;
    }

    public void SliderDown()
    {
        beingDragged = true;
    }

    public void SliderUp()
    {
        beingDragged = false;
        // The skip runs only when the handle is released; the cast truncates, so 123.7 becomes
        // frame 123.
        Handler.Instance.SkipToFrame((int)slider.value);
    }

    public void ShowAllEffectsToggle()
    {
        showAllEffects = showAllToggle.isOn;
    }

    public void FactionsToggling()
    {
        factionsEnabled = factionsToggle.isOn;
        // The faction mode is forwarded to Handler from the toggle's current state.
        Handler.Instance.SetFactionMode(factionsEnabled);
    }

    #region TRACKING
    public void TrySelectSelected()
    {
        selected.TrySelect();
    }

    public void GoToTypeFromList()
    {
        // The dropdown index is cast straight to ObjectType, so option 0 means Data, 1 means
        // Gatherer, and so on in enum order.
        ObjectType type = (ObjectType)dropdown.value;
        GoToRandomUnitOfType(type);
    }

    public bool GoToRandomUnitOfType(ObjectType objectType)
    {
        // This makes it so that the next object sends/takes care of the camera.
        bool ret = false;
        Object selectable = Handler.Instance.GetRandomObjectOfType(objectType);
        if (selectable != null)
        {
            // Tracking is stopped, the new object is selected, and tracking is restarted so that
            // StartStopSelectedTracking reads the new selection and hands its transform to the
            // camera.
            StartStopSelectedTracking(false);
            selected.SelectThisObjectAndTrack(selectable);
            StartStopSelectedTracking(true);
            ret = true;
        }    
        
        return ret;
    }

    public void SetSeed()
    {
        Handler.Instance.SetSeed(seedInputField.text);
    }

    public void StartStopSelectedTracking(bool track)
    {
        trackingActive = track;
        // This resets to Unspecified on every call and is set again only when an object is
        // actually tracked.
        trackedType = ObjectType.Unspecified;

        // The toggle is written only when it disagrees; in Unity, changing isOn raises the
        // toggle's onValueChanged event.
        if (toggle.isOn != track)
        {
            toggle.isOn = track;
        }

        Object trackedObject = null;

        if (track)
        {
            trackedObject = selected.GetSelected();
        }

        Transform trans = null;
        if (trackedObject != null)
        {
            trackedType = trackedObject.GetObjectType();

            if (trackedObject && track)
            {
                trans = trackedObject.transform;
            }
        }

        // sets target to null if none effective/selected. Can do tracking left null to stop tracking at any time.        
        CameraControl.Instance.StartStopTracking(track, trans);
    }

    public void ToggleValueChanged()
    {
        StartStopSelectedTracking(toggle.isOn);
    }

    #endregion
}

public static class Actions
{
    /// <summary>
    /// These are public fields rather than events, so any code can raise them or reassign them;
    /// subscribers add and remove handlers with += and -=.
    /// </summary>
    public static Action<Object> SimulationInitialized;
    public static Action<int> NewFrame;
    public static Action<int> SeedSet;
    public static Action<int, float> Skipping;
}
