/*
 * Scales a UI image between zero and a screen-dependent maximum. FadeIn shrinks the image from
 * full size to zero and FadeOut grows it from zero to full size. Update steps whichever flag is
 * set, using unscaled time so the effect still runs when the game's time scale is zero. Start must
 * run first so that maxFactor and speed reflect the screen size.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInOutImage : MonoBehaviour
{
    private bool fadeIn = false;
    private bool fadeOut = false;
    private float scaleFactor;
    private float speed = 5f;
    private float maxFactor = 1;

    void Start()
    {
        // Ratio of the actual screen to the canvas reference size; for example, a 1920-wide screen
        // against a 960 reference gives 2.
        float x = Screen.width / GetComponentInParent<CanvasScaler>().referenceResolution.x;
        float y = Screen.height / GetComponentInParent<CanvasScaler>().referenceResolution.y;

        // The larger ratio is used so full scale covers the screen; with a ratio of 2, speed
        // becomes 10 scale units per second.
        maxFactor = Mathf.Max(x, y);
        speed *= maxFactor;
    }

    // Update is called once per frame
    void Update()
    {
        if (fadeIn)
        {
            // The scale is applied before it is stepped, so the shown size lags the value by one
            // frame until the clamp below.
            transform.localScale = new Vector3(scaleFactor, scaleFactor);
            scaleFactor -= speed * Time.unscaledDeltaTime;

            if (scaleFactor < 0f)
            {
                scaleFactor = 0f;
                transform.localScale = new Vector3(0f, 0f);
                fadeIn = false;
            }
        }

        if (fadeOut)
        {
            transform.localScale = new Vector3(scaleFactor, scaleFactor);

            scaleFactor += speed * Time.unscaledDeltaTime;

            // Clamping to maxFactor stops the overshoot that the last frame's step would cause.
            if (scaleFactor > maxFactor)
            {
                scaleFactor = maxFactor;
                transform.localScale = new Vector3(scaleFactor, scaleFactor);
                fadeOut = false;
            }
        }
    }

    public void FadeIn()
    {
        scaleFactor = maxFactor;
        fadeIn = true;
    }

    public void FadeOut()
    {
        scaleFactor = 0f;
        fadeOut = true;
    }
}
