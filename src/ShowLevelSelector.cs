using UnityEngine;

public class ShowLevelSelector : MonoBehaviour
{
    public void OnClick()
    {
        // GameObject.Find skips inactive objects, so both menus must be active when clicked.
        GameObject.Find("StartMenu").SetActive(false);
        GameObject.Find("SelectLevel").SetActive(true);
    }
}
