using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The controls help window. In a race its button continues the race; in the menu it goes back.
/// </summary>
public class HelpControls : MonoBehaviour
{
    public void UpdateWindow(bool inGame)
    {
        transform.Find("Window/Button").GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue(inGame ? "Continue" : "Back");
    }
}
