using UnityEngine;

/// <summary>
/// The spinner of the fade window. It turns on real time, so it keeps turning while the game is
/// paused or a scene loads.
/// </summary>
public class LoadingAnimationManual : MonoBehaviour
{
    public Transform Indicator;
    public float DegreesPerSecond = 360f;

    private bool animating;

    public void SetActive()
    {
        gameObject.SetActive(true);
        animating = true;
    }

    void Update()
    {
        if (animating && Indicator != null)
        {
            Indicator.Rotate(0, 0, -DegreesPerSecond * Time.unscaledDeltaTime);
        }
    }
}
