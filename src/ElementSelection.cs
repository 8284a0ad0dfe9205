using System;
using System.Linq;
using Assets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One choice in an ElementSelection: its picture, and whether it is locked and at what price.
/// </summary>
[Serializable]
public class ElementSelectionItem
{
    public string ImagePath;
    public bool IsLocked;
    public Money Price;
}

/// <summary>
/// A row of pictures to choose from (cars in the garage, levels in the leaderboard). A click on an
/// element selects it and reports its index, unless the selection is disabled.
/// </summary>
public class ElementSelection : MonoBehaviour
{
    [Serializable]
    public class ElementClickedEvent : UnityEvent<int> { }

    public ElementSelectionItem[] elements;
    public GameObject ElementItem;
    public Transform Content;
    public ElementClickedEvent onElementClicked = new ElementClickedEvent();
    public bool Disabled;

    private int selectedIndex;

    public void CreateElements()
    {
        foreach (Transform child in Content.Cast<Transform>().ToList())
        {
            DestroyImmediate(child.gameObject);
        }

        for (int i = 0; i < elements.Length; i++)
        {
            int index = i;
            GameObject element = Instantiate(ElementItem, Content, false);
            element.SetActive(true);
            element.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>(elements[i].ImagePath);
            element.GetComponent<Button>().onClick.AddListener(() => SetManualSelection(index));
        }

        UpdateElements();
    }

    public void UpdateElements()
    {
        for (int i = 0; i < elements.Length && i < Content.childCount; i++)
        {
            Transform element = Content.GetChild(i);
            element.Find("Locked").gameObject.SetActive(elements[i].IsLocked);
            element.Find("Locked/Price").GetComponent<Text>().text = elements[i].Price == null ? string.Empty : elements[i].Price.Value.ToString("N0");
            element.Find("Selected").gameObject.SetActive(i == selectedIndex);
        }
    }

    public void SetSelectedIndex(int index)
    {
        selectedIndex = index;
        UpdateElements();
    }

    public void SetManualSelection(int index)
    {
        if (Disabled)
        {
            return;
        }

        SetSelectedIndex(index);
        onElementClicked.Invoke(index);
    }
}
