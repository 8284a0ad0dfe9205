/*
 * Runs the in-level and end-of-game side of the controller. It shows floating coin texts above the
 * car, fades the lights when the car enters or leaves a dark area, and advances stages by
 * distance. It also streams level segments and terrain tiles ahead of the car, handles the pause,
 * settings and debug panels, and drives the wheel of fortune after game over. Shared state ties
 * the pieces together: textObjectList, the levelSegmentCreated array, the
 * currentlyTurningLightsOnOff and isNavigating guards, and canTurnWheel. InitWheelOfFortune must
 * load its prefabs before ShowWheelOfFortune, which in turn enables TurnWheelOfFortune.
 */
using Assets;
using EaseTools;
using SmartLocalization;
using SmartLocalization.Editor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CI.WSANative.Advertising;

public partial class GameController : MonoBehaviour
{
    /// <summary>
    /// Shows a label with the scaled coin amount 3 units above the car. A Wheely label reuses the
    /// one existing Wheely entry instead of stacking a new one, plays no sound and adds nothing to
    /// LevelBonusPoints. Every other type always gets a fresh label.
    /// </summary>
    private void AddTextToCar(string text, int coins, TextObjectItemType textObjectItemType = TextObjectItemType.Unknown)
    {
        var newObject = false;
        TextObjectItem item = null;
        // Math.Round uses round-half-to-even by default, so 5 coins with a CoinFactor of 0.5 gives
        // 2.5, which rounds to 2, while 7 × 0.5 = 3.5 rounds to 4.
        coins = (int)Math.Round(coins * GameStatus.Instance.CoinFactor);

        if (textObjectItemType == TextObjectItemType.Wheely)
        {
            item = textObjectList.FirstOrDefault(x => x.Type == TextObjectItemType.Wheely);
        }

        if (item == null)
        {
            item = new TextObjectItem();
            item.GameObject = Instantiate(carText);
            item.GameObject.transform.SetParent(carTexts.transform, false);
            newObject = true;

            if (textObjectItemType != TextObjectItemType.Wheely)
            {
                item.GameObject.GetComponent<AudioSource>().Play();
            }
        }

        item.GameObject.transform.position = new Vector3(Car.transform.position.x, Car.transform.position.y + 3f, Car.transform.position.z);
        item.GameObject.GetComponent<TextMeshPro>().text = text + "\r\n+" + coins.ToString();

        if (textObjectItemType != TextObjectItemType.Wheely)
        {
            GameStatus.Instance.LevelBonusPoints += coins;
        }

        // Every other label is pushed further up, by an amount that grows with its list position:
        // index 0 gains 2.5, index 1 gains 5, index 2 gains 7.5. The reused item is skipped
        // because its offset is reset just below.
        for (var i = 0; i < textObjectList.Count; i++)
        {
            if (textObjectList[i] != item)
                textObjectList[i].Offset = new Vector3(textObjectList[i].Offset.x, textObjectList[i].Offset.y + 2.5f * (i + 1), textObjectList[i].Offset.z);
        }

        // Resetting position, offset and alpha makes a reused Wheely label start over from the
        // car's current position, fully opaque.
        item.StartPosition = item.GameObject.transform.position;
        item.Offset = new Vector3(0, 3f, 0);
        item.Type = textObjectItemType;
        item.Alpha = 1;

        // Only fresh items are appended, so a reused Wheely entry never appears twice in the list.
        if (newObject)
        {
            textObjectList.Add(item);
        }
    }

    /// <summary>
    /// Reacts only to a change of IsInDarkArea since the last completed check. While a fade runs it
    /// returns before updating lastIsInDarkArea, so a change that happens mid-fade is still seen as
    /// a change on a later call once the flag clears.
    /// </summary>
    private void CheckCave()
    {
        if (currentlyTurningLightsOnOff)
        {
            return;
        }

        if (GameStatus.Instance.IsInDarkArea && !lastIsInDarkArea)
        {
            currentlyTurningLightsOnOff = true;
            StartCoroutine(TurnOnLights());
        }

        if (!GameStatus.Instance.IsInDarkArea && lastIsInDarkArea)
        {
            currentlyTurningLightsOnOff = true;
            StartCoroutine(TurnOffLights());
        }

        lastIsInDarkArea = GameStatus.Instance.IsInDarkArea;
    }

    /// <summary>
    /// Leaving a dark area: i runs from 20 down to 0, so the subtracted amount goes from 1.0 to 0.
    /// With an AmbientLight of 0.8, the brightness climbs from 0 (clamped) back to 0.8 over 21
    /// steps of 0.02 s of scaled time. The extra lights are switched off only at the end, and
    /// clearing currentlyTurningLightsOnOff lets CheckCave react again.
    /// </summary>
    private IEnumerator TurnOffLights()
    {
        // The light list is taken once, so lights that appear during the fade are not adjusted.
        // Only directional lights have their intensity changed.
        var allLights = GameObject.FindObjectsOfType<Light>();
        for (var i = 20; i >= 0; i--)
        {
            var ambientLight = GameStatus.Instance.CurrentLevel.AmbientLight - (i / 20f);
            var directionalLight = GameStatus.Instance.CurrentLevel.DirectionalLight - (i / 20f);

            if (ambientLight < 0)
            {
                ambientLight = 0;
            }
            if (directionalLight < 0)
            {
                directionalLight = 0;
            }

            RenderSettings.ambientLight = new Color(ambientLight, ambientLight, ambientLight);

            foreach (var l in allLights)
            {
                if (l.type == LightType.Directional)
                {
                    l.intensity = directionalLight;
                }
            }

            yield return new WaitForSeconds(0.02f);
        }
        ActivateLights(false);
        currentlyTurningLightsOnOff = false;
    }

    /// <summary>
    /// Entering a dark area: i runs from 0 to 19, subtracting 0 up to 0.95. The final level is
    /// therefore the level's value minus 0.95, clamped at 0; for example, an ambient of 0.8 ends at
    /// 0.
    /// </summary>
    private IEnumerator TurnOnLights()
    {
        var allLights = GameObject.FindObjectsOfType<Light>();
        ActivateLights(true);
        for (var i = 0; i < 20; i++)
        {
            var ambientLight = GameStatus.Instance.CurrentLevel.AmbientLight - (i / 20f);
            var directionalLight = GameStatus.Instance.CurrentLevel.DirectionalLight - (i / 20f);

            if (ambientLight < 0)
            {
                ambientLight = 0;
            }
            if (directionalLight < 0)
            {
                directionalLight = 0;
            }

            RenderSettings.ambientLight = new Color(ambientLight, ambientLight, ambientLight);

            foreach (var l in allLights)
            {
                if (l.type == LightType.Directional)
                {
                    l.intensity = directionalLight;
                }
            }

            yield return new WaitForSeconds(0.02f);
        }
        currentlyTurningLightsOnOff = false;
    }

    private void SetWheelGrip(float grip)
    {
        // With no wheel colliders assigned the call is a no-op.
        if (wheelColliders == null)
        {
            return;
        }
        foreach (var wheelCollider in wheelColliders)
        {
            // WheelFrictionCurve is a struct, so it has to be copied, changed and assigned back
            // for the new stiffness to reach the collider.
            var forwardFriction = wheelCollider.forwardFriction;
            forwardFriction.stiffness = grip;
            wheelCollider.forwardFriction = forwardFriction;
        }
    }

    private void CheckStage()
    {
        // The stage boundary lies at the start x plus one segment length per stage already passed.
        // With a start at 0 and segments of 500, the first crossing happens at x = 500 and the
        // next at 1000. At most one stage advances per call.
        if (Car.transform.position.x >= levelStartPointPosition.x + (levelSegmentDimensions * (stageTextDownForLevel + 1)))
        {
            GameStatus.Instance.CurrentStage++;
            SetCoinFactor();
            stageTextDownForLevel++;
            StartCoroutine(ShowStage());
        }
        // Uses the wall clock, so time spent paused also counts toward the 3 seconds after which
        // the stage label is cleared.
        if (DateTime.Now - stageTextShown > TimeSpan.FromSeconds(3))
        {
            stageText.text = string.Empty;
        }
    }

    /// <summary>
    /// The counter has already been incremented, so the first crossing shows "Stage 2". The label
    /// slides in from the right, holds for 2 s of scaled time, then slides out to the left.
    /// </summary>
    private IEnumerator ShowStage()
    {
        stageText.gameObject.SetActive(true);
        stageText.GetComponent<AudioSource>().Play();
        stageText.text = "Stage " + (stageTextDownForLevel + 1);
        stageTextShown = DateTime.Now;
        stageText.GetComponent<EaseUI>().StartPosition = new Vector2(1500f, 200f);
        stageText.GetComponent<EaseUI>().MoveIn();

        yield return new WaitForSeconds(2);

        stageText.GetComponent<EaseUI>().StartPosition = new Vector2(-1500f, 200f);
        stageText.GetComponent<EaseUI>().MoveOut();
    }

    private float GetLevelDimensions()
    {
        // Takes the x size of the first Terrain found under the level terrain object.
        return levelTerrainGameObject.GetComponentInChildren<Terrain>().terrainData.size.x;
    }

    private Vector3 GetStartPosition()
    {
        // Prefers an object named StartPosition and falls back to StartPoint. If neither exists,
        // dereferencing the null fallback throws.
        var startPositionGameObject = GameObject.Find("StartPosition");
        var startPointGameObject = GameObject.Find("StartPoint");
        if (startPositionGameObject != null)
        {
            return startPositionGameObject.transform.position;
        }
        else
        {
            return startPointGameObject.transform.position;
        }
    }

    private void CheckGenerateLevelSegment()
    {
        var xPosition = distance;

        // In a multiplayer replay the segments follow the watched ghost car instead: its distance
        // from the car's start minus 5, clamped at 0.
        if (GameStatus.Instance.IsMultiplayerGame && !string.IsNullOrEmpty(GameStatus.Instance.MultiPlayerGameReplayGameId) && currentMultiplayerFollow < ghostCars.Count)
        {
            xPosition = Math.Max(0, ghostCars[currentMultiplayerFollow].Car.transform.position.x - carStartPosition.x - 5);
        }

        // Adding half a segment before truncating makes the next segment load once the halfway
        // point of the current one is reached. With segments of 500, x = 249 gives index 0 and x =
        // 250 gives index 1.
        var index = (int)(((xPosition + levelSegmentDimensions / 2f) / levelSegmentDimensions));

        // StartCoroutine runs CreateLevelSegmentAsyncron up to its first yield at once, so Created
        // is already true when this returns. A later frame therefore cannot start the same segment
        // twice.
        if (!levelSegmentCreated[index].Created)
        {
            StartCoroutine(CreateLevelSegmentAsyncron(index));
            CreateLevelTerrainSegment(index + 1);
            // Keeps only recent segments alive: reaching index 5 destroys the level object of
            // segment 2.
            if (index > 2)
            {
                Destroy(levelSegmentCreated[index - 3].Level);
            }
        }
    }

    /// <summary>
    /// Clones the level template one segment length per index along x at a fixed z. It builds the
    /// chunk meshes spread over frames and stores the object in Level only after every terrain is
    /// done.
    /// </summary>
    private IEnumerator CreateLevelSegmentAsyncron(int index)
    {
        levelSegmentCreated[index].Created = true;
        var newObject = Instantiate(levelGameObject, new Vector3(levelGameObject.transform.position.x + (levelSegmentDimensions * index), levelGameObject.transform.position.y, -24.75737f), Quaternion.identity);
        newObject.SetActive(true);
        foreach (var terrain in newObject.GetComponentsInChildren<EditableTerrain2D>())
        {
            // Chunks start at every third control point while below Count - 1. With 10 points,
            // chunks 0, 3 and 6 are built.
            for (var point = 0; point < terrain.controlPoints.Count - 1; point += 3)
            {
                terrain.UpdateChunkMesh(point);

                // HACK: so it creates fewer meshes at one frame
                if (point % 12 == 0)
                {
                    // Points 0, 12, 24 and so on yield, so roughly every fourth chunk ends a
                    // frame, plus one extra yield after each terrain.
                    yield return new WaitForEndOfFrame();
                }
            }
            yield return new WaitForEndOfFrame();
        }
        levelSegmentCreated[index].Level = newObject;
        OptimizeLevelSegment(newObject);
    }

    private void OptimizeLevelSegment(GameObject newObject)
    {
    }

    /// <summary>
    /// Same placement and mesh building as the coroutine version, but every chunk mesh is built in
    /// the current frame.
    /// </summary>
    private void CreateLevelSegmentSyncron(int index)
    {
        levelSegmentCreated[index].Created = true;
        var newObject = Instantiate(levelGameObject, new Vector3(levelGameObject.transform.position.x + (levelSegmentDimensions * index), levelGameObject.transform.position.y, -24.75737f), Quaternion.identity);
        OptimizeLevelSegment(newObject);
        newObject.SetActive(true);
        foreach (var terrain in newObject.GetComponentsInChildren<EditableTerrain2D>())
        {
            for (var point = 0; point < terrain.controlPoints.Count - 1; point += 3)
            {
                terrain.UpdateChunkMesh(point);
            }
        }
        levelSegmentCreated[index].Level = newObject;
        OptimizeLevelSegment(newObject);
    }

    /// <summary>
    /// Places the terrain tile for an index at the terrain's x size times the index. Indices 0 to 2
    /// instantiate new tiles, index 3 takes firstLevelSegmentGameObject, and any higher index moves
    /// the tile of index - 4 forward. For example, index 5 takes the tile placed for index 1, so
    /// tiles are recycled rather than created.
    /// </summary>
    private void CreateLevelTerrainSegment(int index)
    {
        var xPosition = levelTerrainGameObject.transform.position.x;
        var levelDimensions = levelTerrainGameObject.GetComponentInChildren<Terrain>().terrainData.size;

        GameObject newObject;
        var position = new Vector3(xPosition + (levelDimensions.x * index), levelTerrainGameObject.transform.position.y, levelTerrainGameObject.transform.position.z);

        if (index == 3)
        {
            newObject = firstLevelSegmentGameObject;
        }
        else if (index > 3)
        {
            newObject = levelSegmentCreated[index - 4].LevelTerrain;
        }
        else
        {
            newObject = Instantiate(levelTerrainGameObject, position, Quaternion.identity);
            newObject.SetActive(true);
        }

        newObject.transform.position = position;

        // A negative index has no array slot; its freshly instantiated tile is kept in
        // firstLevelSegmentGameObject, which index 3 later reuses.
        if (index >= 0)
        {
            levelSegmentCreated[index].LevelTerrain = newObject;
        }
        else
        {
            firstLevelSegmentGameObject = newObject;
        }
    }

    public void PausePressed()
    {
        // A time scale of 0 already means paused, so a second press does nothing.
        if (Time.timeScale == 0)
        {
            // Game is paused
            return;
        }

        AudioListener.volume = 0;
        Time.timeScale = 0;

        pauseWindow.SetActive(true);
        pauseActive = true;

        // Restart is hidden in bonus and multiplayer games, and in multiplayer the main menu
        // button is relabelled with the CancelGame key.
        if (GameStatus.Instance.IsBonusLevel || GameStatus.Instance.IsMultiplayerGame)
        {
            pauseWindow.transform.Find("PauseWindow/ButtonRestart").gameObject.SetActive(false);
        }

        if (GameStatus.Instance.IsMultiplayerGame)
        {
            pauseWindow.transform.Find("PauseWindow/ButtonMainMenu").GetComponentInChildren<LocalizedText>().localizedKey = "CancelGame";
        }

        // Clearing the selection first matters because selecting an object that is already
        // selected is ignored. This way the Continue button reliably receives focus for keyboard
        // or gamepad navigation.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(pauseWindow.transform.Find("PauseWindow/ButtonContinue").gameObject);
    }

    public void ContinueGame()
    {
        // Moves the standing-still and update timestamps to now, and hides the movement warning,
        // before time resumes.
        lastTimeStanding = Time.fixedTime;
        carMovementWarning.SetActive(false);
        pauseActive = false;
        Time.timeScale = 1;
        lastTimeUpdated = DateTime.Now;

        pauseWindow.SetActive(false);
        // Volume comes back from the saved settings rather than a fixed value, undoing the mute
        // set by PausePressed.
        GameSettings.Instance.SetSoundVolume();
        SetSpeedometer();
    }

    public void ShowDebugPanel()
    {
        var bronze = 0;
        var silver = 0;
        var gold = 0;

        // Passing true includes inactive children. A name containing more than one of the words is
        // counted under each of them.
        foreach (var t in levelGameObject.GetComponentsInChildren<Transform>(true))
        {
            if (t.gameObject.name.Contains("Bronze"))
            {
                bronze++;
            }
            if (t.gameObject.name.Contains("Silver"))
            {
                silver++;
            }
            if (t.gameObject.name.Contains("Gold"))
            {
                gold++;
            }
        }
        debugLoggingInputField.text = string.Format("Bronze: {0}\r\nSilver: {1}\r\nGold: {2}", bronze, silver, gold);

        if (debugPanel.activeSelf)
        {
            debugPanel.SetActive(false);
        }
        else
        {
            debugPanel.SetActive(true);
        }

        // The car is rebuilt so the debug slider values take effect.
        InitCar();
    }

    public void SetDebugCarParameterKW(float value)
    {
        // The slider value is truncated, so 3.9 becomes level 3.
        GameStatus.Instance.CarParameter.CurrentKWLevel = (int)value;
        InitCar();
    }

    public void SetDebugCarParameterFuel(float value)
    {
        GameStatus.Instance.CarParameter.CurrentFuelLevel = (int)value;
        InitCar();
    }

    public void SetDebugCarParameterWheels(float value)
    {
        GameStatus.Instance.CarParameter.CurrentGripLevel = (int)value;
        InitCar();
    }

    public void ShowSettings()
    {
        // Each call instantiates a new window and overwrites the stored reference. A sorting order
        // of 10001 draws it above canvases with lower orders.
        settingsWindow = Instantiate(Resources.Load<GameObject>("MainMenu/SettingsWindow"));
        settingsWindow.name = "SettingsWindow";
        settingsWindow.GetComponent<Canvas>().sortingOrder = 10001;
        settingsWindow.transform.Find("Window/SF Title/GridBack").GetComponent<Button>().onClick.AddListener(() =>
        {
            HideSettingsWindow();
        });
        settingsWindow.GetComponentInChildren<Settings>().enabled = true;
    }

    private void HideSettingsWindow()
    {
        // Returns focus to the pause menu's Settings button, saves the settings, then destroys the
        // window.
        EventSystem.current.SetSelectedGameObject(pauseWindow.transform.Find("PauseWindow/ButtonSettings").gameObject);
        GameSettings.Instance.Save();
        Destroy(settingsWindow);
        settingsWindow = null;
    }

    public void GoToMainMenu()
    {
        StartCoroutine(DoGoToMainMenu());
    }

    /// <summary>
    /// A navigation already in progress wins. An unfinished single-player game is marked over and
    /// its leaderboard entry sent before loading MainMenu; an unfinished multiplayer game goes to
    /// the GameOver scene instead.
    /// </summary>
    private IEnumerator DoGoToMainMenu()
    {
        if (isNavigating)
        {
            yield break;
        }
        if (!GameStatus.Instance.IsGameOver && !startGameError)
        {
            GameStatus.Instance.IsGameOver = true;
            if (GameStatus.Instance.IsMultiplayerGame)
            {
                StartCoroutine(DoGoToGameOverScene());
                yield break;
            }
            else
            {
                yield return StartCoroutine(SendLeaderboardEntry(null, null, null));
            }
        }
        isNavigating = true;

        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("MainMenu");
    }

    private IEnumerator DoGoToGameOverScene()
    {
        if (isNavigating)
        {
            yield break;
        }
        // Setting isNavigating before loading blocks any other navigation coroutine from starting
        // a second scene load.
        isNavigating = true;

        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("GameOver");
    }

    private void OnDestroy()
    {
        // Assigning null drops every handler on these static ad events, so they no longer point at
        // this destroyed controller.
        WSANativeInterstitialImageAd.AdReady = null;
        WSANativeInterstitialImageAd.Completed = null;
        WSANativeInterstitialVideoAd.AdReady = null;
        WSANativeInterstitialVideoAd.Completed = null;

        // When fixed car parameters were used, the saved upgrade levels are written back into the
        // fixed car's entry.
        if (useFixedCarParameters)
        {
            Assets.Car.AvailableCars[fixedCarIndex].CurrentKWLevel = savedCarKW;
            Assets.Car.AvailableCars[fixedCarIndex].CurrentFuelLevel = savedCarFuel;
            Assets.Car.AvailableCars[fixedCarIndex].CurrentGripLevel = savedCarGrip;
            Assets.Car.AvailableCars[fixedCarIndex].CurrentNitroLevel = savedCarNitro;
            Assets.Car.AvailableCars[fixedCarIndex].CurrentMethaneLevel = savedCarMethane;
        }

        // The selected car and the cursor return to their menu state.
        GameStatus.Instance.CurrentCarIndex = GameSettings.Instance.LastCarSelected;
        Cursor.visible = true;
    }

    private void GameOverButtonBack()
    {
        GoToMainMenu();
    }

    private void RestartGame()
    {
        // A bonus level is played under a borrowed level index, so the regular index is restored
        // before reloading.
        if (GameStatus.Instance.IsBonusLevel)
        {
            GameStatus.Instance.CurrentLevelIndex = GameStatus.Instance.LevelIndexForCoinFactor;
        }
        StartCoroutine(DoRestartGame());
    }

    private IEnumerator DoRestartGame()
    {
        if (isNavigating)
        {
            yield break;
        }
        // The flag is set before the leaderboard wait, so further navigation requests are ignored
        // while the entry is sent.
        isNavigating = true;

        if (!GameStatus.Instance.IsGameOver)
        {
            GameStatus.Instance.IsGameOver = true;
            yield return StartCoroutine(SendLeaderboardEntry(null, null, null));
        }

        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("Level");
    }

    private void GoToGarage()
    {
        StartCoroutine(DoGoToGarage());
    }

    private IEnumerator DoGoToGarage()
    {
        if (isNavigating)
        {
            yield break;
        }
        // As with restart, a bonus level restores the regular level index before the garage scene
        // loads.
        if (GameStatus.Instance.IsBonusLevel)
        {
            GameStatus.Instance.CurrentLevelIndex = GameStatus.Instance.LevelIndexForCoinFactor;
        }
        isNavigating = true;

        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("SelectCar");
    }

    private void InitWheelOfFortune()
    {
        // These prefabs are kept as templates for the wheel and its popups. The two sounds are
        // instantiated once here and replayed later, so this must run before the wheel is shown or
        // turned.
        wheelOfFortuneResource = Resources.Load<GameObject>("WheelOfFortune");
        wheelOfFortuneWinCoinsResource = Resources.Load<GameObject>("WheelOfFortuneCoin");
        wheelOfFortuneBonusLevelResource = Resources.Load<GameObject>("WheelOfFortuneBonusLevel");
        wheelOfFortuneTryAgainResource = Resources.Load<GameObject>("WheelOfFortuneTryAgain");
        wheelOfFortune2xResource = Resources.Load<GameObject>("WheelOfFortune2x");
        wheelOfFortuneWinResource = Resources.Load<GameObject>("WheelOfFortuneWin");

        wheelBonusLevelSound = Instantiate(Resources.Load<GameObject>("Sound/BonusLevel"));
        wheelWonSound = Instantiate(Resources.Load<GameObject>("Sound/Won"));
    }

    private IEnumerator ShowWheelOfFortune()
    {
        // Drops the wheel in from 1500 units above over 0.5 s, with its sound starting at 0.4 s.
        canTurnWheel = true;
        wheelOfFortuneInstanceContainer = Instantiate(wheelOfFortuneResource, gameOverObject.transform.Find("Main").transform, false);
        wheelOfFortuneInstance = wheelOfFortuneInstanceContainer.transform.Find("WheelOfFortuneBackground").gameObject;
        var position = wheelOfFortuneInstance.transform.position;
        wheelOfFortuneInstance.transform.position = new Vector3(position.x, position.y + 1500);
        LeanTween.moveY(wheelOfFortuneInstance, position.y, .5f).setEase(LeanTweenType.easeInOutBack);

        yield return new WaitForSeconds(.4f);
        wheelOfFortuneInstance.GetComponent<AudioSource>().Play();

        var index = 0;
        foreach (var item in WheelOfFortune.Items)
        {
            GameObject newItem = null;
            // Each slice mirrors one item. A value of 0 means try again. A negative value is a
            // multiplier of TotalPoints: -2 with 1,234 points shows 2,468, with the separator
            // depending on culture.
            if (item.Coins.Value == 0)
            {
                // Try again
                newItem = Instantiate(wheelOfFortuneTryAgainResource, wheelOfFortuneInstance.transform.Find("WheelOfFortuneImage"), false);
            }
            else if (item.Coins.Value < 0)
            {
                newItem = Instantiate(wheelOfFortune2xResource, wheelOfFortuneInstance.transform.Find("WheelOfFortuneImage"), false);
                newItem.transform.Find("Coins").GetComponent<Text>().text = (GameStatus.Instance.TotalPoints * -item.Coins.Value).ToString("N0");
            }
            else
            {
                // && binds tighter than ||, so a coin slice becomes a bonus level when three stars
                // are reached and its value is under 1000, two stars and under 100, or one star
                // and under 50, and only past level index 4. For example, with two stars, 80 coins
                // becomes a bonus level but 200 coins does not.
                if ((GameStatus.Instance.TotalPoints >= GameStatus.Instance.CurrentLevel.Goal3Stars && item.Coins.Value < 1000 || GameStatus.Instance.TotalPoints >= GameStatus.Instance.CurrentLevel.Goal2Stars && item.Coins.Value < 100 || GameStatus.Instance.TotalPoints >= GameStatus.Instance.CurrentLevel.Goal1Star && item.Coins.Value < 50)
                    && item.Coins.Currency == Currency.Coins && GameStatus.Instance.CurrentLevelIndex > 4)
                {
                    // Bonus level
                    newItem = Instantiate(wheelOfFortuneBonusLevelResource, wheelOfFortuneInstance.transform.Find("WheelOfFortuneImage"), false);
                }
                else
                {
                    // win coins
                    newItem = Instantiate(wheelOfFortuneWinCoinsResource, wheelOfFortuneInstance.transform.Find("WheelOfFortuneImage"), false);
                    // Coin slices show their value scaled by LevelFactor and the stars reached: 50
                    // × 2 × 3 shows 300.
                    newItem.transform.Find("Coins").GetComponent<Text>().text = (item.Coins.Value * GameStatus.Instance.LevelFactor * numberOfStarsReached).ToString("N0");
                    if (item.Coins.Currency == Currency.Diamonds)
                    {
                        newItem.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Diamond");
                    }
                }
            }

            // Moving each slice to the front of the sibling list draws it beneath the wheel's
            // existing children.
            newItem.transform.SetAsFirstSibling();
            // Slices sit 20 degrees apart, starting at -10: index 0 at -10°, index 1 at 10°, index
            // 2 at 30°.
            newItem.transform.localRotation = Quaternion.Euler(0, 0, 20 * index - 10);
            index = index + 1;
        }

        wheelOfFortuneInstance.transform.Find("WheelOfFortuneImage/Button").gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            TurnWheelOfFortune();
        });

        EventSystem.current.SetSelectedGameObject(wheelOfFortuneInstance.transform.Find("WheelOfFortuneImage/Button").gameObject);
    }

    public void TurnWheelOfFortune()
    {
        // Runs only once a game result exists and the wheel hasn't been spun. Disabling the button
        // and clearing the flag allows a single spin.
        if (canTurnWheel && gameEndResult != null)
        {
            wheelOfFortuneInstance.transform.Find("WheelOfFortuneImage/Button").GetComponent<Button>().enabled = false;
            canTurnWheel = false;
            StartCoroutine(TurnWheel());
        }
    }

    private IEnumerator TurnWheel()
    {
        var r = new System.Random();
        var wheelImage = GameObject.Find("WheelOfFortuneImage");

        wheelImage.GetComponent<EaseUI>().StartAngle = -20 * currentwheelOfFortunePosition + 100;

        // Next(3, 8) returns 3 to 7, so 3 to 7 multiples of 18 positions are added to the target.
        // At 20 degrees per position, 18 positions make 360 degrees, so the random part only adds
        // whole turns. For example, 5 × 18 + 4 - 1 = 93 gives a final angle of -1760.
        var winItem = (r.Next(3, 8) * 18) + wheelOfFortuneTargetPosition - 1;

        currentwheelOfFortunePosition = winItem;

        var rotation = wheelImage.GetComponent<EaseUI>();

        // Stops any rotation still running on the wheel before starting the new one.
        rotation.StopAllCoroutines();
        rotation.StartAngle = 0;
        rotation.FinalAngle = -20 * currentwheelOfFortunePosition + 100;
        rotation.DurationRot = 6;
        rotation.RotateIn();
        wheelImage.GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(5);

        // The landed slot wraps around the item list: 93 with 18 items gives item 3.
        var index = currentwheelOfFortunePosition % WheelOfFortune.Items.Length;

        if (WheelOfFortune.Items[index].Coins.Value == 0)
        {
            yield return WheelOfFortuneTryAgain();
        }
        else if (WheelOfFortune.Items[index].Coins.Value < 0)
        {
            // Win his points 2 times
            var wheelWin = Instantiate(wheelOfFortuneWinResource, gameOverObject.transform.Find("Main").transform, false);
            wheelWin.transform.Find("Panel/Text").GetComponent<Text>().text = (GameStatus.Instance.TotalPoints * -WheelOfFortune.Items[index].Coins.Value).ToString("N0");
            wheelWin.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                CollectWin(wheelWin);
            });

            EventSystem.current.SetSelectedGameObject(wheelWin.transform.Find("Button").gameObject);
            wheelWonSound.GetComponent<AudioSource>().Play();
            // The popup pulses to 1.4 times its size in an endless ping-pong loop until it is
            // collected.
            LeanTween.scale(wheelWin, new Vector3(1.4f, 1.4f, 1.4f), 1f).setEase(LeanTweenType.easeInOutCubic).setLoopPingPong();

            yield return GameSettings.Instance.UpdateMoneyFromServer();
        }
        else
        {
            // This must stay identical to the slice condition in ShowWheelOfFortune, or the popup
            // would contradict the slice the wheel stopped on.
            if ((GameStatus.Instance.TotalPoints >= GameStatus.Instance.CurrentLevel.Goal3Stars && WheelOfFortune.Items[index].Coins.Value < 1000 || GameStatus.Instance.TotalPoints >= GameStatus.Instance.CurrentLevel.Goal2Stars && WheelOfFortune.Items[index].Coins.Value < 100 || GameStatus.Instance.TotalPoints >= GameStatus.Instance.CurrentLevel.Goal1Star && WheelOfFortune.Items[index].Coins.Value < 50)
                && WheelOfFortune.Items[index].Coins.Currency == Currency.Coins && GameStatus.Instance.CurrentLevelIndex > 4)
            {
                //Win Bonus Level
                var wheelWin = Instantiate(wheelOfFortuneWinResource, gameOverObject.transform.Find("Main").transform, false);
                wheelWin.transform.Find("Panel/Text").GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("BonusLevel");
                wheelWin.transform.Find("Button/Text").GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("PlayNow");
                wheelWin.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    NavigateToBonusLevel();
                });

                EventSystem.current.SetSelectedGameObject(wheelWin.transform.Find("Button").gameObject);
                wheelBonusLevelSound.GetComponent<AudioSource>().Play();
                LeanTween.scale(wheelWin, new Vector3(1.4f, 1.4f, 1.4f), .5f).setEase(LeanTweenType.easeInOutCubic).setLoopPingPong();

                yield return GameSettings.Instance.UpdateMoneyFromServer();
            }
            else
            {
                // Win Money
                var wheelWin2 = Instantiate(wheelOfFortuneWinResource, gameOverObject.transform.Find("Main").transform, false);
                // Uses the same scaling as the slice label, with a diamond icon for diamond
                // prizes.
                wheelWin2.transform.Find("Panel/Text").GetComponent<Text>().text = (WheelOfFortune.Items[index].Coins.Value * GameStatus.Instance.LevelFactor * numberOfStarsReached).ToString("N0");

                if (WheelOfFortune.Items[index].Coins.Currency == Currency.Diamonds)
                {
                    wheelWin2.transform.Find("Panel/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Diamond");
                }

                wheelWin2.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                {
                    CollectWin(wheelWin2);
                });

                EventSystem.current.SetSelectedGameObject(wheelWin2.transform.Find("Button").gameObject);
                wheelWonSound.GetComponent<AudioSource>().Play();
                LeanTween.scale(wheelWin2, new Vector3(1.4f, 1.4f, 1.4f), 1f).setEase(LeanTweenType.easeInOutCubic).setLoopPingPong();

                yield return GameSettings.Instance.UpdateMoneyFromServer();
            }
        }

        // Runs after every outcome, including try again.
        UpdateNumberOfPossibleUpdates();
    }
}
