/*
 * Fades a black panel in when the scene starts and out before loading another scene. While that
 * scene loads, a progress image fills to match the load. Start must run first, since it finds the
 * panel and the progress image that both fades use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneFadeInOut : MonoBehaviour
{
	private AsyncOperation asyncOperation;
	private GameObject fadeInOutWindow;
	private Image progressImage;

	public bool OnlyFadeOut = false;

	private bool isNavigating = false;
	/// <summary>
	/// The first call sets isNavigating, and nothing here clears it. Later calls are ignored.
	/// </summary>
	public void LoadScene(string sceneName)
	{
		if (isNavigating)
			return;

		isNavigating = true;
		StartCoroutine(LoadSceneImpl(sceneName));
	}

	private IEnumerator LoadSceneImpl(string sceneName)
	{
		// Loading starts only after the fade-out finishes, so the screen is fully black first.
		yield return StartCoroutine(FadeOut());
		asyncOperation = SceneManager.LoadSceneAsync(sceneName);
	}

	void Start()
	{
		// Find returns null if either child path is missing, and the following call then throws.
		progressImage = this.transform.Find(@"Panel/Loading/Progress").GetComponent<Image>();
		fadeInOutWindow = this.transform.Find(@"Panel").gameObject;

		if (!OnlyFadeOut)
			StartCoroutine(FadeIn());
	}

	void Update()
	{
		if (asyncOperation != null)
		{
			progressImage.fillAmount = 1f * asyncOperation.progress;
		}
	}

	private IEnumerator FadeOut()
	{
		var image = fadeInOutWindow.GetComponent<Image>();
		image.color = new Color(0, 0, 0, 0);
		// Steps of 0.05 take about 20 passes. Each waits at least 0.01 real seconds, so the fade
		// ignores timeScale.
		for (float alpha = 0f; alpha < 1; alpha += 0.05f)
		{
			image.color = new Color(0, 0, 0, alpha);
			yield return new WaitForSecondsRealtime(0.01f);
		}

		image.color = new Color(0, 0, 0, 1);

		// A LoadingAnimationManual component is needed on this same GameObject.
		GetComponent<LoadingAnimationManual>().SetActive();
	}

	private IEnumerator FadeIn()
	{
		var image = fadeInOutWindow.GetComponent<Image>();
		image.color = new Color(0, 0, 0, 1);
		for (float alpha = 1; alpha >= 0; alpha -= 0.05f)
		{
			image.color = new Color(0, 0, 0, alpha);
			yield return new WaitForSecondsRealtime(0.01f);
		}

		// Float steps can stop short of 0, so full transparency is set explicitly.
		image.color = new Color(0, 0, 0, 0);
	}
}
