/*
 * Drives the multiplayer result screen: it reports this player's recorded run and points to the
 * server, then polls every three seconds until the opponent's result is in. Start picks the path,
 * using the player 1 or player 2 endpoint depending on whether GameStatus holds a MultiPlayerGame;
 * replays and other cases go straight to polling. Each poll answer spawns the result cars and
 * fills player1Points and player2Points. Update watches those fields, which start at -1, and
 * launches the count-up animations and BeginAnimation once each. After both counts finish, the
 * winner, treasure chest and Elo changes are shown; the menu buttons appear once the first count
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine.EventSystems;
using TMPro;
using Assets;
using UnityEngine.Networking;
using System.Globalization;

public class GameOver : MonoBehaviour {

    private static bool bannerAdReady;

    private GameObject firstCar;
    private GameObject secondCar;
    /// <summary>
    /// -1 marks a score not yet received; Update starts the animations only after a value is 0 or
    /// more.
    /// </summary>
    private int player1Points = -1;
    private int player2Points = -1;
    /// <summary>
    /// Indexes into Car.AvailableCars, set from the server's car index minus one, so a server value
    /// of 1 picks the first car.
    /// </summary>
    private int carIndex1 = -1;
    private int carIndex2 = -1;

    public Transform FirstCarPosition;
    public Transform SecondCarPosition;
    public GameObject Firework;
    public GameObject TreasureChest;
    private CarController carController1;
    private CarController carController2;
    private TextMeshProUGUI pointsPlayer1;
    private TextMeshProUGUI pointsPlayer2;
    private string player1Name;
    private string player2Name;
    /// <summary>
    /// Counts finished AnimateText runs; BeginAnimation waits until it reaches 2, one for each
    /// player.
    /// </summary>
    private int animationFinishedCount = 0;
    private bool animationInProgress = false;
    private bool player1AnimationInProgress = false;
    private bool player2AnimationInProgress = false;
    /// <summary>
    /// Set by any click or by controller button 0; count-ups still running then jump straight to
    /// their final value.
    /// </summary>
    private bool resultAnimationAborted = false;

    private bool car1Spawned = false;
    private MultiPlayerGameResult multiPlayerGameResult = null;
    private string multiplayerGameId;
    private GameObject buttonFriend;
    private GameObject buttonRevenge;
    private GameObject buttonReplay;
    private ShowAchievement showAchievement;
    private GameObject buttons;
    private bool adShown = false;
    private GameObject connectionErrorWindow;

    void Start()
    {
        GameStatus.Instance.VerifyChecksum();

        // The error window is created once, hidden, and reused by the retry handler in
        // WriteMultiplayerGameEndPlayer1.
        connectionErrorWindow = Instantiate(Resources.Load<GameObject>("ConnectionErrorWindow"));
        connectionErrorWindow.SetActive(false);

        LoadInterstitialImageAd();

        showAchievement = GameObject.Find("AchievementCanvas").GetComponent<ShowAchievement>();

        TreasureChest.SetActive(false);

        buttonFriend = GameObject.Find("ButtonAddFriend");
        buttonFriend.SetActive(false);

        buttonRevenge = GameObject.Find("ButtonRevenge");
        buttonReplay = GameObject.Find("ButtonReplay");
        buttonRevenge.SetActive(false);
        buttonReplay.SetActive(false);

        if (BackgroundMusic.Instance != null) {
            BackgroundMusic.Instance.PlayGameOverMusic();
        }

        buttons = GameObject.Find("Buttons");
        // The menu buttons stay hidden until ContinueAfterImageAd or the no-game case in
        // PollMultiplayerGameResult shows them.
        buttons.SetActive(false);

        // With a replay id set, nothing is sent and the result is only polled. Otherwise, a
        // missing MultiPlayerGame selects the player 1 endpoint and a present one selects the
        // player 2 endpoint.
        if (GameStatus.Instance.IsMultiplayerGame && GameStatus.Instance.MultiPlayerGameReplayGameId == null)
        {
            if (GameStatus.Instance.MultiPlayerGame == null)
            {
                StartCoroutine(WriteMultiplayerGameEndPlayer1());
            }
            else
            {
                StartCoroutine(WriteMultiplayerGameEndPlayer2());
            }
        }
        else
        {
            StartCoroutine(PollMultiplayerGameResult());
        }
    }

	private IEnumerator WriteMultiplayerGameEndPlayer1()
    {
        // Without recorded car positions there is nothing to send, and the coroutine ends without
        // starting the poll; an empty GameId below does the same.
        if (GameStatus.Instance.IsMultiplayerGame == false || GameStatus.Instance.CurrentCarPositions.Count == 0)
        {
            yield break;
        }

        string gameData = GetGameCarData();
        if (!string.IsNullOrEmpty(GameStatus.Instance.StartMultiPlayerGamePlayer1Result.GameId))
        {
            var form = new WWWForm();
            form.AddField("GameId", GameStatus.Instance.StartMultiPlayerGamePlayer1Result.GameId);
            form.AddField("UserId", GameSettings.Instance.PlayerId);
            form.AddField("GameData", gameData);
            // A detected hack sends -1 as points, and the hash uses the same substituted value so
            // field and hash agree.
            form.AddField("Points", GameStatus.Instance.HackDetected ? -1 : GameStatus.Instance.TotalPoints);
            form.AddField("HashValue", HashCommonFunctions.ComputeHash(GameStatus.Instance.StartMultiPlayerGamePlayer1Result.GameId, GameSettings.Instance.PlayerId, GameStatus.Instance.HackDetected ? -1 : GameStatus.Instance.TotalPoints));

            var result = new WWW("https://www.game-server.example/xracer25d/api/MultiplayerGameEndPlayer1", form);

            yield return result;

            MultiPlayerGameEndPlayer1Result multiPlayerGameEndResult = null;

            // A failed request or malformed JSON leaves the result null, which opens the retry
            // window below.
            try {
                multiPlayerGameEndResult = JsonUtility.FromJson<MultiPlayerGameEndPlayer1Result>(result.text);
            } catch (Exception e) {
                Debug.Log(e.ToString());
            }

            if (multiPlayerGameEndResult == null) {
				connectionErrorWindow.SetActive(true);
				EventSystem.current.SetSelectedGameObject(connectionErrorWindow.transform.GetComponentInChildren<Button>().gameObject);
				// The handler removes all listeners first so each retry registers exactly one,
				// then restarts this whole coroutine, which rebuilds and resends the form.
				connectionErrorWindow.GetComponentInChildren<Button>().onClick.AddListener(() => {
					connectionErrorWindow.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
					connectionErrorWindow.SetActive(false);
                    StartCoroutine(WriteMultiplayerGameEndPlayer1());
				});
            }
            else
            {
                // The friend button is offered only when the server reports the opponent is not a
                // friend.
                if (multiPlayerGameEndResult.IsFriend == false)
                {
                    buttonFriend.SetActive(true);
                }

                TestAchievements();

                // Polling starts only after a successful write.
                StartCoroutine(PollMultiplayerGameResult());
            }
        }
    }

    private IEnumerator WriteMultiplayerGameEndPlayer2()
    {
        if (GameStatus.Instance.MultiPlayerGame != null && string.IsNullOrEmpty(GameStatus.Instance.MultiPlayerGame.GameId) == false)
        {
            string gameData = GetGameCarData();
            var form = new WWWForm();
            form.AddField("GameId", GameStatus.Instance.MultiPlayerGame.GameId);
            form.AddField("UserId", GameSettings.Instance.PlayerId);
            form.AddField("GameData", gameData);
            form.AddField("Points", GameStatus.Instance.HackDetected ? -1 : GameStatus.Instance.TotalPoints);
            form.AddField("HashValue", HashCommonFunctions.ComputeHash(GameStatus.Instance.MultiPlayerGame.GameId, GameSettings.Instance.PlayerId, GameStatus.Instance.HackDetected ? -1 : GameStatus.Instance.TotalPoints));

            var result = new WWW("https://www.game-server.example/xracer25d/api/MultiplayerGameEndPlayer2", form);

            yield return result;

            // The response is not inspected; achievements and polling follow as soon as the
            // request completes, whatever its outcome.
            TestAchievements();

            StartCoroutine(PollMultiplayerGameResult());
        }
    }

    /// <summary>
    /// Serializes each recorded position as time,x,y,rotation followed by '|'. Invariant culture
    /// keeps '.' as the decimal mark, coordinates keep up to two decimals and rotation is
    /// truncated: TimeInMS 1500, x 3.14159, y -2.5, rotation 90.7 give "1500,3.14,-2.5,90|". An
    /// empty list gives an empty string.
    /// </summary>
    private static string GetGameCarData()
    {
        string gameCarData = string.Empty;
        foreach (CarPosition carPosition in GameStatus.Instance.CurrentCarPositions)
        {
            gameCarData += string.Format(CultureInfo.InvariantCulture, "{0},{1:0.##},{2:0.##},{3:0.##}|",
                carPosition.TimeInMS,
                carPosition.Position.x,
                carPosition.Position.y,
                (int)carPosition.Rotation
            );
        }

        return gameCarData;
    }
    
    /// <summary>
    /// Sets car1Spawned first so later polls do not spawn a second copy. The prefab is loaded by
    /// car name from Resources/Cars and parented to FirstCarPosition.
    /// </summary>
    void SpawnCar1()
    {
        car1Spawned = true;

        // Spawn first car
		firstCar = Instantiate<GameObject>(Resources.Load<GameObject>(string.Format("Cars/{0}", Car.AvailableCars[carIndex1].Name)), FirstCarPosition.transform.position, FirstCarPosition.transform.rotation, FirstCarPosition);
		carController1 = firstCar.GetComponentInChildren<CarController>();
        carController1.Skidding = false;

        // Particle systems and lights are destroyed as components; the car object itself stays and
        // is driven by Update.
        foreach (ParticleSystem particles in firstCar.GetComponentsInChildren<ParticleSystem>())
        {
            Destroy(particles);
        }

        foreach (Light light in firstCar.GetComponentsInChildren<Light>())
        {
            Destroy(light);
        }

		// Player Names
        GameObject panel = GameObject.Find("ResultPanel");
        // Both names are set here because the first poll answer already carries them, even while
        // player 2's score is still pending.
        panel.transform.Find("PanelPlayer1/Panel/PlayerName").GetComponent<TextMeshProUGUI>().text = player1Name;
        panel.transform.Find("PanelPlayer2/Panel/PlayerName").GetComponent<TextMeshProUGUI>().text = player2Name;

        pointsPlayer1 = panel.transform.Find("PanelPlayer1/Panel/Points").GetComponent<TextMeshProUGUI>();
    }
    
    /// <summary>
    /// Repeats SpawnCar1's setup for the opponent's car. It also hides the waiting text and shows
    /// the revenge and replay buttons, since it runs only once both results are known.
    /// </summary>
    void SpawnCar2()
    {
        // Spawn next car
        secondCar = Instantiate<GameObject>(Resources.Load<GameObject>(string.Format("Cars/{0}", Car.AvailableCars[carIndex2].Name)), SecondCarPosition.transform.position, SecondCarPosition.transform.rotation, SecondCarPosition);
		carController2 = secondCar.GetComponentInChildren<CarController>();
        carController2.Skidding = false;
        
        foreach (ParticleSystem particles in secondCar.GetComponentsInChildren<ParticleSystem>())
        {
            Destroy(particles);
        }

        foreach (Light light in secondCar.GetComponentsInChildren<Light>())
        {
            Destroy(light);
        }

        GameObject panel = GameObject.Find("ResultPanel");
        pointsPlayer2 = panel.transform.Find("PanelPlayer2/Panel/Points").GetComponent<TextMeshProUGUI>();
        panel.transform.Find("PanelPlayer2/Panel/WaitingText").gameObject.SetActive(false);

        buttonRevenge.SetActive(true);
        buttonReplay.SetActive(true);
    }

    void Update()
    {
        // Controller button 1 acts as back, but only while the menu buttons are visible.
        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && buttons.activeSelf)
        {
            OnClickMainMenu();
        }

        // Any click or controller button 0 aborts the count-up animations.
        if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Joystick1Button0))
        {
            resultAnimationAborted = true;
        }

        // Drive cars
        if (firstCar != null)
        {
            // Each car creeps forward with a throttle of 0.05 until it is more than 5 units from
            // its spawn transform. It then gets zero throttle and a 0.001 brake, passed as both
            // the footbrake and handbrake arguments.
            float steering = 0f;
            float accel = 0.05f;
            float footbrake = 0.0f;
            float distance = Vector3.Distance(firstCar.transform.position, FirstCarPosition.position);
            if (distance > 5f)
            {
                accel = 0.0f;
                footbrake = 0.001f;
            }

            carController1.Move(steering, accel, footbrake, footbrake);
        }

        if (secondCar != null)
        {
            float steering = 0f;
            float accel = 0.05f;
            float footbrake = 0.0f;
            float distance = Vector3.Distance(secondCar.transform.position, SecondCarPosition.position);
            if (distance > 5f)
            {
                accel = 0.0f;
                footbrake = 0.001f;
            }

            carController2.Move(steering, accel, footbrake, footbrake);
        }

        // The -1 sentinels keep these blocks idle until the poll fills the scores, and the
        // progress flags make each coroutine start only once.
        if (player1Points >= 0 && player2Points >= 0 && animationInProgress == false)
        {
            animationInProgress = true;
            StartCoroutine(BeginAnimation());
        }

        if (player1Points >= 0 && player1AnimationInProgress == false)
        {
            player1AnimationInProgress = true;
            StartCoroutine(AnimateText(pointsPlayer1, player1Points));
        }

        if (player2Points >= 0 && player2AnimationInProgress == false)
        {
            player2AnimationInProgress = true;
            StartCoroutine(AnimateText(pointsPlayer2, player2Points));
        }
    }

    /// <summary>
    /// Relies on multiPlayerGameResult, which the poll sets before either score can leave -1.
    /// </summary>
    private IEnumerator BeginAnimation()
    {
        if (multiPlayerGameResult.IsFriend == false)
        {
            buttonFriend.SetActive(true);
        }

        // Waits in 0.1 s steps until both AnimateText coroutines have finished.
        while (animationFinishedCount < 2)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (AmITheWinner())
        {
            Firework.SetActive(true);

            // Win achievements are skipped for replays.
            if (GameStatus.Instance.MultiPlayerGameReplayGameId == null)
            {
                showAchievement.Show(AchievementType.WinAMultiplayerGame, false);

                // The won counter is compared with 9 and 99 for the 10 and 100 win achievements.
                if (GameSettings.Instance.MultiplayerGamesWon >= 9)
                {
                    showAchievement.Show(AchievementType.Win10MultiplayerGames, false);
                }

                if (GameSettings.Instance.MultiplayerGamesWon >= 99)
                {
                    showAchievement.Show(AchievementType.Win100MultiplayerGames, false);
                }
            }
        }

        // Has price diamonds?
        if (multiPlayerGameResult.PriceDiamonds > 0)
        {
            // The chest appears only when the local player is the strict winner; a tie matches
            // neither branch. For player 2 the chest moves to x 2.5 and the collect button is
            // repositioned; for player 1 it moves to x -2.5. In both cases the loser's score is
            // dimmed to half alpha.
            if (player1Points < player2Points && multiPlayerGameResult.Player2Id == GameSettings.Instance.PlayerId)
            {
                TreasureChest.SetActive(true);

                pointsPlayer1.color = new Color(1f, 1f, 1f, 0.5f);

                TreasureChest.transform.position = new Vector3(2.5f, TreasureChest.transform.position.y, TreasureChest.transform.position.z);

                RectTransform rectTransform1 = GameObject.Find("ButtonCollectTreasureChest").GetComponent<RectTransform>();
                rectTransform1.anchoredPosition = new Vector2(1800, 100);
            }

            if (player2Points < player1Points && multiPlayerGameResult.Player1Id == GameSettings.Instance.PlayerId)
            {
                TreasureChest.SetActive(true);
                pointsPlayer2.color = new Color(1f, 1f, 1f, 0.5f);
                TreasureChest.transform.position = new Vector3(-2.5f, TreasureChest.transform.position.y, TreasureChest.transform.position.z);
            }
        }

        GameObject resultPanel = GameObject.Find("ResultPanel");
        StyleEloPointsText(resultPanel.transform.Find("PanelPlayer1/Panel/EloPoints").GetComponent<TextMeshProUGUI>(), multiPlayerGameResult.EloPointsPlayer1);
        StyleEloPointsText(resultPanel.transform.Find("PanelPlayer2/Panel/EloPoints").GetComponent<TextMeshProUGUI>(), multiPlayerGameResult.EloPointsPlayer2);
    }

    /// <summary>
    /// Gains get a '+' and green, losses keep the int's own minus sign in red, and zero is grey: 12
    /// shows "+12" and -8 shows "-8".
    /// </summary>
    void StyleEloPointsText(TextMeshProUGUI textMesh, int points)
    {
        if (points > 0)
        {
            textMesh.text = "+" + points;
            textMesh.color = new Color(0f, 1f, 0f);
            return;
        }

        if (points < 0)
        {
            textMesh.text = points.ToString();
            textMesh.color = new Color(1f, 0f, 0f);
            return;
        }

        textMesh.text = "0";
        textMesh.color = new Color(0.5f, 0.5f, 0.5f);
    }

    /// <summary>
    /// A tie counts as a win for whichever player is local.
    /// </summary>
    private bool AmITheWinner()
    {
        if (multiPlayerGameResult.Player1Id == GameSettings.Instance.PlayerId)
        {
            return player1Points >= player2Points;
        }

        return player2Points >= player1Points;
    }

	/// <summary>
	/// Thresholds 9 and 99 on the played counter unlock the 10 and 100 game achievements.
	/// </summary>
	private void TestAchievements()
    {
		showAchievement.Show(AchievementType.PlayAMultiplayerGame, false);
		
		if (GameSettings.Instance.MultiplayerGamesPlayed >= 9) {
			showAchievement.Show(AchievementType.Play10MultiplayerGames, false);
		}
		
		if (GameSettings.Instance.MultiplayerGamesPlayed >= 99) {
			showAchievement.Show(AchievementType.Play100MultiplayerGames, false);
		}
    }

    /// <summary>
    /// The game id comes from the first source that is set: the joined game, then the replay id,
    /// then player 1's start result. With none set, the buttons are shown and polling never starts.
    /// </summary>
    private IEnumerator PollMultiplayerGameResult()
    {
        if (GameStatus.Instance.MultiPlayerGame != null)
        {
            multiplayerGameId = GameStatus.Instance.MultiPlayerGame.GameId;
        }
        else if (GameStatus.Instance.MultiPlayerGameReplayGameId != null)
        {
            multiplayerGameId = GameStatus.Instance.MultiPlayerGameReplayGameId;
        }
        else if (GameStatus.Instance.StartMultiPlayerGamePlayer1Result != null)
        {
            multiplayerGameId = GameStatus.Instance.StartMultiPlayerGamePlayer1Result.GameId;
        }
        else
        {
            buttons.SetActive(true);
            EventSystem.current.SetSelectedGameObject(GameObject.Find("ButtonRevenge"));
            yield break;
        }

        // Polls every 3 s until Result is 1; any other Result value keeps the loop going.
        while (true)
        {
            var result = new WWW(string.Format("https://www.game-server.example/xracer25d/api/MultiplayerGame?PlayerId={0}&GameId={1}&Details=0&HashValue={2}", GameSettings.Instance.PlayerId, multiplayerGameId, WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, multiplayerGameId))));

            yield return result;

            try {
                multiPlayerGameResult = JsonUtility.FromJson<MultiPlayerGameResult>(result.text) ?? multiPlayerGameResult;
            } catch { }
            result.Dispose();

            // A failed request or parse keeps the previous result object. Before the first answer
            // there is none, and the next poll asks again.
            if (multiPlayerGameResult != null && multiPlayerGameResult.Result == 0)
            {
                // Result 0 fills only player 1's car, names and score, leaving the opponent's side
                // waiting.
                if (car1Spawned == false)
                {
                    carIndex1 = multiPlayerGameResult.Player1CarIndex - 1;
                    player1Name = multiPlayerGameResult.Player1Name;
                    player2Name = multiPlayerGameResult.Player2Name;
                    player1Points = multiPlayerGameResult.Player1Points;

                    SpawnCar1();
                }
            }

            if (multiPlayerGameResult != null && multiPlayerGameResult.Result == 1)
            {
                // If the first usable answer already has Result 1, player 1's car is spawned here
                // before player 2's.
                if (car1Spawned == false)
                {
                    carIndex1 = multiPlayerGameResult.Player1CarIndex - 1;
                    player1Name = multiPlayerGameResult.Player1Name;
                    player2Name = multiPlayerGameResult.Player2Name;
                    player1Points = multiPlayerGameResult.Player1Points;
                    SpawnCar1();
                }

                // Setting player2Points lets Update start player 2's count-up and BeginAnimation.
                player2Points = multiPlayerGameResult.Player2Points;
                carIndex2 = multiPlayerGameResult.Player2CarIndex - 1;
                SpawnCar2();

                break;
            }

            yield return new WaitForSeconds(3f);
        }
    }

    private IEnumerator AnimateText(TextMeshProUGUI textControl, int points)
    {
        float currentPoints = 0;
        // The count-up uses 100 increments every 0.02 s, about two seconds: 2500 points step by
        // 25, showing 0, 25, ... 2475 before the exact final value. Zero points skip the loop
        // entirely, so a zero step cannot stall it.
        float steps = points / 100f;
        while (currentPoints < points && resultAnimationAborted == false)
        {
            textControl.text = ((int) currentPoints).ToString("N0");
            currentPoints += steps;
            yield return new WaitForSeconds(0.02f);
        }

        textControl.text = points.ToString("N0");
        // Only the first count-up to finish shows the ad, which in turn reveals the menu buttons.
        animationFinishedCount++;

        if (adShown == false)
        {
            adShown = true;
            ShowInterstitialImageAd();
        }
    }

    public void OnClickReplay()
    {
        GameStatus.Instance.Reset(true);

        // Setting the replay id after Reset makes Start on the next result screen skip reporting
        // and only poll.
        GameStatus.Instance.MultiPlayerGameReplayGameId = multiplayerGameId;
        GameStatus.Instance.CurrentLevelIndex = multiPlayerGameResult.LevelIndex;
        GameStatus.Instance.IsMultiplayerGame = true;
        NavigateToLevel();
    }

    private void NavigateToLevel()
    {
        GameObject gameobject = GameObject.Find("FancySceneFader");
        gameobject.GetComponent<FancySceneFader>().LoadScene("Level");
    }

    public void OnClickMainMenu()
    {
        DoGoToMainMenu();
    }

    public void OnClickRevenge()
    {
        GameStatus.Instance.Reset(true);
        GameStatus.Instance.IsMultiplayerGame = true;
        // The opponent is whichever player id is not the local one.
        if (multiPlayerGameResult.Player2Id == GameSettings.Instance.PlayerId)
        {
            GameStatus.Instance.MultiplayerOpponentId = multiPlayerGameResult.Player1Id;
        }
        else
        {
            GameStatus.Instance.MultiplayerOpponentId = multiPlayerGameResult.Player2Id;
        }
        DoRevenge();
    }

    private void DoRevenge()
    {
        GameObject gameobject = GameObject.Find("FancySceneFader");
        gameobject.GetComponent<FancySceneFader>().LoadScene("Level");
    }

    public void OnClickAddFriend()
    {
        // Toggles friendship according to the last poll answer.
        if (multiPlayerGameResult.IsFriend)
        {
            StartCoroutine(DoRemoveFriend());
        }
        else
        {
            StartCoroutine(DoAddFriend());
        }
    }

    private IEnumerator DoAddFriend()
    {
        int opponentId;
        if (multiPlayerGameResult.Player1Id == GameSettings.Instance.PlayerId)
        {
            opponentId = multiPlayerGameResult.Player2Id;
        }
        else
        {
            opponentId = multiPlayerGameResult.Player1Id;
        }

        var form = new WWWForm();
        form.AddField("PlayerId", GameSettings.Instance.PlayerId);
        form.AddField("FriendId", opponentId);
        form.AddField("HashValue", HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, opponentId));

        var addFriendResult = new WWW("https://www.game-server.example/xracer25d/api/Friends", form);

        yield return addFriendResult;

        // The button is hidden once the request completes, whatever the response.
        buttonFriend.SetActive(false);
	}

	private IEnumerator DoRemoveFriend()
    {
        int opponentId;
        if (multiPlayerGameResult.Player1Id == GameSettings.Instance.PlayerId)
        {
            opponentId = multiPlayerGameResult.Player2Id;
        }
        else
        {
            opponentId = multiPlayerGameResult.Player1Id;
        }

        // The hash is URL-escaped because it goes into the query string; unlike adding, the button
        // is hidden only on a 200 response.
        var deleteRequest = string.Format("https://www.game-server.example/xracer25d/api/Friends?playerId={0}&friendId={1}&hashValue={2}", GameSettings.Instance.PlayerId, opponentId,  WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, opponentId)));
        var deleteFriendWebRequest = UnityWebRequest.Delete(deleteRequest);
        yield return deleteFriendWebRequest.SendWebRequest();

        if (deleteFriendWebRequest.responseCode == 200)
        {
            buttonFriend.SetActive(false);
        }
        deleteFriendWebRequest.Dispose();
    }

    private void DoGoToMainMenu()
    {
        GameObject gameobject = GameObject.Find("FancySceneFader");
        gameobject.GetComponent<FancySceneFader>().LoadScene("MainMenu");
    }
    
    public void CollectTreasureChest()
    {
        if (GameObject.Find("Treasure") != null)
        {
            GameObject.Find("Treasure").GetComponentInChildren<CollectMultiplayerTreasureChest>().Collect(multiPlayerGameResult.PriceDiamonds);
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
        // No image ad is ever ready, so the game goes on at once.
        ContinueAfterImageAd();
    }

    private void ContinueAfterImageAd()
    {
		buttons.SetActive(true);
		// Selecting the revenge button gives controller navigation a starting point.
		EventSystem.current.SetSelectedGameObject(GameObject.Find("ButtonRevenge"));
    }
}
