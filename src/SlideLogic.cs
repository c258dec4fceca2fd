/*
 * Applies one slide's playback and camera settings while its object is enabled, and undoes the
 * camera changes on disable. On enable it may start playback, track a unit of a chosen type, set
 * zoom and switch to the white skybox. On each NewFrame event it keeps the frame inside startFrame
 * to endFrame when clamping is on, and reapplies tracking.
 */
using UnityEngine;

public class SlideLogic : MonoBehaviour
{
    [SerializeField] private bool autoPlay;
    [SerializeField] private bool clampFrames;
    [SerializeField] private int startFrame;
    [SerializeField] private int endFrame;
    [SerializeField] private bool zoomOnEnable;
    [SerializeField] private float zoomValue = 55;
    [SerializeField] private bool trackAndSelect;
    [SerializeField] private float xTrackOffset;
    [SerializeField] private float zTrackOffset;
    [SerializeField] private ObjectType toTrack;
    [SerializeField] private bool useWhiteSkybox;
    [SerializeField] private GameObject content;

    private void OnEnable()
    {
        Actions.NewFrame += CheckFrame;
        SlideFunctionsOnEnable();
    }

    private void OnDisable()
    {
        // This cancels a pending DelayedPlay. Offset and skybox are reset even if this slide never
        // changed them.
        CancelInvoke();
        CameraControl.Instance.SetTrackOffset(0f, 0f);
        CameraControl.Instance.SetSkybox(false);
        Actions.NewFrame -= CheckFrame;
    }

    private void SlideFunctionsOnEnable()
    {
        AutoPlay();
        TrackAndSelect();
        SetZoom();
        SetSkybox();
    }

    private void SetSkybox()
    {
        if (useWhiteSkybox)
        {
            CameraControl.Instance.SetSkybox(true);
        }
    }

    public void ToggleContent()
    {
        content.SetActive(!content.activeSelf);
    }

    private void SetZoom()
    {
        if (zoomOnEnable)
        {
            CameraControl.Instance.SetZoomDistance(zoomValue);
        }
    }

    private void TrackAndSelect()
    {
        if (!trackAndSelect)
        {
            return;
        }

        // If this type is already tracked, only the offset is applied. A random unit is picked
        // only when tracking is off or follows another type, and this check also runs on every
        // frame event.
        if (UIManager.Instance.trackingActive && UIManager.Instance.trackedType == toTrack)
        {
            CameraControl.Instance.SetTrackOffset(xTrackOffset, zTrackOffset);
            return;
        }

        UIManager.Instance.GoToRandomUnitOfType(toTrack);
    }

    private void AutoPlay()
    {
        if (!Handler.Instance.playing && autoPlay)
        {
            Handler.Instance.StartPlaying();
        }
    }

    private void CheckFrame(int currentFrame)
    {
        if (clampFrames)
        {
            // Example: with startFrame 100 and endFrame 300, frame 301 or frame 99 jumps back to
            // 100.
            if (currentFrame > endFrame || currentFrame < startFrame)
            {
                Handler.Instance.SkipToFrame(startFrame);
                if (autoPlay)
                {
                    // Invoked by name, so renaming DelayedPlay breaks this call without a compile
                    // error.
                    Invoke("DelayedPlay", 1);
                }
            }
        }

        TrackAndSelect();
    }

    private void DelayedPlay()
    {
        Handler.Instance.StartPlaying();
    }
}
