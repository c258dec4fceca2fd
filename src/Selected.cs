/*
 * Keeps at most one clicked scene object selected and shows its details. TrySelect raycasts from
 * the mouse and moves the Selected flag from the old object to the new one. Update moves the ring
 * to the object's screen position and refreshes the text each frame. A selection that turns
 * Inactive or is destroyed is cleared, and UIManager tracking is stopped.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Selected : MonoBehaviour
{
    [SerializeField] TMP_Text selectedText;
    [SerializeField] Image selectedRing;
    [SerializeField] GameObject trackToggle;
    Camera cam;
    Object selectedObject;
    Image bg;
    Ray ray;
    RaycastHit hit;

    void Start()
    {
        cam = Camera.main;
        bg = GetComponent<Image>();
        EnableSelectedText(false);
    }

    void Update()
    {
        // Unity's truth check reads a destroyed component as false. The else branch casts to
        // object to skip that check, so it catches a reference still pointing at a destroyed
        // selection.
        if (selectedObject)
        {
            if (selectedObject.ObjectStats.behaviourState == BehaviourState.Inactive)
            {
                UIManager.Instance.StartStopSelectedTracking(false);
                if (selectedObject)
                {
                    selectedObject.Selected(false);
                    EnableSelectedText(false);
                    UIManager.Instance.StartStopSelectedTracking(false);
                    return;
                }
            }
            else
            {
                selectedRing.transform.position = cam.WorldToScreenPoint(selectedObject.transform.position);
                UpdateText();
            }
        }
        else if ((object)selectedObject != null)
        {
            // A selection destroyed by a replay drops its UI and tracking as well.
            selectedObject = null;
            EnableSelectedText(false);
            UIManager.Instance.StartStopSelectedTracking(false);
        }
    }

    public Object GetSelected()
    {
        return selectedObject;
    }

    public void SelectThisObjectAndTrack(Object toSelect)
    {
        if (selectedObject)
        {
            selectedObject.Selected(false);
        }

        selectedObject = toSelect;
        // toSelect must not be null. Unlike TrySelect, this leaves the tracking state as it is.
        selectedObject.Selected(true);
        EnableSelectedText(true);
    }

    public void TrySelect()
    {
        ray = cam.ScreenPointToRay(Mouse.current.position.ReadValue());

        if (Physics.Raycast(ray, out hit))
        {
            Object hitObject = hit.collider.GetComponent<Object>();
            // Clicking the current selection deselects it. This branch also runs when nothing is
            // selected and the hit collider has no Object, because both sides are then null.
            // Hitting such a collider while something is selected keeps the selection, and so does
            // a click that hits nothing.
            if (hitObject == selectedObject)
            {
                if (selectedObject)
                {
                    selectedObject.Selected(false);
                    selectedObject = null;
                }
                EnableSelectedText(false);
                return;
            }

            if (hitObject)
            {
                if (hitObject != selectedObject)
                {
                    if (selectedObject)
                    {
                        selectedObject.Selected(false);
                    }
                    selectedObject = hitObject;
                    selectedObject.Selected(true);
                    UIManager.Instance.StartStopSelectedTracking(false);
                }
                EnableSelectedText(true);
            }
        }
    }

    public void EnableSelectedText(bool enable)
    {
        if (enable)
        {
            EnableDisable(true);
            UpdateText();
        }
        else
        {
            EnableDisable(false);
        }
    }

    /// <summary>
    /// Needs a selection; EnableSelectedText(true) and Update call it only while one exists.
    /// </summary>
    void UpdateText()
    {
        selectedText.text = selectedObject.GetStringForTooltip();
    }

    void EnableDisable(bool enable)
    {
        selectedText.enabled = enable;
        bg.enabled = enable;
        trackToggle.SetActive(enable);
        selectedRing.enabled = enable;
    }
}
