using Assets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the time left until EndDateTime on its Text, once a second; Level is the detail of
/// Utilities.GetRemainingTime (2 shows the two largest units).
/// </summary>
public class Countdown : MonoBehaviour
{
    public System.DateTime EndDateTime;
    public int Level = 2;

    private float lastUpdate = -1;

    void Update()
    {
        if (lastUpdate >= 0 && Time.unscaledTime - lastUpdate < 1f)
        {
            return;
        }
        lastUpdate = Time.unscaledTime;
        GetComponent<Text>().text = Utilities.GetRemainingTime(EndDateTime, Level);
    }
}
