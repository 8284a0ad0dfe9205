/*
 * Forwards Unity UI selection events to the settings menu: selecting a row makes its data the row
 * Settings.Update steps with the horizontal axis, and keyboard or gamepad navigation up from the
 * first row or down from the last clears that row.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsItem : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public Settings Settings;
    public Settings.SettingsItemData SettingsItemData;

    public void OnDeselect(BaseEventData eventData)
    {
        // Deselects that are not axis navigation, such as mouse clicks, leave SelectedListSetting
        // unchanged.
        AxisEventData axisEventData = eventData as AxisEventData;
        SettingsItem selectedItem = eventData.selectedObject.GetComponent<SettingsItem>();
        if (selectedItem != null && axisEventData != null)
        {
            var index = selectedItem.Settings.GetSettingsIndex(selectedItem);
            if (index == 0 && axisEventData.moveDir == MoveDirection.Up)
            {
                selectedItem.Settings.SelectedListSetting = null;
            }
            if (index == selectedItem.Settings.NumberOfSettings - 1 && axisEventData.moveDir == MoveDirection.Down)
            {
                selectedItem.Settings.SelectedListSetting = null;
            }
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        Settings.SelectedListSetting = SettingsItemData;
    }
}
