/*
 * Fades a panel's CanvasGroup alpha between 0 and 1 over half a second. FadePanel sets the start
 * alpha, activates the object and records the start time, and Update then moves the alpha each
 * frame. The object is deactivated when a fade-out ends.
 */
using UnityEngine;

public class BasicCanvasFader : MonoBehaviour
{
    private float fadeSeconds = 0.5f;

    private bool fadeIn;
    private bool fadeOut;

    private float currentAlpha;
    private float startTime;
    private float t;

    public void FadePanel(bool fadingIn)
    {
        if (fadingIn)
        {
            fadeIn = true;
            fadeOut = false;
            currentAlpha = 0;
        }
        else
        {
            fadeOut = true;
            fadeIn = false;
            currentAlpha = 1f;
        }

        this.gameObject.GetComponent<CanvasGroup>().alpha = currentAlpha;
        this.gameObject.SetActive(true);
        startTime = Time.time;
    }

    protected virtual void Update()
    {
        if (fadeIn)
        {
            // At 0.25 s into a fade, t is 0.5 and alpha is 0.5; Lerp clamps t, so alpha reaches
            // exactly 1 and the fade stops.
            t = (Time.time - startTime) / fadeSeconds;
            currentAlpha = Mathf.Lerp(0, 1, t);
            this.gameObject.GetComponent<CanvasGroup>().alpha = currentAlpha;

            if (currentAlpha >= 1f)
                fadeIn = false;
        }

        if (fadeOut)
        {
            t = (Time.time - startTime) / fadeSeconds;
            currentAlpha = Mathf.Lerp(1, 0, t);
            this.gameObject.GetComponent<CanvasGroup>().alpha = currentAlpha;

            if (currentAlpha <= 0)
            {
                fadeOut = false;
                // Deactivating the object stops further Update calls until FadePanel activates it
                // again.
                this.gameObject.SetActive(false);
            }
        }
    }
}
