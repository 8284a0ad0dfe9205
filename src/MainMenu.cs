using Assets;
using CI.WSANative.Advertising;
using CI.WSANative.Facebook;
using EaseTools;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.UI;
using SmartLocalization;

public class MainMenu : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Panel references are filled by name in Start. GameObject.Find only returns active objects,
    /// so each panel must be captured before it is hidden with SetActive(false).
    /// </summary>
    private GameObject playerNameWindow;
    private GameObject startMenu;
    private GameObject selectLevel;
    private GameObject leaderboard;
    private GameObject xracerImage;
    private GameObject loadUserInfoWindow;
    private GameObject settingsWindow;
    private GameObject infoWindow;
    private GameObject playerInfoWindow;
    private GameObject facebookConnectWindow;
    /// <summary>
    /// Server-side profile returned by CheckExistingFacebookUser. DoFacebookConnectServer later
    /// reads it to adopt that profile's PlayerId and PlayerGuid.
    /// </summary>
    private FacebookExistingUserInfo facebookExistingUserInfo;
    private GameObject newsWindow;
    private GameObject facebookCloseButton;
    private GameObject facebookButton;
    private GameObject internalAdWindow;
    private GameObject loadUserInfoWindowTitle;    
    private GameObject loadUserInfoWindowLoadingAnimation;
    private GameObject loadUserInfoWindowLoadingError;
    private GameObject helpControls;
    private GameObject settingsPanel;
    private GameObject imageSettingsFlyoutBackground;
    private GameObject imageSettings;
    /// <summary>
    /// Tracks whether the settings flyout is expanded. ExpandCollapseSettingsArea flips it and uses
    /// it to choose between the "in" and "out" animations.
    /// </summary>
    private bool settingsAreaVisible;
    private GameObject buttonSound;
    private GameObject buttonMusic;
    /// <summary>
    /// The panel that currently has focus. Update switches on it for the gamepad back button, and
    /// ShowIAPWindow, ShowInfo and ShowSettings read it to decide which panel to remove before they
    /// overwrite it.
    /// </summary>
    private WindowType visibleWindow = WindowType.Startmenu;
    private GameObject achievements;
    private GameObject achievementListItem;
    private GameObject dailyRewardWindow;
    private GameObject rateAppWindow;
    private GameObject progressWindow;
    private GameObject playerWindowErrorMessage;
    private GameObject buySomething;
    private GameObject messageBox;
    private GameObject messageBoxShop;
    /// <summary>
    /// Shows achievement popups. ShowStartmenu raises the multiplayer-unlock popup, and
    /// OnClickFacebook raises the Facebook popup.
    /// </summary>
    private ShowAchievement showAchievement;
    /// <summary>
    /// Static so the clips and sprites load once per process and survive reloads of the menu scene.
    /// Both arrays are indexed like Level.AvailableLevels, so a 1-based level index needs minus
    /// one.
    /// </summary>
    public static VideoClip[] VideoClips;
    public static Sprite[] LevelImages;
    private static bool adCreated = false;
    /// <summary>
    /// Static flag that ShowStartmenu sets the first time the menu appears on a non-Xbox platform.
    /// </summary>
    private static bool adInitialized = false;
    private GameObject iapWindow;        
    /// <summary>
    /// Static so a reloaded menu scene keeps the same controller. InitIAP skips initialization once
    /// this is set, and ShowIAPWindow refuses to open while it is still null.
    /// </summary>
    private static IStoreController storeController;          // The Unity Purchasing system.
    private static IExtensionProvider storeExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Ranges from 0 to 3: 0 overall, 1 month, 2 week, 3 today. OnLeaderboardSelectTime cycles it,
    /// and it is passed straight to PlayerScoreList.DateRange.
    /// </summary>
    private int leaderboardDateRange = 0;

    /// <summary>
    /// True while a modal dialog is open. Update returns at once while it is set, so neither Escape
    /// nor the back button can stack a second action on top of the dialog.
    /// </summary>
    private bool messageBoxShown = false;    
    /// <summary>
    /// These four flags make the Show and Hide button methods idempotent. A second MoveIn or
    /// MoveOut is skipped when the button is already in that state.
    /// </summary>
    private bool settingsButtonShown = false;
    private bool buyCoinsButtonShown = false;
    private bool internalAdButtonShown = false;
    private bool rateButtonShown = false;
    /// <summary>
    /// Position within GameSettings.Instance.MessagesOfTheDay. OnNewsWindowOK advances it, and it
    /// starts again at 0 only when the scene reloads.
    /// </summary>
    private int currentNewsIndex = 0;
    private GameObject openMultiplayerGamesMain;
    private GameObject openMultiplayerGamesSubMenu;
    private GameObject completedMultiplayerGamesSubMenu;
    private GameObject multiplayerButtons;
    private GameObject multiplayerNewGameButtons;
    private GameObject multiplayerOpenGames;
    private GameObject multiplayerCompletedGames;
    private GameObject multiplayerNewGameSearch;
    private GameObject multiplayerFriendsList;
    private GameObject hallOfFameButton;
    private GameObject weeklyChallengeWindow;
    private GameObject weeklyChallengeButton;
    private GameObject imageSpecialOffer;
    /// <summary>
    /// Guards against re-entry into SelectLevel. The locked-level dialog callbacks clear it. In the
    /// unlocked path it stays set, and the scene change that follows ends its use.
    /// </summary>
    private bool levelSelected;

    // Use this for initialization
    void Start()
    {
        // The stopwatch only feeds the check-point log lines, which time the phases of startup.
        System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
        stopWatch.Start();
        GameStatus.Instance.Reset(true);
        facebookButton = GameObject.Find("FacebookButton");
        // The store logos, buy-coins panel, internal ad button and rate button start hidden.
        // ShowInternalAdButton and ShowRateButton check activeSelf, so they leave these buttons
        // alone while they are inactive.
        facebookButton.SetActive(false);
        GameObject.Find("WindowsStoreLogo").SetActive(false);
        GameObject.Find("AndroidStoreLogo").SetActive(false);
        GameObject.Find("BuyCoinsPanel").SetActive(false);
        GameObject.Find("InternalAdButton").SetActive(false);
        GameObject.Find("RateButton").SetActive(false);
        GameSettings.Instance.SetSoundVolume();
        Debug.Log("Check point 1: " + stopWatch.ElapsedMilliseconds);
        // Restores normal speed. The WaitForSeconds delays used throughout this menu count scaled
        // time, so they would never elapse at a time scale of zero.
        Time.timeScale = 1;
        // Must run before anything indexes Level.AvailableLevels. ShowStartmenu and
        // LoadLevelImageResources, both reached later in Start, do so.
        Level.Init();
        BackgroundMusic.Instance.PlayMainMenuMusic();
        // Each object is looked up while it is still active, because GameObject.Find skips
        // inactive objects, and only after that is it deactivated.
        playerNameWindow = GameObject.Find("PlayerNameWindow");
        startMenu = GameObject.Find("StartMenu");
        selectLevel = GameObject.Find("SelectLevel");
        leaderboard = GameObject.Find("LeaderboardWindow");
        settingsWindow = GameObject.Find("SettingsWindow");
        infoWindow = GameObject.Find("InfoWindow");
        playerInfoWindow = GameObject.Find("PlayerInfoWindow");
        achievements = GameObject.Find("AchievementsWindow");        
        xracerImage = GameObject.Find("XRacerImage");
        openMultiplayerGamesMain = GameObject.Find("OpenMultiplayerGamesMain");
        openMultiplayerGamesMain.SetActive(false);
        openMultiplayerGamesSubMenu = GameObject.Find("OpenMultiplayerGamesSubMenu");
        openMultiplayerGamesSubMenu.SetActive(false);
        completedMultiplayerGamesSubMenu = GameObject.Find("CompletedMultiplayerGamesSubMenu");
        completedMultiplayerGamesSubMenu.SetActive(false);
        facebookConnectWindow = GameObject.Find("FacebookConnectWindow");
        facebookConnectWindow.SetActive(false);
        multiplayerButtons = GameObject.Find("Multiplayer");
        multiplayerButtons.SetActive(false);
        multiplayerNewGameButtons = GameObject.Find("MultiplayerNewGame");
        multiplayerNewGameButtons.SetActive(false);
        multiplayerOpenGames = GameObject.Find("MultiplayerOpenGames");
        multiplayerOpenGames.SetActive(false);
        multiplayerNewGameSearch = GameObject.Find("MultiplayerNewGameSearch");
        multiplayerNewGameSearch.SetActive(false);
        multiplayerFriendsList = GameObject.Find("MultiplayerFriendList");
        multiplayerFriendsList.SetActive(false);
        multiplayerCompletedGames = GameObject.Find("MultiplayerCompletedGames");
        multiplayerCompletedGames.SetActive(false);
        hallOfFameButton = GameObject.Find("HallOfFame");
        hallOfFameButton.SetActive(false);
        weeklyChallengeWindow = GameObject.Find("WeeklyChallengeWindow");
        weeklyChallengeWindow.SetActive(false);
        // The weekly challenge button stays active here. ShowStartmenu later sets its visibility
        // from the weekly award type.
        weeklyChallengeButton = GameObject.Find("WeeklyChallengeButton");
        internalAdWindow = GameObject.Find("InternalAdWindow");
        internalAdWindow.SetActive(false);
        GameObject.Find("PlayerInfoButton").SetActive(false);

        Debug.Log("Check point 2: " + stopWatch.ElapsedMilliseconds);
            
        loadUserInfoWindow = GameObject.Find("LoadUserInfoWindow");
        // Transform.Find also reaches inactive children. These three parts are cached so that
        // LoadUserInfoAsync and TryAgainConnect can swap the title and animation for the error
        // view and back.
        loadUserInfoWindowTitle = loadUserInfoWindow.transform.Find("Window/SF Title").gameObject;        
        loadUserInfoWindowLoadingAnimation = loadUserInfoWindow.transform.Find("Window/LoadingAnimation").gameObject;
        loadUserInfoWindowLoadingError = loadUserInfoWindow.transform.Find("Window/Error").gameObject;
        loadUserInfoWindowLoadingError.SetActive(false);
        helpControls = GameObject.Find("HelpControls");
        // Wires the help window's own close button to the same handler that the gamepad back
        // button reaches through Update.
        helpControls.transform.Find("Window/Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            OnCloseHelpControls();
        });
        helpControls.SetActive(false);

        // These prefabs are loaded once and instantiated fresh for each list row or dialog. The
        // windows found with GameObject.Find live in the scene instead.
        achievementListItem = Resources.Load<GameObject>("MainMenu/AchievementListItem");

        showAchievement = GameObject.Find("AchievementCanvas").GetComponent<ShowAchievement>();
        progressWindow = Resources.Load<GameObject>("ProgressWindow");
        buySomething = Resources.Load<GameObject>("BuySomething");
        messageBox = Resources.Load<GameObject>("MessageBox");
        messageBoxShop = Resources.Load<GameObject>("MessageBoxShop");
        iapWindow = GameObject.Find("BuyCoinsWindow");
        iapWindow.SetActive(false);
        playerWindowErrorMessage = GameObject.Find("ErrorMessage");
        playerWindowErrorMessage.SetActive(false);
        dailyRewardWindow = GameObject.Find("DailyRewardWindow");
        dailyRewardWindow.SetActive(false);
        rateAppWindow = GameObject.Find("RateAppWindow");
        rateAppWindow.SetActive(false);
        // Stays active until Update sees that the special offer has expired and hides it.
        imageSpecialOffer = GameObject.Find("ImageSpecialOffer");

        Debug.Log("Check point 3: " + stopWatch.ElapsedMilliseconds);
        newsWindow = GameObject.Find("NewsWindow");
        newsWindow.SetActive(false);
        facebookCloseButton = GameObject.Find("FacebookCloseButton");
        facebookCloseButton.SetActive(false);
        imageSettingsFlyoutBackground = GameObject.Find("ImageSettingsFlyoutBackground");
        imageSettings = GameObject.Find("ImageSettings");
        settingsPanel = GameObject.Find("SettingsPanel");
        buttonMusic = GameObject.Find("ButtonMusic");
        buttonSound = GameObject.Find("ButtonSound");

        // Startup order: the start menu and name window are hidden, the loading window eases in,
        // and LoadUserInfoAsync(false, true) decides which panel appears next.
        startMenu.SetActive(false);
        playerNameWindow.SetActive(false);
        loadUserInfoWindow.GetComponentInChildren<EaseUI>().MoveIn();
        StartCoroutine(LoadUserInfoAsync(false, true));
        // The level list calls back through this delegate, so a level click reaches SelectLevel in
        // this class.
        selectLevel.GetComponent<SelectLevel>().DoSelectLevel = (levelIndex) => this.SelectLevel(levelIndex);
        selectLevel.SetActive(false);
        leaderboard.SetActive(false);
        achievements.SetActive(false);
        // The Settings component is disabled while its window is hidden. ShowSettings enables it
        // again and OnClickMainMenuInSettings disables it.
        settingsWindow.GetComponentInChildren<Settings>().enabled = false;
        settingsWindow.SetActive(false);
        infoWindow.SetActive(false);
        playerInfoWindow.SetActive(false);
        stopWatch.Stop();
        LoadLevelImageResources();

        // Polls the server 15 seconds after start and every 15 seconds after that. The method is
        // named by a string, so renaming CheckMultiplayerGames silently stops the polling.
        InvokeRepeating("CheckMultiplayerGames", 15, 15);
    }

    public void Awake()
    {
        // Awake runs before Start, so store initialization begins as early as possible. InitIAP
        // returns at once when a previous scene already initialized the static controller.
        InitIAP();
    }

    void CheckMultiplayerGames()
    {
        StartCoroutine(DoCheckMultiplayerGames());
    }

    private IEnumerator DoCheckMultiplayerGames()
    {
        // Waits for the notification channel registration to finish before asking the server for
        // games.
        yield return Notifications.RegisterNotificationChannel();

        // A GET request carrying the player id, the app version and the URL-escaped hash of both.
        WWW multiplayerGamesData = new WWW(string.Format("https://www.quanorel.example/xracer25d/api/MultiplayerGames?playerId={0}&appVersion={1}&hashValue={2}", GameSettings.Instance.PlayerId, GameSettings.AppVersion, WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, GameSettings.AppVersion))));

        yield return multiplayerGamesData;

        try
        {
            // An empty body, for example after a failed request, ends the poll silently and keeps
            // the previous game list.
            if (string.IsNullOrEmpty(multiplayerGamesData.text)) yield break;

            MultiplayerGamesResult multiplayerGamesResult = JsonUtility.FromJson<MultiplayerGamesResult>(multiplayerGamesData.text);
            // A negative Result signals a server-side failure, and the cached list is left
            // unchanged.
            if (multiplayerGamesResult.Result < 0) yield break;

            GameSettings.Instance.MultiPlayerGameList = multiplayerGamesResult.MultiPlayerGameList;

            foreach (var multiplayerGame in GameSettings.Instance.MultiPlayerGameList)
            {
                // Turns the relative age sent by the server into a local timestamp for the list's
                // relative dates. For example, SecondsSinceStart 3600 gives a LevelStarted one
                // hour before now.
                multiplayerGame.LevelStarted = DateTime.Now - TimeSpan.FromSeconds(multiplayerGame.SecondsSinceStart);
            }

            // Refreshes the badge counts from the new list.
            ShowMultiplayerGamesNumber();
        }
        catch { }
    }

    private string GeneratePlayerName()
    {
        // Uses the Steam ID when Steam is running. Otherwise it builds "Player" plus the whole
        // seconds elapsed since a fixed reference date, for example "Player1000" for 1000 seconds.
        if (SteamManager.Initialized)
            return SteamUser.GetSteamID().ToString();
        return string.Format("Player{0}", (int)(DateTime.Now - new DateTime(2017, 11, 1)).TotalSeconds);
    }
        
    private IEnumerator SelectCurrentCountry(Dropdown dropDown)
    {
        // Asks a public IP-to-country service for the caller's country. The reply is text whose
        // second ';'-separated token is compared with the country's two-letter code.
        WWW result = new WWW("https://ip2c.org/s");

        yield return result;

        // The request object itself is checked here. A failed request falls through to the token
        // test with an unusable body.
        if (result == null) yield break;

        string[] tokens = result.text.Split(new char[] { ';' });

        // With fewer than two tokens there is no country code, and the dropdown keeps its current
        // selection.
        if (tokens.Length < 2) yield break;
            
        // The dropdown was filled from the same GetCountries(true) list in the same order, so a
        // list position equals a dropdown value.
        List<Country> allCountries = Countries.GetCountries(true);

        for (int i = 0; i < allCountries.Count; i++)
        {
            Country country = allCountries[i];

            // A case-insensitive match, so "de" and "DE" select the same entry. The first match
            // wins.
            if (string.Compare(country.Alpha2, tokens[1], true) == 0)
            {
                dropDown.value = i;

                break;
            }
        }
    }

    private static void LoadLevelImageResources()
    {
        // The null check on the static array makes the loading run once per process.
        if (LevelImages == null)
        {
            VideoClips = new VideoClip[Level.AvailableLevels.Length];
            LevelImages = new Sprite[Level.AvailableLevels.Length];

            for (int i = 0; i < Level.AvailableLevels.Length; i++)
            {            
                // Resource paths come from the level name. A level named "Desert" loads the clip
                // "Levels/Desert" and the sprite "Levels/DesertImage", and a missing asset leaves
                // null in that slot.
                VideoClips[i] = Resources.Load<VideoClip>(string.Format("Levels/{0}", Level.AvailableLevels[i].Name));
                LevelImages[i] = Resources.Load<Sprite>("Levels/" + Level.AvailableLevels[i].Name + "Image");
            }
        }
    }
        
    private void OnCloseHelpControls()
    {
        // Help controls are opened from the Settings window, so closing them returns focus to
        // Settings and reselects its ShowControlsButton for gamepad navigation.
        visibleWindow = WindowType.Settings;
        helpControls.SetActive(false);
        EventSystem.current.SetSelectedGameObject(settingsWindow.transform.Find("Window/ShowControlsButton").GetComponent<Button>().gameObject);
    }

    private IEnumerator LoadUserInfoAsync(bool updateGui, bool showStartMenu)
    {
        // The spinner runs only on the startup and retry path. Background refreshes pass false and
        // keep the screen unchanged.
        if (showStartMenu)
        {
            loadUserInfoWindow.transform.Find("Window/LoadingAnimation").GetComponent<LoadingAnimation>().BeginAnimation();
        }

        // Waits for GameSettings to finish loading. Every branch below reads the state it leaves
        // behind.
        yield return GameSettings.Instance.LoadUserInfoAsync();

        // A failed load or a locked account swaps the title and spinner for the error panel and
        // stops here. The only way on is TryAgainConnect.
        if (!GameSettings.Instance.UserSettingsLoaded || GameSettings.Instance.UserIsLocked)
        {
            loadUserInfoWindowTitle.SetActive(false);
            loadUserInfoWindowLoadingAnimation.SetActive(false);
            loadUserInfoWindowLoadingError.SetActive(true);

            yield break;
        }

        // A daily reward takes priority. ShowDailyRewards replaces the loading window, and its OK
        // button later shows the start menu, so the updateGui and showStartMenu steps are skipped.
        if (GameSettings.Instance.DailyRewards.DaysOnlineInARow > 0)
        {
            StartCoroutine(ShowDailyRewards());

            yield break;
        }

        // BuyLevel passes true so the star counts in the level list are redrawn after a purchase.
        if (updateGui)
        {
            selectLevel.GetComponent<SelectLevel>().UpdateLevelStars();        
        }

        if (showStartMenu)
        {
            loadUserInfoWindow.GetComponentInChildren<EaseUI>(true).MoveOut();
            // The first half-second lets the loading window finish moving out before it is
            // deactivated. The second gives the start menu time to ease in before the Start button
            // is selected and the news window opens.
            yield return new WaitForSeconds(0.5f);

            loadUserInfoWindow.SetActive(false);
            ShowStartmenu();
            yield return new WaitForSeconds(0.5f);
            EventSystem.current.SetSelectedGameObject(startMenu.transform.Find("Window/Start").gameObject);            
            ShowNewsWindow();
        }
    }

    public void TryAgainConnect()
    {
        // Restores the loading view that the error branch of LoadUserInfoAsync replaced, then runs
        // the whole load again.
        loadUserInfoWindowTitle.SetActive(true);
        loadUserInfoWindowLoadingAnimation.SetActive(true);
        loadUserInfoWindowLoadingError.SetActive(false);

        StartCoroutine(LoadUserInfoAsync(false, true));
    }

    private IEnumerator ShowDailyRewards()
    {
        // The loading window is deactivated at once. The half-second wait that follows only delays
        // the reward window's entry.
        loadUserInfoWindow.GetComponentInChildren<EaseUI>().MoveOut();
        loadUserInfoWindow.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        dailyRewardWindow.SetActive(true);
        dailyRewardWindow.GetComponentInChildren<EaseUI>().MoveIn();

        // "Reward" and "Reward1" both show the first day's reward. The day labels count on from
        // the current streak: with DaysOnlineInARow 3, Reward1 reads day 3 and Reward5 reads day
        // 7.
        SetReward(dailyRewardWindow.transform.Find("Window/Reward"), GameSettings.Instance.DailyRewards.RewardDay1, GameSettings.Instance.DailyRewards.DaysOnlineInARow);
        SetReward(dailyRewardWindow.transform.Find("Window/Reward1"), GameSettings.Instance.DailyRewards.RewardDay1, GameSettings.Instance.DailyRewards.DaysOnlineInARow);
        SetReward(dailyRewardWindow.transform.Find("Window/Reward2"), GameSettings.Instance.DailyRewards.RewardDay2, GameSettings.Instance.DailyRewards.DaysOnlineInARow + 1);
        SetReward(dailyRewardWindow.transform.Find("Window/Reward3"), GameSettings.Instance.DailyRewards.RewardDay3, GameSettings.Instance.DailyRewards.DaysOnlineInARow + 2);
        SetReward(dailyRewardWindow.transform.Find("Window/Reward4"), GameSettings.Instance.DailyRewards.RewardDay4, GameSettings.Instance.DailyRewards.DaysOnlineInARow + 3);
        SetReward(dailyRewardWindow.transform.Find("Window/Reward5"), GameSettings.Instance.DailyRewards.RewardDay5, GameSettings.Instance.DailyRewards.DaysOnlineInARow + 4);

        // Selects the first Button under the reward window so a gamepad can confirm at once.
        EventSystem.current.SetSelectedGameObject(dailyRewardWindow.GetComponentInChildren<Button>().gameObject);
    }

    private void SetReward(Transform transform, string reward, int dayNumber)
    {
        Image image = transform.Find("Content/ImageCurrency").GetComponent<Image>();
        Text textValue = transform.Find("Content/TextValue").GetComponent<Text>();
        // Only some reward slots have a "Day" label. A slot without one gets a null Text and its
        // day number is skipped.
        Text textDay = transform.Find("Day") != null ? transform.Find("Day").GetComponent<Text>() : null;

        // The reward string is parsed into a currency and an amount, and the currency picks the
        // icon.
        var money = Money.Parse(reward);

        // Only coins and diamonds swap the sprite. Any other currency keeps the prefab's icon.
        if (money.Currency == Currency.Coins)
        {
            image.sprite = Resources.Load<Sprite>("CoinGold");
        }

        if (money.Currency == Currency.Diamonds)
        {
            image.sprite = Resources.Load<Sprite>("Diamond");
        }

        // The "N0" format adds group separators for the current culture, for example 1500 becomes
        // "1,500" in English cultures.
        textValue.text = money.Value.ToString("N0");

        if (textDay != null)
        {
            textDay.text = string.Format("{0} {1}", LanguageManager.Instance.GetTextValue("Day"), dayNumber);
        }
    }

    public void OnClickShowUserInfo()
    {
        visibleWindow = WindowType.UserInfo;
        playerInfoWindow.SetActive(true);
        playerInfoWindow.transform.Find("Window/PossibleNameChangesMessage").gameObject.SetActive(true);
        EventSystem.current.SetSelectedGameObject(playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeInputFieldPlayerName").gameObject);

        // An empty FacebookId means the account is not linked, so the Connect panel shows instead
        // of Connected.
        if (string.IsNullOrEmpty(GameSettings.Instance.FacebookId))
        {
            playerInfoWindow.transform.Find("Window/PanelFacebook/Connect").gameObject.SetActive(true);
            playerInfoWindow.transform.Find("Window/PanelFacebook/Connected").gameObject.SetActive(false);
        }
        else
        {
            playerInfoWindow.transform.Find("Window/PanelFacebook/Connect").gameObject.SetActive(false);
            playerInfoWindow.transform.Find("Window/PanelFacebook/Connected").gameObject.SetActive(true);
        }

        // The remaining name changes decide whether the fields are editable. For example, a
        // maximum of 3 and 1 change used leaves 2, so the fields stay editable. At 0 or below they
        // become read-only and OK is hidden.
        int countChanges = GameSettings.Instance.UserNameMaxChangeCount - GameSettings.Instance.UserNameChangedCount;

        if (countChanges > 0)
        {
            // The localized template receives the remaining count as its {0} argument.
            GameObject.Find("PossibleNameChangesMessage").GetComponent<UnityEngine.UI.Text>().text = string.Format(LanguageManager.Instance.GetTextValue("PossibleNameChanges"), countChanges);
            playerInfoWindow.transform.Find("Window/OK").gameObject.SetActive(true);
            playerInfoWindow.transform.Find("Window/ShopButton").gameObject.SetActive(false);
            playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeInputFieldPlayerName").GetComponent<UnityEngine.UI.InputField>().readOnly = false;
            playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeDropdownCountry").GetComponent<UnityEngine.UI.Dropdown>().enabled = true;
        }
        else
        {
            GameObject.Find("PossibleNameChangesMessage").GetComponent<UnityEngine.UI.Text>().text = LanguageManager.Instance.GetTextValue("NameChangeNotPossible");
            playerInfoWindow.transform.Find("Window/OK").gameObject.SetActive(false);
            playerInfoWindow.transform.Find("Window/ShopButton").gameObject.SetActive(false);
            playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeInputFieldPlayerName").GetComponent<UnityEngine.UI.InputField>().readOnly = true;
            playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeDropdownCountry").GetComponent<UnityEngine.UI.Dropdown>().enabled = false;
        }            

        // The info window animates out while the player window animates in, so the two swap in a
        // single transition.
        infoWindow.GetComponentInChildren<EaseUI>().MoveOut();
        infoWindow.GetComponentInChildren<EaseUI>().RotateOut();
        infoWindow.GetComponentInChildren<EaseUI>().ScaleOut();
        playerInfoWindow.GetComponentInChildren<EaseUI>().MoveIn();
        playerInfoWindow.GetComponentInChildren<EaseUI>().RotateIn();
        playerInfoWindow.GetComponentInChildren<EaseUI>().ScaleIn();
        GameObject.Find("ChangeInputFieldPlayerName").GetComponent<UnityEngine.UI.InputField>().Select();
        GameObject.Find("ChangeInputFieldPlayerName").GetComponent<UnityEngine.UI.InputField>().ActivateInputField();
        // Pre-fills the field with the current name so PlayerNameChange can tell an unchanged
        // submit apart from a real change.
        playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeInputFieldPlayerName").GetComponent<UnityEngine.UI.InputField>().text = GameSettings.Instance.PlayerName;

        Dropdown dropDown = playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeDropdownCountry").GetComponent<Dropdown>();
        List<Country> countries = Countries.GetCountries(true);

        // The options are rebuilt on every open from GetCountries(true). PlayerNameChangeSubmit
        // indexes that same list by the dropdown value.
        dropDown.options.Clear();

        foreach (Country country in countries)
        {
            dropDown.options.Add(new Dropdown.OptionData(country.ToString()));
        }

        // With no stored country, the first entry is selected.
        if (string.IsNullOrEmpty(GameSettings.Instance.PlayerCountry))
        {
            dropDown.value = -1;
            dropDown.value = 0;
        }
        else
        {
            // Looks up the stored three-letter code. If it matches no entry, -1 is assigned.
            int selectedIndex = -1;

            for (int i = 0; i < countries.Count; i++)
            {
                if (countries[i].Alpha3 == GameSettings.Instance.PlayerCountry)
                {
                    selectedIndex = i;

                    break;
                }
            }

            dropDown.value = selectedIndex;
        }
    }

    public void OnClickBackInUserInfo()
    {
        // Returns focus to the info window. The user info panel is only reached from there.
        visibleWindow = WindowType.Info;
        infoWindow.GetComponentInChildren<EaseUI>().MoveIn();
        infoWindow.GetComponentInChildren<EaseUI>().RotateIn();
        infoWindow.GetComponentInChildren<EaseUI>().ScaleIn();
        EventSystem.current.SetSelectedGameObject(infoWindow.transform.Find("Window/PlayerInfoButton").gameObject);
        playerInfoWindow.GetComponentInChildren<EaseUI>().MoveOut();
        playerInfoWindow.GetComponentInChildren<EaseUI>().RotateOut();
        playerInfoWindow.GetComponentInChildren<EaseUI>().ScaleOut();
    }

    public void OnClickShowPrivacyPolicy()
    {
        ShowPrivacyPolicy();
    }

    private void ShowPrivacyPolicy()
    {
        // A German system language gets the German policy page. Every other language gets the
        // English page.
        if (Application.systemLanguage == SystemLanguage.German)
        {
            Application.OpenURL("https://www.quanorel.example/xracer2/PrivacyPolicyDE.html");

            return;
        }

        Application.OpenURL("https://www.quanorel.example/xracer2/PrivacyPolicyEN.html");
    }

    public void OnClickOKDailyRewards()
    {
        StartCoroutine(ClickOKDailyRewards());
    }

    public IEnumerator ClickOKDailyRewards()
    {
        // Shows the start menu after the reward window leaves, which completes the path that
        // LoadUserInfoAsync skipped.
        dailyRewardWindow.GetComponentInChildren<EaseUI>().MoveOut();
        ShowStartmenu();

        yield return new WaitForSeconds(0.5f);

        EventSystem.current.SetSelectedGameObject(startMenu.transform.Find("Window/Start").gameObject);
        ShowNewsWindow();
    }
        
    private void ShowStartmenu(bool animateXRacerImage = true)
    {
        startMenu.SetActive(true);
        startMenu.GetComponentInChildren<EaseUI>().MoveIn();

        // The multiplayer back button passes false because the title image never left the screen
        // on that path.
        if (animateXRacerImage)
        {
            xracerImage.GetComponentInChildren<EaseUI>().MoveIn();
        }

        // Multiplayer is gated by the third level, index 2. While that level is locked, the lock
        // overlay shows, the hall of fame button is hidden again below, and OnClickMultiplayer
        // refuses to open.
        GameObject.Find("StartMultiplayer").transform.Find("Locked").gameObject.SetActive(Level.AvailableLevels[2].IsLocked);
        EventSystem.current.SetSelectedGameObject(startMenu.transform.Find("Window/Start").gameObject);
        visibleWindow = WindowType.Startmenu;
        ShowTopRightButtons();     

        if (!Level.AvailableLevels[2].IsLocked)
        {        
            // Raises the multiplayer-unlock achievement popup when the start menu appears with the
            // third level unlocked.
            showAchievement.Show(AchievementType.UnlockMultiplayer, false);
        }

        if (!adInitialized && !GameSettings.Instance.IsXBox)
        {
            adInitialized = true;
        }        

        ShowMultiplayerGamesNumber();

        // The hall of fame button is shown and its transition triggered first. It is hidden again
        // further down when multiplayer is still locked.
        hallOfFameButton.SetActive(true);
        hallOfFameButton.GetComponent<TransitionalObject>().TriggerTransition();

        // The ranking text, such as "12.", only appears once the player has won at least one
        // multiplayer game.
        if (GameSettings.Instance.MultiplayerGamesWon > 0)
        {
            GameObject.Find("HallOfFamePosition").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}.", GameSettings.Instance.HallOfFamePosition);
        }
        else
        {
            GameObject.Find("HallOfFamePosition").GetComponent<UnityEngine.UI.Text>().text = string.Empty;
        }

        if (Level.AvailableLevels[2].IsLocked)
        {
            GameObject.Find("HallOfFame").SetActive(false);
        }

        if (GameSettings.Instance.IsXBox && GameObject.Find("FacebookButton") != null)
        {
            GameObject.Find("FacebookButton").SetActive(false);
        }               
        
        weeklyChallengeButton.GetComponent<TransitionalObject>().TriggerTransition();
        // An AwardType of 0 hides the weekly challenge button.
        weeklyChallengeButton.SetActive(GameSettings.Instance.WeeklyAward.AwardType != 0);

        if (GameSettings.Instance.WeeklyAward.AwardType != 0)
        {
            // Progress percentage, truncated to an integer. With a goal of 200 and a value of 50,
            // it computes (100 / 200) * 50 = 25 and shows "25 %".
            weeklyChallengeButton.transform.Find("Button/Progress").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0} %", (int)((100d / GameSettings.Instance.WeeklyAward.AwardGoalValue) * GameSettings.Instance.WeeklyAward.UserWeeklyAwardValue));
        }
    }

    private void ShowMultiplayerGamesNumber()
    {
        // A null or empty list hides the badge. Otherwise the main badge shows the total count,
        // completed games included, and the two sub-menu badges split that total by
        // IsGameCompleted.
        if (GameSettings.Instance.MultiPlayerGameList != null && 
            GameSettings.Instance.MultiPlayerGameList.Length > 0)
        {
            openMultiplayerGamesMain.SetActive(true);            
            openMultiplayerGamesMain.transform.Find("OpenMultiplayerGamesText").GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.Instance.MultiPlayerGameList.Length.ToString();
            openMultiplayerGamesMain.GetComponent<EaseUI>().ScaleIn();
            openMultiplayerGamesSubMenu.transform.Find("OpenMultiplayerGamesText").GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.Instance.MultiPlayerGameList.Where(x => !x.IsGameCompleted).Count().ToString();
            completedMultiplayerGamesSubMenu.transform.Find("CompletedMultiplayerGamesText").GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.Instance.MultiPlayerGameList.Where(x => x.IsGameCompleted).Count().ToString();
        }
        else
        {
            openMultiplayerGamesMain.SetActive(false);
        }
    }

    private void HideStartMenu(bool hideTitle)
    {
        StartCoroutine(DoHideStartMenu(hideTitle));
    }

    private IEnumerator DoHideStartMenu(bool hideTitle)
    {
        // The title image leaves only when hideTitle is true. The multiplayer menu keeps it on
        // screen.
        startMenu.GetComponentInChildren<EaseUI>().MoveOut();

        if (hideTitle)
        {
            xracerImage.GetComponentInChildren<EaseUI>().MoveOut();
        }

        hallOfFameButton.GetComponent<TransitionalObject>().TriggerFadeOut();
        weeklyChallengeButton.GetComponent<TransitionalObject>().TriggerFadeOut();
        // Waits one second for both fade-outs to finish before the buttons are deactivated.
        // Deactivating them earlier would cut the fade short.
        yield return new WaitForSeconds(1.0f);
        hallOfFameButton.SetActive(false);
        weeklyChallengeButton.SetActive(false);
    }

    private void ShowTopRightButtons()
    {
        // Each of these calls is guarded by its own shown flag, so calling this twice animates
        // nothing twice.
        ShowSettingsButton();
        ShowMoneyButton();
        ShowInternalAdButton();
        ShowRateButton();
    }

    private void HideTopRightButtons()
    {
        HideSettingsButton();
        HideMoneyButton();
        HideInternalAdButton();
        HideRateButton();
    }

    private void BannerAdError(WSABannerAdType adType, string error)
    {
        Debug.Log("_BANNERADERROR_");
        Debug.Log(error);
    }

    private void ShowNewsWindow()
    {
        // The window only opens when there is at least one message. The counter line is filled
        // only for two or more, as in "2 / 5".
        if (GameSettings.Instance.MessagesOfTheDay != null && GameSettings.Instance.MessagesOfTheDay.Length > 0)
        {
            newsWindow.SetActive(true);

            if (GameSettings.Instance.MessagesOfTheDay.Length > 1)
            {
                newsWindow.transform.Find("Window/NewsCount").GetComponent<Text>().text = string.Format("{0} / {1}", currentNewsIndex + 1, GameSettings.Instance.MessagesOfTheDay.Length);
            }
            else
            {
                newsWindow.transform.Find("Window/NewsCount").GetComponent<Text>().text = string.Empty;
            }

            newsWindow.GetComponentInChildren<EaseUI>().MoveIn();
            newsWindow.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.Instance.MessagesOfTheDay[currentNewsIndex].Message;
            EventSystem.current.SetSelectedGameObject(newsWindow.transform.Find("Window/Button").gameObject);
        }
    }

    public void OnNewsWindowOK()
    {
        // Steps through the messages one OK at a time. With 3 messages the index goes 0, 1, 2, and
        // the third OK closes the window and reselects Start.
        if (currentNewsIndex < GameSettings.Instance.MessagesOfTheDay.Length - 1)
        {
            currentNewsIndex++;
            newsWindow.transform.Find("Window/NewsCount").GetComponent<Text>().text = string.Format("{0} / {1}", currentNewsIndex + 1, GameSettings.Instance.MessagesOfTheDay.Length);
            newsWindow.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.Instance.MessagesOfTheDay[currentNewsIndex].Message;
        }
        else
        {
            newsWindow.SetActive(false);
            EventSystem.current.SetSelectedGameObject(startMenu.transform.Find("Window/Start").gameObject);
        }
    }

    public void OnClickInternalAdButton()
    {
        HideTopRightButtons();
        HideStartMenu(true);
        ShowInternalAdWindow();        
    }

    private void ShowInternalAdWindow()
    {
        // Records the total play time at which the ad was shown and saves it, so the timing
        // persists across sessions.
        GameSettings.Instance.LastTimeInternalAdShown = GameSettings.Instance.TotalTimePlayedInSeconds;
        GameSettings.Instance.Save();
        internalAdWindow.SetActive(true);
        internalAdWindow.GetComponentInChildren<EaseUI>().MoveIn();
    }

    public void OnCloseInternalAd()
    {
        internalAdWindow.GetComponentInChildren<EaseUI>().MoveOut();
        ShowStartmenu();
    }

    public void ShowInternalAd(string gameId)
    {
        // Each known game id opens its store product page. An unknown id does nothing.
        switch (gameId)
        {
            case "splash":
                Application.OpenURL("ms-windows-store://pdp/?ProductId=9PD0R1FH3LVM");
                break;
            case "wurmi":
                Application.OpenURL("ms-windows-store://pdp/?ProductId=9WZDNCRDKLBV");
                break;
        }
    }

    public void OnClickRateButton()
    {
        HideTopRightButtons();
        HideStartMenu(true);
        ShowRateApp();
    }

    private void ShowRateApp()
    {
        rateAppWindow.SetActive(true);
        rateAppWindow.GetComponentInChildren<EaseUI>().MoveIn();
        // Records the play time at which the rate prompt was shown and saves it.
        GameSettings.Instance.LastTimeRateAppShown = GameSettings.Instance.TotalTimePlayedInSeconds;
        EventSystem.current.SetSelectedGameObject(rateAppWindow.transform.Find("Window/ButtonRateNow").gameObject);
        GameSettings.Instance.Save();
    }

    public void OnClickRateAppNow()
    {
        RateAppNow();
    }

    private void RateAppNow()
    {
        rateAppWindow.GetComponentInChildren<EaseUI>().MoveOut();
        // Rating now sets the same flag that Never sets, so the prompt does not get stored as
        // pending.
        GameSettings.Instance.DontRateApp = true;

        GameSettings.Instance.Save();
    }

    public void OnClickRateAppLater()
    {
        rateAppWindow.GetComponentInChildren<EaseUI>().MoveOut();
        ShowStartmenu();
    }

    public void OnClickRateAppNever()
    {
        rateAppWindow.GetComponentInChildren<EaseUI>().MoveOut();
        ShowStartmenu();
        // Saving right away persists the refusal even if the app closes before the next save.
        GameSettings.Instance.DontRateApp = true;
        GameSettings.Instance.Save();
    }

    // Update is called once per frame
    public void Update()
    {
        // While a dialog is open, the keys below and the multiplayer trigger all wait for the
        // dialog to close.
        if (messageBoxShown)
            return;

        // Escape always asks for confirmation through ApplicationExit, and that dialog sets
        // messageBoxShown.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ApplicationExit();
        }

        // Gamepad button 1 acts as "back" for the panel in visibleWindow. Startmenu and
        // WeeklyChallenge have no case, so the button does nothing there.
        if (Input.GetKeyDown(KeyCode.Joystick1Button1))
        {
            switch (visibleWindow)
            {
                case WindowType.Achievements:
                    OnClickMainMenuInAchievements();
                    break;
                case WindowType.Leaderboard:
                    OnClickMainMenuInLeaderboard();
                    break;
                case WindowType.LevelSelect:
                    OnClickMainMenu();
                    break;
                case WindowType.Info:
                    OnClickMainMenuInInfo();
                    break;
                case WindowType.Settings:
                    OnClickMainMenuInSettings();
                    break;
                case WindowType.BuyCoins:
                    OnClickMainMenuInBuyCoins();
                    break;
                case WindowType.Controls:
                    OnCloseHelpControls();
                    break;
                case WindowType.UserInfo:
                    OnClickBackInUserInfo();
                    break;
                case WindowType.MultiplayerMain:
                    OnClickBackInMultiplayer();
                    break;
                case WindowType.MultiplayerNewGame:
                    OnClickBackInMultiplayerNewGame();
                    break;
                case WindowType.MultiplayerNewGameFriendList:
                    OnClickBackInMultiplayerFriendsList();
                    break;
                case WindowType.MultiplayerNewGameSearch:
                    OnClickBackInMultiplayerNewGameSearch();
                    break;
                case WindowType.MultiplayerOpenGames:
                    OnClickBackInMultiplayerOpenGames();
                    break;
                case WindowType.MultiplayerCompletedGames:
                    OnClickBackInMultiplayerCompletedGames();
                    break;
            }
        }

        // The flag is consumed here so another scene's request starts exactly one multiplayer
        // game.
        if (GameStatus.Instance.TriggerMultiplayerStart)
        {
            GameStatus.Instance.TriggerMultiplayerStart = false;

            StartMultiplayerGame(GameStatus.Instance.MultiplayerOpponentId);
        }

        // Expires the special offer in real time. Once the end date has passed, the flag is
        // cleared, the badge hidden, and an open shop refilled so it falls back to normal prices
        // and product ids.
        if (GameSettings.Instance.SpecialOfferExists)
        {
            if (DateTime.Now > GameSettings.Instance.SpecialOfferEndDate)
            {
                GameSettings.Instance.SpecialOfferExists = false;
                imageSpecialOffer.SetActive(false);

                if (visibleWindow == WindowType.BuyCoins)
                {
                    FillIAPWindow();
                }
            }
        }
    }

    public void OnClickMultiplayer()
    {
        // A locked third level shows a dialog instead of the menu.
        if (Level.AvailableLevels[2].IsLocked)
        {
            messageBoxShown = true;
            MessageBox.Show(LanguageManager.Instance.GetTextValue("MultiplayerLockedTitle"), LanguageManager.Instance.GetTextValue("MultiplayerLockedText"), MessageBoxButtons.OK, () => { messageBoxShown = false; });
            
            return;
        }


        HideTopRightButtons();
        
        multiplayerButtons.SetActive(true);

        // The two sub-menu badges appear only when their count is above zero, and each count is
        // recomputed from the cached list.
        if (GameSettings.Instance.MultiPlayerGameList.Where(x => !x.IsGameCompleted).Count() > 0)
        {
            openMultiplayerGamesSubMenu.SetActive(true);
            openMultiplayerGamesSubMenu.transform.Find("OpenMultiplayerGamesText").GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.Instance.MultiPlayerGameList.Where(x => !x.IsGameCompleted).Count().ToString();
            openMultiplayerGamesSubMenu.GetComponent<EaseUI>().ScaleIn();
        }
        else
        {
            openMultiplayerGamesSubMenu.SetActive(false);
        }

        if (GameSettings.Instance.MultiPlayerGameList.Where(x => x.IsGameCompleted).Count() > 0)
        {
            completedMultiplayerGamesSubMenu.SetActive(true);
            completedMultiplayerGamesSubMenu.transform.Find("CompletedMultiplayerGamesText").GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.Instance.MultiPlayerGameList.Where(x => x.IsGameCompleted).Count().ToString();
            completedMultiplayerGamesSubMenu.GetComponent<EaseUI>().ScaleIn();
        }
        else
        {
            completedMultiplayerGamesSubMenu.SetActive(false);
        }

        // Stops running eases before new ones start, so a half-finished animation cannot fight the
        // scale-in below.
        startMenu.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        multiplayerButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();

        HideStartMenu(false);
		// Shows the multiplayer button group. The start menu still moves out, but the title stays
		// because HideStartMenu received false.
		multiplayerButtons.GetComponent<EaseUI>().ScaleIn();
		EventSystem.current.SetSelectedGameObject(GameObject.Find("StartNewMultiplayerGame").GetComponentInChildren<Button>().gameObject);
		visibleWindow = WindowType.MultiplayerMain;
    }

    public void OnClickMultiplayerNewGame()
    {
        // Scales the multiplayer main buttons out and the new-game choices in. Back returns to the
        // main buttons through OnClickBackInMultiplayerNewGame.
        multiplayerButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        multiplayerNewGameButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();

        multiplayerButtons.GetComponent<EaseUI>().ScaleOut();
        multiplayerNewGameButtons.SetActive(true);
        multiplayerNewGameButtons.GetComponent<EaseUI>().ScaleIn();
        visibleWindow = WindowType.MultiplayerNewGame;

        EventSystem.current.SetSelectedGameObject(GameObject.Find("StartNewMultiplayerGameRandom").GetComponentInChildren<Button>().gameObject);
    }

	public void OnClickMultiplayerNewGameFriends()
	{
		multiplayerNewGameButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
		multiplayerFriendsList.GetComponentInChildren<TransitionalObject>().StopAllCoroutines();

		multiplayerNewGameButtons.GetComponent<EaseUI>().ScaleOut();
		multiplayerFriendsList.SetActive(true);
		multiplayerFriendsList.GetComponent<TransitionalObject>().TriggerTransition();
		// The list is fetched fresh on every open. The window is visible before the request
		// starts, so the spinner shows while it waits.
		StartCoroutine(LoadFriendsList());
		visibleWindow = WindowType.MultiplayerNewGameFriendList;
		EventSystem.current.SetSelectedGameObject(multiplayerFriendsList.transform.Find("BackButton").gameObject);
    }

	private IEnumerator LoadFriendsList()
	{
		GameObject friendsListItem = Resources.Load<GameObject>("MainMenu/FriendsListItem");
		GameObject friendList = GameObject.Find("FriendList");
		List<GameObject> children = new List<GameObject>();

	    // Children are copied to a list before they are destroyed, because destroying them while
	    // iterating the transform would change the sequence being walked. DestroyImmediate clears
	    // them at once, before the new rows are added.
	    foreach (Transform child in friendList.transform)
	    {
		    children.Add(child.gameObject);
	    }

	    children.ForEach(child => DestroyImmediate(child));

		multiplayerFriendsList.transform.Find("LoadingAnimation").GetComponent<LoadingAnimation>().BeginAnimation();
		// A GET request with the player id and an escaped hash of it.
		WWW friendListResult = new WWW(string.Format("https://www.quanorel.example/xracer25d/api/Friends?PlayerId={0}&HashValue={1}",
			GameSettings.Instance.PlayerId, WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId))));

		yield return friendListResult;

		// Any request error yields null, which stops the spinner and leaves the list empty.
		FriendsListResult friends = string.IsNullOrEmpty(friendListResult.error) ? JsonUtility.FromJson<FriendsListResult>(friendListResult.text) : null;

		if (friends == null)
		{
			multiplayerFriendsList.transform.Find("LoadingAnimation").GetComponent<LoadingAnimation>().StopAnimation();
			yield break;
		}

		// Each row's click handlers capture that row's entry. A click starts a game against that
		// friend, and the delete button asks for confirmation first.
		foreach (FriendsListEntry item in friends.FriendList)
		{
			var friendsListItemInstance = Instantiate(friendsListItem, friendList.transform, false);

			friendsListItemInstance.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = item.PlayerName;
	        friendsListItemInstance.GetComponent<Button>().onClick.AddListener(() =>
	        {
	            multiplayerFriendsList.SetActive(false);
	            StartMultiplayerGame(item.PlayerId);
	        });

            friendsListItemInstance.transform.Find("DeleteFriend").GetComponent<Button>().onClick.AddListener(() => {
                DeleteFriend(item.PlayerId, item.PlayerName);
            });
        }

        multiplayerFriendsList.transform.Find("LoadingAnimation").GetComponent<LoadingAnimation>().StopAnimation();
        // The "empty list" text shows only when the server returned zero friends.
        multiplayerFriendsList.transform.Find("Scroll View/Viewport/EmptyListText").gameObject.SetActive(friends.FriendList.Length == 0);
        // The back button is passed as both ends of the list's navigation, so a gamepad can move
        // from the rows back to it.
        multiplayerFriendsList.GetComponentInChildren<AutoListScroll>().UpdateNavigation(multiplayerFriendsList.transform.Find("BackButton").gameObject.GetComponent<Button>(), multiplayerFriendsList.transform.Find("BackButton").gameObject.GetComponent<Button>());
    }
        
    private void DeleteFriend(int playerId, string playerName)
    {
        // Button1 is Yes and runs the delete request. Button2 is No and only closes the dialog.
        // Both clear messageBoxShown.
        messageBoxShown = true;    
        var messageBoxInstance = Instantiate(messageBox);
        string description = string.Format(LanguageManager.Instance.GetTextValue("DeleteFriend"), playerName);

        messageBoxInstance.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("DeleteFriendTitle"), description, MessageBoxButtons.YesNo);
        messageBoxInstance.GetComponent<MessageBox>().Button1 = () =>
        {
            StartCoroutine(DoDeleteFriend(playerId));
            messageBoxShown = false;
        };
        messageBoxInstance.GetComponent<MessageBox>().Button2 = () =>
        {            
            messageBoxShown = false;
        };
    }

    private IEnumerator DoDeleteFriend(int friendId)
    {
        string deleteRequest = string.Format("https://www.quanorel.example/xracer25d/api/Friends?playerId={0}&friendId={1}&hashValue={2}",
                  GameSettings.Instance.PlayerId, friendId, WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, friendId)));

        // An HTTP DELETE request to the friends endpoint, carrying a hash of the player and friend
        // ids.
        var deleteFriendWebRequest = UnityWebRequest.Delete(deleteRequest);

        yield return deleteFriendWebRequest.SendWebRequest();

        // Reloads the list whatever the delete returned, so the view always matches the server.
        StartCoroutine(LoadFriendsList());
    }

	public void OnClickMultiplayerNewGameRandom()
    {
        multiplayerNewGameButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();

        multiplayerNewGameButtons.GetComponent<EaseUI>().ScaleOut();
        // -1 means no chosen opponent, which SelectLevel's multiplayer list receives as a random
        // match.
        StartMultiplayerGame(-1);
    }

    public void OnClickMultiplayerNewGameSearch()
    {
        multiplayerNewGameButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        multiplayerNewGameSearch.GetComponentInChildren<EaseUI>().StopAllCoroutines();

        multiplayerNewGameButtons.GetComponent<EaseUI>().ScaleOut();
        multiplayerNewGameSearch.SetActive(true);
        multiplayerNewGameSearch.GetComponent<EaseUI>().ScaleIn();
        // The result panel stays hidden until the first search, which activates it.
        multiplayerNewGameSearch.transform.Find("SearchUserResultPanel").gameObject.SetActive(false);
        EventSystem.current.SetSelectedGameObject(multiplayerNewGameSearch.transform.Find("InputField").gameObject);
        visibleWindow = WindowType.MultiplayerNewGameSearch;
    }

    public void OnClickMultiplayerRevengeStart()
    {
        multiplayerButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        multiplayerOpenGames.GetComponentInChildren<TransitionalObject>().StopAllCoroutines();

        multiplayerButtons.GetComponent<EaseUI>().ScaleOut();
        multiplayerOpenGames.SetActive(true);
        multiplayerOpenGames.GetComponent<TransitionalObject>().TriggerTransition();
        // Fills the list from the cached game list without a request. The list is only as fresh as
        // the last poll.
        FillMultiplayerOpenGamesList();
        visibleWindow = WindowType.MultiplayerOpenGames;
    }

    public void OnClickMultiplayerCompletedGames()
    {
        multiplayerButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        multiplayerCompletedGames.GetComponentInChildren<TransitionalObject>().StopAllCoroutines();

        multiplayerButtons.GetComponent<EaseUI>().ScaleOut();
        multiplayerCompletedGames.SetActive(true);
        multiplayerCompletedGames.GetComponent<TransitionalObject>().TriggerTransition();
        // Unlike the open games, completed games are fetched from the server each time this opens.
        StartCoroutine(FillMultiplayerCompletedGamesList());
        visibleWindow = WindowType.MultiplayerCompletedGames;
        EventSystem.current.SetSelectedGameObject(multiplayerCompletedGames.transform.Find("BackButton").gameObject);
    }

    public void OnMultiplayerSearchEndEdit()
    {
        // End-edit also fires when the field loses focus. Only Enter or keypad Enter actually
        // searches.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            OnClickSearch();
        }
    }

    public void OnClickSearch()
    {
        StartCoroutine(DoSearchPlayer());
    }

    private IEnumerator DoSearchPlayer()
    {
        var inputField = multiplayerNewGameSearch.transform.Find("InputField").GetComponent<InputField>();

        // An empty search string sends no request.
        if (string.IsNullOrEmpty(inputField.text)) yield break;

        multiplayerNewGameSearch.transform.Find("SearchUserResultPanel").gameObject.SetActive(true);

        var nameItemResource = Resources.Load<GameObject>("MainMenu/NameItem");
        var searchResultList = GameObject.Find("SearchResultList");
        // The list's navigation items are reset before the old rows are destroyed, and
        // UpdateNavigation rebuilds them after the new rows are added.
        multiplayerNewGameSearch.GetComponentInChildren<AutoListScroll>().ResetItems();

        List<GameObject> children = new List<GameObject>();

        foreach (Transform child in searchResultList.transform)
        {
            children.Add(child.gameObject);
        }

        children.ForEach(child => DestroyImmediate(child));        

        multiplayerNewGameSearch.transform.Find("SearchUserResultPanel/LoadingAnimation").GetComponent<LoadingAnimation>().BeginAnimation();
        // The search text is URL-escaped so spaces and symbols survive in the query string.
        WWW searchResult = new WWW(string.Format("https://www.quanorel.example/xracer25d/api/UserSearch?UserId={0}&SearchString={1}", GameSettings.Instance.PlayerId, WWW.EscapeURL(inputField.text)));

        yield return searchResult;

        // Any request error yields null, which stops the spinner and keeps the cleared list.
        UserSearchResult playerSearchResult = string.IsNullOrEmpty(searchResult.error) ? JsonUtility.FromJson<UserSearchResult>(searchResult.text) : null;

        if (playerSearchResult == null)
        {
            multiplayerNewGameSearch.transform.Find("SearchUserResultPanel/LoadingAnimation").GetComponent<LoadingAnimation>().StopAnimation();
            yield break;
        }

        foreach (UserSearchResultItem item in playerSearchResult.UserList)
        {
            var nameItemInstance = Instantiate(nameItemResource, searchResultList.transform, false);

            nameItemInstance.transform.Find("Name").GetComponent<Text>().text = item.Name;
            // Clicking a result closes the search window and starts a game against that player's
            // id.
            nameItemInstance.GetComponent<Button>().onClick.AddListener(() =>
            {
                multiplayerNewGameSearch.gameObject.SetActive(false);
                StartMultiplayerGame(item.Id);
            });
        }

        // 1 is the top of a ScrollRect's normalized range, so a new search starts scrolled to the
        // first result.
        multiplayerNewGameSearch.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 1;
        multiplayerNewGameSearch.GetComponentInChildren<AutoListScroll>().UpdateNavigation(inputField, inputField);
        multiplayerNewGameSearch.transform.Find("SearchUserResultPanel/LoadingAnimation").GetComponent<LoadingAnimation>().StopAnimation();
    }

    private void StartMultiplayerGame(int player2Id)
    {
        // A game can also start while the leaderboard is on screen. In that case the leaderboard
        // is moved out first.
        if (visibleWindow == WindowType.Leaderboard)
        {
            leaderboard.GetComponentInChildren<EaseUI>().MoveOut();
            leaderboard.GetComponentInChildren<EaseUI>().ScaleOut();
        }

        // Switches to the level list in its multiplayer form for the given opponent id. The chosen
        // level then reaches SelectLevel, which goes straight to the Level scene.
        visibleWindow = WindowType.LevelSelect;
        selectLevel.GetComponentInChildren<SelectLevel>().MoveIn();
        selectLevel.GetComponent<SelectLevel>().ShowLevelListMultiplayer(player2Id);

        // Stop animation of XRacer image
        xracerImage.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        selectLevel.GetComponentInChildren<EaseUI>().StopAllCoroutines();

        xracerImage.GetComponentInChildren<EaseUI>().MoveOut();
        selectLevel.GetComponentInChildren<EaseUI>().MoveIn();
        selectLevel.GetComponentInChildren<EaseUI>().RotateIn();
        selectLevel.GetComponentInChildren<EaseUI>().ScaleIn();
    }

    private void FillMultiplayerOpenGamesList()
    {
        var multiplayerGameList = GameObject.Find("OpenGamesList");
        var gameListItem = Resources.Load<GameObject>("MainMenu/OpenGameListItem");

        multiplayerOpenGames.GetComponentInChildren<AutoListScroll>().ResetItems();

        List<GameObject> children = new List<GameObject>();

        foreach (Transform child in multiplayerGameList.transform)
        {
            children.Add(child.gameObject);
        }

        children.ForEach(child => DestroyImmediate(child));

        // Only games that are not completed are listed. The relative date uses the LevelStarted
        // value that DoCheckMultiplayerGames computed.
        foreach (MultiPlayerListEntry multiplayerGame in GameSettings.Instance.MultiPlayerGameList.Where(x => !x.IsGameCompleted))
        {
            var multiplayerItem = Instantiate(gameListItem, multiplayerGameList.transform, false);

            multiplayerItem.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = multiplayerGame.Player2Name;
            multiplayerItem.transform.Find("Date").GetComponent<Text>().text = Utilities.GetRelativeDateString(multiplayerGame.LevelStarted);

            // A click resumes that game through the MultiPlayerListEntry overload, which skips
            // level selection.
            multiplayerItem.transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                StartMultiplayerGame(multiplayerGame);
            });
        }

        // The "empty" text is driven by the same open-games filter that built the rows.
        multiplayerOpenGames.transform.Find("Scroll View/Viewport/EmptyListText").gameObject.SetActive(GameSettings.Instance.MultiPlayerGameList.Where(x => !x.IsGameCompleted).Count() == 0);
        multiplayerOpenGames.GetComponentInChildren<AutoListScroll>().UpdateNavigation(multiplayerOpenGames.transform.Find("BackButton").gameObject.GetComponent<Button>(), multiplayerOpenGames.transform.Find("BackButton").gameObject.GetComponent<Button>());
    }

    private IEnumerator FillMultiplayerCompletedGamesList()
    {
        GameObject multiplayerCompletedGameList = GameObject.Find("CompletedGamesList");
        GameObject gameListItem = Resources.Load<GameObject>("MainMenu/CompletedGameListItem");

        multiplayerCompletedGames.GetComponentInChildren<AutoListScroll>().ResetItems();

        List<GameObject> children = new List<GameObject>();

        foreach (Transform child in multiplayerCompletedGameList.transform)
        {
            children.Add(child.gameObject);
        }

        children.ForEach(child => DestroyImmediate(child));

        WWW result = new WWW(string.Format("https://www.quanorel.example/xracer25d/api/MultiplayerGamesCompleted?PlayerId={0}&HashValue={1}",
            GameSettings.Instance.PlayerId, WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId))));

        yield return result;

        // A request error yields null and ends here. The list stays cleared and the empty text is
        // not updated.
        MultiPlayerGamesCompleted completedGames = string.IsNullOrEmpty(result.error) ? JsonUtility.FromJson<MultiPlayerGamesCompleted>(result.text) : null;

        if (completedGames == null)
        {
            yield break;
        }

        foreach (MultiPlayerGamesCompletedEntry multiplayerGame in completedGames.GamesCompletedList)
        {
            var gameListItemInstance = Instantiate(gameListItem, multiplayerCompletedGameList.transform, false);
            
            // LevelIndex is 1-based, so level 3 shows LevelImages[2].
            gameListItemInstance.transform.Find("ImageLevel").GetComponent<Image>().sprite = LevelImages[multiplayerGame.LevelIndex - 1];

            // The "new" badge stays only on games still in the cached multiplayer list. Any other
            // game hides it.
            if (GameSettings.Instance.MultiPlayerGameList.FirstOrDefault(x => x.GameId == multiplayerGame.GameId) == null)
            {
                gameListItemInstance.transform.Find("ImageNew").gameObject.SetActive(false);
            }

            gameListItemInstance.transform.Find("TextLevel").GetComponent<Text>().text = multiplayerGame.LevelIndex.ToString();
            gameListItemInstance.transform.Find("Player1Name").GetComponent<TextMeshProUGUI>().text = multiplayerGame.Player1Name;
            gameListItemInstance.transform.Find("Player2Name").GetComponent<TextMeshProUGUI>().text = multiplayerGame.Player2Name;

            // A winner is bold and a loser is drawn at half opacity. For example, 120 against 90
            // bolds player 1 and dims player 2, while a 100 to 100 tie bolds both.
            if (multiplayerGame.Player1Points >= multiplayerGame.Player2Points)
            {
                gameListItemInstance.transform.Find("Player1Name").GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
            }
            else
            {
                gameListItemInstance.transform.Find("Player1Name").GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1, 0.5f);
            }

            if (multiplayerGame.Player2Points >= multiplayerGame.Player1Points)
            {
                gameListItemInstance.transform.Find("Player2Name").GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Bold;
            }
            else
            {
                gameListItemInstance.transform.Find("Player2Name").GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1, 0.5f);
            }
            
            // The server sends the age in seconds, which is converted to a local timestamp for the
            // relative date text.
            gameListItemInstance.transform.Find("Date").GetComponent<TextMeshProUGUI>().text = Utilities.GetRelativeDateString(DateTime.Now - TimeSpan.FromSeconds(multiplayerGame.SecondsSinceCompleted));

            // A click replays the finished game rather than starting a new one.
            gameListItemInstance.GetComponent<Button>().onClick.AddListener(() =>
            {
                StartMultiplayerGameReplay(multiplayerGame);
            });            
        }

        multiplayerCompletedGames.transform.Find("Scroll View/Viewport/EmptyListText").gameObject.SetActive(completedGames.GamesCompletedList.Length == 0);
        multiplayerCompletedGames.GetComponentInChildren<AutoListScroll>().UpdateNavigation(multiplayerCompletedGames.transform.Find("BackButton").gameObject.GetComponent<Button>(), multiplayerCompletedGames.transform.Find("BackButton").gameObject.GetComponent<Button>());
    }

    private void StartMultiplayerGameReplay(MultiPlayerGamesCompletedEntry multiplayerGame)
    {
        // The replay is opened in the GameOver scene, with the game id and level stored in
        // GameStatus for that scene to read.
        GameStatus.Instance.MultiPlayerGameReplayGameId = multiplayerGame.GameId;
        GameStatus.Instance.CurrentLevelIndex = multiplayerGame.LevelIndex;
        GameStatus.Instance.IsMultiplayerGame = true;

        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("GameOver");
    }

    private void StartMultiplayerGame(MultiPlayerListEntry multiplayerGame)
    {
        // Resuming an open game skips level and car selection. The stored entry and its level go
        // straight to the Level scene, with a fixed car index.
        GameStatus.Instance.IsMultiplayerGame = true;
        GameStatus.Instance.MultiPlayerGame = multiplayerGame;
        GameStatus.Instance.CurrentLevelIndex = multiplayerGame.LevelIndex;
        GameStatus.Instance.CurrentCarIndex = 10;

        NavigateToLevel();
    }

    public void OnClickBackInMultiplayer()
    {
        // The back handlers below stop running eases, bring the parent menu back and restore
        // visibleWindow, so the back button keeps stepping up one level at a time.
        multiplayerButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        // Returns to the start menu without animating the title image, which never left on the
        // multiplayer path.
        ShowStartmenu(false);
        multiplayerButtons.GetComponentInChildren<EaseUI>().ScaleOut();
    }

    public void OnClickBackInMultiplayerOpenGames()
    {
        multiplayerButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        multiplayerOpenGames.GetComponentInChildren<TransitionalObject>().StopAllCoroutines();

        multiplayerButtons.GetComponent<EaseUI>().ScaleIn();
        multiplayerOpenGames.SetActive(false);
        visibleWindow = WindowType.MultiplayerMain;
        EventSystem.current.SetSelectedGameObject(GameObject.Find("StartNewMultiplayerGame").GetComponentInChildren<Button>().gameObject);
    }

    public void OnClickBackInMultiplayerCompletedGames()
    {
        multiplayerButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        multiplayerCompletedGames.GetComponentInChildren<TransitionalObject>().StopAllCoroutines();

        multiplayerButtons.GetComponent<EaseUI>().ScaleIn();
        multiplayerCompletedGames.SetActive(false);
        visibleWindow = WindowType.MultiplayerMain;
        EventSystem.current.SetSelectedGameObject(GameObject.Find("StartNewMultiplayerGame").GetComponentInChildren<Button>().gameObject);
    }

    public void OnClickBackInMultiplayerNewGame()
    {
        multiplayerButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        multiplayerNewGameButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();

        multiplayerButtons.GetComponent<EaseUI>().ScaleIn();
        multiplayerNewGameButtons.GetComponent<EaseUI>().ScaleOut();
        visibleWindow = WindowType.MultiplayerMain;
        EventSystem.current.SetSelectedGameObject(GameObject.Find("StartNewMultiplayerGame").GetComponentInChildren<Button>().gameObject);
    }

    public void OnClickBackInMultiplayerNewGameSearch()
    {
        multiplayerNewGameButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();

        multiplayerNewGameButtons.GetComponent<EaseUI>().ScaleIn();
        multiplayerNewGameSearch.gameObject.SetActive(false);
        visibleWindow = WindowType.MultiplayerNewGame;
        EventSystem.current.SetSelectedGameObject(GameObject.Find("StartNewMultiplayerGameRandom").GetComponentInChildren<Button>().gameObject);
    }

	public void OnClickBackInMultiplayerFriendsList()
	{
		multiplayerNewGameButtons.GetComponentInChildren<EaseUI>().StopAllCoroutines();
		multiplayerFriendsList.GetComponentInChildren<TransitionalObject>().StopAllCoroutines();

		multiplayerNewGameButtons.GetComponent<EaseUI>().ScaleIn();
		multiplayerFriendsList.SetActive(false);
		visibleWindow = WindowType.MultiplayerNewGame;
		EventSystem.current.SetSelectedGameObject(GameObject.Find("StartNewMultiplayerGameRandom").GetComponentInChildren<Button>().gameObject);
	}

	public void OnClickStart()
    {
        // Marks this as a single-player game. SelectLevel uses the flag to route to car selection
        // instead of straight into a level.
        GameStatus.Instance.IsMultiplayerGame = false;

        visibleWindow = WindowType.LevelSelect;
        selectLevel.GetComponentInChildren<SelectLevel>().MoveIn();
        // InitLevelList runs as a coroutine, so the level list fills over the next frames while
        // the window eases in.
        StartCoroutine(selectLevel.GetComponent<SelectLevel>().InitLevelList());

        // Stop animation of XRacer image
        startMenu.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        xracerImage.GetComponentInChildren<EaseUI>().StopAllCoroutines();
        selectLevel.GetComponentInChildren<EaseUI>().StopAllCoroutines();

        HideStartMenu(true);
        selectLevel.GetComponentInChildren<EaseUI>().MoveIn();
        selectLevel.GetComponentInChildren<EaseUI>().RotateIn();
        selectLevel.GetComponentInChildren<EaseUI>().ScaleIn();
    }

    public void OnClickHallOfFame()
    {
        // The hall of fame is a separate scene, reached through the scene fader.
        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("Showroom");
    }

    public void OnClickWeeklyChallenge()
    {
        HideTopRightButtons();

        visibleWindow = WindowType.WeeklyChallenge;

        weeklyChallengeWindow.SetActive(true);
        weeklyChallengeWindow.GetComponentInChildren<EaseUI>().MoveIn();
        weeklyChallengeWindow.GetComponentInChildren<EaseUI>().RotateIn();
        weeklyChallengeWindow.GetComponentInChildren<EaseUI>().ScaleIn();
        HideStartMenu(true);

        // The window is filled from GameSettings.Instance.WeeklyAward each time it opens. The
        // slider runs from 0 to the goal, and "Completed" shows once the user's value reaches the
        // goal.
        weeklyChallengeWindow.transform.Find("WinGold").GetComponent<UnityEngine.UI.Text>().text = GameSettings.Instance.WeeklyAward.AwardPriceGoldValue.ToString("N0");
        weeklyChallengeWindow.transform.Find("WinDiamonds").GetComponent<UnityEngine.UI.Text>().text = GameSettings.Instance.WeeklyAward.AwardPriceDiamondValue.ToString("N0");
        weeklyChallengeWindow.transform.Find("Description").GetComponent<UnityEngine.UI.Text>().text = GameSettings.Instance.WeeklyAward.Text;
        weeklyChallengeWindow.transform.Find("Slider").GetComponent<UnityEngine.UI.Slider>().maxValue = GameSettings.Instance.WeeklyAward.AwardGoalValue;
        weeklyChallengeWindow.transform.Find("Slider").GetComponent<UnityEngine.UI.Slider>().value = GameSettings.Instance.WeeklyAward.UserWeeklyAwardValue;
        // The countdown counts toward the award's end date.
        weeklyChallengeWindow.GetComponentInChildren<Countdown>().EndDateTime = GameSettings.Instance.WeeklyAward.AwardEndDate;
        weeklyChallengeWindow.transform.Find("Progress").GetComponent<UnityEngine.UI.Text>().text = GameSettings.Instance.WeeklyAward.ProgressText;
        weeklyChallengeWindow.transform.Find("Completed").gameObject.SetActive(GameSettings.Instance.WeeklyAward.UserWeeklyAwardValue >= GameSettings.Instance.WeeklyAward.AwardGoalValue);
    }

    public void OnClickLeaderboard()
    {
        StartCoroutine(ShowLeaderboard());
    }

    private IEnumerator ShowLeaderboard()
    {
        // Hides the top-right buttons and the start menu, and eases the leaderboard in.
        HideTopRightButtons();
        visibleWindow = WindowType.Leaderboard;
        leaderboard.SetActive(true);
        HideStartMenu(true);
        leaderboard.GetComponentInChildren<EaseUI>().MoveIn();
        leaderboard.GetComponentInChildren<EaseUI>().RotateIn();
        leaderboard.GetComponentInChildren<EaseUI>().ScaleIn();
        yield return new WaitForSeconds(0.2f);

        ElementSelection elementSelection = leaderboard.GetComponentInChildren<ElementSelection>();
        var levelListLeaderboard = GameObject.Find("LevelListLeaderboard");
        Transform content = levelListLeaderboard.transform.Find("Content");

        // The level strip is built only while its content is empty, so it is created once per
        // scene and reused on later opens.
        if (content.transform.childCount == 0)
        {
            List<ElementSelectionItem> elements = new List<ElementSelectionItem>();

            for (int i = 0; i < Level.AvailableLevels.Length; i++)
            {
                // Hidden and multiplayer-only levels get no leaderboard element.
                if (Level.AvailableLevels[i].IsHidden || Level.AvailableLevels[i].IsMultiplayerLevelOnly)
                {
                    continue;
                }

                elements.Add(new ElementSelectionItem() { ImagePath = "Levels/" + Level.AvailableLevels[i].Name + "Image" });
            }

            // One bonus element is always appended after the regular levels.
            elements.Add(new ElementSelectionItem() { ImagePath = "Levels/Level99Image" });

            elementSelection.elements = elements.ToArray();
            elementSelection.CreateElements();

            int elementSelectionIndex = 0;
            
            // The loop runs one step past the last level so that the final step labels the bonus
            // element. Regular labels use the level's 1-based position in AvailableLevels, so with
            // levels A, B (hidden) and C the elements read "1", "3" and the bonus text.
            for (int i = 0; i <= Level.AvailableLevels.Length; i++)
            {
                if (i < Level.AvailableLevels.Length)
                {
                    if (Level.AvailableLevels[i].IsHidden || Level.AvailableLevels[i].IsMultiplayerLevelOnly)
                    {
                        continue;
                    }

                    content.transform.GetChild(elementSelectionIndex).transform.Find("Text").GetComponent<Text>().text = (i + 1).ToString();
                    elementSelectionIndex++;
                }
                else
                {
                    content.transform.GetChild(elementSelectionIndex).transform.Find("Text").GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("BonusLevel");
                }
            }

            // Sets the date-range label and selects the first element, which loads its scores.
            UpdateLeaderboard();
            OnLeaderboardLevelSelected(0);
        }

        // Gamepad focus starts on the date-range button.
        EventSystem.current.SetSelectedGameObject(leaderboard.transform.Find("Window/ButtonTime").gameObject);
    }

    public void OnLeaderboardSelectTime()
    {
        // Cycles 0, 1, 2, 3 and back to 0.
        if (leaderboardDateRange < 3)
        {
            leaderboardDateRange++;
        }
        else
        {
            leaderboardDateRange = 0;
        }

        UpdateLeaderboard();
    }

    private void UpdateLeaderboard()
    {
        string dateRange = string.Empty;

        switch (leaderboardDateRange)
        {
            case 0:
                dateRange = LanguageManager.Instance.GetTextValue("Overall");
                break;
            case 1:
                dateRange = LanguageManager.Instance.GetTextValue("Month");
                break;
            case 2:
                dateRange = LanguageManager.Instance.GetTextValue("Week");
                break;
            case 3:
                dateRange = LanguageManager.Instance.GetTextValue("Today");
                break;
        }

        // Wraps the range name in arrows, as in "< Week >", to hint that the button cycles.
        leaderboard.transform.Find("Window/ButtonTime/Text").GetComponent<Text>().text = "< " + dateRange + " >";

        GameObject.Find("PlayerList").GetComponent<PlayerScoreList>().DateRange = leaderboardDateRange;
        GameObject.Find("PlayerList").GetComponent<PlayerScoreList>().Refresh();
    }

    public void OnLeaderboardLevelSelected(int level)
    {
        // The element just after the visible levels is the bonus entry, which maps to level 99.
        // Any other element index maps to index plus one, so element 2 queries level 3.
        if (level == Level.VisibleLevelCount)
        {
            GameObject.Find("PlayerList").GetComponent<PlayerScoreList>().Level = 99;
        }
        else
        {
            GameObject.Find("PlayerList").GetComponent<PlayerScoreList>().Level = level + 1;
        }

        GameObject.Find("PlayerList").GetComponent<PlayerScoreList>().DateRange = leaderboardDateRange;
        GameObject.Find("PlayerList").GetComponent<PlayerScoreList>().Refresh();
    }

    public void OnClickStoreLogo()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.Big3Software.Xracer2");
    }

    public void OnClickFacebookButton()
    {
        // An account that is already linked just opens the Facebook page. Otherwise the player
        // chooses between linking an existing Facebook login (Yes) and only opening the page (No).
        if (!string.IsNullOrEmpty(GameSettings.Instance.FacebookId))
        {
            OnClickFacebook();
        }
        else
        {
            messageBoxShown = true;
            var messageBoxInstance = Instantiate(messageBox);

            messageBoxInstance.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("ConnectFacebook"),
                LanguageManager.Instance.GetTextValue("ConnectWithFacebookLogin"), MessageBoxButtons.YesNo);
            messageBoxInstance.GetComponent<MessageBox>().Button1 = () =>
            {
                OnClickFacebookConnectExisting();
                messageBoxShown = false;
            };
            messageBoxInstance.GetComponent<MessageBox>().Button2 = () =>
            {
                OnClickFacebook();
                messageBoxShown = false;
            };
        }
    }

    public void OnClickAchievements()
    {
        visibleWindow = WindowType.Achievements;
        HideTopRightButtons();
        achievements.SetActive(true);
        
        // The list fills as a coroutine while the window eases in.
        StartCoroutine(FillAchievements());
        
        HideStartMenu(true);
        achievements.GetComponentInChildren<EaseUI>().MoveIn();
        achievements.GetComponentInChildren<EaseUI>().RotateIn();
        achievements.GetComponentInChildren<EaseUI>().ScaleIn();

        EventSystem.current.SetSelectedGameObject(achievements.transform.Find("Window/SF Title/GridBack").gameObject);
    }

    private IEnumerator FillAchievements()
    {
        GameObject achievementList = GameObject.Find("AchievementList");
        List<GameObject> children = new List<GameObject>();

        foreach (Transform child in achievementList.transform)
        {
            children.Add(child.gameObject);
        }

        // The old rows are collected first and then destroyed immediately, for the same reason as
        // in the friends list.
        children.ForEach(child => DestroyImmediate(child));

        // Waits briefly before the rows are rebuilt.
        yield return new WaitForSeconds(0.1f);

        foreach (Achievement achievement in GameSettings.Instance.Achievements)
        {
            // The two store-rating achievements are never listed.
            if (achievement.AchievementType == AchievementType.RatedInGooglePlayStore)
            {
                continue;
            }

            if (achievement.AchievementType == AchievementType.RatedInWindowsStore)
            {
                continue;
            }

            GameObject AchievementListItemInstance = Instantiate(achievementListItem, achievementList.transform, false);

            AchievementListItemInstance.transform.Find("LabelTitle").GetComponent<UnityEngine.UI.Text>().text = achievement.GetTitle();

            string achievementDescription = achievement.GetDescription();

            if (achievement.AchievementType == AchievementType.DriveOneHour ||
                achievement.AchievementType == AchievementType.DriveTenHours)
            {
                if (!achievement.Completed)
                {
                    // Unfinished play-time goals show hours and minutes played. For example, 5400
                    // seconds gives 5400 / 3600 = 1 and (5400 / 60) % 60 = 30, which appends "
                    // (01:30)".
                    achievementDescription += string.Format(" ({0:D2}:{1:D2})", GameSettings.Instance.TotalTimePlayedInSeconds / 3600, (GameSettings.Instance.TotalTimePlayedInSeconds / 60) % 60); ;
                }
            }

            if (achievement.AchievementType == AchievementType.Drive10KmTotal ||
                achievement.AchievementType == AchievementType.Drive100KmTotal ||
                achievement.AchievementType == AchievementType.Drive1000KmTotal)
            {
                if (!achievement.Completed)
                {
                    // Distance goals show progress in the player's unit system. Miles use a factor
                    // of 0.62 and are truncated, so 16000 m gives 16 km, then 9.92, then 9 miles.
                    if (GameSettings.Instance.UseMetricSystem)
                    {
                        achievementDescription += string.Format(" ({0} km)", GameSettings.Instance.TotalDistanceInMeter / 1000);
                    }
                    else
                    {
                        achievementDescription += string.Format(" ({0} miles)", (int)((GameSettings.Instance.TotalDistanceInMeter / 1000f) * 0.62f));
                    }
                }
            }

            if (achievement.AchievementType == AchievementType.Upgrade1Time ||
                achievement.AchievementType == AchievementType.Upgrade5Times ||
                achievement.AchievementType == AchievementType.Upgrade10Times ||
                achievement.AchievementType == AchievementType.Upgrade50Times)
            {
                if (!achievement.Completed)
                {
                    achievementDescription += string.Format(" ({0})", UpdateCarManager.GetTotalUpgradeCount());
                }
            }

            if (achievement.AchievementType == AchievementType.Play10MultiplayerGames ||
                achievement.AchievementType == AchievementType.Play100MultiplayerGames)
            {
                if (!achievement.Completed)
                {
                    achievementDescription += string.Format(" ({0})", GameSettings.Instance.MultiplayerGamesPlayed);
                }
            }

            if (achievement.AchievementType == AchievementType.Win10MultiplayerGames ||
                achievement.AchievementType == AchievementType.Win100MultiplayerGames)
            {
                if (!achievement.Completed)
                {
                    achievementDescription += string.Format(" ({0})", GameSettings.Instance.MultiplayerGamesWon);
                }
            }

            // The trophy sprite is looked up by type and state, as "Achievements/<type>-1" when
            // completed and "-0" when not.
            AchievementListItemInstance.transform.Find("ImageTrophy").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(string.Format("Achievements/{0}-{1}", achievement.AchievementType, achievement.Completed ? 1 : 0));
            AchievementListItemInstance.transform.Find("LabelDescription").GetComponent<UnityEngine.UI.Text>().text = achievementDescription;

            // Coin rewards get the coin icon. Every other currency falls to the diamond icon.
            if (achievement.Money.Currency == Currency.Coins)
            {
                AchievementListItemInstance.transform.Find("ImageCoin").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("CoinGold");
            }
            else
            {
                AchievementListItemInstance.transform.Find("ImageCoin").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Diamond");
            }

            AchievementListItemInstance.transform.Find("LabelPoints").GetComponent<UnityEngine.UI.Text>().text = achievement.Money.Value.ToString("N0");

            // Unfinished achievements are drawn at 30% alpha, and their Shadow and Outline effects
            // are removed, so they read as greyed out.
            if (!achievement.Completed)
            {                
                foreach (CanvasRenderer canvasRenderer in AchievementListItemInstance.GetComponentsInChildren<CanvasRenderer>())
                {
                    canvasRenderer.SetAlpha(0.3f);
                }

                foreach (Shadow shadow in AchievementListItemInstance.GetComponentsInChildren<Shadow>())
                {
                    Destroy(shadow);
                }

                foreach (Outline outline in AchievementListItemInstance.GetComponentsInChildren<Outline>())
                {
                    Destroy(outline);
                }
            }
        }

        // Waits before scrolling to the top. A value of 1 is the top of the ScrollRect's
        // normalized range.
        yield return new WaitForSeconds(0.1f);
        achievements.GetComponentInChildren<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition = 1;
        yield return new WaitForEndOfFrame();
    }

    public void OnClickMainMenu()
    {
        // Clicks are ignored while the level list is still moving, so a quick double click cannot
        // start a second transition.
        if (selectLevel.GetComponentInChildren<EaseUI>().IsMoving())
        {
            return;
        }

        HideMoneyButton();
        HideRateButton();
        ShowStartmenu();
        // SelectLevel.MoveOut is a coroutine, so it is started here rather than called.
        StartCoroutine(selectLevel.GetComponentInChildren<SelectLevel>().MoveOut());
    }

    public void OnClickMainMenuInWeeklyChallenge()
    {
        if (weeklyChallengeWindow.GetComponentInChildren<EaseUI>().IsMoving())
        {
            return;
        }

        ShowStartmenu();

        weeklyChallengeWindow.GetComponentInChildren<EaseUI>().MoveOut();
        weeklyChallengeWindow.GetComponentInChildren<EaseUI>().RotateOut();
        weeklyChallengeWindow.GetComponentInChildren<EaseUI>().ScaleOut();                
    }

    public void OnClickMainMenuInLeaderboard()
    {
        StartCoroutine(OnClickMainMenuInLeaderboardImpl());
    }

    private IEnumerator OnClickMainMenuInLeaderboardImpl()
    {
        if (leaderboard.GetComponentInChildren<EaseUI>().IsMoving())
        {
            yield break;
        }

        ShowStartmenu();
        leaderboard.GetComponentInChildren<EaseUI>().MoveOut();
        leaderboard.GetComponentInChildren<EaseUI>().RotateOut();
        leaderboard.GetComponentInChildren<EaseUI>().ScaleOut();
        // Waits in real time so the leaderboard finishes leaving before it is deactivated,
        // whatever the time scale.
        yield return new WaitForSecondsRealtime(0.5f);
        leaderboard.SetActive(false);

        startMenu.transform.Find("SettingsPanel").GetComponent<EaseUI>().MoveIn();
    }

    public void OnClickMainMenuInAchievements()
    {
        if (achievements.GetComponentInChildren<EaseUI>().IsMoving())
        {
            return;
        }

        ShowStartmenu();
        achievements.GetComponentInChildren<EaseUI>().MoveOut();
        achievements.GetComponentInChildren<EaseUI>().RotateOut();
        achievements.GetComponentInChildren<EaseUI>().ScaleOut();

        startMenu.transform.Find("SettingsPanel").GetComponent<EaseUI>().MoveIn();
        startMenu.transform.Find("BuyCoinsPanel").GetComponent<EaseUI>().MoveIn();
    }
        
    public void ShowControls()
    {
        visibleWindow = WindowType.Controls;

        helpControls.SetActive(true);
        // The help window is refreshed each time it opens, so it reflects the current control
        // settings.
        helpControls.GetComponent<HelpControls>().UpdateWindow(false);
        helpControls.GetComponent<ShowGameControls>().UpdateControls();

        EventSystem.current.SetSelectedGameObject(helpControls.GetComponentInChildren<Button>().gameObject);
    }

    public void ShowIAPWindow()
    {
        // Before the store has initialized, an error dialog shows instead of the shop. Its OK
        // returns to the start menu unless the start menu is already showing.
        if (storeController == null)
        {
            messageBoxShown = true;
            MessageBox.Show(LanguageManager.Instance.GetTextValue("Error"), LanguageManager.Instance.GetTextValue("ErrorConnectingAppStore"), MessageBoxButtons.OK, () =>
            {
                if (visibleWindow != WindowType.Startmenu)
                {
                    ShowStartmenu();
                }

                messageBoxShown = false;
            });

            return;
        }

        HideTopRightButtons();

        // The panel being replaced is read from visibleWindow before the field is overwritten.
        if (visibleWindow == WindowType.Startmenu)
        {
            HideStartMenu(true);
        }

        if (visibleWindow == WindowType.LevelSelect)
        {
            // Remove level select window from screen
            selectLevel.GetComponentInChildren<EaseUI>().MoveOut();            
        }

        visibleWindow = WindowType.BuyCoins;
        iapWindow.SetActive(true);
        // Old listeners are removed first, so repeated opens do not stack extra calls on the back
        // button.
        iapWindow.transform.Find("Window/SF Title/GridBack").GetComponent<Button>().onClick.RemoveAllListeners();
        iapWindow.transform.Find("Window/SF Title/GridBack").GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClickMainMenuInBuyCoins(); 
            });

        iapWindow.GetComponentInChildren<EaseUI>().MoveIn();
        iapWindow.GetComponentInChildren<EaseUI>().RotateIn();        
        iapWindow.GetComponentInChildren<EaseUI>().ScaleIn();

        FillIAPWindow();

        // Gamepad focus starts on the first item in the coin list.
        EventSystem.current.SetSelectedGameObject(iapWindow.transform.Find("Window/BuyCoinsList/BuyCoinsListItem/Button").gameObject);
    }

    private void FillIAPWindow()
    {
        GameObject specialOfferTitle = iapWindow.transform.Find("Window/SpecialOfferTitle").gameObject;

        // A running special offer shows the offer title, with a countdown to the offer's end date.
        if (GameSettings.Instance.SpecialOfferExists)
        {
            specialOfferTitle.SetActive(true);
            specialOfferTitle.transform.Find("Text2").GetComponent<Countdown>().EndDateTime = GameSettings.Instance.SpecialOfferEndDate;
            specialOfferTitle.transform.Find("Text2").GetComponent<Countdown>().Level = 1;
        }
        else
        {
            specialOfferTitle.SetActive(false);
        }

        var buyCoinsList = GameObject.Find("BuyCoinsList");

        // The number of UI rows decides how many items are filled, and row i always shows
        // IAP.Items[i].
        for (int i = 0; i < buyCoinsList.transform.childCount; i++)
        {
            var iapItem = IAP.Items[i];
            var item = buyCoinsList.transform.GetChild(i);
            
            item.transform.Find("Button/PanelCoins/TextValue").GetComponent<Text>().text = iapItem.Coins.ToString("N0");

            // The diamond amount is written only for packs that include diamonds.
            if (iapItem.Diamonds > 0)
            {
                item.transform.Find("Button/PanelDiamonds/TextValue").GetComponent<Text>().text = iapItem.Diamonds.ToString("N0");
            }

            item.transform.Find("Button/ImageCoin").GetComponent<Image>().sprite = Resources.Load<Sprite>(iapItem.Image);

            // The first three packs show no extra label. From the fourth pack on, the label adds
            // the supermagnet bonus.
            if (i < 3)
            {
                item.transform.Find("Button/Label2").GetComponent<Text>().text = string.Empty;
            }
            else
            {
                item.transform.Find("Button/Label2").GetComponent<Text>().text = "+ Supermagnet";
            }
            
            // A special price is shown only while an offer runs and differs from the normal price.
            // When OnInitialized found no special product, both prices are equal and only the
            // normal one appears.
            if (GameSettings.Instance.SpecialOfferExists && iapItem.NormalPrice != iapItem.SpecialOfferPrice)
            {
                item.transform.Find("Button/LabelPrice").GetComponent<Text>().text = iapItem.NormalPrice;
                item.transform.Find("Button/LabelPriceSpecial").GetComponent<Text>().text = iapItem.SpecialOfferPrice;
            }
            else
            {
                item.transform.Find("Button/LabelPrice").GetComponent<Text>().text = iapItem.NormalPrice;
                item.transform.Find("Button/LabelPriceSpecial").gameObject.SetActive(false);
                item.transform.Find("Button/LabelPrice/ImagePriceStrikedOut").gameObject.SetActive(false);
            }

            //Quick hack to update all items, button event is not reassigned on update
            item.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
            // The closure captures this iteration's iapItem, so each button buys its own pack.
            item.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                OnBuyCoins(iapItem);
            });
        }

    }

    private void OnBuyCoins(IAPItem iapItem)
    {
        messageBoxShown = true;
        GameObject messageBoxInstance = Instantiate(messageBoxShop);
     
        messageBoxInstance.GetComponent<MessageBoxShop>().Show(iapItem);        
        messageBoxInstance.GetComponent<MessageBoxShop>().Button1 = () =>
        {
            messageBoxShown = false;
            // During an offer the purchase uses the special product id that OnInitialized filled
            // from the matching "_special1" product. Otherwise it uses the normal id.
            if (GameSettings.Instance.SpecialOfferExists)
            {
                storeController.InitiatePurchase(iapItem.IdSpecial);
            }
            else
            {
                storeController.InitiatePurchase(iapItem.Id);
            }
        };
        messageBoxInstance.GetComponent<MessageBoxShop>().Button2 = () => { messageBoxShown = false; };
    }

    private void InitIAP()
    {
        // The controller is static, so a reloaded scene does not initialize purchasing again.
        if (storeController != null)
        {
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Twelve consumable products: six base packs and six "_special1" variants. OnInitialized
        // pairs each variant with its base by removing that suffix.
        ProductDefinition[] products = new ProductDefinition[] {
            new ProductDefinition("coins1", "coins1", ProductType.Consumable),
            new ProductDefinition("coins2", "coins2", ProductType.Consumable),
            new ProductDefinition("coins3", "coins3", ProductType.Consumable),
            new ProductDefinition("coins4", "coins4", ProductType.Consumable),
            new ProductDefinition("coins5", "coins5", ProductType.Consumable),
            new ProductDefinition("coins6", "coins6", ProductType.Consumable),

            new ProductDefinition("coins1_special1", "coins1_special1", ProductType.Consumable),
            new ProductDefinition("coins2_special1", "coins2_special1", ProductType.Consumable),
            new ProductDefinition("coins3_special1", "coins3_special1", ProductType.Consumable),
            new ProductDefinition("coins4_special1", "coins4_special1", ProductType.Consumable),
            new ProductDefinition("coins5_special1", "coins5_special1", ProductType.Consumable),
            new ProductDefinition("coins6_special1", "coins6_special1", ProductType.Consumable),
        };

        builder.AddProducts(products);

        // Initialization is asynchronous and ends in either OnInitialized or OnInitializeFailed,
        // both in this class.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnClickFacebookLogin()
    {
        // Facebook is initialized on first use. The login starts at once when it is already
        // initialized, or from the init callback otherwise.
        if (FB.IsInitialized)
        {
            InitCallback();
        }
        else
        {
            FB.Init(InitCallback);
        }
    }

    public void OnClickFacebookConnectExisting()
    {
        if (FB.IsInitialized)
        {
            InitCallbackExisting();
        }
        else
        {
            FB.Init(InitCallbackExisting);
        }
    }

    public void OnHideFacebookDialog()
    {
    }

    private void InitCallbackExisting()
    {
        // Only the public profile is requested. The user id from the access token is all the
        // existing-account check needs.
        var perms = new List<string>() { "public_profile" };

        FB.LogInWithReadPermissions(perms, LoginCallbackExisting);
    }

    private void InitCallback()
    {
        var perms = new List<string>() { "public_profile" };

        FB.LogInWithReadPermissions(perms, LoginCallback);
    }

    private void LoginCallbackExisting(ILoginResult result)
    {
        // An error is shown in a dialog. A login with no access token, such as a cancelled one,
        // silently does nothing.
        if (result.Error != null)
        {
            ShowFacebookError(result.Error);
        }
        else
        {
            if (result.AccessToken != null)
            {
                // Links through the Facebook user id from the token, which
                // CheckExistingFacebookUser looks up on the server.
                StartCoroutine(CheckExistingFacebookUser(result.AccessToken.UserId));
            }
        }
    }

    private IEnumerator CheckExistingFacebookUser(string facebookUserId)
    {
        WWW result = new WWW(string.Format("https://www.quanorel.example/xracer25d/api/FacebookConnect?FacebookId={0}&HashValue={1}",
            facebookUserId, WWW.EscapeURL(HashCommonFunctions.ComputeHash(facebookUserId))));

        yield return result;

        // The Facebook id is stored before the decision. FacebookConnectBackButton clears it again
        // if the player backs out of the comparison window.
        facebookExistingUserInfo = JsonUtility.FromJson<FacebookExistingUserInfo>(result.text);
        GameSettings.Instance.FacebookId = facebookUserId;

        // No server profile for this Facebook id: the local profile's guid is linked to it
        // directly.
        if (string.IsNullOrEmpty(facebookExistingUserInfo.PlayerGuid))
        {
			WWWForm form = new WWWForm();

			form.AddField("UserGuid", GameSettings.Instance.PlayerGuid);
			form.AddField("FacebookId", GameSettings.Instance.FacebookId);
			form.AddField("HashValue",
				HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerGuid, GameSettings.Instance.FacebookId));

			var data2connect = new WWW("https://www.quanorel.example/xracer25d/api/FacebookConnect", form);

			yield return data2connect;

			facebookButton.transform.Find("Connected").gameObject.SetActive(true);
        }
        else
        {
            // A server profile already exists, so its coins, diamonds, levels and cars are shown
            // next to the local counts. FacebookConnectLocal and FacebookConnectServer then let
            // the player choose which profile to keep.
            facebookConnectWindow.SetActive(true);
            facebookConnectWindow.transform.Find("Window/ServerUser/Coins/CurrentMoney").GetComponent<Text>().text = facebookExistingUserInfo.Coins.ToString("N0");
            facebookConnectWindow.transform.Find("Window/ServerUser/Diamonds/CurrentMoney").GetComponent<Text>().text = facebookExistingUserInfo.Diamonds.ToString("N0");
            facebookConnectWindow.transform.Find("Window/ServerUser/Levels/CurrentValue").GetComponent<Text>().text = facebookExistingUserInfo.LevelCount.ToString("N0");
            facebookConnectWindow.transform.Find("Window/ServerUser/Cars/CurrentValue").GetComponent<Text>().text = facebookExistingUserInfo.CarCount.ToString("N0");

            // The local counts are the unlocked cars and levels on this device.
            int totalCarCount = Car.AvailableCars.Count(x => !x.IsLocked);
            int totalLevelCount = Level.AvailableLevels.Count(x => !x.IsLocked);

            facebookConnectWindow.transform.Find("Window/LocalUser/Levels/CurrentValue").GetComponent<Text>().text = totalLevelCount.ToString("N0");
            facebookConnectWindow.transform.Find("Window/LocalUser/Cars/CurrentValue").GetComponent<Text>().text = totalCarCount.ToString("N0");
        }
    }

    public void FacebookConnectBackButton()
    {
        // Backing out clears the Facebook id that CheckExistingFacebookUser stored, leaving the
        // account unlinked.
        GameSettings.Instance.FacebookId = string.Empty;

        facebookConnectWindow.SetActive(false);
    }

    public void FacebookConnectLocal()
    {
        messageBoxShown = true;

        var messageBoxInstance = Instantiate(messageBox);
        
        messageBoxInstance.GetComponent<MessageBox>().FontSizeDescription = 45;
        messageBoxInstance.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("LocalProfile"), LanguageManager.Instance.GetTextValue("UseLocalProfile"));
        // Button1 confirms and links the local profile's guid to the stored Facebook id. Button2
        // only closes the dialog.
        messageBoxInstance.GetComponent<MessageBox>().Button1 = () =>
        {
            messageBoxShown = false;
            StartCoroutine(DoFacebookConnectLocal(GameSettings.Instance.PlayerGuid));
        };
        messageBoxInstance.GetComponent<MessageBox>().Button2 = () =>
        {
            messageBoxShown = false;
        };
    }

    public void FacebookConnectServer()
    {
        messageBoxShown = true;

        var messageBoxInstance = Instantiate(messageBox);

        messageBoxInstance.GetComponent<MessageBox>().FontSizeDescription = 45;
        messageBoxInstance.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("ServerProfile"), LanguageManager.Instance.GetTextValue("UseServerProfile"));
        // Button1 confirms and switches to the server profile. Button2 only closes the dialog.
        messageBoxInstance.GetComponent<MessageBox>().Button1 = () =>
        {
            messageBoxShown = false;            
			StartCoroutine(DoFacebookConnectServer());
        };
        messageBoxInstance.GetComponent<MessageBox>().Button2 = () =>
        {
            messageBoxShown = false;
        };
    }

	private IEnumerator DoFacebookConnectServer()
	{
		// Adopts the server profile's id and guid and saves them before the profile is reloaded,
		// so the reload reads the new identity.
		GameSettings.Instance.PlayerId = facebookExistingUserInfo.PlayerId;
		GameSettings.Instance.PlayerGuid = facebookExistingUserInfo.PlayerGuid;

		GameSettings.Instance.Save();
		yield return GameSettings.Instance.LoadUserInfoAsync();
		facebookConnectWindow.SetActive(false);

        playerInfoWindow.transform.Find("Window/PanelFacebook/Connect").gameObject.SetActive(false);
        playerInfoWindow.transform.Find("Window/PanelFacebook/Connected").gameObject.SetActive(true);

        facebookButton.transform.Find("Connected").gameObject.SetActive(true);
    }

	private IEnumerator DoFacebookConnectLocal(string playerGuid)
	{
		WWWForm form = new WWWForm();

		// Posts the guid, the Facebook id and a hash of both to link them. The window closes after
		// the request completes, whatever the response.
		form.AddField("UserGuid", playerGuid);
		form.AddField("FacebookId", GameSettings.Instance.FacebookId);
		form.AddField("HashValue", HashCommonFunctions.ComputeHash(playerGuid, GameSettings.Instance.FacebookId));

		var data2connect = new WWW("https://www.quanorel.example/xracer25d/api/FacebookConnect", form);

		yield return data2connect;

		facebookConnectWindow.SetActive(false);

        playerInfoWindow.transform.Find("Window/PanelFacebook/Connect").gameObject.SetActive(false);
        playerInfoWindow.transform.Find("Window/PanelFacebook/Connected").gameObject.SetActive(true);
        facebookButton.transform.Find("Connected").gameObject.SetActive(true);
    }

    private void LoginCallback(ILoginResult result)
    {
        if (result.Error != null)
        {
            ShowFacebookError(result.Error);
        }
        else
        {
            if (result.AccessToken != null)
            {
                // The Facebook id is stored right away. A Graph API call then fetches the display
                // name for ConnectToFacebook.
                GameSettings.Instance.FacebookId = result.AccessToken.UserId;

                Facebook.Unity.FB.API("me?fields=name", HttpMethod.GET, NameCallback);
            }
        }
    }

    private void ShowFacebookError(string error)
    {
        messageBoxShown = true;
        GameObject messageBoxInstance = Instantiate(messageBox);
        messageBoxInstance.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("Error"), error, MessageBoxButtons.OK);        
        messageBoxInstance.GetComponent<MessageBox>().Button1 = () => { messageBoxShown = false; };        
    }

    private void NameCallback(IGraphResult result)
    {
        // Reads "name" from the Graph result and hands it, with the stored id, to
        // ConnectToFacebook.
        StartCoroutine(ConnectToFacebook(GameSettings.Instance.FacebookId, (string)result.ResultDictionary["name"]));
    }

    private void FacebookResult(WSAFacebookLoginResult result)
    {
        if (result.Success)
        {
            // The WSANative login path. On success it fetches the user's id and name and then
            // continues like the Facebook SDK path.
            WSANativeFacebook.GetUserDetails(response =>
            {
                if (response.Success)
                {
                    StartCoroutine(ConnectToFacebook(response.Data.id, response.Data.name));
                }
            });
        }
    }

    private void FacebookResultExisting(WSAFacebookLoginResult result)
    {
        if (result.Success)
        {
            // The WSANative counterpart of LoginCallbackExisting. It continues with the
            // existing-account check.
            WSANativeFacebook.GetUserDetails(response =>
            {
                if (response.Success)
                {
                    StartCoroutine(CheckExistingFacebookUser(response.Data.id));
                }
            });
        }
    }

    private IEnumerator ConnectToFacebook(string id, string name)
    {
        // The target name field defaults to the first-run name window. When the user info window
        // is showing, its own field is used instead.
        InputField inputFieldPlayerName = null;

        if (GameObject.Find("InputFieldPlayerName") != null)
        {
            inputFieldPlayerName = GameObject.Find("InputFieldPlayerName").GetComponent<InputField>();
        }

        if (GameObject.Find("ChangeInputFieldPlayerName") != null && visibleWindow == WindowType.UserInfo)
        {
            inputFieldPlayerName = GameObject.Find("ChangeInputFieldPlayerName").GetComponent<InputField>();
        }

        Dropdown dropDown = null;

        if (playerNameWindow.transform.Find("Window/PanelManual/DropdownCountry") != null)
        {
            dropDown = playerNameWindow.transform.Find("Window/PanelManual/DropdownCountry").GetComponent<Dropdown>();
        }

        if (GameObject.Find("ChangeDropdownCountry") != null && visibleWindow == WindowType.UserInfo)
        {
            dropDown = GameObject.Find("ChangeDropdownCountry").GetComponent<Dropdown>();
        }

        // Fills the chosen field with the Facebook display name.
        inputFieldPlayerName.text = name;

        // Marks the Facebook panel as connected in whichever window is currently showing.
        if (visibleWindow == WindowType.UserInfo)
        {
            playerInfoWindow.transform.Find("Window/PanelFacebook/Connect").gameObject.SetActive(false);
            playerInfoWindow.transform.Find("Window/PanelFacebook/Connected").gameObject.SetActive(true);
        }
        else
        {
            playerNameWindow.transform.Find("Window/PanelFacebook/Connect").gameObject.SetActive(false);
            playerNameWindow.transform.Find("Window/PanelFacebook/Connected").gameObject.SetActive(true);
        }

        GameSettings.Instance.FacebookId = id;
        WWWForm form = new WWWForm();

        form.AddField("facebookId", GameSettings.Instance.FacebookId);
        form.AddField("hashValue", HashCommonFunctions.ComputeHash(GameSettings.Instance.FacebookId));

        // Posts the Facebook id and its hash to learn whether a profile is already tied to it.
        WWW result = new WWW("https://www.quanorel.example/xracer25d/api/Facebook", form);

        yield return result;

        FacebookUserInfo facebookUserInfo = JsonUtility.FromJson<FacebookUserInfo>(result.text);

        // A PlayerId above zero means a profile exists. Its id and guid replace the local ones,
        // and the start-up load runs again. Otherwise the player stays in the current window.
        if (facebookUserInfo.PlayerId > 0)
        {
            GameSettings.Instance.PlayerId = facebookUserInfo.PlayerId;
            GameSettings.Instance.PlayerGuid = facebookUserInfo.PlayerGuid;
            GameSettings.Instance.Save();
            playerNameWindow.SetActive(false);
            StartCoroutine(LoadUserInfoAsync(false, true));
        }
    }

    public void OnClickFacebook()
    {
        Application.OpenURL("https://www.facebook.com/Big3Software/");
        // Opening the Facebook page raises the Facebook achievement popup.
        showAchievement.Show(AchievementType.Facebook, false);
	}

	public void OnClickMainMenuInBuyCoins()
    {
        if (visibleWindow == WindowType.LevelSelect)
        {
            visibleWindow = WindowType.LevelSelect;
            selectLevel.GetComponentInChildren<SelectLevel>().MoveIn();            
        }
        else
        {            
            ShowStartmenu();
        }

        // Shows the top-right buttons again and eases the shop out.
        ShowTopRightButtons();

        iapWindow.GetComponentInChildren<EaseUI>().MoveOut();
        iapWindow.GetComponentInChildren<EaseUI>().RotateOut();
        iapWindow.GetComponentInChildren<EaseUI>().ScaleOut();
    }

    public void OnClickMainMenuInSettings()
    {
        ShowStartmenu();
        EventSystem.current.SetSelectedGameObject(startMenu.transform.Find("Window/Start").gameObject);
        xracerImage.GetComponentInChildren<EaseUI>().MoveIn();
        // Disables the Settings component again, matching the state set in Start, before the
        // window animates out.
        settingsWindow.GetComponentInChildren<Settings>().enabled = false;
        settingsWindow.GetComponentInChildren<EaseUI>().MoveOut();
        settingsWindow.GetComponentInChildren<EaseUI>().RotateOut();
        settingsWindow.GetComponentInChildren<EaseUI>().ScaleOut();
    }

    public void OnClickMainMenuInInfo()
    {
        ShowStartmenu();
        EventSystem.current.SetSelectedGameObject(startMenu.transform.Find("Window/Start").gameObject);
        xracerImage.GetComponentInChildren<EaseUI>().MoveIn();
        infoWindow.GetComponentInChildren<EaseUI>().MoveOut();
        infoWindow.GetComponentInChildren<EaseUI>().RotateOut();
        infoWindow.GetComponentInChildren<EaseUI>().ScaleOut();
    }

    public void SelectLevel(int levelIndex)
    {
        // A second click while a dialog or scene change is pending is ignored.
        if (levelSelected)
        {
            return;
        }

        levelSelected = true;
        
        // levelIndex is 1-based, so the level itself is AvailableLevels[levelIndex - 1].
        if (Level.AvailableLevels[levelIndex - 1].IsLocked)
        {
            if (Level.AvailableLevels[levelIndex - 1].Price.Currency == Currency.Stars)
            {
                messageBoxShown = true;
                // Star-priced levels say how many stars are still missing. With a price of 30 and
                // 22 stars earned, the message gets 8 and 30.
                int sumOfStarsReached = Level.AvailableLevels.Sum(x => x.StarsReached);
                GameObject messageBoxInstance = Instantiate(messageBox);
                string text = string.Format(string.Format(LanguageManager.Instance.GetTextValue("LevelLockedTextStars"), Level.AvailableLevels[levelIndex - 1].Price.Value - sumOfStarsReached, Level.AvailableLevels[levelIndex - 1].Price.Value));
                messageBoxInstance.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("LevelLocked"), text, MessageBoxButtons.OK);
                messageBoxInstance.GetComponent<MessageBox>().Button1 = () =>
                {
                    levelSelected = false;
                    messageBoxShown = false;
                };
            }
            else if (Level.AvailableLevels[levelIndex - 1].Price.Currency == Currency.Treasures)
            {
                messageBoxShown = true;
                // Treasure-priced levels count the levels whose chest has been collected and
                // report the shortfall against the price.
                int sumOfTreasures = Level.AvailableLevels.Count(x => x.ChestCollected);
                GameObject messageBoxInstance = Instantiate(messageBox);                
                string text = string.Format(string.Format(LanguageManager.Instance.GetTextValue("LevelLockedTextTreasures"), Level.AvailableLevels[levelIndex - 1].Price.Value - sumOfTreasures, Level.AvailableLevels[levelIndex - 1].Price.Value));
                messageBoxInstance.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("LevelLocked"), text, MessageBoxButtons.OK);
                messageBoxInstance.GetComponent<MessageBox>().Button1 = () =>
                {
                    levelSelected = false;
                    messageBoxShown = false;
                };
            }
            else if (Level.AvailableLevels[levelIndex - 1].Price.Currency == Currency.MultiplayerGames)
            {
                messageBoxShown = true;
                GameObject messageBoxInstance = Instantiate(messageBox);
                // Levels priced in multiplayer games report how many more games must be played.
                string text = string.Format(string.Format(LanguageManager.Instance.GetTextValue("LevelLockedTextMultiplayerGames"), Level.AvailableLevels[levelIndex - 1].Price.Value - GameSettings.Instance.MultiplayerGamesPlayed, Level.AvailableLevels[levelIndex - 1].Price.Value));
                messageBoxInstance.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("LevelLocked"), text, MessageBoxButtons.OK);
                messageBoxInstance.GetComponent<MessageBox>().Button1 = () =>
                {
                    levelSelected = false;
                    messageBoxShown = false;
                };
            }
            else if (Level.AvailableLevels[levelIndex - 2].StarsReached > 0)
            {
                messageBoxShown = true;
                GameObject buySomethingInstance = Instantiate(buySomething);
                buySomethingInstance.GetComponent<UnlockElement>().SetInformation(UnlockElementType.Level, Level.AvailableLevels[levelIndex - 1].Price);
                buySomethingInstance.GetComponent<UnlockElement>().BuySuccessFul = () =>
                {
                    StartCoroutine(BuyLevel(levelIndex));
                };
                buySomethingInstance.GetComponent<UnlockElement>().Closed = () =>
                {
                    levelSelected = false;
                    messageBoxShown = false;
                };
            }
            else
            {
                // Otherwise the message names the previous level, as the one to finish first.
                messageBoxShown = true;
                GameObject messageBoxInstance = Instantiate(messageBox);
                messageBoxInstance.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("LevelLocked"), string.Format(LanguageManager.Instance.GetTextValue("LevelLockedText"), levelIndex - 1), MessageBoxButtons.OK);
                messageBoxInstance.GetComponent<MessageBox>().Button1 = () =>
                {
                    levelSelected = false;
                    messageBoxShown = false;
                };
            }
            
            return;
        }

        // Stores the 1-based index for the next scene. LastLevelSelected keeps the 0-based form,
        // and only for single-player games.
        GameStatus.Instance.CurrentLevelIndex = levelIndex;

        if (!GameStatus.Instance.IsMultiplayerGame)
        {
            GameSettings.Instance.LastLevelSelected = GameStatus.Instance.CurrentLevelIndex - 1;
        }

        GameSettings.Instance.Save();

        // Multiplayer goes straight into the level. Single player goes to car selection first.
        if (GameStatus.Instance.IsMultiplayerGame)
        {
            NavigateToLevel();
        }
        else
        {
            NavigateToSelectCar();
        }
    }

    private void NavigateToLevel()
    {
        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("Level");
    }

    private void NavigateToSelectCar()
    {
        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("SelectCar");
    }

    private IEnumerator BuyLevel(int levelIndex)
    {
        WWWForm form = new WWWForm();

        form.AddField("userid", GameSettings.Instance.PlayerId);
        form.AddField("levelindex", levelIndex);
        form.AddField("HashValue", HashCommonFunctions.ComputeHash(
            GameSettings.Instance.PlayerId,
            levelIndex));

        WWW leaderboardData = new WWW("https://www.quanorel.example/xracer25d/api/UserLevel", form);

        yield return leaderboardData;

        // A body of exactly "0" means the purchase succeeded. The profile then reloads with
        // updateGui true, so the stars in the level list are redrawn without showing the start
        // menu.
        if (leaderboardData.text == "0")
        {
            StartCoroutine(LoadUserInfoAsync(true, false));
        }
    }

    public void ExpandCollapseSettingsArea()
    {
        // Running eases are stopped first, so a half-finished animation cannot continue in the
        // wrong direction.
        imageSettings.GetComponent<EaseUI>().StopAllCoroutines();
        imageSettingsFlyoutBackground.GetComponent<EaseUI>().StopAllCoroutines();

        if (!settingsAreaVisible)
        {
            imageSettings.GetComponent<EaseUI>().RotateIn();
            imageSettingsFlyoutBackground.GetComponent<EaseUI>().MoveIn();
        
            settingsAreaVisible = true;
        }
        else
        {
            imageSettings.GetComponent<EaseUI>().RotateOut();
            imageSettingsFlyoutBackground.GetComponent<EaseUI>().MoveOut();

            settingsAreaVisible = false;
        }
    }

    private void ShowSettingsButton()
    {        
        if (settingsButtonShown)
        {
            return;
        }

        settingsPanel.GetComponent<EaseUI>().MoveIn();        
        settingsButtonShown = true;
    }

    private void ShowMoneyButton()
    {
    }

    private void ShowInternalAdButton()
    {
        var adButton = startMenu.transform.Find("InternalAdButton");

        // Nothing happens when the button is already shown or was deactivated in Start.
        if (internalAdButtonShown || !adButton.gameObject.activeSelf)
        {
            return;
        }

        adButton.GetComponent<EaseUI>().MoveIn();
        internalAdButtonShown = true;
    }

    private void ShowRateButton()
    {
        var rateButton = startMenu.transform.Find("RateButton");

        if (rateButtonShown || !rateButton.gameObject.activeSelf)
        {
            return;
        }

        rateButton.GetComponent<EaseUI>().MoveIn();
        rateButtonShown = true;
    }

    private void HideSettingsButton()
    {
        // Only moves the panel out when it was shown, which keeps HideTopRightButtons safe to call
        // repeatedly.
        if (!settingsButtonShown)
        {
            return;
        }

        settingsPanel.GetComponent<EaseUI>().MoveOut();
        settingsButtonShown = false;
    }

    private void HideMoneyButton()
    {
    }

    private void HideInternalAdButton()
    {
        var adButton = startMenu.transform.Find("InternalAdButton");

        // Mirrors ShowInternalAdButton: only a shown, active button is moved out.
        if (!internalAdButtonShown || !adButton.gameObject.activeSelf)
        {
            return;
        }

        adButton.GetComponent<EaseUI>().MoveOut();
        internalAdButtonShown = false;
    }

    private void HideRateButton()
    {
        var rateButton = startMenu.transform.Find("RateButton");

        if (!rateButtonShown || !rateButton.gameObject.activeSelf)
        {
            return;
        }

        rateButton.GetComponent<EaseUI>().MoveOut();
        rateButtonShown = false;
    }

    public void ApplicationExit()
    {
        messageBoxShown = true;
        // Yes clears the flag and quits the application. No only clears the flag.
        MessageBox.Show(LanguageManager.Instance.GetTextValue("ExitGameTitle"), LanguageManager.Instance.GetTextValue("ExitGameText"), MessageBoxButtons.YesNo, () =>
        {
            messageBoxShown = false;
            Application.Quit();
        }, () => { messageBoxShown = false; });
    }

    public void ShowInfo()
    {
        HideTopRightButtons();
        // Info is opened from the settings flyout, and this toggle collapses the flyout when it is
        // open.
        ExpandCollapseSettingsArea();
        infoWindow.SetActive(true);
        TextMeshProUGUI copyright = GameObject.Find("Copyright").GetComponent<TextMeshProUGUI>();
        // Fills the version placeholder. After the first open the text no longer contains
        // "{Version}", so later opens change nothing.
        copyright.text = copyright.text.Replace("{Version}", Application.version);


        if (visibleWindow == WindowType.Startmenu)
        {
            HideStartMenu(true);
        }

        if (visibleWindow == WindowType.LevelSelect)
        {
            // Remove level select window from screen
            selectLevel.GetComponentInChildren<EaseUI>().MoveOut();
        }

        visibleWindow = WindowType.Info;
        xracerImage.GetComponentInChildren<EaseUI>().MoveOut();
        infoWindow.GetComponentInChildren<EaseUI>().MoveIn();
        infoWindow.GetComponentInChildren<EaseUI>().RotateIn();
        infoWindow.GetComponentInChildren<EaseUI>().ScaleIn();
        EventSystem.current.SetSelectedGameObject(infoWindow.transform.Find("Window/SF Title/GridBack").gameObject);
    }

    public void ShowSettings()
    {
        HideTopRightButtons();
        ExpandCollapseSettingsArea();
        settingsWindow.SetActive(true);
        settingsWindow.GetComponentInChildren<Settings>().enabled = true;
        GameObject showControlsButton = GameObject.Find("ShowControlsButton");
        // On mobile the ShowControlsButton is hidden.
        if (showControlsButton != null && GameSettings.Instance.IsMobile)
        {
            showControlsButton.SetActive(false);
        }

        if (visibleWindow == WindowType.Startmenu)
        {
            HideStartMenu(true);
        }

        if (visibleWindow == WindowType.LevelSelect)
        {
            // Remove level select window from screen
            selectLevel.GetComponentInChildren<EaseUI>().MoveOut();
        }

        visibleWindow = WindowType.Settings;
        xracerImage.GetComponentInChildren<EaseUI>().MoveOut();
        // Focus is set on the settings content before the window animates in.
        settingsWindow.GetComponentInChildren<Settings>().SetFocus();
        settingsWindow.GetComponentInChildren<EaseUI>().MoveIn();
        settingsWindow.GetComponentInChildren<EaseUI>().RotateIn();
        settingsWindow.GetComponentInChildren<EaseUI>().ScaleIn();
    }

    public void PlayerNameManual()
    {
        // Bound to the name field's end-edit event. Only Enter submits, so losing focus does not.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            PlayerNameOK();
        }
    }

    public void ChangePlayerNameManual()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            PlayerNameChange();
        }
    }

    public void PlayerNameOK()
    {
        string playerName = GameObject.Find("InputFieldPlayerName").GetComponent<InputField>().text;

        // An empty name sends nothing.
        if (string.IsNullOrEmpty(playerName))
        {
            return;
        }        

        StartCoroutine(PlayerNameSubmit());
    }

    public IEnumerator PlayerNameSubmit()
    {        
        // Hides OK and shows the spinner while the request runs, so the same name cannot be
        // submitted twice.
        playerNameWindow.transform.Find("Window/OK").gameObject.SetActive(false);
        playerNameWindow.transform.Find("Window/LoadingAnimation").gameObject.SetActive(true);
        playerNameWindow.transform.Find("Window/LoadingAnimation").GetComponentInChildren<LoadingAnimation>().BeginAnimation();

        string playerName = GameObject.Find("InputFieldPlayerName").GetComponent<InputField>().text;
        int dropdownCountryValue = playerNameWindow.transform.Find("Window/PanelManual/DropdownCountry").GetComponent<Dropdown>().value;
        // The dropdown value indexes GetCountries(true), the list the dropdown options were built
        // from, and the three-letter code is sent.
        string country = Countries.GetCountries(true)[dropdownCountryValue].Alpha3;

        try
        {
            WWWForm form = new WWWForm();

            form.AddField("UserName", playerName.Trim());
            form.AddField("Country", country);
            form.AddField("Platform", Platform.Current);

            if (!string.IsNullOrEmpty(GameSettings.Instance.FacebookId))
            {
                form.AddField("FacebookId", GameSettings.Instance.FacebookId);
            }

            // The hash covers the name exactly as typed and the country code.
            form.AddField("HashValue", HashCommonFunctions.ComputeHash(playerName, country));

            WWW userData = new WWW("https://www.quanorel.example/xracer25d/api/User", form);

            yield return userData;

            CreateUserInfo createUserInfo = JsonUtility.FromJson<CreateUserInfo>(userData.text);

            // 0 means the account was created: the new id and guid are saved and the start-up load
            // runs. -2 means the name is taken. Any other value shows the check-connection
            // message.
            if (createUserInfo.ResultValue == 0)
            {
                GameSettings.Instance.PlayerId = createUserInfo.PlayerId;
                GameSettings.Instance.PlayerGuid = createUserInfo.PlayerGuid;
                GameSettings.Instance.Save();
                playerNameWindow.SetActive(false);
                StartCoroutine(LoadUserInfoAsync(false, true));
            }
            else if (createUserInfo.ResultValue == -2)
            {
                playerWindowErrorMessage.SetActive(true);
                playerWindowErrorMessage.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("PlayerNameAlreadyExists");
            }
            else if (createUserInfo.ResultValue != 0)
            {
                playerWindowErrorMessage.SetActive(true);
                playerWindowErrorMessage.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("CheckInternetConnection");
            }
        }
        finally
        {
            playerNameWindow.transform.Find("Window/OK").gameObject.SetActive(true);
            playerNameWindow.transform.Find("Window/LoadingAnimation").GetComponentInChildren<LoadingAnimation>().StopAnimation();
            playerNameWindow.transform.Find("Window/LoadingAnimation").gameObject.SetActive(false);
        }
    }

    public void GoToShop()
    {
        // Moves the user info window out before the shop opens.
        playerInfoWindow.GetComponentInChildren<EaseUI>().MoveOut();
        playerInfoWindow.GetComponentInChildren<EaseUI>().RotateOut();
        playerInfoWindow.GetComponentInChildren<EaseUI>().ScaleOut();

        ShowIAPWindow();
    }

    public void PlayerNameChange()
    {
        string playerName = GameObject.Find("ChangeInputFieldPlayerName").GetComponent<InputField>().text;
        int dropdownCountryValue = playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeDropdownCountry").GetComponent<Dropdown>().value;
        string country = Countries.GetCountries(true)[dropdownCountryValue].Alpha3;

        // An empty name, or a name and country both equal to the stored ones, sends no request.
        if (string.IsNullOrEmpty(playerName) || (playerName == GameSettings.Instance.PlayerName && country == GameSettings.Instance.PlayerCountry))
        {
            return;
        }

        StartCoroutine(PlayerNameChangeSubmit());
    }

    public IEnumerator PlayerNameChangeSubmit()
    {
        playerInfoWindow.transform.Find("Window/PossibleNameChangesMessage").gameObject.SetActive(false);
        playerInfoWindow.transform.Find("Window/OK").gameObject.SetActive(false);
        playerInfoWindow.transform.Find("Window/LoadingAnimation").gameObject.SetActive(true);
        playerInfoWindow.transform.Find("Window/LoadingAnimation").GetComponentInChildren<LoadingAnimation>().BeginAnimation();
        // Errors are written into the change window's own message text rather than into the
        // first-run name window's.
        var playerInfoWindowErrorMessage = playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeErrorMessage").gameObject;

        string playerName = GameObject.Find("ChangeInputFieldPlayerName").GetComponent<InputField>().text;
        int dropdownCountryValue = playerInfoWindow.transform.Find("Window/PlayerInfo/ChangeDropdownCountry").GetComponent<Dropdown>().value;
        string country = Countries.GetCountries(true)[dropdownCountryValue].Alpha3;

        try
        {
            WWWForm form = new WWWForm();

            form.AddField("UserId", GameSettings.Instance.PlayerId);
            form.AddField("UserName", playerName.Trim());
            form.AddField("Country", country);
            form.AddField("HashValue", HashCommonFunctions.ComputeHash(
                GameSettings.Instance.PlayerId,
                playerName,
                country));

            WWW userNameData = new WWW("https://www.quanorel.example/xracer25d/api/UserName", form);

            yield return userNameData;

            int changeUserInfo;
            // Any non-integer response is mapped to -99 and lands in the check-connection branch.
            if (!int.TryParse(userNameData.text, out changeUserInfo))
            {
                changeUserInfo = -99;
            }

            // 0 means the change was accepted. The window closes and the profile reloads as a
            // nested coroutine before the finally block runs. -1 means the name is taken.
            if (changeUserInfo == 0)
            {
                playerInfoWindowErrorMessage.GetComponent<Text>().text = string.Empty;
                playerInfoWindow.SetActive(false);
                yield return LoadUserInfoAsync(false, true);
            }
            else if (changeUserInfo == -1)
            {
                playerInfoWindowErrorMessage.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("PlayerNameAlreadyExists");
            }
            else if (changeUserInfo != 0)
            {
                playerInfoWindowErrorMessage.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("CheckInternetConnection");
            }
        }
        finally
        {
            playerInfoWindow.transform.Find("Window/OK").gameObject.SetActive(true);
            playerInfoWindow.transform.Find("Window/LoadingAnimation").GetComponentInChildren<LoadingAnimation>().StopAnimation();
            playerInfoWindow.transform.Find("Window/LoadingAnimation").gameObject.SetActive(false);
        }
    }

    public class FreeGeoIpResult
    {
        public string country_code;
    }

    /// <summary>
    /// The panels that visibleWindow can name. Update's back-button switch covers every value
    /// except Startmenu and WeeklyChallenge.
    /// </summary>
    private enum WindowType
    {
        Startmenu,
        LevelSelect,
        Achievements,
        Leaderboard,
        Settings,
        Info,
        BuyCoins,
        Controls,
        UserInfo,
        MultiplayerMain,
        MultiplayerNewGame,
        MultiplayerNewGameFriendList,
        MultiplayerNewGameSearch,
        MultiplayerOpenGames,
        MultiplayerCompletedGames,
        WeeklyChallenge,
    }

    //IAP

    #region IStoreListener

    public void OnInitializeFailed(InitializationFailureReason error)
    {
		// A failed initialization only logs. storeController stays null, so ShowIAPWindow keeps
		// showing its error dialog.
		Debug.Log("IAP OnInitialized: FAILED. Reason" + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		// Returns Pending so the store keeps the transaction open until ProcessPurchaseOnServer
		// confirms it. A purchase the server has not accepted stays pending with the store.
		StartCoroutine(ProcessPurchaseOnServer(e));

		return PurchaseProcessingResult.Pending; // we confirm later, when the server says OK
	}

	private IEnumerator ProcessPurchaseOnServer(PurchaseEventArgs e)
	{
		// With no transaction id there is nothing to verify, so the purchase is left pending.
		if (e.purchasedProduct.transactionID == null)
		{
			yield break;
		}

		// The progress window stays up during verification. On success it is destroyed, and on
		// failure it shows the error.
		GameObject progressInstance = Instantiate(progressWindow);
		WWWForm form = new WWWForm();

		form.AddField("userid", GameSettings.Instance.PlayerId);
		form.AddField("productid", e.purchasedProduct.definition.id);
		form.AddField("transactionId", e.purchasedProduct.transactionID);
		// The store receipt is sent with the transaction and product ids. The hash covers the
		// player id, the transaction id and the product id.
		form.AddField("ReceiptToken", e.purchasedProduct.receipt);
		form.AddField("HashValue", HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId,
			e.purchasedProduct.transactionID,
			e.purchasedProduct.definition.id));

		WWW result = new WWW("https://www.quanorel.example/xracer25d/api/UserPurchases", form);

		yield return result;

		// A body of exactly "0" means the server credited the purchase. Only then is it confirmed
		// with the store, the profile reloaded for the new balances and the banner ad visibility
		// updated.
		if (result.text == "0")
		{
			storeController.ConfirmPendingPurchase(e.purchasedProduct); // confirm the consumables only
			yield return GameSettings.Instance.LoadUserInfoAsync();
			Destroy(progressInstance);

			if (!GameSettings.Instance.IsXBox)
			{
				WSANativeBannerAd.SetAdVisibility(WSABannerAdType.Microsoft, !GameSettings.Instance.HideAds);
			}

			messageBoxShown = true;

			GameObject mBox = Instantiate(messageBox);

		    mBox.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("BuySuccessFulTitle"), LanguageManager.Instance.GetTextValue("BuySuccessFulText"), MessageBoxButtons.OK);
		    mBox.GetComponent<MessageBox>().Button1 = () =>
		    {
		        messageBoxShown = false;
		    };
		}
		else
		{
			// On failure the purchase stays pending, and the error includes the player name and
			// transaction id so the purchase can be traced.
			progressInstance.GetComponent<ProgressWindow>().ShowError(LanguageManager.Instance.GetTextValue("ErrorIAP") + "\r\n\r\nPlayer Name: " + GameSettings.Instance.PlayerName + "\r\nTransaction ID: " + e.purchasedProduct.transactionID);
		}
	}

	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // A purchase the user cancelled closes silently. Any other failure shows the generic
        // purchase error.
        if (p == PurchaseFailureReason.UserCancelled)
        {
            return;
        }

        messageBoxShown = true;
        MessageBox.Show(LanguageManager.Instance.GetTextValue("Error"), LanguageManager.Instance.GetTextValue("ErrorIAP"), MessageBoxButtons.OK, () => { messageBoxShown = false; });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Storing the controller enables the shop and purchases for the rest of the process.
        storeController = controller;
        storeExtensionProvider = extensions;

        foreach (Product product in controller.products.all)
        {
            // The base item is matched by id, ignoring case. It takes the localized normal price,
            // and the special price defaults to that same price until its "_special1" product is
            // seen.
            var iapItem = IAP.Items.FirstOrDefault(x => string.Compare(x.Id, product.definition.id, true) == 0);

            if (iapItem != null)
            {
                iapItem.NormalPrice = product.metadata.localizedPriceString;
                iapItem.NormalPriceValue = product.metadata.localizedPrice;

                if (string.IsNullOrEmpty(iapItem.SpecialOfferPrice))
                {
                    iapItem.SpecialOfferPrice = product.metadata.localizedPriceString;
                    iapItem.SpecialOfferPriceValue = product.metadata.localizedPrice;
                }

                // The item id is overwritten with the store's own spelling of the product id.
                iapItem.Id = product.definition.id;
            }

            // A "_special1" product fills its base item's special price and id. For example,
            // "coins2_special1" strips to "coins2". If that product comes first, the base item's
            // special price is no longer empty and keeps this value.
            if (product.definition.id.EndsWith("_special1"))
            {
                string baseId = product.definition.id.Replace("_special1", string.Empty);

                var iapItemBase = IAP.Items.FirstOrDefault(x => string.Compare(x.Id, baseId, true) == 0);

                if (iapItemBase != null)
                {
                    iapItemBase.SpecialOfferPrice = product.metadata.localizedPriceString;
                    iapItemBase.SpecialOfferPriceValue = product.metadata.localizedPrice;
                    iapItemBase.IdSpecial = product.definition.id;
                }
            }
        }
    }

    #endregion IStoreListener
}
