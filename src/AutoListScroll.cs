/*
 * UpdateNavigation links the list's items to each other and to the given up and down controls, and
 * Update scrolls in proportion to the selected item's index. Items are read from the content again
 * on each access, so children added or deactivated since are taken into account. ResetItems clears
 * the remembered selection, so the next selection scrolls again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A scrolled list for keyboard and gamepad: its items navigate up and down among themselves and to
/// the controls above and below, and the list scrolls to the selected item.
/// </summary>
public class AutoListScroll : MonoBehaviour
{
    private GameObject lastSelected;

    private ScrollRect ScrollRect
    {
        get { return GetComponent<ScrollRect>() ?? GetComponentInParent<ScrollRect>(); }
    }

    private Transform Content
    {
        // Without a ScrollRect or its content, this object's own children are taken as the items.
        get { return ScrollRect != null && ScrollRect.content != null ? ScrollRect.content : transform; }
    }

    private List<Selectable> Items
    {
        get
        {
            // Only direct children that are themselves active and carry a Selectable count as
            // items.
            return Content.Cast<Transform>()
                .Where(child => child.gameObject.activeSelf && child.GetComponent<Selectable>() != null)
                .Select(child => child.GetComponent<Selectable>())
                .ToList();
        }
    }

    /// <summary>
    /// Forgets the selection before the list is filled anew and scrolls back to the top.
    /// </summary>
    public void ResetItems()
    {
        lastSelected = null;
        if (ScrollRect != null)
        {
            ScrollRect.verticalNormalizedPosition = 1;
        }
    }

    public void UpdateNavigation(Selectable up, Selectable down)
    {
        List<Selectable> items = Items;
        for (int i = 0; i < items.Count; i++)
        {
            Navigation navigation = items[i].navigation;
            navigation.mode = Navigation.Mode.Explicit;
            // With three items, the first goes up to the up control and the last goes down to the
            // down control; the others link to their neighbours.
            navigation.selectOnUp = i == 0 ? up : items[i - 1];
            navigation.selectOnDown = i == items.Count - 1 ? down : items[i + 1];
            items[i].navigation = navigation;
        }

        // When the list has items, the up and down controls must be non-null, since their
        // navigation is rewritten here.
        if (items.Count > 0)
        {
            Navigation upNavigation = up.navigation;
            upNavigation.mode = Navigation.Mode.Explicit;
            upNavigation.selectOnDown = items[0];
            up.navigation = upNavigation;

            Navigation downNavigation = down.navigation;
            downNavigation.mode = Navigation.Mode.Explicit;
            downNavigation.selectOnUp = items[items.Count - 1];
            down.navigation = downNavigation;
        }
    }

    void Update()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        // The list scrolls only when the selection changes, so a scroll made by hand is not undone
        // each frame.
        if (selected == null || selected == lastSelected || ScrollRect == null)
        {
            return;
        }
        lastSelected = selected;

        List<Selectable> items = Items;
        int index = items.FindIndex(item => item.gameObject == selected);
        if (index >= 0 && items.Count > 1)
        {
            // With five items, index 2 gives 1 - 2/4 = 0.5; the first item gives 1 (top) and the
            // last gives 0 (bottom). A single item is skipped, which also avoids dividing by zero.
            ScrollRect.verticalNormalizedPosition = 1f - (float)index / (items.Count - 1);
        }
    }
}
