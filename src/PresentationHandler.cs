/*
 * UI panel that slides a deck of slides between hiddenY and showingY in response to button clicks.
 * Update moves lerpTimer up or down by three per second according to showHide, and positions the
 * panel from it. The deck is marked shown or hidden once the timer passes 1 or 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PresentationHandler : MonoBehaviour
{
    [SerializeField]
    private float hiddenY;
    [SerializeField]
    private float showingY;
    [SerializeField]
    private List<SlideLogic> slides = new List<SlideLogic>();
    [SerializeField]
    private bool startActive;
    private float lerpMultiplier = 3f;
    private bool visible;
    private bool showHide;

    private RectTransform rect;

    private SlideLogic currentSlide;
    private int slideCounter;

    private float lerpTimer;

    private void Start()
    {
        rect = GetComponent<RectTransform>();
        currentSlide = slides[slideCounter];

        if (startActive)
        {
            ShowHidePresentation();
            // Setting the timer to 1 right after the show call makes a startActive panel appear
            // fully open on the first frame.
            lerpTimer = 1;
        }
    }

    private void Update()
    {
        if (showHide)
        {
            lerpTimer += Time.deltaTime * lerpMultiplier;
        }
        else
        {
            lerpTimer -= Time.deltaTime * lerpMultiplier;
        }

        if (lerpTimer <= 0)
        {
            visible = false;
            DisableSlide(currentSlide);
        }
        else if (lerpTimer >= 1)
        {
            visible = true;
        }        

        // The timer is not clamped, but Mathf.Lerp clamps its factor to 0..1, so the panel rests
        // at either end while the timer keeps drifting.
        rect.localPosition = new Vector2(0, Mathf.Lerp(hiddenY, showingY, lerpTimer));
    }

    /// <summary>
    /// Button parameters: 0 shows or hides, 1 and 2 step through slides, 3 toggles the current
    /// slide's content, and anything else does nothing.
    /// </summary>
    public void Clicked(int buttonParameter)
    {
        switch (buttonParameter)
        {
            case 0:
                ShowHidePresentation();
                break;
            case 1:
                NextSlide();
                break;
            case 2:
                PrevSlide();
                break;
            case 3:
                ToggleContent();
                break;
            case 4:
                break;
            default:
                break;
        }
    }

    private void NextSlide()
    {
        DisableSlide(currentSlide);
        // Clamping holds the ends: with three slides, Next at index 2 stays on slide 2.
        slideCounter = Mathf.Clamp(slideCounter + 1, 0, slides.Count - 1);
        currentSlide = slides[slideCounter];
        EnableSlide(currentSlide);
    }

    private void PrevSlide()
    {
        DisableSlide(currentSlide);
        slideCounter = Mathf.Clamp(slideCounter - 1, 0, slides.Count - 1);
        currentSlide = slides[slideCounter];
        EnableSlide(currentSlide);
    }

    private void ToggleContent()
    {
        currentSlide.ToggleContent();
    }

    private void EnableSlide(SlideLogic slideLogic)
    {
        slideLogic.gameObject.SetActive(true);
    }

    private void DisableSlide(SlideLogic slideLogic)
    {
        slideLogic.gameObject.SetActive(false);
    }

    private void ShowHidePresentation()
    {
        if (visible)
        {
            showHide = false;
            // Restarting from 1 or 0 makes the slide start at once, since the timer has drifted
            // past the end while resting.
            lerpTimer = 1;
        }
        else
        {
            showHide = true;
            EnableSlide(currentSlide);
            lerpTimer = 0;
        }
    }
}
