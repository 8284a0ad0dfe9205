/// <summary>
/// The spinner of the fade window, started when the screen has faded to black.
/// </summary>
public class LoadingAnimationManual : LoadingAnimation
{
    public void SetActive()
    {
        BeginAnimation();
    }
}
