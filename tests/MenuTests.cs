/*
 * Drives the main menu scene through the public handlers its buttons call, and checks what each
 * screen shows and what reaches the server user. Every test first calls StartMenu, which seeds a
 * ServerUser before the menu opens, so the profile the menu loads already holds the seeded values.
 * The tests then call handlers, advance frames with PlayerLoopRunner or RunUntil, and read UI
 * objects by their scene path. The user and menu fields are shared by the helpers. Card and
 * ChooseCard work the level list the way a player would, moving the event system's selection
 * before pressing Return.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// The main menu's jobs, each started from a button's public handler as the scene's buttons call them.
/// </summary>
public class MenuTests : GameFixture
{
    /// <summary>
    /// The profile as the server keeps it. Tests change it directly so that the server answers
    /// differently on the menu's next request.
    /// </summary>
    private ServerUser user;
    /// <summary>
    /// The menu component of the opened scene. The tests call its public handlers instead of
    /// clicking buttons.
    /// </summary>
    private MainMenu menu;

    /// <summary>
    /// Creates the user and applies seed before opening the menu, so the menu's first profile load
    /// already sees the seeded stars, coins or flags. When seed is null the user stays as NewUser
    /// made it.
    /// </summary>
    private void StartMenu(Action<ServerUser> seed = null)
    {
        user = NewUser("Racer");
        seed?.Invoke(user);
        menu = OpenMainMenu();
    }

    /// <summary>
    /// Returns the level card at index, where 0 is the first level. The list holds one child more
    /// than Level.AvailableLevels, and the card at index Length is the extra card after the last
    /// level.
    /// </summary>
    private static Transform Card(int index)
    {
        return Existing("SelectLevel/Window/LevelList").transform.GetChild(index);
    }

    private static void Click(string path)
    {
        Existing(path).GetComponent<Button>().onClick.Invoke();
        PlayerLoopRunner.RunFrame();
    }

    /// <summary>Moves the level cards to the card and presses Return on it.</summary>
    private static void ChooseCard(int index)
    {
        // Steps one card at a time through the SelectLevel handlers, as the arrow keys would,
        // because Return acts on whatever the event system has selected. A card must already be
        // selected, or EventSystemSelected is null and the loop condition throws.
        var selectLevel = Existing("SelectLevel").GetComponent<SelectLevel>();
        // Only one of the two loops runs. Going from card 0 to index 3 calls OnSelectNextLevel
        // three times and skips the second loop.
        while (EventSystemSelected().transform.GetSiblingIndex() < index)
            selectLevel.OnSelectNextLevel();
        while (EventSystemSelected().transform.GetSiblingIndex() > index)
            selectLevel.OnSelectPreviousLevel();
        PlayerLoopRunner.PressKey(KeyCode.Return);
        // Two frames let the key press be handled and the resulting dialog or scene change begin
        // before the caller asserts.
        PlayerLoopRunner.RunFrames(2);
    }

    /// <summary>
    /// The object the UI event system has selected, which is how the tests see where keyboard focus
    /// sits.
    /// </summary>
    private static GameObject EventSystemSelected()
    {
        return UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
    }

    [Fact]
    public void ALevelBoughtWithCoinsOpensOnlyWhenPaidAndAnOpenLevelGoesToTheGarage()
    {
        // One star on level 1 is the only progress. This leaves level 2 priced in coins the user
        // cannot yet afford.
        StartMenu(u => u.Level(1).Stars = 1);
        menu.OnClickStart();
        // The cards are built after the profile loads, so the test waits for one card per level
        // plus the extra card.
        RunUntil(() => Existing("SelectLevel/Window/LevelList")?.transform.childCount == Level.AvailableLevels.Length + 1);
        Assert.Equal("Level 2", Card(1).Find("LevelText").GetComponent<Text>().text);
        // The price is formatted with a thousands separator. The user has fewer than 2000 coins
        // here, which is why choosing the card opens the dialog on its NotEnoughCoins panel.
        Assert.Equal("2,000", Card(1).Find("PanelLocked/LevelCost").GetComponent<Text>().text);
        // The fourth card is priced in stars rather than coins, so choosing it below brings up the
        // stars message instead of a buy dialog.
        Assert.Equal("1 / 6", Card(3).Find("PanelLocked/LevelCost").GetComponent<Text>().text);

        ChooseCard(1);
        Assert.True(Active("BuySomething(Clone)/Window/NotEnoughCoins"));
        Existing("BuySomething(Clone)").GetComponent<UnlockElement>().Cancel();
        // Cancelling leaves the level locked because nothing was paid.
        Assert.True(Level.AvailableLevels[1].IsLocked);

        // Both the server balance and the client balance are raised to 2500 so they agree. After
        // the 2000-coin purchase, each drops to 500.
        user.Coins = 2500;
        GameSettings.Instance.MyMoney.Coins = 2500;
        ChooseCard(1);
        // GameObject.Find returns only active objects, so a non-null result means the dialog now
        // shows its title.
        Assert.NotNull(GameObject.Find("BuySomething(Clone)/Window/Title"));
        GameObject.Find("BuySomething(Clone)").GetComponent<UnlockElement>().Buy();
        // The unlock completes only after a server round trip, hence the wait.
        RunUntil(() => !Level.AvailableLevels[1].IsLocked);
        Assert.Equal(500, user.Coins);
        Assert.Equal(500, GameSettings.Instance.MyMoney.Coins);

        ChooseCard(3);
        Assert.Equal("LevelLockedTextStars", TextOf("MessageBox(Clone)/Window/Description"));
        Existing("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();

        // Choosing the now-open level skips the buy dialog and loads the SelectCar scene.
        ChooseCard(1);
        RunUntil(() => SceneManager.GetActiveScene().name == "SelectCar");
        // The two indexes differ by one. GameStatus counts levels from 1, while the LastLevelIndex
        // pref stores the card's 0-based position: card 1 gives level 2 and pref 1.
        Assert.Equal(2, GameStatus.Instance.CurrentLevelIndex);
        Assert.Equal(1, PlayerPrefs.GetInt("LastLevelIndex"));
    }

    [Fact]
    public void TheComingSoonCardKeepsTheLastLevelsVideoAndARefreshShowsTheStarsEarnedSince()
    {
        // With 2500 coins, level 2 can be bought in one step later on.
        StartMenu(u => { u.Level(1).Stars = 1; u.Coins = 2500; });
        // The whole sequence must log no exceptions, in addition to its assertions passing.
        Assert.Empty(ExceptionsLoggedBy(() =>
        {
            menu.OnClickStart();
            RunUntil(() => Existing("SelectLevel/Window/LevelList")?.transform.childCount == Level.AvailableLevels.Length + 1);
            // The card at index Length is the one past the last level. With n levels, choosing
            // card n keeps the background on clip n - 1.
            ChooseCard(Level.AvailableLevels.Length);
            Assert.Same(MainMenu.VideoClips[Level.AvailableLevels.Length - 1], Existing("SelectLevel/Panel/BackgroundVideo").GetComponent<VideoPlayer>().clip);

            // Buying level 2 reloads the profile and refreshes the cards, level 1's now with the three stars the server counts.
            Assert.Equal(0.1f, Card(0).Find("PanelStars/ImageStar3").GetComponent<Image>().color.a);
            // Before this change the third star is drawn at alpha 0.1, because only one star was
            // seeded.
            user.Level(1).Stars = 3;
            ChooseCard(1);
            Existing("BuySomething(Clone)").GetComponent<UnlockElement>().Buy();
            RunUntil(() => !Level.AvailableLevels[1].IsLocked);
            // Two extra frames after the unlock let the refreshed cards be drawn before the alpha
            // is read.
            PlayerLoopRunner.RunFrames(2);
            // Alpha 1 marks an earned star, and 0.1 marks a missing one.
            Assert.Equal(1f, Card(0).Find("PanelStars/ImageStar3").GetComponent<Image>().color.a);
        }));
    }

    [Fact]
    public void ABuyDialogReopenedByItsHandlerKeepsItsFocusAndHandsTheCardBackOnClose()
    {
        StartMenu(u => { u.Level(1).Stars = 1; u.Coins = 2500; });
        menu.OnClickStart();
        // More than one card is enough for ChooseCard(1).
        RunUntil(() => Existing("SelectLevel/Window/LevelList")?.transform.childCount > 1);
        ChooseCard(1);
        UnlockElement dialog = Existing("BuySomething(Clone)").GetComponent<UnlockElement>();
        // The success callback reopens the same dialog with a 5000-coin price. After paying 2000
        // of 2500 the user holds 500, so Buy ends with the dialog on its NotEnoughCoins panel
        // instead of closed.
        dialog.BuySuccessFul = () =>
        {
            dialog.gameObject.SetActive(true);
            dialog.SetInformation(UnlockElementType.Level, new Money(Currency.Coins, 5000));
        };

        // Focus must land on the cancel button of the reopened panel, rather than being lost when
        // the first purchase closes the dialog.
        dialog.Buy();
        Assert.Same(dialog.transform.Find("Window/NotEnoughCoins/ButtonCancel").gameObject, EventSystemSelected());
        // Cancel hands the selection back to the card the dialog was opened from, so keyboard
        // navigation resumes there.
        dialog.Cancel();
        Assert.Same(Card(1).gameObject, EventSystemSelected());
    }

    [Fact]
    public void TheStartMenusLevelButtonShowsTheHiddenLevelSelection()
    {
        StartMenu();
        // ShowLevelSelector is added at run time and its OnClick is called directly. It swaps the
        // active screens, hiding StartMenu and showing SelectLevel.
        Existing("StartMenu").AddComponent<ShowLevelSelector>().OnClick();
        Assert.True(Active("SelectLevel"));
        Assert.False(Active("StartMenu"));
    }

    [Fact]
    public void SettingsListTheRowsKeepAChangeAndPostOnlyTheMetricAndNotificationValues()
    {
        // Notifications start enabled so that the check at the end can show the metric toggle left
        // them unchanged.
        StartMenu(u => u.NotificationsDisabled = false);
        menu.ShowSettings();
        // The rows are instantiated into the window, so the test waits for them and then runs 60
        // frames for their values to settle.
        RunUntil(() => Existing("SettingsWindow").transform.childCount > 7);
        PlayerLoopRunner.RunFrames(60);
        // Only children whose names end in (Clone) are treated as rows. The window's other
        // children are its fixed parts.
        Transform[] rows = Existing("SettingsWindow").transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).ToArray();
        Assert.Equal(new[] { "MusicVolume", "SoundVolume", "ScreenResolution", "Quality", "InverseControls", "ExtendedControls", "MetricSystem" },
            rows.Select(r => r.Find("Label").GetComponent<Text>().text));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Settings>());
        Assert.Equal("1920 x 1080", rows[2].Find("List/SelectedValue").GetComponent<Text>().text);

        // Next from Auto moves to the first quality. It is shown as Low, stored under its
        // QualitySettings name Fastest at level 0, and turns Auto off, and the pref is written at
        // once.
        rows[3].Find("List/NextEntry").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Low", rows[3].Find("List/SelectedValue").GetComponent<Text>().text);
        Assert.Equal("Fastest", GameSettings.Instance.ScreenQuality);
        Assert.False(GameSettings.Instance.AutoScreenQuality);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal("Fastest", PlayerPrefs.GetString("ScreenQuality"));

        // Back to Auto, then on to the last quality: Auto stores that quality's name, but choosing it is still a change.
        rows[3].Find("List/PreviousEntry").GetComponent<Button>().onClick.Invoke();
        Assert.True(GameSettings.Instance.AutoScreenQuality);
        // Previous from Auto wraps to the last entry, which is shown as Excellent and stored as
        // Fantastic.
        rows[3].Find("List/PreviousEntry").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Excellent", rows[3].Find("List/SelectedValue").GetComponent<Text>().text);
        Assert.False(GameSettings.Instance.AutoScreenQuality);
        Assert.Equal("Fantastic", GameSettings.Instance.ScreenQuality);

        // Toggling the metric row makes the client post its settings. RunUntil waits for the
        // server user to change, and NotificationsDisabled staying false shows that the
        // notification value went along unchanged.
        rows[6].Find("List/NextEntry").GetComponent<Button>().onClick.Invoke();
        Assert.False(GameSettings.Instance.UseMetricSystem);
        Assert.True(GameSettings.Instance.PushNotifications);
        RunUntil(() => !user.UseMetricSystem);
        Assert.False(user.NotificationsDisabled);
    }

    [Fact]
    public void TheLeaderboardShowsTheChosenLevelsScoresForTheChosenTimeRange()
    {
        StartMenu();
        ServerUser rival = server.State.CreateUser("Rival", "76561190000000079", "DEU");
        // The rival's 900 points are 40 days old, so they count until the month range is chosen.
        // The rival's level 1 score never appears, because level 2 is the one selected.
        server.State.Scores.Add(new Score { UserId = rival.Id, Level = 2, Points = 900, Date = DateTime.Now.AddDays(-40) });
        server.State.Scores.Add(new Score { UserId = user.Id, Level = 2, Points = 500, Date = DateTime.Now });
        server.State.Scores.Add(new Score { UserId = rival.Id, Level = 1, Points = 100, Date = DateTime.Now });
        // The scene holds the level strip inside the leaderboard window.
        Existing("LeaderboardWindow").transform.Find("Window/LevelListLeaderboard").GetComponent<ElementSelection>();

        menu.OnClickLeaderboard();
        // The strip holds one entry per visible level plus the bonus level as its last child.
        RunUntil(() => Existing("LevelListLeaderboard/Content")?.transform.childCount == Level.VisibleLevelCount + 1);
        Assert.Equal("BonusLevel", Existing("LevelListLeaderboard/Content").transform.GetChild(Level.VisibleLevelCount).Find("Text").GetComponent<Text>().text);

        // Index 1 is level 2 here, matching the Level = 2 scores added above.
        menu.OnLeaderboardLevelSelected(1);
        RunUntil(() => Existing("PlayerList").transform.Cast<Transform>().Count(t => t.name.EndsWith("(Clone)")) == 2);
        // The rows are ordered by points, so 900 comes before 500.
        Assert.Equal(new[] { "Rival", "Racer" }, Names());

        menu.OnLeaderboardSelectTime();
        Assert.Equal("< Month >", TextOf("LeaderboardWindow/Window/ButtonTime/Text"));
        // The rival's 40-day-old score falls outside the month, leaving only Racer.
        RunUntil(() => Names().SequenceEqual(new[] { "Racer" }));
    }

    /// <summary>
    /// Names of the listed players in list order, read only from children whose names end in
    /// (Clone).
    /// </summary>
    private static string[] Names()
    {
        return Existing("PlayerList").transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)"))
            .Select(t => t.Find("Name").GetComponent<Text>().text).ToArray();
    }

    [Fact]
    public void AchievementsListEveryOneWithItsRewardAndProgressAndDimTheOpenOnes()
    {
        StartMenu(u =>
        {
            // The total distance of 12345 shows up below as 12 km in the distance achievement's
            // description.
            u.TotalDistance = 12345;
            u.Achievements.Add(new AchievementsInfo { AchievementCode = "A_Flip", UserId = u.Id });
        });
        menu.OnClickAchievements();
        RunUntil(() => Existing("AchievementList").transform.childCount > 0);

        Transform[] items = Existing("AchievementList").transform.Cast<Transform>().ToArray();
        // Two of the configured achievements are not listed.
        Assert.Equal(GameSettings.Instance.Achievements.Count - 2, items.Length);
        Transform flip = items.Single(i => i.Find("LabelTitle").GetComponent<Text>().text == "AchievementFlipTitle");
        Transform distance = items.Single(i => i.Find("LabelTitle").GetComponent<Text>().text == "AchievementDrive10KmTotalTitle");
        // The progress in parentheses is the total distance in whole kilometres, so 12345 becomes
        // 12.
        Assert.Equal("AchievementDrive10KmTotalDescription (12 km)", distance.Find("LabelDescription").GetComponent<Text>().text);
        // The reward shown is the server's price for the code, formatted with thousands
        // separators.
        Assert.Equal(server.State.Price("A_Flip").P.ToString("N0"), flip.Find("LabelPoints").GetComponent<Text>().text);
        // An earned achievement draws at full alpha and an open one is dimmed to 0.3, read from
        // the first renderer in each item.
        Assert.Equal(1f, flip.GetComponentsInChildren<CanvasRenderer>().First().GetAlpha());
        Assert.Equal(0.3f, distance.GetComponentsInChildren<CanvasRenderer>().First().GetAlpha());
    }

    [Fact]
    public void TheProfileChangesNameAndCountryRefusesATakenNameAndLocksWhenNoChangesAreLeft()
    {
        StartMenu();
        // A second user already holds the name Taken, so the rename below is refused by the
        // server.
        server.State.CreateUser("Taken", "76561190000000080", "DEU");
        menu.OnClickShowUserInfo();
        Assert.Equal("PossibleNameChanges", TextOf("PossibleNameChangesMessage"));
        Dropdown countries = Existing("PlayerInfoWindow/Window/PlayerInfo/ChangeDropdownCountry").GetComponent<Dropdown>();
        // The dropdown lists GetCountries(true) in the same order, so its value indexes that list.
        // The user's country DEU is preselected.
        Assert.Equal(Countries.GetCountries(true).Count, countries.options.Count);
        Assert.Equal("DEU", Countries.GetCountries(true)[countries.value].Alpha3);

        InputField name = Existing("ChangeInputFieldPlayerName").GetComponent<InputField>();
        name.text = "Taken";
        menu.PlayerNameChange();
        RunUntil(() => TextOf("PlayerInfoWindow/Window/PlayerInfo/ChangeErrorMessage") == "PlayerNameAlreadyExists");

        // No answer from the server is no success: the window stays open with the connection error.
        name.text = "Speedy";
        // GAME_SERVER is read for each request, so changing it here redirects only the next call.
        // It is set back before the following step.
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9");
        menu.PlayerNameChange();
        RunUntil(() => TextOf("PlayerInfoWindow/Window/PlayerInfo/ChangeErrorMessage") == "CheckInternetConnection");
        Assert.True(Active("PlayerInfoWindow"));
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);

        // The country changes as well, so this one call renames the user to Speedy and moves them
        // to FRA on the server.
        countries.value = Countries.GetCountries(true).FindIndex(c => c.Alpha3 == "FRA");
        menu.PlayerNameChange();
        RunUntil(() => GameSettings.Instance.PlayerName == "Speedy");
        Assert.Equal("FRA", user.Country);

        // Both sides are set to the maximum number of changes, so the window opens locked, with
        // the name field read-only and OK hidden.
        user.NameChangedCount = ServerState.UserNameMaxChangeCount;
        GameSettings.Instance.UserNameChangedCount = GameSettings.Instance.UserNameMaxChangeCount;
        menu.OnClickShowUserInfo();
        Assert.Equal("NameChangeNotPossible", TextOf("PossibleNameChangesMessage"));
        Assert.True(name.readOnly);
        Assert.False(Active("PlayerInfoWindow/Window/OK"));
    }

    [Fact]
    public void TheWeeklyChallengeShowsItsAwardProgressAndCountdown()
    {
        StartMenu();
        menu.OnClickWeeklyChallenge();
        PlayerLoopRunner.RunFrames(2);

        Assert.Equal(server.State.WeeklyAward.AwardPriceGoldValue.ToString("N0"), TextOf("WeeklyChallengeWindow/WinGold"));
        Assert.Equal(server.State.WeeklyAward.Text, TextOf("WeeklyChallengeWindow/Description"));
        Assert.Equal(server.State.WeeklyAward.AwardGoalValue, Existing("WeeklyChallengeWindow/Slider").GetComponent<Slider>().maxValue);
        // Exactly one Countdown must run on the window, set to the award's end date as the client
        // loaded it.
        Countdown countdown = Existing("WeeklyChallengeWindow").GetComponents<Countdown>().Single();
        Assert.Equal(GameSettings.Instance.WeeklyAward.AwardEndDate, countdown.EndDateTime);
        Assert.Equal("TimeLeft", countdown.GetComponents<Text>().Single().text);
        Assert.False(Active("WeeklyChallengeWindow/Completed"));
    }

    [Fact]
    public void HelpFollowsTheControlSettingsInfoShowsTheVersionAndThePolicyFollowsTheLanguage()
    {
        StartMenu();
        // With extended controls on, the help shows Space as the primary gas key.
        GameSettings.Instance.ExtendedControls = true;
        menu.ShowControls();
        Assert.Equal("Back", TextOf("HelpControls/Window/Button"));
        Assert.Equal("Space", Existing("HelpControls").GetComponent<ShowGameControls>().GasPrimary.transform.Find("Text").GetComponent<Text>().text);

        // The text gets a {Version} placeholder, which ShowInfo replaces with Application.version.
        GameObject.Find("Copyright").GetComponent<TextMeshProUGUI>().text = "Version {Version}";
        menu.ShowInfo();
        Assert.Equal("Version " + Application.version, GameObject.Find("Copyright").GetComponent<TextMeshProUGUI>().text);

        string opened = null;
        // The listener records the last URL the game asks to open, so the test can check the link.
        Action<string> listener = url => opened = url;
        Application.UrlOpened += listener;
        // The UI culture is saved and, like the listener, restored in finally, so later tests run
        // under the original culture even if an assertion fails.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            // The policy file follows the UI language: de-DE opens the DE page and en-US the EN
            // page.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            menu.OnClickShowPrivacyPolicy();
            Assert.EndsWith("PrivacyPolicyDE.html", opened);
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            menu.OnClickShowPrivacyPolicy();
            Assert.EndsWith("PrivacyPolicyEN.html", opened);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
            Application.UrlOpened -= listener;
        }
    }
}
