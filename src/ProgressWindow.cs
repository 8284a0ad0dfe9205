using UnityEngine;
using UnityEngine.UI;

public class ProgressWindow : MonoBehaviour
{
    public LoadingAnimation LoadingAnimation;
    public GameObject Title;
    public GameObject Error;
    public InputField ErrorText;

    // Start is called before the first frame update
    private void Start()
    {
        LoadingAnimation.BeginAnimation();
    }

    // Update is called once per frame
    private void Update()
    {

    }

    public void ShowError(string errorMessage)
    {
        // Stops the animation before deactivating its object, so the animation is halted rather
        // than left pending while hidden.
        LoadingAnimation.StopAnimation();
        Title.SetActive(false);
        LoadingAnimation.gameObject.SetActive(false);
        ErrorText.text = errorMessage;
        Error.SetActive(true);
    }

    public void OKClicked()
    {
        // Destroys the whole popup, not just hiding it; callers must not reuse this instance
        // afterwards.
        Destroy(gameObject);
    }
}
