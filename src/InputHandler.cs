/*
 * Routes Input System action messages, which arrive through methods named On plus the action name,
 * to the singletons. Playback keys and left click act only on press. Right click and pan report
 * both press and release, so camera rotation and panning last as long as the button is held.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InputHandler : MonoBehaviour
{
    private void OnForward(InputValue context)
    {
        if (context.isPressed)
        {
            Handler.Instance.Forward();
        }
    }

    private void OnBackward(InputValue context)
    {
        if (context.isPressed)
        {
            Handler.Instance.Backward();
        }
    }

    private void OnPlayPause(InputValue context)
    {
        if (context.isPressed)
        {
            Handler.Instance.PlayPause();
        }
    }

    private void OnLeftClick(InputValue context)
    {
        if (context.isPressed)
        {
            UIManager.Instance.TrySelectSelected();
        }        
    }
    private void OnRightClick(InputValue context)
    {
        if (context.isPressed)
        {
            CameraControl.Instance.StartStopRotating(true);
        }
        else
        {
            CameraControl.Instance.StartStopRotating(false);
        }
    }
    private void OnPan(InputValue context)
    {
        if (context.isPressed)
        {
            CameraControl.Instance.StartStopPanning(true);
        }
        else
        {
            CameraControl.Instance.StartStopPanning(false);
        }
    }
    /// <summary>
    /// Zoom ignores both the passed value and its pressed state, and calls Zoomed on every message.
    /// </summary>
    private void OnZoom(InputValue inputValue)
    {
        CameraControl.Instance.Zoomed();
    }
}
