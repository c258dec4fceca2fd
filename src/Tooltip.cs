/*
 * Each frame casts a ray from the mouse and highlights the Object it hits, removing the highlight
 * from the previous one. It shows a tooltip with that object's text and a ring at its screen
 * position. Already selected objects keep the highlight but get no tooltip. A miss, or a collider
 * with no Object, clears the highlight and hides the tooltip.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour
{
    [SerializeField] TMP_Text tooltipText;
    [SerializeField] Image highlightRing;
    Camera cam;
    /// <summary>
    /// Kept across frames, so Highlight is toggled only when the hovered object changes.
    /// </summary>
    Object mousedOverObject;
    Image bg;
    Ray ray;
    RaycastHit hit;

    void Start()
    {
        cam = Camera.main;
        bg = GetComponent<Image>();
    }

    void Update()
    {
        ray = cam.ScreenPointToRay(Mouse.current.position.ReadValue());

        if (Physics.Raycast(ray, out hit))
        {
            Object hitObject = hit.collider.GetComponent<Object>();
            if (hitObject)
            {
                if (hitObject != mousedOverObject)
                {
                    if (mousedOverObject)
                    {
                        mousedOverObject.Highlight(false);
                    }
                    mousedOverObject = hitObject;
                    mousedOverObject.Highlight(true);
                }
                // Text and ring are refreshed every frame while hovering, so they follow a moving
                // object.
                if (!mousedOverObject.selected)
                {
                    EnableTooltipText(true);
                    highlightRing.transform.position = cam.WorldToScreenPoint(mousedOverObject.transform.position);
                }
                else
                {
                    EnableTooltipText(false);
                }

            }
            else
            {
                if (mousedOverObject)
                {
                    mousedOverObject.Highlight(false);
                }
                mousedOverObject = null;
                EnableTooltipText(false);
            }
        }
        else
        {
            if (mousedOverObject)
            {
                mousedOverObject.Highlight(false);
            }
            mousedOverObject = null;
            EnableTooltipText(false);
        }
    }

    public void EnableTooltipText(bool enable)
    {
        if (enable)
        {
            EnableDisable(true);
            // Needs mousedOverObject to be set; Update calls this with true only after assigning
            // it.
            tooltipText.text = mousedOverObject.GetStringForTooltip();

        }
        else
        {
            EnableDisable(false);
        }
    }

    void EnableDisable(bool enable)
    {
        tooltipText.enabled = enable;
        bg.enabled = enable;
        highlightRing.enabled = enable;
    }


}
