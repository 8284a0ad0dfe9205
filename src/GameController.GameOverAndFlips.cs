/*
 * Runs the end-of-race sequence and the in-air trick scoring for GameController. GameOverAnimation
 * freezes the scene and captures a screenshot through TakeScreenshot. It then waits for
 * SendLeaderboardEntry to post the result and apply the server's money, ranks and wheel target,
 * and only then counts up the points, awards stars and starts the try-again or wheel-of-fortune
 * coroutine. CheckJump, CheckFlip and CheckBackFlip compare the current grounded state and car
 * orientation with fields kept from their previous call, so their results depend on being called
 * over and over. UpdateTextObjects fades and moves the floating texts that those tricks add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets;
using EaseTools;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class GameController : MonoBehaviour
{
    /// <summary>
    /// Coroutine for the whole game-over screen. Each step waits for the previous one, so the
    /// leaderboard post finishes before the fade, and the point count-up finishes or is skipped
    /// before any star is judged.
    /// </summary>
    IEnumerator GameOverAnimation()
    {
        // Both interstitials are loaded here, well before ShowTryAgainButton shows the image ad,
        // so loading has the length of the animation to complete.
        LoadInterstitialImageAd();
        LoadInterstitialVideoAd();

        var buttonTryAgain = gameOverObject.transform.Find("Main/ButtonTryAgain").gameObject;
        buttonTryAgain.SetActive(false);
        var buttonGarage = gameOverObject.transform.Find("Main/ButtonGarage").gameObject;
        buttonGarage.SetActive(false);
        var buttonViewAd = gameOverObject.transform.Find("Main/ButtonViewAd").gameObject;
        buttonViewAd.SetActive(false);            
                    
        // Making every rigidbody kinematic stops physics from moving the car or the scene while
        // the menu is shown and the screenshot is taken.
        Rigidbody[] allRigidBodies = FindObjectsOfType<Rigidbody>();
        foreach (var rigidBody in allRigidBodies)
        {
            rigidBody.isKinematic = true;
        }

        AudioSource[] allAudioSources = FindObjectsOfType<AudioSource>();
        foreach (var audioSource in allAudioSources)
        {
            audioSource.Stop();
        }

        ParticleSystem[] allParticleSystems = FindObjectsOfType<ParticleSystem>();
        foreach (var particleSystem in allParticleSystems)
        {
            particleSystem.Stop();
        }

        // Disabling the coin components keeps coin pickups from changing the money while the
        // count-up below writes it directly.
        CollectCoin[] collectCoins = FindObjectsOfType<CollectCoin>();
        foreach (var coin in collectCoins)
        {
            coin.enabled = false;
        }
                    
        if (BackgroundMusic.Instance != null) BackgroundMusic.Instance.PlayGameOverMusic();
        gameControls.SetActive(false);

        var yourScore = gameOverObject.transform.Find("Main/YourScore").gameObject;
        var totalPoints = gameOverObject.transform.Find("StarGameOverCanvas/TotalPoints").gameObject;
        var totalPointsEffects = gameOverObject.transform.Find("StarGameOverCanvas/TotalPointsEffects").gameObject;

        var star1 = gameOverObject.transform.Find("StarGameOverCanvas/Stars/ImageResultStar1").gameObject;
        var star2 = gameOverObject.transform.Find("StarGameOverCanvas/Stars/ImageResultStar2").gameObject;
        var star3 = gameOverObject.transform.Find("StarGameOverCanvas/Stars/ImageResultStar3").gameObject;
        var star1Particles = gameOverObject.transform.Find("StarGameOverCanvas/Stars/ImageResultStar1Particles").gameObject;
        var star2Particles = gameOverObject.transform.Find("StarGameOverCanvas/Stars/ImageResultStar2Particles").gameObject;
        var star3Particles = gameOverObject.transform.Find("StarGameOverCanvas/Stars/ImageResultStar3Particles").gameObject;

        var myMoneyPanel = gameOverObject.transform.Find("Main/MyMoneyPanel").gameObject;                   
        var imagePolaroid = gameOverObject.transform.Find("Main/ImagePolaroid").gameObject;
        var imagePolaroidLevelNumber = screenshotObject.transform.Find("Canvas/LevelNumber").gameObject;
        var imagePolaroidLevelPoints = screenshotObject.transform.Find("Canvas/LevelPoints").gameObject;

        var leaderboardPolaroid = gameOverObject.transform.Find("Main/LeaderboardPolaroid").gameObject;
        var textOverall = leaderboardPolaroid.transform.Find("Panel/TextOverallRank").GetComponent<Text>();
        var textMonth = leaderboardPolaroid.transform.Find("Panel/TextMonthRank").GetComponent<Text>();
        var textToday = leaderboardPolaroid.transform.Find("Panel/TextTodayRank").GetComponent<Text>();
        var personalRecord = leaderboardPolaroid.transform.Find("Panel/TextPersonalRecord").GetComponent<Text>();
        // The personal record shows the larger of this race's points and the server's earlier
        // best. With no server game instance the text keeps its existing value.
        if (serverGameInstance != null)
        {
            if (GameStatus.Instance.TotalPoints > serverGameInstance.MaxPointsSoFar)
            {
                personalRecord.text = GameStatus.Instance.TotalPoints.ToString("N0");
            }
            else
            {
                personalRecord.text = serverGameInstance.MaxPointsSoFar.ToString("N0");
            }
        }

        myMoneyPanel.SetActive(false);
        imagePolaroid.SetActive(false);
        leaderboardPolaroid.SetActive(false);

        yourScore.SetActive(false);
        totalPoints.SetActive(false);

        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);
        star1Particles.SetActive(false);
        star2Particles.SetActive(false);
        star3Particles.SetActive(false);

        // The screenshot rig is switched on only for the capture and turned off again right after
        // it. Its camera copies the main camera's position and rotation, so the picture matches
        // what the player last saw.
        screenshotObject.SetActive(true);

        var camera = screenshotObject.transform.Find("ScreenshotCamera").GetComponent<Camera>();
        camera.transform.position = GameObject.Find("Main Camera").GetComponent<Camera>().transform.position;
        camera.transform.rotation = GameObject.Find("Main Camera").GetComponent<Camera>().transform.rotation;

        // The level labels on the screenshot canvas are filled before TakeScreenshot renders, so
        // they are set at the moment of capture.
        if (GameStatus.Instance.IsBonusLevel)
        {
            imagePolaroidLevelNumber.GetComponent<Text>().text = "Bonus\r\nLevel";
        }
        else
        {
            imagePolaroidLevelNumber.GetComponent<Text>().text = "Level\r\n" + GameStatus.Instance.CurrentLevelIndex;
        }
        imagePolaroidLevelPoints.GetComponentInChildren<Text>().text = GameStatus.Instance.TotalPoints.ToString("N0");

        // TakeScreenshot also stores the JPG bytes in gameResultScreenshot as a side effect. The
        // returned texture is only used for this polaroid image.
        imagePolaroid.transform.Find("Content").GetComponent<RawImage>().texture = TakeScreenshot(600, 600, camera);

        gameOverObject.SetActive(true);
        screenshotObject.SetActive(false);

        // Yielding the nested coroutine makes the animation wait until the server call ends. If
        // the call fails, the error window is shown and the animation continues anyway, while any
        // retry runs on its own.
        yield return SendLeaderboardEntry(textOverall, textMonth, textToday);

        var gameMask = gameOverObject.transform.Find("StarGameOverCanvas/GameMask").gameObject;
        // Fades the mask from transparent to half-opaque black in 25 steps of 0.02 alpha, with at
        // least 0.01 seconds between steps.
        for (float f = 0f; f < .5f; f += 0.02f)
        {
            gameMask.GetComponent<Image>().color = new Color(0f, 0f, 0f, f);
            yield return new WaitForSeconds(0.01f);
        }

        yourScore.SetActive(true);
        yourScore.GetComponent<EaseUI>().MoveIn();
        yourScore.GetComponent<EaseUI>().ScaleIn();

        yield return new WaitForSeconds(0.2f);

        imagePolaroid.SetActive(true);
        imagePolaroid.GetComponent<EaseUI>().ScaleIn();
        leaderboardPolaroid.SetActive(true);
        leaderboardPolaroid.GetComponent<EaseUI>().ScaleIn();
        myMoneyPanel.SetActive(true);
                    
        totalPoints.SetActive(true);

        // By this point SendLeaderboardEntry may already have replaced Coins with the server
        // total, which includes this race. Subtracting the race points gives the start value for
        // the count-up. Example: 12,000 coins and 2,000 points gives 10,000.
        var coinsBeforeLevel = GameSettings.Instance.MyMoney.Coins- GameStatus.Instance.TotalPoints;

        var points = 0;
        var dateTimeLastEffect = DateTime.Now;

        System.Random random = new System.Random();
        // The template's local position is set before Instantiate, and the clone is parented
        // without keeping world position, so the copy sits at that offset under the effects
        // object.
        totalPointsEffect.transform.localPosition = new Vector3(0f, 40f, -1);
        var coinsEffect = Instantiate(totalPointsEffect, totalPointsEffects.transform, false);
        var coinSound = coinsEffect.GetComponent<AudioSource>();

        var totalPointsText = totalPoints.GetComponent<TextMeshProUGUI>();

        while (points < GameStatus.Instance.TotalPoints)
        {
            // Throttles the coin sound to at most one play every 200 ms of wall-clock time,
            // however short the count-up steps are.
            if (DateTime.Now - dateTimeLastEffect > TimeSpan.FromMilliseconds(200))
            {
                coinSound.PlayOneShot(coinSound.clip);
                dateTimeLastEffect = DateTime.Now;
            }

            // Each step adds a tenth of what remains, clamped to between 1 and 10,000, so the
            // count slows as it nears the total and never passes it. Example for 5,000 points:
            // +500, then +450, then +405, and finally steps of 1 once fewer than 10 remain.
            var stepValue = Math.Min(10000, Math.Max(1, (GameStatus.Instance.TotalPoints - points) / 10));
            points += stepValue;
            totalPointsText.text = points.ToString("N0");
            GameSettings.Instance.MyMoney.Coins = coinsBeforeLevel + points;
            yield return new WaitForSeconds(0.02f);
            // Mouse, Escape, Return or Space skips the rest of the count-up. The lines after the
            // loop set the exact final coins and text either way.
            if (Input.GetMouseButton(0) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.Space))
            {
                break;
            }
        }

        coinsEffect.GetComponent<ParticleSystem>().Stop();
        GameSettings.Instance.MyMoney.Coins = coinsBeforeLevel + GameStatus.Instance.TotalPoints;
        totalPointsText.text = GameStatus.Instance.TotalPoints.ToString("N0");

        // Stars are shown only for normal single-player levels. All three start dimmed at 0.3
        // alpha, and each goal that is reached brightens and animates its star.
        if (!GameStatus.Instance.IsBonusLevel && !GameStatus.Instance.IsMultiplayerGame)
        {
            star1.SetActive(true);
            star1.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
            star2.SetActive(true);
            star2.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
            star3.SetActive(true);
            star3.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);

            // Sets the reward shown on the view-ad button: 1 with no star, then 2, 3 and 5 for
            // one, two and three stars. numberOfStarsReached keeps the highest goal whose check
            // passed.
            var adDiamonds = 1;
            if (GameStatus.Instance.TotalPoints >= GameStatus.Instance.CurrentLevel.Goal1Star)
            {
                star1Particles.SetActive(true);
                star1Particles.GetComponent<ParticleSystem>().Play();
                star1.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                star1.GetComponent<EaseUI>().MoveIn();
                star1.GetComponent<EaseUI>().ScaleIn();
                star1.GetComponent<EaseUI>().RotateIn();
                yield return new WaitForSeconds(0.45f);
                star1.GetComponent<AudioSource>().Play();
                adDiamonds = 2;
                numberOfStarsReached = 1;
            }

            if (GameStatus.Instance.TotalPoints >= GameStatus.Instance.CurrentLevel.Goal2Stars)
            {
                star2Particles.SetActive(true);
                star2Particles.GetComponent<ParticleSystem>().Play();
                star2.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                star2.GetComponent<EaseUI>().MoveIn();
                star2.GetComponent<EaseUI>().ScaleIn();
                star2.GetComponent<EaseUI>().RotateIn();
                yield return new WaitForSeconds(0.45f);
                star2.GetComponent<AudioSource>().Play();
                adDiamonds = 3;
                numberOfStarsReached = 2;
            }

            if (GameStatus.Instance.TotalPoints >= GameStatus.Instance.CurrentLevel.Goal3Stars)
            {
                star3Particles.SetActive(true);
                star3Particles.GetComponent<ParticleSystem>().Play();
                star3.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                star3.GetComponent<EaseUI>().MoveIn();
                star3.GetComponent<EaseUI>().ScaleIn();
                star3.GetComponent<EaseUI>().RotateIn();
                yield return new WaitForSeconds(0.45f);
                star3.GetComponent<AudioSource>().Play();
                yield return new WaitForSeconds(0.5f);
                adDiamonds = 5;
                numberOfStarsReached = 3;
            }

            gameOverObject.transform.Find("Main/ButtonViewAd/AdMoney/Text").GetComponent<Text>().text = "+" + adDiamonds.ToString();
        }

        buttonGarage.SetActive(true);
        buttonGarage.GetComponent<EaseUI>().ScaleIn();

        // Below the one-star goal, or on bonus or multiplayer levels, the player gets the
        // try-again button. A normal level with at least one star goes to the wheel of fortune
        // instead.
        if (GameStatus.Instance.TotalPoints < GameStatus.Instance.CurrentLevel.Goal1Star || GameStatus.Instance.IsBonusLevel || GameStatus.Instance.IsMultiplayerGame)
        {
            StartCoroutine(ShowTryAgainButton());
        }
        else if (!GameStatus.Instance.IsBonusLevel && !GameStatus.Instance.IsMultiplayerGame)
        {
            StartCoroutine(ShowWheelOfFortune());                
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(gameOverObject.transform.Find("Main/ButtonBack").gameObject);
        }
    }

    /// <summary>
    /// Shows the interstitial image ad loaded at the start of GameOverAnimation. After one second
    /// it reveals Try Again and gives it controller or keyboard focus.
    /// </summary>
    IEnumerator ShowTryAgainButton()
    {
        ShowInterstitialImageAd();
        yield return new WaitForSeconds(1f);
        var buttonTryAgain = gameOverObject.transform.Find("Main/ButtonTryAgain").gameObject;
        buttonTryAgain.SetActive(true);
        EventSystem.current.SetSelectedGameObject(buttonTryAgain);
    }

    /// <summary>
    /// Sets the count badge on the garage button, or hides the badge when nothing can be bought.
    /// SendLeaderboardEntry calls this after it has applied the server's money.
    /// </summary>
    private void UpdateNumberOfPossibleUpdates()
    {
        var buttonGarage = gameOverObject.transform.Find("Main/ButtonGarage").gameObject;
        var numberOfPossibleUpdates = GetNumberOfPossibleUpdates();
        if (numberOfPossibleUpdates > 0)
        {
            buttonGarage.transform.Find("UpdatesAvailable/Text").GetComponent<Text>().text = GetNumberOfPossibleUpdates().ToString();
        }
        else
        {
            buttonGarage.transform.Find("UpdatesAvailable").gameObject.SetActive(false);
        }            
    }

    /// <summary>
    /// Counts the purchases the current money allows across all cars that are not hidden. A locked
    /// car counts once if its price is affordable. An unlocked car counts once for each upgrade
    /// track that is below its top level and affordable, so it adds at most five.
    /// </summary>
    private int GetNumberOfPossibleUpdates()
    {
        var numberOfPossibleUpdates = 0;
        foreach (var car in Assets.Car.AvailableCars.Where(x => !x.IsHidden))
        {
            if (car.IsLocked)
            {
                if (car.Price <= GameSettings.Instance.MyMoney)
                {
                    numberOfPossibleUpdates++;
                }
            }
            else
            {
                // A track is below its top level while its level is less than the last index of
                // its price array. Example: with 5 prices, levels 0 to 3 can still be upgraded and
                // level 4 cannot.
                if (car.CurrentKWLevel < car.PriceKW.Length - 1 &&
                    car.UpdatePriceKW <= GameSettings.Instance.MyMoney)
                {
                    numberOfPossibleUpdates++;
                }

                if (car.CurrentFuelLevel < car.PriceFuel.Length - 1 &&
                    car.UpdatePriceFuel <= GameSettings.Instance.MyMoney)
                {
                    numberOfPossibleUpdates++;
                }

                if (car.CurrentGripLevel < car.PriceWheel.Length - 1 &&
                    car.UpdatePriceGrip <= GameSettings.Instance.MyMoney)
                {
                    numberOfPossibleUpdates++;
                }

                // Methane upgrades count only once the level at index 2 is unlocked, and nitro
                // upgrades only once the level at index 4 is unlocked.
                if (!Level.AvailableLevels[2].IsLocked && car.CurrentMethaneLevel < car.PriceMethane.Length - 1 &&
                    car.UpdatePriceMethane <= GameSettings.Instance.MyMoney)
                {
                    numberOfPossibleUpdates++;
                }

                if (!Level.AvailableLevels[4].IsLocked && car.CurrentNitroLevel < car.PriceNitro.Length - 1 &&
                    car.UpdatePriceNitro <= GameSettings.Instance.MyMoney)
                {
                    numberOfPossibleUpdates++;
                }
            }
        }

        return numberOfPossibleUpdates;
    }

    /// <summary>
    /// Renders one frame from the given camera, or from Camera.main when null is passed, into a new
    /// RGB24 texture with no mipmaps. It returns null for a non-positive size. The caller owns the
    /// returned texture.
    /// </summary>
    public Texture2D TakeScreenshot(int width, int height, Camera screenshotCamera)
    {
        if (width <= 0 || height <= 0)
        {
            return null;
        }

        if (screenshotCamera == null)
        {
            screenshotCamera = Camera.main;
        }
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        RenderTexture rt = new RenderTexture(width, height, 24);
        // The camera draws into a temporary render texture. ReadPixels reads from
        // RenderTexture.active, so that has to point at the same target before the copy.
        screenshotCamera.targetTexture = rt;
        screenshotCamera.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenShot.Apply(false);
        // Keeps a JPG encoding of the capture in gameResultScreenshot for later use elsewhere in
        // the class.
        this.gameResultScreenshot = screenShot.EncodeToJPG();

        // Restores the camera target and the active render texture before destroying the temporary
        // one, so later rendering does not use a destroyed target.
        screenshotCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        return screenShot;
    }

    /// <summary>
    /// Posts the race result to the game server and applies the reply. On success it sets ranks,
    /// coins, diamonds and the wheel target, then refreshes the garage badge. When no reply can be
    /// parsed, it shows a window whose button starts this coroutine again with the same text
    /// fields.
    /// </summary>
    IEnumerator SendLeaderboardEntry(Text textOverall, Text textMonth, Text textToday)
    {
        GameStatus.Instance.VerifyChecksum();
        // A race that the server never registered has no entry to send.
        if (this.serverGameInstance == null)
        {
            yield break;
        }
        // The collected-coins value is the level's money plus its bonus points. The same sum goes
        // into both the form and the hash.
        var collectedCoins = GameStatus.Instance.LevelMoney + GameStatus.Instance.LevelBonusPoints;
        WWWForm form = new WWWForm();
        form.AddField("LevelPoints", GameStatus.Instance.TotalPoints);
        form.AddField("Level", GameStatus.Instance.CurrentLevelIndex);
        form.AddField("GameGuid", this.serverGameInstance.GameGuid);
        form.AddField("UserId", GameSettings.Instance.PlayerId);
        form.AddField("UserGuid", GameSettings.Instance.PlayerGuid);
        form.AddField("CollectedCoins", collectedCoins);
        form.AddField("CollectedDiamonds", GameStatus.Instance.LevelDiamonds);
        // When HackDetected is set, ChestFound is sent as 2. The hash below still uses the 0 or 1
        // chest value.
        if (GameStatus.Instance.HackDetected)
        {
            form.AddField("ChestFound", 2);
        }
        else
        {
            form.AddField("ChestFound", GameStatus.Instance.ChestFoundInLevel ? 1 : 0);
        }
        form.AddField("Time", GameStatus.Instance.PlayTimeInSeconds);
        form.AddField("Distance", GameStatus.Instance.MaxDistance);
        form.AddField("SumJumpWidth", GameStatus.Instance.SumJumpWidth);
        form.AddField("SumJumpHeight", GameStatus.Instance.SumJumpHeight);
        form.AddField("Flips", GameStatus.Instance.SumFlips);
        form.AddField("BackFlips", GameStatus.Instance.SumBackFlips);
        form.AddField("Wheelies", GameStatus.Instance.SumWheelies);
        form.AddField("Methane", GameStatus.Instance.SumMethane);
        form.AddField("Nitro", GameStatus.Instance.SumNitro);
        // The car index is sent one-based, both here and in the hash.
        form.AddField("CarIndex", GameStatus.Instance.CurrentCarIndex + 1);
        // The hash covers the identity fields and the main result fields. The flip, back-flip,
        // wheelie, methane and nitro counts are sent without being part of it.
        form.AddField("HashValue", HashCommonFunctions.ComputeHash(
            GameSettings.Instance.PlayerId,
            GameSettings.Instance.PlayerGuid,
            GameStatus.Instance.CurrentLevelIndex,
            this.serverGameInstance.GameGuid,
            GameStatus.Instance.TotalPoints,
            collectedCoins,
            GameStatus.Instance.CurrentCarIndex+1,
            GameStatus.Instance.LevelDiamonds,
            GameStatus.Instance.ChestFoundInLevel?1:0,
            GameStatus.Instance.PlayTimeInSeconds,
            GameStatus.Instance.MaxDistance,
            GameStatus.Instance.SumJumpWidth,
            GameStatus.Instance.SumJumpHeight
            ));          

        WWW leaderboardData = new WWW("https://www.games.example/xracer25d/api/Game", form);
        // Passing a form makes WWW send a POST, and yielding it suspends the coroutine until the
        // response or an error arrives.
        yield return leaderboardData;

        // Show updated leaderboard
        string result = leaderboardData.text;
        try
        {
            // Parse errors are swallowed, so a bad reply leaves gameEndResult as it was before
            // this call. The rank texts are filled only when Result is 0, but any parsed reply is
            // applied in the branch below.
            this.gameEndResult = JsonUtility.FromJson<GameEndResult>(result);
            if (this.gameEndResult.Result == 0 && textOverall != null)
            {
                textOverall.text = this.gameEndResult.OverallPosition.ToString("N0");
                textMonth.text = this.gameEndResult.ThisMonthPosition.ToString("N0");
                textToday.text = this.gameEndResult.TodayPosition.ToString("N0");                    
            }
        }
        catch
        {
            // ignored
        }

        if (this.gameEndResult == null)
        {
            this.connectionErrorWindow.SetActive(true);
            EventSystem.current.SetSelectedGameObject(this.connectionErrorWindow.transform.GetComponentInChildren<Button>().gameObject);
            // The listener removes every listener from the button before hiding the window and
            // retrying, so repeated failures never stack more than one handler.
            this.connectionErrorWindow.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                this.connectionErrorWindow.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                this.connectionErrorWindow.SetActive(false);
                StartCoroutine(SendLeaderboardEntry(textOverall, textMonth, textToday));
            });
        }
        else
        {
            // The server's coin and diamond totals replace the local values. GameOverAnimation
            // then counts up from this coin total minus the race points.
            GameSettings.Instance.MyMoney.Coins = this.gameEndResult.Coins;
            GameSettings.Instance.MyMoney.Diamonds = this.gameEndResult.Diamonds;
            wheelOfFortuneTargetPosition = this.gameEndResult.TurnWheelPosition;
            UpdateNumberOfPossibleUpdates();
        }
    }

    /// <summary>
    /// Fades and lifts each floating text. Each call lowers alpha by the frame time, so a text that
    /// starts at alpha 1 lasts about one second. A text is destroyed and removed once its alpha
    /// falls below 0.02. Iterating over a copy lets items be removed from textObjectList inside the
    /// loop.
    /// </summary>
    void UpdateTextObjects()
    {
        foreach (var o in textObjectList.ToArray())
        {
            if (o.Alpha < 0.02f)
            {
                Destroy(o.GameObject);
                textObjectList.Remove(o);
            }
            else
            {
                o.Alpha -= Time.deltaTime;
                // Yellow along the top of the gradient and red along the bottom, both using the
                // current alpha.
                var gradient = new VertexGradient(new Color(1f, 1f, 0f, o.Alpha), new Color(1f, 1f, 0f, o.Alpha), new Color(1f, 0f, 0f, o.Alpha), new Color(1f, 0f, 0f, o.Alpha));
                o.GameObject.GetComponent<TextMeshPro>().colorGradient = gradient;
                // Each text is placed at the car's position plus its own offset. The offset rises
                // by 2 units per second, and its x and z are reset to zero.
                var position = Car.transform.position;
                position += o.Offset;
                o.GameObject.transform.position = position;
                o.Offset = new Vector3(0f, o.Offset.y + 2f * Time.deltaTime, 0f);
            }
        }
    }

    /// <summary>
    /// Scores a jump on the call where the car lands, meaning it is grounded now but was not on the
    /// previous call. The jump length is the car's x now minus the x recorded on the last grounded
    /// call, which is the take-off point.
    /// </summary>
    private void CheckJump()
    {
        if (this.onGround && !this.lastOnGround)
        {
            // Example: taking off at x 100 and landing at x 160 gives 60, which is over 50, so
            // MEGA JUMP awards 300 points. A 30 unit jump awards LONG JUMP with 60 points. Jumps
            // of 20 or less, and backward jumps, award nothing and are not added to SumJumpWidth.
            if (this.carPositionX - this.lastPositionOnGround > 50f)
            {
                AddTextToCar("MEGA JUMP", (int)(this.carPositionX - this.lastPositionOnGround) * 5);
                showAchievement.Show(AchievementType.MegaLongJump);
                GameStatus.Instance.SumJumpWidth += (int)(this.carPositionX - this.lastPositionOnGround);
            }
            else if (this.carPositionX - this.lastPositionOnGround > 20f)
            {
                AddTextToCar("LONG JUMP", (int)(this.carPositionX - this.lastPositionOnGround) * 2);
                showAchievement.Show(AchievementType.LongJump);
                GameStatus.Instance.SumJumpWidth += (int)(this.carPositionX - this.lastPositionOnGround);
            }
        }

        // The landing check must run before this update, otherwise the landing x would overwrite
        // the take-off x before it is compared.
        if (this.onGround)
        {
            this.lastPositionOnGround = carPositionX;
        }
        lastOnGround = this.onGround;
    }


    /// <summary>
    /// Returns an angle for the direction from the first point to the second. Equal y values give 0
    /// or 180, and equal x values give 90 or 270. Otherwise it takes the arctangent of the x change
    /// over the y change, scales it by 57.2958, and subtracts 180 when y decreases. Example: from
    /// (0,0) to (1,1) the ratio is 1 and the result is about 45.
    /// </summary>
    public float GetAngle(float X1, float Y1, float X2, float Y2)
    {
        if (Y2 == Y1)//special case 
            return (X1 > X2) ? 180 : 0;
        if (X2 == X1)//special case 
            return (Y2 > Y1) ? 90 : 270;

        float m = (X2 - X1) / (Y2 - Y1);
        double mArctan = Mathf.Atan(m) * 57.2958;
        if ((Y2 - Y1) < 0)
            mArctan += -180;

        return (float)mArctan;
    }

    /// <summary>
    /// Counts forward flips while the car is airborne. It follows the back-to-front axle direction
    /// through quarter-turn ranges, and flipIndex moves by 2 for each range entered in the expected
    /// order. Landing resets the progress.
    /// </summary>
    private void CheckFlip()
    {
        if (this.onGround)
        {
            this.flipIndex = 0;
        }
        else
        {
            var c1 = new Vector2(0f, 0f);
            var c2 = new Vector2(RotatePointFront.transform.position.x - RotatePointBack.transform.position.x, RotatePointFront.transform.position.y - RotatePointBack.transform.position.y);

            // Adding 270 and taking the integer modulo keeps the angle in 0 to 359. An arctangent
            // result between -270 and -90 becomes 0 to 179, and one between -90 and 90 becomes 180
            // to 359.
            var angle = (int)(GetAngle(c1.x, c1.y, c2.x, c2.y) + 270f) % 360;
            // Each even index starts a pair of upper and lower bounds: (90,0), (180,90),
            // (270,180), (360,270), repeating every 8 entries. An angle on a shared boundary
            // matches the earlier pair.
            var startingPoints = new float[] { 90f, 0f, 180, 90f, 270f, 180f, 360f, 270f, 90f, 0f, 180, 90f, 270f, 180f, 360f, 270f, 90f, 0f, 180, 90f, 270f, 180f, 360f, 270f, 90f, 0f, 180, 90f, 270f, 180f, 360f, 270f, 90f, 0f, 180, 90f, 270f, 180f, 360f, 270f, 90f, 0f, 180, 90f, 270f, 180f, 360f, 270f, 90f, 0f, 180, 90f, 270f, 180f, 360f, 270f, 90f, 0f, 180, 90f, 270f, 180f, 360f, 270f };

            var currentIndex = -1;
            var lookupStart = this.flipIndex;
            // The search starts at the current progress and moves forward by pairs. Past index 31
            // it restarts at 24 and clamps the progress there. Indexes 24 to 30 cover all 0 to
            // 359, so the loop always ends.
            while (true)
            {
                var start = startingPoints[lookupStart];
                var end = startingPoints[lookupStart + 1];
                if (angle <= start && angle >= end)
                {
                    currentIndex = lookupStart;
                    break;
                }
                lookupStart += 2;
                if (lookupStart >= 32)
                {
                    currentIndex = 24;
                    lookupStart = 24;
                    this.flipIndex = 24;
                }
            }

            var lastFlipIndex = this.flipIndex;
            // Progress advances only when the match is exactly the next quarter. A match further
            // ahead resets it to 0. Example: with progress 0 an angle of 120 matches index 2 and
            // advances, while an angle of 200 matches index 4 and resets.
            if (currentIndex == this.flipIndex + 2)
            {
                this.flipIndex = currentIndex;
            }

            if (currentIndex != this.flipIndex && currentIndex != this.flipIndex + 2)
            {
                this.flipIndex = 0;
            }


            // Reaching index 6 means four ordered quarters, which awards a flip. Index 14 awards a
            // double flip and index 22 awards flip mania. Comparing with the previous index awards
            // each one once, on the call where it is reached.
            if (this.flipIndex == 6 && lastFlipIndex != 6)
            {
                AddTextToCar("FLIP", 100);
                showAchievement.Show(AchievementType.Flip);
                GameStatus.Instance.SumFlips += 1;
            }

            if (this.flipIndex == 14 && lastFlipIndex != 14)
            {
                AddTextToCar("DOUBLE FLIP", 200);
                showAchievement.Show(AchievementType.DoubleFlip);
                GameStatus.Instance.SumFlips += 1;
            }

            if (this.flipIndex == 22 && this.flipIndex != lastFlipIndex)
            {
                AddTextToCar("FLIP MANIA", 300);
                showAchievement.Show(AchievementType.FlipMania);
                GameStatus.Instance.SumFlips += 1;
            }
        }
    }

    /// <summary>
    /// Mirrors CheckFlip for rotation the other way, keeping its own backflipIndex. Its pairs run
    /// (360,270), (270,180), (180,90), (90,0), so progress advances as the angle falls through the
    /// quarters.
    /// </summary>
    private void CheckBackFlip()
    {
        if (this.onGround)
        {
            this.backflipIndex = 0;
        }
        else
        {
            var c1 = new Vector2(0f, 0f);
            var c2 = new Vector2(RotatePointFront.transform.position.x - RotatePointBack.transform.position.x, RotatePointFront.transform.position.y - RotatePointBack.transform.position.y);

            var angle = (int)(GetAngle(c1.x, c1.y, c2.x, c2.y) + 270f) % 360;
            var startingPoints = new float[] { 360f, 270f, 270f, 180f, 180f, 90f, 90f, 0f, 360f, 270f, 270f, 180f, 180f, 90f, 90f, 0f, 360f, 270f, 270f, 180f, 180f, 90f, 90f, 0f, 360f, 270f, 270f, 180f, 180f, 90f, 90f, 0f, 360f, 270f, 270f, 180f, 180f, 90f, 90f, 0f, 360f, 270f, 270f, 180f, 180f, 90f, 90f, 0f, 360f, 270f, 270f, 180f, 180f, 90f, 90f, 0f, 360f, 270f, 270f, 180f, 180f, 90f, 90f, 0f, 360f, 270f, 270f, 180f, 180f, 90f, 90f, 0f };

            var currentIndex = -1;
            var lookupStart = this.backflipIndex;
            while (true)
            {
                var start = startingPoints[lookupStart];
                var end = startingPoints[lookupStart + 1];
                if (angle <= start && angle >= end)
                {
                    currentIndex = lookupStart;
                    break;
                }
                lookupStart += 2;
                // Like CheckFlip, the search restarts at 24 after index 31. The four pairs from 24
                // to 30 cover every angle, so a match is always found.
                if (lookupStart >= 32)
                {
                    currentIndex = 24;
                    lookupStart = 24;
                    this.backflipIndex = 24;
                }
            }


            var lastBackFlipIndex = this.backflipIndex;
            if (currentIndex == this.backflipIndex + 2)
            {
                this.backflipIndex = currentIndex;
            }

            if (currentIndex != this.backflipIndex && currentIndex != this.backflipIndex + 2)
            {
                this.backflipIndex = 0;
            }


            // Indexes 6, 14 and 22 award the back flip, the double back flip and back-flip mania.
            // Each award is given once, on the call where its index is reached.
            if (this.backflipIndex == 6 && lastBackFlipIndex != 6)
            {
                AddTextToCar("BACK FLIP", 100);
                showAchievement.Show(AchievementType.BackFlip);
                GameStatus.Instance.SumBackFlips += 1;
            }

            if (this.backflipIndex == 14 && lastBackFlipIndex != 14)
            {
                AddTextToCar("DOUBLE BACK FLIP", 200);
                showAchievement.Show(AchievementType.DoubleBackFlip);
                GameStatus.Instance.SumBackFlips += 1;
            }

            if (this.backflipIndex == 22 && this.backflipIndex != lastBackFlipIndex)
            {
                AddTextToCar("BACK FLIP MANIA", 300);
                showAchievement.Show(AchievementType.BackFlipMania);
                GameStatus.Instance.SumBackFlips += 1;
            }
        }
    }

    /// <summary>
    /// Appends one line, ended with CR LF, to the debug input field.
    /// </summary>
    private void AddDebugString(string text)
    {
        debugLoggingInputField.text += (text) + "\r\n";
    }
}
