using UnityEngine;

/// <summary>
/// A spinner shown while the game waits for the server. It turns on real time, so it keeps turning
/// while the game is paused or a scene loads.
/// </summary>
public class LoadingAnimation : MonoBehaviour
{
    public float DegreesPerSecond = 360f;

    private bool animating;

    public void BeginAnimation()
    {
        gameObject.SetActive(true);
        animating = true;
    }

    public void StopAnimation()
    {
        animating = false;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (animating)
        {
            transform.Rotate(0, 0, -DegreesPerSecond * Time.unscaledDeltaTime);
        }
    }
}
