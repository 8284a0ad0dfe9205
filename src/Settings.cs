/*
 * Builds the in-game settings menu and writes each change straight into GameSettings. Start fills
 * a list of rows (two volume sliders, then lists for resolution, quality, inverted controls,
 * extended controls on non-mobile only, and metric units), and Init, after half a real second,
 * instantiates one UI row per entry and wires explicit up/down navigation. Buttons, sliders and
 * the horizontal axis all end in PreviousEntry, NextEntry or OnValueChanged, which update the row
 * and call ApplySettings; that re-reads every row by Name, pushes the values into GameSettings and
 * saves. SettingsItem components on the rows report focus back through SelectedListSetting.
 */
using Assets;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    /// <summary>
    /// Row prefabs: the slider one needs children Label and Slider, the list one Label,
    /// List/SelectedValue, List/PreviousEntry and List/NextEntry, and both need SettingsItem and
    /// Selectable components on the root.
    /// </summary>
    public GameObject SettingsListTemplate;
    public GameObject SettingsSliderTemplate;

    /// <summary>
    /// Rows of type None get no UI object in CreateSettingsMenu.
    /// </summary>
    public enum SettingsType
    {
        None,
        List,
        Slider
    }

    /// <summary>
    /// One settings row. Name is the key ApplySettings finds rows by and Title the localized label;
    /// sliders use Value, lists use Items with SelectedIndex indexing into them. GameObject stays
    /// null until CreateSettingsMenu instantiates the row.
    /// </summary>
    public class SettingsItemData
    {
        public SettingsType Type { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public int SelectedIndex { get; set; }
        public float Value { get; set; }

        public GameObject GameObject { get; set; }

        public List<SettingsItemListItem> Items { get; set; }
    }

    /// <summary>
    /// One choice of a list row: Title is what List/SelectedValue shows, Name is what ApplySettings
    /// compares or stores; resolution entries leave Name null.
    /// </summary>
    public class SettingsItemListItem
    {
        public string Name { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Rows in display order; a row's position here is the index its UI listeners capture and the
    /// order SetFocus chains navigation in. Null until Start runs.
    /// </summary>
    private List<SettingsItemData> settings;
    /// <summary>
    /// Row with focus, set by SettingsItem.OnSelect and cleared by SettingsItem.OnDeselect when
    /// navigation leaves past the first or last row; Update steps this row with the horizontal
    /// axis.
    /// </summary>
    public SettingsItemData SelectedListSetting;

    public float SliderValue;

    /// <summary>
    /// Latch so that one push of the horizontal axis past ±0.7 steps only once; it resets only
    /// after the axis returns inside that band.
    /// </summary>
    private bool horizontalPressed = false;

    // Use this for initialization
    void Start()
    {
        // Each row's starting value comes from GameSettings, so the menu opens showing the stored
        // settings.
        settings = new List<SettingsItemData>();

        SettingsItemData musicVolume = new SettingsItemData();
        musicVolume.Type = SettingsType.Slider;
        musicVolume.Name = "MUSICVOLUME";
        musicVolume.Title = LanguageManager.Instance.GetTextValue(@"MusicVolume");
        musicVolume.Value = GameSettings.Instance.MusicVolume;
        settings.Add(musicVolume);

        SettingsItemData soundVolume = new SettingsItemData();
        soundVolume.Type = SettingsType.Slider;
        soundVolume.Name = "SOUNDVOLUME";
        soundVolume.Title = LanguageManager.Instance.GetTextValue(@"SoundVolume");
        soundVolume.Value = GameSettings.Instance.SoundVolume;
        settings.Add(soundVolume);

        SettingsItemData screenRes = new SettingsItemData();
        screenRes.Type = SettingsType.List;
        screenRes.Name = "SCREENRES";
        screenRes.Title = LanguageManager.Instance.GetTextValue(@"ScreenResolution");
        screenRes.Items = new List<SettingsItemListItem>();
        // Resolution entries carry only a Title such as "1920 x 1080"; only the chosen index is
        // stored, never the size.
        foreach (Assets.Resolution r in GameSettings.Resolutions)
        {
            var text = string.Format("{0} x {1}", r.Width, r.Height);
            screenRes.Items.Add(new SettingsItemListItem { Title = text });
        }
        // With no resolutions reported, one placeholder entry keeps the list non-empty, so index 0
        // stays valid for display and wrap-around.
        if (screenRes.Items.Count == 0)
        {
            screenRes.Items.Add(new SettingsItemListItem { Title = @"Editor" });
        }
        // An out-of-range stored index falls back to the first entry; e.g. a stored 5 with 3
        // entries selects 0.
        if (GameSettings.Instance.ScreenResolutionIndex >= screenRes.Items.Count)
        {
            screenRes.SelectedIndex = 0;
        }
        else
        {
            screenRes.SelectedIndex = GameSettings.Instance.ScreenResolutionIndex;
        }
        settings.Add(screenRes);

        SettingsItemData screenQuality = new SettingsItemData();
        screenQuality.Type = SettingsType.List;
        screenQuality.Name = "QUALITY";
        screenQuality.Title = LanguageManager.Instance.GetTextValue(@"Quality");
        screenQuality.Items = new List<SettingsItemListItem>();
        // Entry 0 is always Auto, so indices in this row are one higher than the matching position
        // in AvailableQualitySettings.
        screenQuality.Items.Add(new SettingsItemListItem { Name = @"Auto", Title = LanguageManager.Instance.GetTextValue(@"Auto") });
        foreach (QualitySetting q in GameSettings.AvailableQualitySettings)
        {
            screenQuality.Items.Add(new SettingsItemListItem { Name = q.Name, Title = LanguageManager.Instance.GetTextValue(q.ResourceKey) });
        }
        if (GameSettings.Instance.AutoScreenQuality)
        {
            screenQuality.SelectedIndex = 0;
        }
        else
        {
            // If the stored quality name matches no entry, SelectedIndex keeps its default 0 and
            // the row shows Auto.
            int selectedScreenQuality = screenQuality.Items.FindIndex(x => x.Name == GameSettings.Instance.ScreenQuality);
            if (selectedScreenQuality >= 0)
            {
                screenQuality.SelectedIndex = selectedScreenQuality;
            }
        }
        settings.Add(screenQuality);


        SettingsItemData inversControls = new SettingsItemData();
        inversControls.Type = SettingsType.List;
        inversControls.Name = "INVERSECONTROLS";
        inversControls.Title = LanguageManager.Instance.GetTextValue(@"InverseControls");
        inversControls.Items = new List<SettingsItemListItem>();
        inversControls.Items.Add(new SettingsItemListItem { Name = @"OFF", Title = LanguageManager.Instance.GetTextValue(@"Off") });
        inversControls.Items.Add(new SettingsItemListItem { Name = @"ON", Title = LanguageManager.Instance.GetTextValue(@"On") });
        // Index 1 is ON and index 0 OFF; ApplySettings reads any non-zero index as true.
        inversControls.SelectedIndex = GameSettings.Instance.InvertControls ? 1 : 0;
        settings.Add(inversControls);

        // Non-mobile only, so the menu has 7 rows here and 6 on mobile, and ApplySettings must
        // look this row up with FirstOrDefault.
        if (!GameSettings.Instance.IsMobile)
        {
            SettingsItemData extendedControls = new SettingsItemData();
            extendedControls.Type = SettingsType.List;
            extendedControls.Name = "EXTENDEDCONTROLS";
            extendedControls.Title =LanguageManager.Instance.GetTextValue(@"ExtendedControls");
            extendedControls.Items = new List<SettingsItemListItem>();
            extendedControls.Items.Add(new SettingsItemListItem { Name = @"OFF", Title = LanguageManager.Instance.GetTextValue(@"Off") });
            extendedControls.Items.Add(new SettingsItemListItem { Name = @"ON", Title = LanguageManager.Instance.GetTextValue(@"On") });
            extendedControls.SelectedIndex = GameSettings.Instance.ExtendedControls ? 1 : 0;
            settings.Add(extendedControls);
        }

        SettingsItemData useMetricSystem = new SettingsItemData();
        useMetricSystem.Type = SettingsType.List;
        useMetricSystem.Name = "USEMETRICSYSTEM";
        useMetricSystem.Title = LanguageManager.Instance.GetTextValue(@"MetricSystem");
        useMetricSystem.Items = new List<SettingsItemListItem>();
        useMetricSystem.Items.Add(new SettingsItemListItem { Name = @"OFF", Title = LanguageManager.Instance.GetTextValue(@"Off") });
        useMetricSystem.Items.Add(new SettingsItemListItem { Name = @"ON", Title = LanguageManager.Instance.GetTextValue(@"On") });
        useMetricSystem.SelectedIndex = GameSettings.Instance.UseMetricSystem ? 1 : 0;
        settings.Add(useMetricSystem);

        // The UI rows are created later by Init, so each row's GameObject stays null until that
        // coroutine has run.
        StartCoroutine(Init());
    }

    void Update()
    {
        // With no focused row there is nothing for the axis to step.
        if (SelectedListSetting == null && this.enabled)
        {
            return;
        }
        // Right past 0.7 steps forward and left past -0.7 steps back; on a slider row each push
        // moves the value by 0.1.
        if (Input.GetAxis("Horizontal") > 0.7f)
        {
            if (!horizontalPressed)
            {
                horizontalPressed = true;
                NextEntry(SelectedListSetting);
            }
        }
        else if (Input.GetAxis("Horizontal") < -0.7f)
        {
            if (!horizontalPressed)
            {
                horizontalPressed = true;
                PreviousEntry(SelectedListSetting);
            }
        }
        else
        {
            horizontalPressed = false;
        }
    }

    /// <summary>
    /// Instantiates one UI row per entry under this transform, in list order, and hooks its
    /// controls to the entry's index.
    /// </summary>
    void CreateSettingsMenu()
    {
        var i = 0;
        foreach (var set in settings)
        {
            // A per-iteration copy of i: the lambdas below capture this local, so each row's
            // listener keeps its own index instead of seeing i's final value.
            int currentIndex = i;
            switch (set.Type)
            {
                case SettingsType.Slider:
                    set.GameObject = Instantiate(SettingsSliderTemplate, transform, false);
                    set.GameObject.transform.Find("Label").GetComponent<Text>().text = set.Title;

                    // The value is set before the listener is added, so this initial assignment
                    // does not reach OnValueChanged or ApplySettings.
                    set.GameObject.transform.Find("Slider").GetComponent<Slider>().value = set.Value;
                    set.GameObject.transform.Find("Slider").GetComponent<Slider>().onValueChanged.AddListener((value) =>
                    {
                        OnValueChanged(currentIndex, value);
                    });
                    // The row's SettingsItem gets its data and this menu so its selection events
                    // can update SelectedListSetting.
                    set.GameObject.GetComponent<SettingsItem>().SettingsItemData = set;
                    set.GameObject.GetComponent<SettingsItem>().Settings = this;
                    break;
                case SettingsType.List:
                    set.GameObject = Instantiate(SettingsListTemplate, transform, false);
                    set.GameObject.transform.Find("Label").GetComponent<Text>().text = set.Title;
                    // A negative SelectedIndex leaves the SelectedValue text as it is in the
                    // template.
                    if (set.SelectedIndex >= 0)
                    {
                        set.GameObject.transform.Find("List/SelectedValue").GetComponent<Text>().text = set.Items[set.SelectedIndex].Title;
                    }
                    set.GameObject.transform.Find("List/PreviousEntry").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        OnPreviousEntry(currentIndex);
                    });
                    set.GameObject.transform.Find("List/NextEntry").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        OnNextEntry(currentIndex);
                    });
                    set.GameObject.GetComponent<SettingsItem>().SettingsItemData = set;
                    set.GameObject.GetComponent<SettingsItem>().Settings = this;
                    break;
                default:
                    break;
            }
            ++i;
        }
    }

    /// <summary>
    /// Slider callback; settingsIndex is the index captured for the row in CreateSettingsMenu.
    /// </summary>
    private void OnValueChanged(int settingsIndex, float value)
    {
        SettingsItemData setting = settings[settingsIndex];
        setting.Value = value;
        ApplySettings(setting);
    }

    /// <summary>
    /// Chains explicit up/down navigation from the GridBack button through each row in list order
    /// to ShowControlsButton if the window has one, then selects the first row. It reads
    /// settings[1] and settings[Count - 2], so it needs at least two rows (Start builds six or
    /// seven), and every row's GameObject must already exist from CreateSettingsMenu.
    /// </summary>
    public void SetFocus()
    {
        // Before Start there is no row list, so nothing is wired.
        if (settings == null)
        {
            return;
        }

        GameObject.Find("SettingsWindow").transform.Find("Window/SF Title/GridBack").gameObject.GetComponent<Button>().navigation = new Navigation()
        {
            mode = Navigation.Mode.Explicit,
            selectOnDown = settings[0].GameObject.GetComponent<Selectable>()
        };

        settings[0].GameObject.GetComponent<Selectable>().navigation = new Navigation()
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = GameObject.Find("SettingsWindow").transform.Find("Window/SF Title/GridBack").gameObject.GetComponent<Button>(),
            selectOnDown = settings[1].GameObject.gameObject.GetComponent<Selectable>()
        };
        EventSystem.current.SetSelectedGameObject(settings[0].GameObject);

        // Middle rows link to both neighbours; the first and last rows are set apart because their
        // outer links point at window buttons.
        for (int i = 1; i < settings.Count - 1; i++)
        {
            settings[i].GameObject.GetComponent<Selectable>().navigation = new Navigation()
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = settings[i-1].GameObject.GetComponent<Selectable>(),
                selectOnDown = settings[i + 1].GameObject.GetComponent<Selectable>()
            };
        }

        // Without a ShowControlsButton selectOnDown is null, so moving down from the last row goes
        // nowhere.
        settings[settings.Count - 1].GameObject.GetComponent<Selectable>().navigation = new Navigation()
        {
            mode = Navigation.Mode.Explicit,
            selectOnUp = settings[settings.Count - 2].GameObject.GetComponent<Selectable>(),
            selectOnDown = GameObject.Find("SettingsWindow").transform.Find("Window/ShowControlsButton") ? GameObject.Find("SettingsWindow").transform.Find("Window/ShowControlsButton").gameObject.GetComponent<Button>() : null
        };

        if (GameObject.Find("SettingsWindow").transform.Find("Window/ShowControlsButton"))
        {
            GameObject.Find("SettingsWindow").transform.Find("Window/ShowControlsButton").gameObject.GetComponent<Button>().navigation = new Navigation()
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = settings[settings.Count - 1].GameObject.GetComponent<Selectable>()
            };
        }

    }

    private void OnPreviousEntry(int settingsIndex)
    {
        SettingsItemData setting = settings[settingsIndex];
        PreviousEntry(setting);
    }

    /// <summary>
    /// Steps a row back: sliders drop 0.1 and clamp at 0 (e.g. 0.05 becomes 0), lists move to the
    /// previous entry and wrap from 0 to the last one. Assigning the Slider's value fires its
    /// onValueChanged listener when the value changes, so OnValueChanged also runs ApplySettings
    /// before the call at the end.
    /// </summary>
    private void PreviousEntry(SettingsItemData setting)
    {
        if (setting.Type == SettingsType.Slider)
        {
            setting.Value -= 0.1f;
            if (setting.Value < 0)
            {
                setting.Value = 0;
            }

            setting.GameObject.GetComponentInChildren<Slider>().value = setting.Value;
        }
        else
        {

            if (setting.SelectedIndex > 0)
            {
                setting.SelectedIndex--;
            }
            else
            {
                setting.SelectedIndex = setting.Items.Count - 1;
            }

            setting.GameObject.transform.Find("List/SelectedValue").GetComponent<Text>().text = setting.Items[setting.SelectedIndex].Title;
        }
        ApplySettings(setting);
    }

    private void OnNextEntry(int settingsIndex)
    {
        SettingsItemData setting = settings[settingsIndex];
        NextEntry(setting);
    }

    /// <summary>
    /// Mirror of PreviousEntry: sliders rise 0.1 and clamp at 1 (0.95 gives 1.05, stored as 1),
    /// lists advance and wrap from the last entry back to 0.
    /// </summary>
    private void NextEntry(SettingsItemData setting)
    {
        if (setting.Type == SettingsType.Slider)
        {
            setting.Value += 0.1f;
            if (setting.Value > 1)
            {
                setting.Value = 1;
            }

            setting.GameObject.GetComponentInChildren<Slider>().value = setting.Value;
        }
        else
        {
            if (setting.SelectedIndex < setting.Items.Count - 1)
            {
                setting.SelectedIndex++;
            }
            else
            {
                setting.SelectedIndex = 0;
            }

            setting.GameObject.transform.Find("List/SelectedValue").GetComponent<Text>().text = setting.Items[setting.SelectedIndex].Title;
        }
        ApplySettings(setting);
    }

    /// <summary>
    /// Pushes the state of every row into GameSettings, not only the changed one, then saves; the
    /// argument only decides whether UpdatePlayerPrefs runs. Rows are found by Name with First,
    /// which throws if a row is missing, so only the extended controls row, absent on mobile, uses
    /// FirstOrDefault.
    /// </summary>
    private void ApplySettings(SettingsItemData settingsItemData)
    {
        int screenResolutionIndex = settings.First(x => x.Name == @"SCREENRES").SelectedIndex;
        if (GameSettings.Instance.ScreenResolutionIndex != screenResolutionIndex)
        {
            GameSettings.Instance.ScreenResolutionIndex = screenResolutionIndex;
        }

        var screenQuality = settings.First(x => x.Name == @"QUALITY");
        // The stored quality name is compared with the selected entry's Name. Auto's Name is
        // "Auto", so choosing Auto stores the last available quality's Name as ScreenQuality;
        // while Auto is on, choosing that last quality itself is still a change.
        if (GameSettings.Instance.ScreenQuality != screenQuality.Items[screenQuality.SelectedIndex].Name || GameSettings.Instance.AutoScreenQuality)
        {
            // Index 0 is Auto; any other index stores that entry's Name.
            if (screenQuality.SelectedIndex == 0)
            {
                GameSettings.Instance.AutoScreenQuality = true;
                GameSettings.Instance.ScreenQuality = GameSettings.AvailableQualitySettings[GameSettings.AvailableQualitySettings.Count - 1].Name;
            }
            else
            {
                GameSettings.Instance.AutoScreenQuality = false;
                GameSettings.Instance.ScreenQuality = screenQuality.Items[screenQuality.SelectedIndex].Name;
            }
        }

        // Runs on every change, including volume and control changes, not only after a resolution
        // or quality change.
        GameSettings.Instance.SetResolutionAndQuality();

        var invertControls = settings.First(x => x.Name == @"INVERSECONTROLS");
        GameSettings.Instance.InvertControls = invertControls.SelectedIndex == 0 ? false : true;

        var extendedControls = settings.FirstOrDefault(x => x.Name == @"EXTENDEDCONTROLS");
        if (extendedControls != null)
        {
            GameSettings.Instance.ExtendedControls = extendedControls.SelectedIndex == 0 ? false : true;
        }

        // Read here but written to GameSettings only inside the branch below.
        var useMetricSystem = settings.First(x => x.Name == @"USEMETRICSYSTEM");

        var soundVolume = settings.First(x => x.Name == @"SOUNDVOLUME");
        GameSettings.Instance.SoundVolume = soundVolume.Value;

        var musicVolume = settings.First(x => x.Name == @"MUSICVOLUME");
        GameSettings.Instance.MusicVolume = musicVolume.Value;

        // Only changes to these rows are sent to the server. PushNotifications follows only its
        // own row.
        if (settingsItemData.Name == "PUSHNOTIFICATIONS" || settingsItemData.Name == "USEMETRICSYSTEM")
        {
            GameSettings.Instance.UseMetricSystem = useMetricSystem.SelectedIndex == 0 ? false : true;
            if (settingsItemData.Name == "PUSHNOTIFICATIONS")
            {
                GameSettings.Instance.PushNotifications = settingsItemData.SelectedIndex == 0 ? false : true;
            }

            // StartCoroutine runs up to the first yield at once, so the request is already sent
            // when Save runs below.
            StartCoroutine(UpdatePlayerPrefs());
        }


        GameSettings.Instance.Save();
    }

    /// <summary>
    /// Posts the player id, an inverted notification flag (1 when push notifications are off), the
    /// metric flag as 1 or 0, and a hash from HashCommonFunctions over the id and the notification
    /// flag. The request is disposed once SendWebRequest finishes.
    /// </summary>
    private IEnumerator UpdatePlayerPrefs()
    {
        string userPrefsUri = "https://www.game-server.example/xracer25d/api/UserPrefs";

        var notificationsDisabled = !GameSettings.Instance.PushNotifications ? 1 : 0;

        WWWForm data = new WWWForm();
        data.AddField("UserId", GameSettings.Instance.PlayerId);
        data.AddField("NotificationsDisabled", notificationsDisabled);
        data.AddField("UseMetricSystem", GameSettings.Instance.UseMetricSystem ? 1 : 0);
        data.AddField("HashValue", HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, notificationsDisabled));

        UnityWebRequest userPrefsdWebRequest = UnityWebRequest.Post(userPrefsUri, data);
        yield return userPrefsdWebRequest.SendWebRequest();
        userPrefsdWebRequest.Dispose();
    }

    /// <summary>
    /// SettingsItem.OnDeselect compares a row's index with this to detect the last row.
    /// </summary>
    public int NumberOfSettings
    {
        get
        {
            return settings.Count;
        }
    }


    /// <summary>
    /// Linear search by GameObject identity; returns -1 when the item's object belongs to no row,
    /// e.g. before CreateSettingsMenu has run.
    /// </summary>
    public int GetSettingsIndex(SettingsItem item)
    {
        for (int i = 0; i < settings.Count; ++i)
        {
            if (settings[i].GameObject == item.gameObject)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Waits half a second of unscaled time, so it finishes even when Time.timeScale is 0, then
    /// builds the rows and sets focus; Start launches it.
    /// </summary>
    public IEnumerator Init()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        CreateSettingsMenu();
        SetFocus();
    }
}
