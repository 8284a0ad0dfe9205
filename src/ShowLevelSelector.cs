using UnityEngine;

public class ShowLevelSelector : MonoBehaviour
{
    public void OnClick()
    {
        // GameObject.Find skips inactive objects, so the hidden level-select menu is found by its script.
        GameObject.Find("StartMenu").SetActive(false);
        FindObjectOfType<SelectLevel>(true).gameObject.SetActive(true);
    }
}
