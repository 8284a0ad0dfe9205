/*
 * Covers the screen with a grid of animated tiles to hide scene changes. Init builds the tiles
 * from the prefab. FadeIn and FadeOut fire Animator triggers on the tiles in small batches.
 * LoadScene runs the fade-out and then loads the scene asynchronously, while Update fills the
 * progress bar. fadeOutInProgress is shared between the coroutines so that a late-finishing
 * fade-in does not hide tiles that a fade-out has just shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FancySceneFader : MonoBehaviour
{
    private AsyncOperation asyncOperation;
    public int NumberOfElementsX;
    public int NumberOfElementsY;
    public int Speed;
    public GameObject FadeImage;
    public Transform Parent;
    public bool DisableAutoFadeIn = false;

    private List<GameObject> allObjects = new List<GameObject>();

    private Image progressImage;
    private bool isNavigating = false;

    private void Start()
    {
        // The progress image is looked up before any loading starts, because Update reads it once
        // asyncOperation is set.
        progressImage = transform.Find("Panel/Loading/Progress").GetComponent<Image>();
        Init();

        if (!DisableAutoFadeIn)
        {
            FadeIn();
        }
    }

    private void Init()
    {
        float x = Screen.width / GetComponent<CanvasScaler>().referenceResolution.x;
        float y = Screen.height / GetComponent<CanvasScaler>().referenceResolution.y;

        for (int y1 = 0; y1 < NumberOfElementsY; y1++)
        {
            for (int x1 = 0; x1 < NumberOfElementsX; x1++)
            {
                // Tiles are 100 reference units apart, with a horizontal half-tile offset. With x
                // = 1.5 and x1 = 2, the tile sits at 300 + 75 = 375.
                Vector3 pos = new Vector3(x1 * 100 * x + 50 * x, y1 * 100 * y);

                GameObject tempObj = Instantiate(FadeImage, pos, Quaternion.identity, Parent.transform) as GameObject;

                if (DisableAutoFadeIn)
                {
                    // With auto fade-in disabled, the tiles start hidden and the scene stays
                    // visible until FadeOut activates them.
                    tempObj.gameObject.SetActive(false);
                }

                allObjects.Add(tempObj);
            }
        }
    }

    public void FadeIn()
    {
        StartCoroutine(DoFadeIn());
    }

    private IEnumerator DoFadeIn()
    {
        int steps = 21;
        int count = 0;
        // A fade-out that ran before this fade-in is over.
        fadeOutInProgress = false;

        foreach (GameObject obj in allObjects)
        {
            obj.GetComponent<Animator>().ResetTrigger("FadeIn");
            obj.GetComponent<Animator>().SetTrigger("FadeIn");

            // The check runs after the triggers are set, so the first pause comes after 22 tiles
            // and later pauses come every 21 tiles.
            if (count == steps)
            {
                yield return new WaitForSecondsRealtime(0.01f);                
                count = 0;
            }

            count++;
        }

        yield return new WaitForSecondsRealtime(1.5f);

        // If a fade-out started during the 1.5 s wait, the tiles are left active.
        if (!fadeOutInProgress)
        {
            foreach (GameObject obj in allObjects)
            {
                obj.SetActive(false);
            }
        }        
    }

    public void FadeOut()
    {
        StartCoroutine(DoFadeOut());
    }

    private bool fadeOutInProgress = false;

    private IEnumerator DoFadeOut()
    {
        fadeOutInProgress = true;

        int steps = 21;
        int count = 0;
        // Tiles are handled in reverse order and reactivated, because a finished fade-in will have
        // deactivated them.
        for (int i = allObjects.Count - 1; i >= 0; i--)
        {
            allObjects[i].gameObject.SetActive(true);
            allObjects[i].GetComponent<Animator>().ResetTrigger("FadeOut");
            allObjects[i].GetComponent<Animator>().SetTrigger("FadeOut");

            if (count == steps)
            {
                yield return new WaitForSecondsRealtime(0.01f);
                count = 0;
            }

            count++;
        }

        yield return new WaitForSecondsRealtime(0.4f);

        transform.Find("Panel").gameObject.SetActive(true);
    }

    private void Update()
    {
        if (null != asyncOperation)
        {
            progressImage.fillAmount = 1 * asyncOperation.progress;
        }
    }

    internal void LoadScene(string sceneName)
    {
        if (true == isNavigating)
        {
            return;
        }

        isNavigating = true;

        StartCoroutine(LoadSceneImpl(sceneName));
    }


    private IEnumerator LoadSceneImpl(string sceneName)
    {
        // The nested enumerator runs inside this coroutine, so loading starts only after the tiles
        // and panel are shown.
        yield return DoFadeOut();
        asyncOperation = SceneManager.LoadSceneAsync(sceneName);
    }
}
