using System.Collections;
using UnityEngine;

namespace Assets
{
    // Helper class for fade out images on UI
    public class ImageFade : MonoBehaviour
    {
        /// <summary>
        /// Fade out UI object
        /// </summary>
        /// <param name="group">UI element that should be faded out</param>
        public void FadeOut(CanvasGroup group)
        {
            // Each call starts its own coroutine, so fading one group twice at once halves the
            // time.
            StartCoroutine(DoFade(group));
        }

        /// <summary>
        /// Fade out element until it is invisible
        /// </summary>
        /// <param name="group">UI element that should be faded out</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator DoFade(CanvasGroup group)
        {
            while (group.alpha > 0)
            {
                // Alpha drops by two per second, so a fade from full alpha 1 takes about half a
                // second.
                group.alpha -= Time.deltaTime * 2;
                yield return null;
            }

            // The group stays interactive until the fade ends.
            group.interactable = false;

            yield return null;
        }
    }
}
