/*
 * Moves a singleton camera rig from mouse input. The root transform's height is the zoom level,
 * the child tiltTrans sets pitch and offset from that height, and rotateTrans carries yaw and the
 * tracked target's height. Zoomed turns scroll into height and then tilt, and LateUpdate each
 * frame follows a tracked target, rotates or unwinds yaw, and pans. Other code drives it through
 * the StartStop and Set methods, and a SimulationInitialized event moves it over the first object.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraControl : MonoBehaviour
{
    public static CameraControl Instance
    {
        get;
        private set;
    }

    [SerializeField] private float basePanSpeed = 100f;
    [SerializeField] private float maxPanSpeed = 500f;
    [SerializeField] private float tiltDistance = 55f;
    [SerializeField] private float maxZoomIn = -5f;
    [SerializeField] private float maxZoomOut = 200f;
    private Vector2 prevMousePos = Vector2.zero;
    private bool track = false;
    private bool panning = false;
    private bool rotating = false;
    private Transform trackTarget;
    [SerializeField] private Transform tiltTrans;
    [SerializeField] private Transform rotateTrans;
    private float lerpBackRotateTimer;
    private float xTrackOffset;
    private float zTrackOffset;
    [SerializeField] Material baseSkyBox;
    [SerializeField] Material whiteSkyBox;

    private void Awake()
    {
        // A second instance destroys only its own component and leaves the first as Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // Applies the tilt for the starting height, so the pitch matches the zoom before any
        // scroll input.
        Zoomed();
    }

    public void SetSkybox(bool white)
    {
        if (white)
            RenderSettings.skybox = whiteSkyBox;
        else
            RenderSettings.skybox = baseSkyBox;
    }

    public void SetZoomDistance(float value)
    {
        transform.position = new Vector3(transform.position.x, value, transform.position.z);
        // Re-running Zoomed recomputes the tilt for the new height and also adds any scroll input
        // from this frame.
        Zoomed();
    }

    private void OnEnable()
    {
        Actions.SimulationInitialized += OnSimulationInitialized;
    }

    private void OnDisable()
    {
        Actions.SimulationInitialized -= OnSimulationInitialized;
    }

    private void OnSimulationInitialized(Object firstObjectToFocusTo)
    {
        float x = firstObjectToFocusTo.transform.position.x;
        float z = firstObjectToFocusTo.transform.position.z;
        transform.position = new Vector3(x, transform.position.y, z);
    }

    public void StartStopPanning(bool panningIn)
    {
        panning = panningIn;
        if (panning)
        {
            // Panning by hand switches off tracking of the selected object in the UI, so the
            // follow code does not pull the camera back.
            UIManager.Instance.StartStopSelectedTracking(false);
        }
    }

    public void StartStopRotating(bool rotateIn)
    {
        rotating = rotateIn;
    }

    public void StartStopTracking(bool trackIn, Transform toTrack)
    {
        // The target is only replaced when the on/off state changes, so a second call with the
        // same flag and a new target keeps the old one.
        if (track != trackIn)
        {
            track = trackIn;
            trackTarget = toTrack;
        }
    }
    public void Zoomed()
    {
        float vertical = Mouse.current.scroll.value.y;

        // Zoom speed grows with height, and heights below 55 count as 55; with maxZoomOut 200,
        // y=100 gives 0.5 and a speed of 10.5, while any y at or below 55 gives 6.225.
        float speedFactor = Mathf.Clamp(Mathf.Clamp(transform.position.y, 55, maxZoomOut) / maxZoomOut, 0, 1);
        float currentZoomSpeed = Mathf.Lerp(1, 20, speedFactor);

        float yInput = -vertical * currentZoomSpeed;
        transform.position = new Vector3(transform.position.x, Mathf.Clamp(transform.position.y + yInput, 0, maxZoomOut), transform.position.z);

        // Height maps to pitch: with tiltDistance 55, y=27.5 gives a tilt of 45.05, and the else
        // branch clamps 0.05 up to 0.1 for a z offset of about -29.93.
        float tiltFactor = Mathf.Clamp(transform.position.y / tiltDistance, 0, 1);
        float currentTiltAmount = Mathf.Lerp(0.1f, 90f, tiltFactor);
        float currentHeightOffset;
        if (currentTiltAmount < 25)
        {
            float currentFactor = Mathf.Clamp(Mathf.Clamp(currentTiltAmount, 0.1f, 25) / 25, 0, 1);
            currentHeightOffset = Mathf.Lerp(maxZoomIn, -30, currentFactor);
        }
        else
        {
            float currentFactor = Mathf.Clamp(Mathf.Clamp((currentTiltAmount - 45), 0.1f, 45) / 45, 0, 1);
            currentHeightOffset = Mathf.Lerp(-30, 0, currentFactor);
        }
        tiltTrans.localEulerAngles = new Vector3(Mathf.Clamp(currentTiltAmount, 0.1f, 90f), 0, 0);
        tiltTrans.localPosition = new Vector3(0, 0, currentHeightOffset);

    }

    public void SetTrackOffset(float x, float z)
    {
        xTrackOffset = x;
        zTrackOffset = z;
    }

    private void LateUpdate()
    {
        Mouse mouse = Mouse.current;
        Vector2 mousePos = mouse.position.ReadValue();

        if (trackTarget != null && track)
        {
            float newX = trackTarget.transform.position.x + xTrackOffset;
            float newZ = trackTarget.transform.position.z + zTrackOffset;
            // The rotate pivot is raised to the target's height so the view follows it vertically.
            float newRotY = trackTarget.transform.position.y;
            rotateTrans.localPosition = new Vector3(0, newRotY, 0);
            transform.position = new Vector3(newX, transform.position.y, newZ);
        }
        else
            rotateTrans.localPosition = new Vector3(0, 0, 0);

        // Yaw input only works below a straight-down pitch; at 90 the yaw eases back to 0.
        if (tiltTrans.localEulerAngles.x < 90)
        {
            if (rotating)
            {
                if (tiltTrans.localEulerAngles.x < 90)
                {
                    float xInput = mousePos.x - prevMousePos.x;
                    rotateTrans.localEulerAngles += new Vector3(0, xInput, 0);
                }

                lerpBackRotateTimer = 0;
            }
        }
        else
        {
            // Because the timer keeps growing, the LerpAngle factor reaches 1 after about a second
            // and the yaw settles exactly at 0.
            lerpBackRotateTimer += Time.deltaTime;

            float nowY = Mathf.LerpAngle(rotateTrans.localEulerAngles.y, 0, lerpBackRotateTimer);
            rotateTrans.localEulerAngles = new Vector3(rotateTrans.localEulerAngles.x, nowY, rotateTrans.localEulerAngles.z);
        }

        if (panning)
        {
            float xInput = prevMousePos.x - mousePos.x;
            float yInput = prevMousePos.y - mousePos.y;
            Vector3 wantedDir = new Vector3(xInput, 0, yInput);
            // The mouse delta is turned by the current yaw and normalized, so pan speed depends on
            // height and not on how far the mouse moved.
            Vector3 dirForthisRot = (rotateTrans.rotation * wantedDir).normalized;

            float panSpeedFactor = Mathf.Clamp(Mathf.Clamp(transform.position.y, 0, maxZoomOut) / maxZoomOut, 0, 1);
            // With the defaults, y=100 gives a factor of 0.5 and 300 units per second.
            float currentPanSpeed = Mathf.Lerp(basePanSpeed, maxPanSpeed, panSpeedFactor);
            transform.position += currentPanSpeed * Time.deltaTime * dirForthisRot;
        }

        // Stored last so the next frame's rotate and pan deltas are per-frame mouse motion.
        prevMousePos = mousePos;
    }
}
