/*
 * Prepares a race before it begins. It asks the game server to start a single-player or
 * multiplayer game, builds ghost cars from the position strings the server returns, and runs the
 * on-screen countdown before setting the race clock. It also tunes the player's car, speedometer,
 * terrain and coin multiplier. StartGame is the entry coroutine: in multiplayer it runs one of
 * three start paths and starts StartCountdown only if none of them set startGameError; in single
 * player it starts StartCountdown only once the server has returned a game id. Ghost cars are
 * appended to the shared ghostCars list, so indices 0 and 1 mean the first and second cars
 * created, and MultiplayerFollowPlayer and the replay path rely on that order. Other state is
 * shared through the GameSettings and GameStatus singletons and through fields such as
 * serverGameInstance, startGameError, startTime and gameStarted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Assets;
using EaseTools;
using Facebook.Unity;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;

public partial class GameController : MonoBehaviour
{
    /// <summary>
    /// Points the camera scripts at the ghost car at playerIndex and writes the other player's name
    /// on both opponent labels and the switch button. Index 0 is the first ghost created, which in
    /// the replay path is player 1, so its opponent is Player2Name; any other index shows
    /// Player1Name. It reads multiPlayerGameResult, which StartMultiplayerGameReplay fills before
    /// calling this.
    /// </summary>
    private void MultiplayerFollowPlayer(int playerIndex)
    {
        this.currentMultiplayerFollow = playerIndex;

        // The camera is looked up by its scene name here, while the lines below use the mainCamera
        // field; that object must carry MoveCamera, or GetComponent returns null and this
        // assignment throws.
        GameObject.Find("Main Camera").GetComponent<MoveCamera>().Car = this.ghostCars[playerIndex].Car.transform;

        // MoveCamera2 is optional and is only updated when it is attached.
        if (this.mainCamera.GetComponent<MoveCamera2>() != null)
        {
            this.mainCamera.GetComponent<MoveCamera2>().SetCar(this.ghostCars[playerIndex].Car.transform);
        }

        if (playerIndex == 0)
        {
            this.multiplayerNameFrontOpponentName.text = this.multiPlayerGameResult.Player2Name;
            this.multiplayerNameBackOpponentName.text = this.multiPlayerGameResult.Player2Name;
            this.multiPlayerGameControls.transform.Find("ButtonPlayerSwitch/Name").GetComponent<TextMeshProUGUI>().text
                                                                                  =
                                                                                      this.multiPlayerGameResult.Player2Name;
        }
        else
        {
            this.multiplayerNameFrontOpponentName.text = this.multiPlayerGameResult.Player1Name;
            this.multiplayerNameBackOpponentName.text = this.multiPlayerGameResult.Player1Name;
            this.multiPlayerGameControls.transform.Find("ButtonPlayerSwitch/Name").GetComponent<TextMeshProUGUI>().text
                                                                                  =
                                                                                      this.multiPlayerGameResult.Player1Name;
        }
    }

    /// <summary>
    /// Runs only on mobile and sets terrain detail from ScreenQualityIndex 0 to 3, where a lower
    /// index means a coarser heightmap and shorter tree and base-map distances. For example, index
    /// 0 gives pixel error 50 with trees drawn to 250, and index 3 gives pixel error 5 with trees
    /// drawn to 500. Any index outside 0 to 3 leaves the terrain as it is. A Terrain must exist
    /// under levelTerrainGameObject, or ter is null and the first assignment throws.
    /// </summary>
    private void PrepareLevelForMobile()
    {
        if (GameSettings.Instance.IsMobile == false)
        {
            return;
        }

        Terrain ter = this.levelTerrainGameObject.GetComponentInChildren<Terrain>();

        if (GameSettings.Instance.ScreenQualityIndex == 0)
        {
            ter.heightmapPixelError = 50;
            ter.treeBillboardDistance = 10;
            ter.treeDistance = 250;
            ter.basemapDistance = 200;
        }

        if (GameSettings.Instance.ScreenQualityIndex == 1)
        {
            ter.heightmapPixelError = 25;
            ter.treeBillboardDistance = 25;
            ter.treeDistance = 350;
            ter.basemapDistance = 300;
        }

        if (GameSettings.Instance.ScreenQualityIndex == 2)
        {
            ter.heightmapPixelError = 10;
            ter.treeBillboardDistance = 50;
            ter.treeDistance = 500;
            ter.basemapDistance = 500;
        }

        if (GameSettings.Instance.ScreenQualityIndex == 3)
        {
            ter.heightmapPixelError = 5;
            ter.treeBillboardDistance = 150;
            ter.treeDistance = 500;
            ter.basemapDistance = 1000;
        }

        CollectCoin[] collectCoins = this.levelGameObject.GetComponentsInChildren<CollectCoin>();

        foreach (CollectCoin collectCoin in collectCoins)
        {
        }
    }

    /// <summary>
    /// Activates exactly one of the two control canvases, UIMobile or UIFull, so both are never
    /// shown at once; both children must exist, or Find returns null and the call throws.
    /// </summary>
    private void AdjustUIForMobile()
    {
        if (GameSettings.Instance.IsMobile)
        {
            this.gameControls.transform.Find("MainGameControlsCanvas/UIMobile").gameObject.SetActive(true);
            this.gameControls.transform.Find("MainGameControlsCanvas/UIFull").gameObject.SetActive(false);
        }
        else
        {
            this.gameControls.transform.Find("MainGameControlsCanvas/UIMobile").gameObject.SetActive(false);
            this.gameControls.transform.Find("MainGameControlsCanvas/UIFull").gameObject.SetActive(true);
        }
    }

    private void LoadInterstitialImageAd()
    {
        if (GameSettings.Instance.HideAds)
        {
            return;
        }

    }


    private void ShowInterstitialImageAd()
    {
    }

    private void LoadInterstitialVideoAd()
    {
    }


    /// <summary>
    /// Mutes the background music and hides the view-ad button; AdCancelled and RewardUserForAd
    /// later restore the music through UpdateMusicStatus.
    /// </summary>
    private void ShowInterstitialVideoAd()
    {
        BackgroundMusic.Instance.Mute();

        this.buttonViewAd.SetActive(false);
    }

    /// <summary>
    /// Restores the music to whatever the settings allow and moves UI focus to the try-again button
    /// so keyboard or controller navigation has a target.
    /// </summary>
    private void AdCancelled()
    {
        BackgroundMusic.Instance.UpdateMusicStatus();

        GameObject buttonTryAgain = this.gameOverObject.transform.Find("Main/ButtonTryAgain").gameObject;
        EventSystem.current.SetSelectedGameObject(buttonTryAgain);

        this.ShowVideoAdButton();
    }

    private void ShowVideoAdButton()
    {
        if (GameStatus.Instance.TotalPoints == 0)
        {
            return;
        }

    }

    /// <summary>
    /// Posts the player id, the current game id and a hash of the two to the ad endpoint, then
    /// waits for the money refresh from the server, so the balance is re-read rather than changed
    /// locally. The response is not inspected: music and focus are restored whatever the outcome.
    /// It needs serverGameInstance, which the single-player branch of StartGame sets.
    /// </summary>
    IEnumerator RewardUserForAd()
    {
        WWWForm form = new WWWForm();
        form.AddField("UserId", GameSettings.Instance.PlayerId);
        form.AddField("GameId", this.serverGameInstance.GameGuid);
        // The hash is built from the same two values as the fields above, in the same order.
        form.AddField("HashValue",
                      HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId,
                                                      this.serverGameInstance.GameGuid));

        WWW adRewardRequest = new WWW("https://www.racing-backend.example/xracer25d/api/Ad", form);
        yield return adRewardRequest;

        // Waits for the money refresh to finish before the music and focus are restored.
        yield return GameSettings.Instance.UpdateMoneyFromServer();

        BackgroundMusic.Instance.UpdateMusicStatus();

        GameObject buttonTryAgain = this.gameOverObject.transform.Find("Main/ButtonTryAgain").gameObject;
        EventSystem.current.SetSelectedGameObject(buttonTryAgain);
    }


    /// <summary>
    /// Sets LevelFactor and then CoinFactor, which is LevelFactor times (1 + stage/5) rounded to
    /// one decimal. With no level override, LevelFactor is 1 + (LevelIndexForCoinFactor - 1)/5. For
    /// example, index 3 and stage 2 give a LevelFactor of 1.4 and a CoinFactor of 1.4 × 1.4 = 1.96,
    /// which rounds to 2.0 and is shown as "2.0x". With an override of 2 and stage 1, CoinFactor is
    /// 2 × 1.2 = 2.4.
    /// </summary>
    private void SetCoinFactor()
    {
        if (GameStatus.Instance.CurrentLevel.OverwriteLevelFactor != null)
        {
            GameStatus.Instance.LevelFactor = (float)GameStatus.Instance.CurrentLevel.OverwriteLevelFactor;
            // Dividing by 5d keeps the arithmetic in floating point, so integer stage and level
            // values are not truncated.
            GameStatus.Instance.CoinFactor = (float)Math.Round((
                                                                   double)GameStatus.Instance.CurrentLevel
                                                                                         .OverwriteLevelFactor *
                                                               (1 +
                                                                GameStatus.Instance.CurrentStage / 5d), 1);
        }
        else
        {
            // LevelFactor itself is left unrounded; only CoinFactor is rounded.
            GameStatus.Instance.LevelFactor =
                (float)(1 + (GameStatus.Instance.LevelIndexForCoinFactor - 1) / 5d);
            GameStatus.Instance.CoinFactor = (float)Math.Round(Convert.ToDouble(
            (
                1 + ((GameStatus.Instance.LevelIndexForCoinFactor - 1)) / 5d
            )
            *
            (
                1 + GameStatus.Instance.CurrentStage / 5d
            )
                                                              )
                                                             , 1);
        }

        // Needs a scene object named "CoinFactor" with a Text component. Its "0.0" format uses the
        // current culture, so the decimal separator follows the device locale.
        GameObject coinFactor = GameObject.Find("CoinFactor");
        coinFactor.GetComponent<Text>().text = GameStatus.Instance.CoinFactor.ToString("0.0") + "x";

        // Tweens the label's scale from 1 to 2 over half a second, and the single ping-pong loop
        // brings it back, with a cubic ease.
        LeanTween.value(coinFactor, (value) => { coinFactor.transform.localScale = new Vector3(value, value); }, 1f,
                        2f, 0.5f).setLoopPingPong(1).setEase(LeanTweenType.easeInOutCubic);
    }

    private void MethaneButtonPressed()
    {
        this.ignition = true;
    }

    /// <summary>
    /// Replaces only the camera's x tilt with the level's CameraXRotation and keeps its y and z
    /// rotation, then fixes the near clip plane at 5 units.
    /// </summary>
    private void SetCameraParameter()
    {
        Vector3 currentCamRotation = this.mainCamera.transform.eulerAngles;
        currentCamRotation.x = GameStatus.Instance.CurrentLevel.CameraXRotation;
        this.mainCamera.transform.eulerAngles = currentCamRotation;
        this.mainCamera.GetComponent<Camera>().nearClipPlane = 5.0f;
    }


    /// <summary>
    /// Shows the countdown panel and starts the race clock. For bonus or multiplayer games that are
    /// not replays, it plays the panel's sound and then shows "3", "2" and "1"; each number scales
    /// in, holds for 0.3 s, fades out in 0.1 alpha steps and stays hidden for 0.6 s. Every run
    /// except a replay then shows "GO!", and replays get no countdown text at all. In every case it
    /// sets TimeLeft, startTime and gameStarted, fades "GO!" and hides the panel about a second
    /// later.
    /// </summary>
    private IEnumerator StartCountdown()
    {
        this.countdownPanel.SetActive(true);

        TextMeshProUGUI countdownText = this.countdownPanel.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        countdownText.text = string.Empty;

        // Only bonus levels and multiplayer races get the 3-2-1 sequence; normal levels go
        // straight to "GO!".
        if (GameStatus.Instance.IsBonusLevel || GameStatus.Instance.IsMultiplayerGame)
        {
            // Replays, marked by a non-null MultiPlayerGameReplayGameId, skip the numbers because
            // the race is only being watched.
            if (GameStatus.Instance.MultiPlayerGameReplayGameId == null)
            {
                yield return new WaitForSeconds(0.9f);

                // The sound starts 0.1 s before "3" appears.
                this.countdownPanel.GetComponent<AudioSource>().Play();

                yield return new WaitForSeconds(0.1f);

                countdownText.text = "3";
                countdownText.GetComponent<EaseUI>().ScaleIn();
                yield return new WaitForSeconds(0.3f);

                for (float i = 1; i >= 0; i -= 0.1f)
                {
                    countdownText.alpha = i;
                    countdownText.text = "3";
                    yield return new WaitForSeconds(0.01f);
                }

                // The float steps of the loop may stop slightly above zero, so alpha is set to 0
                // explicitly before the pause.
                countdownText.alpha = 0;

                yield return new WaitForSeconds(0.6f);

                // Alpha is reset to 1 because the fade above left the text invisible.
                countdownText.alpha = 1;
                countdownText.text = "2";
                countdownText.GetComponent<EaseUI>().ScaleIn();
                yield return new WaitForSeconds(0.3f);

                for (float i = 1; i >= 0; i -= 0.1f)
                {
                    countdownText.alpha = i;
                    countdownText.text = "2";
                    yield return new WaitForSeconds(0.01f);
                }


                countdownText.alpha = 0;
                yield return new WaitForSeconds(0.6f);

                countdownText.alpha = 1;
                countdownText.text = "1";
                countdownText.GetComponent<EaseUI>().ScaleIn();
                yield return new WaitForSeconds(0.3f);

                for (float i = 1; i >= 0; i -= 0.1f)
                {
                    countdownText.alpha = i;
                    countdownText.text = "1";
                    yield return new WaitForSeconds(0.01f);
                }


                countdownText.alpha = 0;
                yield return new WaitForSeconds(0.6f);
            }
        }

        // "GO!" is shown on normal levels too, but never in a replay.
        if (GameStatus.Instance.MultiPlayerGameReplayGameId == null)
        {
            countdownText.alpha = 1;
            countdownText.text = "GO!";
        }

        // On normal levels "GO!" stays for 0.6 s before the clock starts; in bonus and multiplayer
        // races the clock starts as soon as "GO!" appears.
        if (!GameStatus.Instance.IsBonusLevel && !GameStatus.Instance.IsMultiplayerGame)
        {
            yield return new WaitForSeconds(0.6f);
        }

        // The start time is taken at this point, after "GO!" and any hold.
        this.startTime = DateTime.Now;

        if (GameStatus.Instance.MultiPlayerGameReplayGameId == null)
        {
            countdownText.GetComponent<EaseUI>().ScaleIn();
        }

        // A multiplayer race gets 90.5 s and every other race gets 30.5 s. The extra 500 ms keeps
        // the first display at the full second: 90.5 s gives Minutes 1 and Seconds 30, shown as
        // "01:30", and 30.5 s is shown as "00:30".
        if (GameStatus.Instance.IsMultiplayerGame)
        {
            GameStatus.Instance.TimeLeft = new TimeSpan(0, 0, 0, 90, 500);
        }
        else
        {
            GameStatus.Instance.TimeLeft = new TimeSpan(0, 0, 0, 30, 500);
        }

        // The race counts as started while "GO!" is still fading out.
        this.gameStarted = true;

        this.timeLeftText.text = string.Format("{0:D2}:{1:D2}", GameStatus.Instance.TimeLeft.Minutes,
                                               GameStatus.Instance.TimeLeft.Seconds);
        this.lastTimeUpdated = DateTime.Now;

        // The time panel is shown only for bonus and multiplayer races.
        if (GameStatus.Instance.IsBonusLevel || GameStatus.Instance.IsMultiplayerGame)
        {
            this.timePanel.SetActive(true);
        }

        yield return new WaitForSeconds(0.3f);

        for (float i = 1; i >= 0; i -= 0.1f)
        {
            countdownText.alpha = i;
            countdownText.text = "GO!";
            yield return new WaitForSeconds(0.01f);
        }


        countdownText.alpha = 0;
        yield return new WaitForSeconds(1f);

        this.countdownPanel.SetActive(false);
    }

    /// <summary>
    /// Starts the game on the server and then the countdown. In multiplayer a pending
    /// MultiPlayerGame takes the revenge path first, even when a replay id is also set, then a
    /// replay id, and otherwise a new game. Each of those paths sets startGameError on failure, and
    /// the countdown starts only if no error was set. In single player it sends a GET request and
    /// parses the result into serverGameInstance. It starts the countdown only when a game id came
    /// back; otherwise it shows the connection error window, whose button retries this whole
    /// coroutine.
    /// </summary>
    private IEnumerator StartGame()
    {
        if (GameStatus.Instance.IsMultiplayerGame)
        {
            if (GameStatus.Instance.MultiPlayerGame != null)
            {
                yield return this.StartMultiplayerGameRevenge();
            }
            else if (GameStatus.Instance.MultiPlayerGameReplayGameId != null)
            {
                yield return this.StartMultiplayerGameReplay();
            }
            else
            {
                yield return this.StartNewMultiplayerGame();
            }

            if (!this.startGameError)
            {
                base.StartCoroutine(this.StartCountdown());
            }
        }
        else
        {
            GameObject loadingAnimation = GameObject.Find("MainGameControlsCanvas").transform.Find("LoadingAnimation").gameObject;
            loadingAnimation.GetComponent<LoadingAnimation>().BeginAnimation();

            // The hash is URL-escaped because it goes into the query string; the player id and
            // level index are inserted as they are.
            WWW startGameRequest = new WWW(string.Format("https://www.racing-backend.example/xracer25d/api/Game?UserId={0}&Level={1}&HashValue={2}",
                                                     GameSettings.Instance.PlayerId,
                                                     GameStatus.Instance.CurrentLevelIndex,
                                                     WWW.EscapeURL(HashCommonFunctions.ComputeHash(
                                                                       GameSettings.Instance.PlayerId,
                                                                       GameStatus.Instance.CurrentLevelIndex))));

            yield return startGameRequest;

            
            try
            {
                // A parse error is swallowed here, and the check below decides only from what
                // serverGameInstance holds.
                this.serverGameInstance = JsonUtility.FromJson<StartGame>(startGameRequest.text);
                this.currentPlayerRecord = this.serverGameInstance.MaxPointsSoFar;
            }
            catch
            {
            }

            // The loading animation stops before either outcome is handled.
            loadingAnimation.GetComponent<LoadingAnimation>().StopAnimation();

            if (this.serverGameInstance == null ||
                string.IsNullOrEmpty(this.serverGameInstance.GameGuid))
            {
                this.connectionErrorWindow.SetActive(true);

                // Gives the retry button focus so it can be pressed without a mouse.
                EventSystem.current.SetSelectedGameObject(
                                                          this.connectionErrorWindow.transform.GetComponentInChildren<Button>().gameObject);

                this.connectionErrorWindow.GetComponentInChildren<Button>().onClick.AddListener(() =>
                                                                                   {
                                                                                       // The listener clears every listener before
                                                                                       // retrying, so each failure adds exactly one handler
                                                                                       // and one click starts exactly one new StartGame.
                                                                                       this.connectionErrorWindow
                                                                                           .GetComponentInChildren<
                                                                                                Button
                                                                                                >()
                                                                                           .onClick
                                                                                           .RemoveAllListeners();

                                                                                       this.connectionErrorWindow.SetActive(
                                                                                        false);

                                                                                       base.StartCoroutine(this
                                                                                        .StartGame());
                                                                                   });
            }
            else
            {
                base.StartCoroutine(this.StartCountdown());
            }
        }
    }

    /// <summary>
    /// Posts both player ids, the level index and the 1-based car index, with a hash of those four
    /// values in the same order. The parsed reply is stored in GameStatus. A null reply shows the
    /// connection message, and a Result of -2 or 1 shows the "GameAlreadyStarted" text; either way,
    /// OK returns to the main menu and startGameError is set. No ghost is created on this path.
    /// </summary>
    private IEnumerator StartNewMultiplayerGame()
    {
        WWWForm form = new WWWForm();
        form.AddField("User1Id", GameSettings.Instance.PlayerId);
        form.AddField("User2Id", GameStatus.Instance.MultiplayerOpponentId);
        form.AddField("LevelIndex", GameStatus.Instance.CurrentLevelIndex);
        // The car index is sent 1-based; CreateGhostCar subtracts 1 again when it looks the car up
        // in AvailableCars.
        form.AddField("CarIndex", GameStatus.Instance.CurrentCarIndex + 1);
        form.AddField("HashValue",
                      HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId,
                                                      GameStatus.Instance.MultiplayerOpponentId,
                                                      GameStatus.Instance.CurrentLevelIndex,
                                                      GameStatus.Instance.CurrentCarIndex + 1));

        WWW result = new WWW("https://www.racing-backend.example/xracer25d/api/MultiplayerGameStartPlayer1", form);

        yield return result;

        try
        {
            GameStatus.Instance.StartMultiPlayerGamePlayer1Result =
                JsonUtility.FromJson<StartMultiPlayerGamePlayer1Result>(result.text);
        }
        catch
        {
        }

        // A failed request leaves no result (the main menu clears it before a new game), and so
        // does a response that did not parse: the box then asks to check the connection.
        if (GameStatus.Instance.StartMultiPlayerGamePlayer1Result == null ||
            GameStatus.Instance.StartMultiPlayerGamePlayer1Result.Result == -2 ||
            GameStatus.Instance.StartMultiPlayerGamePlayer1Result.Result == 1)
        {
            //PopupGameAlreadyStarted

            GameObject newMessageBox = Instantiate<GameObject>(Resources.Load<GameObject>("MessageBox"));

            string gameAlreadyStarted = LanguageManager.Instance.GetTextValue("GameAlreadyStarted");

            newMessageBox.GetComponent<MessageBox>()
                         .Show(
                               LanguageManager.Instance.GetTextValue("Error"),
                               GameStatus.Instance.StartMultiPlayerGamePlayer1Result == null ? LanguageManager.Instance.GetTextValue("CheckInternetConnection") : gameAlreadyStarted,
                               MessageBoxButtons.OK
                              );

            // The OK action is set after Show, so the box must not run Button1 before this
            // assignment.
            newMessageBox.GetComponent<MessageBox>().Button1 = () => { this.GoToMainMenu(); };

            this.startGameError = true;
        }

        // This runs on the error path too, because the coroutine does not stop early after the
        // message box.
        GameStatus.Instance.CurrentCarPositions = new List<CarPosition>();
    }

    /// <summary>
    /// Joins an existing game as player 2 by posting the player id, the game id and the 1-based car
    /// index with their hash. A null reply or a Result of -2 shows the error box, sets
    /// startGameError and stops. Otherwise the opponent's recorded path in GameData becomes a ghost
    /// car using the opponent's car index and name, and that name goes on both opponent labels.
    /// </summary>
    private IEnumerator StartMultiplayerGameRevenge()
    {
        WWWForm form = new WWWForm();
        form.AddField("UserId", GameSettings.Instance.PlayerId);
        form.AddField("GameId", GameStatus.Instance.MultiPlayerGame.GameId);
        form.AddField("CarIndex", GameStatus.Instance.CurrentCarIndex + 1);
        form.AddField("HashValue", HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId,
                                                                   GameStatus.Instance.MultiPlayerGame.GameId,
                                                                   GameStatus.Instance.CurrentCarIndex + 1));

        WWW result = new WWW("https://www.racing-backend.example/xracer25d/api/MultiplayerGameStartPlayer2", form);

        yield return result;

        StartMultiPlayerGamePlayer2Result data = null;

        try
        {
            data = JsonUtility.FromJson<StartMultiPlayerGamePlayer2Result>(result.text);
        }
        catch
        {
        }

        // data stays null if the request failed or the response did not parse: the box then asks
        // to check the connection.
        if (data == null || data.Result == -2)
        {
            //PopupGameAlreadyStarted

            GameObject newMessageBox = Instantiate<GameObject>(Resources.Load<GameObject>("MessageBox"));

            string gameAlreadyStarted = LanguageManager.Instance.GetTextValue("GameAlreadyStarted");

            newMessageBox.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("Error"),
                                                          data == null ? LanguageManager.Instance.GetTextValue("CheckInternetConnection") : gameAlreadyStarted, MessageBoxButtons.OK);

            newMessageBox.GetComponent<MessageBox>().Button1 = () => { this.GoToMainMenu(); };

            this.startGameError = true;

            yield break;
        }

        // GameData holds records separated by '|', each of the form "time,x,y,rotation", which
        // CreateGhostCar parses.
        string[] carPositions = data.GameData.Split('|');

        this.CreateGhostCar(carPositions, GameStatus.Instance.MultiPlayerGame.CarIndex,
                            GameStatus.Instance.MultiPlayerGame.Player2Name, true,
                            Resources.Load<Material>("Materials/BodyGhost"));

        // ghostCars[0] is this opponent ghost only when the list was empty before this call.
        this.ghostCars[0].Car.SetActive(true);

        GameStatus.Instance.CurrentCarPositions = new List<CarPosition>();

        this.multiplayerNameFrontOpponentName.text = GameStatus.Instance.MultiPlayerGame.Player2Name;
        this.multiplayerNameBackOpponentName.text = GameStatus.Instance.MultiPlayerGame.Player2Name;
    }
    
    /// <summary>
    /// Fetches a finished game in detail by player id and game id, with the hash URL-escaped for
    /// the query string. It builds player 1's ghost first, at index 0, and player 2's second, at
    /// index 1, shows both, and has the camera follow player 1. A null result shows the connection
    /// error, sets startGameError and stops.
    /// </summary>
    private IEnumerator StartMultiplayerGameReplay()
    {
        string hashValue =
            WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId,
                                                          GameStatus.Instance.MultiPlayerGameReplayGameId));

        string url = string.Format(
            "https://www.racing-backend.example/xracer25d/api/MultiplayerGame?PlayerId={0}&GameId={1}&Details=1&HashValue={2}",
            GameSettings.Instance.PlayerId, GameStatus.Instance.MultiPlayerGameReplayGameId, hashValue);

        WWW result = new WWW(url);
       

        yield return result;

        try
        {
            this.multiPlayerGameResult = JsonUtility.FromJson<MultiPlayerGameResult>(result.text);
        }
        catch
        {
        }

        // A failed request or a response that did not parse leaves no game to replay.
        if (this.multiPlayerGameResult == null)
        {
            GameObject newMessageBox = Instantiate<GameObject>(Resources.Load<GameObject>("MessageBox"));
            newMessageBox.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("Error"),
                                                          LanguageManager.Instance.GetTextValue("CheckInternetConnection"), MessageBoxButtons.OK);
            newMessageBox.GetComponent<MessageBox>().Button1 = () => { this.GoToMainMenu(); };
            this.startGameError = true;
            yield break;
        }

        string player1Data = this.multiPlayerGameResult.Player1Data;
        string player2Data = this.multiPlayerGameResult.Player2Data;

        this.CreateGhostCar(player1Data.Split('|'), this.multiPlayerGameResult.Player1CarIndex,
                            this.multiPlayerGameResult.Player1Name, true,
                            Resources.Load<Material>("Materials/BodyGhost"));
        this.CreateGhostCar(player2Data.Split('|'), this.multiPlayerGameResult.Player2CarIndex,
                            this.multiPlayerGameResult.Player2Name, true,
                            Resources.Load<Material>("Materials/BodyGhost"));

        this.ghostCars[0].Car.SetActive(true);
        this.ghostCars[1].Car.SetActive(true);

        this.MultiplayerFollowPlayer(0);
    }

    /// <summary>
    /// Builds a ghost car from recorded positions and appends it to ghostCars. Each non-empty
    /// segment is "ms,x,y,rotation"; for example "1200,3.5,-0.25,90" gives TimeInMS 1200, Position
    /// (3.5, -0.25, 0) and Rotation 90. Empty segments, such as the one after a trailing '|', are
    /// skipped. A segment with fewer than four items throws IndexOutOfRangeException, and a
    /// non-numeric value throws FormatException. The car prefab is stripped of physics, sound,
    /// lights and control, so it only shows the recorded path.
    /// </summary>
    private void CreateGhostCar(string[] carPositions, int carIndex, string playerName, bool isGhost, Material material)
    {
        GhostCar ghostCarInstance = new GhostCar();
        ghostCarInstance.Positions = new List<CarPosition>();

        // Index is the list count before the add at the end, so it equals the ghost's position in
        // ghostCars.
        ghostCarInstance.Index = this.ghostCars.Count;

        foreach (string pos in carPositions)
        {
            if (string.IsNullOrEmpty(pos))
            {
                continue;
            }

            CarPosition cp = new CarPosition();
            string[] items = pos.Split(',');
            cp.TimeInMS = Int32.Parse(items[0]);
            cp.Position = new Vector3()
            {
                x = float.Parse(items[1], CultureInfo.InvariantCulture),
                y = float.Parse(items[2], CultureInfo.InvariantCulture)
            };
            cp.Rotation = float.Parse(items[3], CultureInfo.InvariantCulture);
            ghostCarInstance.Positions.Add(cp);
        }

        // carIndex is 1-based: 1 loads the "Ghost" prefab of AvailableCars[0], and 0 or less
        // throws. The copy is parented under the scene object "Car" and keeps its prefab local
        // transform because worldPositionStays is false.
        ghostCarInstance.Car =
            (GameObject)Instantiate(
                                    Resources.Load(
                                                   string.Format("Cars/{0}Ghost",
                                                                 Assets.Car.AvailableCars[carIndex - 1]
                                                                       .Name)),
                                    GameObject
                                        .Find("Car")
                                        .transform,
                                    false
                                   );

        // Keeps the first renderer found in the hierarchy.
        ghostCarInstance.ObjectRenderer = ghostCarInstance.Car.GetComponentInChildren<Renderer>();

        // The ghost stays hidden until the caller activates it.
        ghostCarInstance.Car.SetActive(false);

        // Particle systems stay on the ghost but stop emitting.
        foreach (ParticleSystem ps in ghostCarInstance.Car.GetComponentsInChildren<ParticleSystem>())
        {
            ParticleSystem.EmissionModule emission = ps.emission;
            emission.enabled = false;
        }

        // Joints are removed before rigidbodies because a joint needs a Rigidbody, and Unity does
        // not destroy a component another component requires. DestroyImmediate removes each
        // component now, so the later GetComponentsInChildren calls no longer find it.
        foreach (ConfigurableJoint cj in ghostCarInstance.Car.GetComponentsInChildren<ConfigurableJoint>())
        {
            DestroyImmediate(cj);
        }

        // Without rigidbodies and colliders, the ghost neither falls under physics nor collides
        // with the player's car.
        foreach (Rigidbody rb in ghostCarInstance.Car.GetComponentsInChildren<Rigidbody>())
        {
            DestroyImmediate(rb);
        }

        foreach (LensFlare lf in ghostCarInstance.Car.GetComponentsInChildren<LensFlare>())
        {
            DestroyImmediate(lf);
        }

        foreach (Collider col in ghostCarInstance.Car.GetComponentsInChildren<Collider>())
        {
            DestroyImmediate(col);
        }

        foreach (Light light in ghostCarInstance.Car.GetComponentsInChildren<Light>())
        {
            DestroyImmediate(light);
        }

        foreach (WheelEffects component in ghostCarInstance.Car.GetComponentsInChildren<WheelEffects>())
        {
            DestroyImmediate(component);
        }

        foreach (AudioSource component in ghostCarInstance.Car.GetComponentsInChildren<AudioSource>())
        {
            DestroyImmediate(component);
        }

        // CarUserControl goes before CarController because it requires a CarController on the same
        // object.
        foreach (CarUserControl component in ghostCarInstance.Car.GetComponentsInChildren<CarUserControl>())
        {
            DestroyImmediate(component);
        }

        foreach (CarAudio component in ghostCarInstance.Car.GetComponentsInChildren<CarAudio>())
        {
            DestroyImmediate(component);
        }

        foreach (CarController component in ghostCarInstance.Car.GetComponentsInChildren<CarController>())
        {
            DestroyImmediate(component);
        }

        // With a null material the prefab keeps its own materials and Materials stays unset.
        if (material != null)
        {
            ghostCarInstance.Materials = new List<Material>();

            foreach (Renderer rend in ghostCarInstance.Car.GetComponentsInChildren<Renderer>())
            {
                rend.material = material;
                // Reading rend.material after the assignment gives the per-renderer instance Unity
                // creates, so each stored entry can be changed without touching the shared asset
                // or the other renderers.
                ghostCarInstance.Materials.Add(rend.material);
            }
        }

        // Each wheel is lowered by 0.1 local units; LowerWheel does that for the four named wheels,
        // which must exist under "Car" or Find returns null and this throws.
        this.LowerWheel(ghostCarInstance.Car.transform.Find("Car/WheelRR").transform);
        this.LowerWheel(ghostCarInstance.Car.transform.Find("Car/WheelFR").transform);
        this.LowerWheel(ghostCarInstance.Car.transform.Find("Car/WheelRL").transform);
        this.LowerWheel(ghostCarInstance.Car.transform.Find("Car/WheelFL").transform);

        // The wheel list is in the order RR, FR, RL, FL.
        ghostCarInstance.Wheels = new List<GameObject>();
        ghostCarInstance.Wheels.Add(ghostCarInstance.Car.transform.Find("Car/WheelRR").gameObject);
        ghostCarInstance.Wheels.Add(ghostCarInstance.Car.transform.Find("Car/WheelFR").gameObject);
        ghostCarInstance.Wheels.Add(ghostCarInstance.Car.transform.Find("Car/WheelRL").gameObject);
        ghostCarInstance.Wheels.Add(ghostCarInstance.Car.transform.Find("Car/WheelFL").gameObject);

        // The name label is created under "Car" as a sibling of the ghost rather than as its
        // child, so it does not move with the ghost on its own. Its rotation is set to a fixed 90°
        // turn about y.
        ghostCarInstance.Name = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("PlayerName"),
                                                               GameObject
                                                                   .Find("Car")
                                                                   .transform,
                                                               false);
        ghostCarInstance.Name.transform.rotation = Quaternion.Euler(0, 90f, 0);

        ghostCarInstance.Name.transform.Find("Name").GetComponent<TextMeshPro>().text = playerName;
        // The text component is cached so the label can be updated without another Find.
        ghostCarInstance.NameText = ghostCarInstance.Name.transform.Find("Name").GetComponent<TextMeshPro>();

        ghostCarInstance.IsGhost = isGhost;

        this.ghostCars.Add(ghostCarInstance);
    }

    /// <summary>
    /// Lowers a wheel by 0.1 local units; for example, a wheel at local y 0.35 moves to 0.25.
    /// </summary>
    private void LowerWheel(Transform wheelTransform)
    {
        Vector3 pos = wheelTransform.localPosition;
        pos = new Vector3(pos.x, pos.y - 0.1f, pos.z);
        wheelTransform.localPosition = pos;
    }

    /// <summary>
    /// Sets up the player's car. It fills the fuel and picks the speedometer type from
    /// MaxSpeedBase: up to 200 is type 0, 201 to 240 is type 1, and anything higher is type 2, so
    /// 220 gives type 1. SetSpeedometer reads that type, so it has to run after the choice.
    /// SetCarParams is forced so the first setup applies whatever the last nitro state was.
    /// </summary>
    private void InitCar()
    {
        GameStatus.Instance.CurrentFuel = GameStatus.Instance.CarParameter.MaxFuel;

        if (GameStatus.Instance.CarParameter.MaxSpeedBase <= 200)
        {
            this.speedometerType = 0;
        }
        else if (GameStatus.Instance.CarParameter.MaxSpeedBase <= 240)
        {
            this.speedometerType = 1;
        }
        else
        {
            this.speedometerType = 2;
        }

        this.SetSpeedometer();


        this.SetWheelMud();

        this.SetCarParams(true, false);

        Rigidbody rigidbody = GameStatus.Instance.CarGameObject.GetComponent<Rigidbody>();
        rigidbody.mass = GameStatus.Instance.CarParameter.WeightInKg;

        this.ActivateLights(GameStatus.Instance.CurrentLevel.LightsAlwaysOn);

        this.damageSmoke = Resources.Load<GameObject>("DamageSmoke");
        // Setting localPosition on the asset returned by Resources.Load changes the loaded prefab
        // itself. The instance then copies that offset, and because worldPositionStays is false it
        // sits at the nitro particles' position under their parent.
        this.damageSmoke.transform.localPosition = this.NitroParticles.transform.localPosition;
        this.damageSmokeInstance = Instantiate(this.damageSmoke, this.NitroParticles.transform.parent, false);
        this.damageSmokeInstance.SetActive(false);

        Assets.Car.ChangeCarColor(GameStatus.Instance.CarGameObject, GameStatus.Instance.CarColor);
    }

    /// <summary>
    /// Loads the dial sprite for the speedometer type. Metric dials are 200, 280 and 360, and
    /// imperial dials are 140, 200 and 240 for types 0, 1 and 2. Any other type leaves the sprite
    /// unchanged. A scene object named "Speedometer" with an Image is needed.
    /// </summary>
    private void SetSpeedometer()
    {
        if (GameSettings.Instance.UseMetricSystem)
        {
            if (this.speedometerType == 0)
            {
                GameObject.Find("Speedometer").GetComponent<Image>()
                          .sprite = Resources.Load<Sprite>("Speedometer200");
            }

            if (this.speedometerType == 1)
            {
                GameObject.Find("Speedometer").GetComponent<Image>()
                          .sprite = Resources.Load<Sprite>("Speedometer280");
            }

            if (this.speedometerType == 2)
            {
                GameObject.Find("Speedometer").GetComponent<Image>()
                          .sprite = Resources.Load<Sprite>("Speedometer360");
            }
        }
        else
        {
            if (this.speedometerType == 0)
            {
                GameObject.Find("Speedometer").GetComponent<Image>()
                          .sprite = Resources.Load<Sprite>("Speedometer140MI");
            }

            if (this.speedometerType == 1)
            {
                GameObject.Find("Speedometer").GetComponent<Image>()
                          .sprite = Resources.Load<Sprite>("Speedometer200MI");
            }

            if (this.speedometerType == 2)
            {
                GameObject.Find("Speedometer").GetComponent<Image>()
                          .sprite = Resources.Load<Sprite>("Speedometer240MI");
            }
        }
    }

    /// <summary>
    /// Does nothing without m_Car. It recomputes grip and torque only when forced or when the nitro
    /// state differs from the last applied one, so calling it repeatedly with the same state costs
    /// nothing.
    /// </summary>
    private void SetCarParams(bool force, bool nitro)
    {
        if (this.m_Car == null)
        {
            return;
        }

        if (force || nitro != this.lastNitro)
        {
            // The factor starts at 1, is halved for a damaged car and multiplied by 1.5 for nitro,
            // so a damaged car on nitro gets 0.75.
            float damageInfluence = 1;

            if (GameStatus.Instance.IsCarDamaged)
            {
                damageInfluence = 0.5f;
            }

            if (nitro)
            {
                damageInfluence *= 1.5f;
            }

            this.SetWheelGrip(GameStatus.Instance.CarParameter.Grip * damageInfluence);

            // Torque is 15 × KW × factor; for example, 100 kW gives 1500 undamaged, 2250 with
            // nitro and 750 when damaged. Top speed is set unscaled, so damage and nitro do not
            // change it.
            GameStatus.Instance.CarGameObject.GetComponentInChildren<CarController>()
                      .SetFullTorqueOverAllWheels(
                                                  15 * GameStatus.Instance.CarParameter.KW * damageInfluence);
            GameStatus.Instance.CarGameObject.GetComponentInChildren<CarController>()
                      .SetTopSpeed(GameStatus.Instance.CarParameter.MaxSpeed);

            // lastNitro is updated only when the parameters were actually applied, which keeps the
            // comparison above in step with the car's current setup.
            this.lastNitro = nitro;
        }
    }
}
