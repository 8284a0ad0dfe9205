/*
 * Keeps a water surface's rendering mode in step with the quality name in GameSettings. Update
 * compares the setting with the last one applied, which starts null so the first frame always
 * applies it. On a change, SetQuality stores HighQualityWater and switches the Water component
 * between reflective and simple.
 */
using Assets;
using UnityEngine;
using UnityStandardAssets.Water;

public class WaterQuality : MonoBehaviour
{
    string oldScreenQuality;

    // Update is called once per frame
    void Update()
    {
        if (oldScreenQuality != GameSettings.Instance.ScreenQuality)
        {
            SetQuality();

            oldScreenQuality = GameSettings.Instance.ScreenQuality;
        }
    }

    //Sets the quality instantly
    internal void SetQuality()
    {
        // Only the last three entries of QualitySettings.names count as high quality, so at least
        // three levels must exist.
        if (GameSettings.Instance.ScreenQuality == QualitySettings.names[QualitySettings.names.Length - 1] ||
            GameSettings.Instance.ScreenQuality == QualitySettings.names[QualitySettings.names.Length - 2] ||
            GameSettings.Instance.ScreenQuality == QualitySettings.names[QualitySettings.names.Length - 3])
        {
            GameSettings.Instance.HighQualityWater = true;
        }
        else
        {
            GameSettings.Instance.HighQualityWater = false;
        }

        if (GameSettings.Instance.HighQualityWater)
        {
            gameObject.GetComponent<Water>().waterMode = Water.WaterMode.Reflective;
        }
        else
        {
            gameObject.GetComponent<Water>().waterMode = Water.WaterMode.Simple;
        }
    }
}
