/*
 * Drives whole races in the Level scene through GameController, stepping the player loop frame by
 * frame against an in-process game server. StartRace seeds a server user, loads that user's
 * profile, picks level 1 with car 0 and loads the scene until the countdown has finished. It then
 * stores the user and the car in fields that the tests and Place read, so every test that touches
 * the car must call StartRace first. Long stretches run at time scale 5, set either by RunFast or
 * by hand, and are put back to 1 afterwards so that later steps and tests run at normal speed.
 */
using System;
using System.Linq;
using Assets;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The race as the Level scene runs it: GameController drives the car on the stand-in physics.
/// Time runs faster where the race only has to go on.
/// </summary>
public class RaceTests : GameFixture
{
    private ServerUser user;
    private GameObject car;

    /// <summary>
    /// The optional seed runs after the user exists but before the profile loads, so changes it
    /// makes to the server-side user reach the client in that load.
    /// </summary>
    private void StartRace(Action<ServerUser> seed = null)
    {
        user = NewUser("Racer");
        seed?.Invoke(user);
        // The profile has to be loaded before the scene starts, because the race registers with
        // the server as this player.
        Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.LoadUserInfoAsync(), 20f));
        GameStatus.Instance.CurrentLevelIndex = 1;
        GameStatus.Instance.CurrentCarIndex = 0;
        LoadScene("Level", Started);
        // The car is read only after the scene has finished loading, because the Level scene is
        // what creates the car object that GameStatus holds.
        car = GameStatus.Instance.CarGameObject;
    }

    /// <summary>The countdown has said "GO!" and gone.</summary>
    private static bool Started()
    {
        // Existing gives null for a missing object, so the null-conditional makes the check false
        // until the countdown text exists; the panel must also have been hidden, not just be
        // showing "GO!".
        return Existing("CountdownPanel/Text")?.GetComponent<TextMeshProUGUI>().text == "GO!" && !Active("CountdownPanel");
    }

    private static void RunFast(float seconds)
    {
        Time.timeScale = 5;
        // At time scale 5 each frame covers five times as much game time, so the frame count is
        // divided by 5: RunFast(8) runs 8 * 60 / 5 = 96 frames, which is 8 seconds of game time at
        // 60 frames a second.
        PlayerLoopRunner.RunFrames((int)(seconds * 60 / 5));
        // The scale is reset without try/finally, so an exception in the frames leaves the time
        // scale at 5.
        Time.timeScale = 1;
    }

    /// <summary>A pickup or mine that the level would hold, a trigger on the track ahead of the car.</summary>
    private T Place<T>(string name, float x) where T : Component
    {
        var script = (T)PlayerLoopRunner.AddScript(name, typeof(T));
        // The object keeps the car's y and z, so a car driving along x passes straight through it.
        script.transform.position = new Vector3(x, car.transform.position.y, car.transform.position.z);
        var trigger = script.gameObject.AddComponent<BoxCollider>();
        trigger.size = new Vector3(2, 4, 4);
        // As a trigger, the box fires trigger events and does not stop the car the way a solid
        // collider would.
        trigger.isTrigger = true;
        return script;
    }

    [Fact]
    public void ARaceRegistersWithTheServerCountsDownAndStartsOrOffersARetry()
    {
        StartRace();
        Assert.Single(server.State.Games);
        Assert.Equal(5, car.transform.position.x, 2);
        Assert.Equal("1.", TextOf("PositionToday"));

        // With the user locked, registration fails and the error window appears; after unlocking,
        // its button retries, and a second registered game shows that the retry reached the
        // server.
        user.IsLocked = true;
        LoadScene("Level", () => Active("ConnectionErrorWindow(Clone)"));
        user.IsLocked = false;
        Existing("ConnectionErrorWindow(Clone)").GetComponentInChildren<Button>().onClick.Invoke();
        RunUntil(() => server.State.Games.Count == 2 && Started());
    }

    [Fact]
    public void LeavingARaceThatTheServerNeverRegisteredSendsNothing()
    {
        user = NewUser("Racer");
        Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.LoadUserInfoAsync(), 20f));
        GameStatus.Instance.CurrentLevelIndex = 1;
        GameStatus.Instance.CurrentCarIndex = 0;
        // Port 9 on loopback is unreachable, so the race never registers; the server URL is put
        // back straight after the load so that leaving the race can still reach the server.
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9");
        LoadScene("Level", () => Active("ConnectionErrorWindow(Clone)"));
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);

        Assert.Empty(ExceptionsLoggedBy(() =>
        {
            Existing("Level").GetComponent<GameController>().GoToMainMenu();
            RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        }));
        Assert.Empty(server.State.Scores);
    }

    [Fact]
    public void GasDrivesAndUsesFuelNitroAndMethaneBoostAndPauseAndMainMenuWork()
    {
        StartRace();
        float fullTank = GameStatus.Instance.CurrentFuel;
        PlayerLoopRunner.HoldKey(KeyCode.UpArrow);
        RunFast(8);
        Assert.True(GameStatus.Instance.CurrentSpeed > 20);
        Assert.True(GameStatus.Instance.MaxDistance > 10);
        Assert.Equal(GameStatus.Instance.MaxDistance + " m", TextOf("Distance"));
        Assert.True(GameStatus.Instance.CurrentFuel < fullTank);
        // 135 degrees is checked as the needle's resting angle, so a different rotation shows the
        // speedometer followed the speed.
        Assert.NotEqual(Quaternion.Euler(0, 0, 135), Existing("SpeedometerNeedle").transform.localRotation);
        Assert.Equal(GameStatus.Instance.CarParameter.Grip, Existing("WheelHubRearRight").GetComponent<WheelCollider>().forwardFriction.stiffness);

        GameStatus.Instance.CurrentNitro = 1;
        PlayerLoopRunner.HoldKey(KeyCode.N);
        PlayerLoopRunner.RunFrames(10);
        Assert.True(GameStatus.Instance.CurrentNitro < 1);
        // Nitro is set to 1 so the boost can fire; after 10 frames with N held, some of it has
        // been used and the particles are emitting.
        Assert.True(Existing("NitroParticles").GetComponent<ParticleSystem>().emission.enabled);
        PlayerLoopRunner.ReleaseKey(KeyCode.N);

        GameStatus.Instance.CurrentMethane = 1;
        PlayerLoopRunner.PressKey(KeyCode.M);
        // Methane is used up all at once: a single press lifts the car above y 0.5 within the
        // limit of 3.
        RunUntil(() => car.transform.position.y > 0.5f, 3);
        Assert.Equal(0, GameStatus.Instance.CurrentMethane);
        PlayerLoopRunner.ReleaseKey(KeyCode.UpArrow);

        GameController race = Existing("Level").GetComponent<GameController>();
        race.PausePressed();
        Assert.Equal(0, Time.timeScale);
        Assert.True(Active("PauseMenu"));
        race.ContinueGame();
        Assert.Equal(1, Time.timeScale);
        Assert.False(Active("PauseMenu"));

        // The pause menu posts the run; the game-over sequence, which would post it again, never starts.
        bool gameOverShown = false;
        race.GoToMainMenu();
        // The |= latches the flag, so a game-over window that shows for even one frame is still
        // caught before the main menu loads.
        RunUntil(() => (gameOverShown |= Active("GameOver(Clone)")) || SceneManager.GetActiveScene().name == "MainMenu");
        Assert.False(gameOverShown);
        Assert.Single(server.State.Scores);
    }

    [Fact]
    public void PickupsOnTheTrackApplyAndAMineDamagesTheCarUnlessTheShieldIsOn()
    {
        StartRace();
        // The help for each pickup was seen before, so it does not pause the race.
        GameSettings.Instance.HelpShown.AddRange((ShowHelpType[])Enum.GetValues(typeof(ShowHelpType)));
        // Fuel starts at 10, so the refill from the petrol can shows up as a level above 20.
        GameStatus.Instance.CurrentFuel = 10;
        Place<CollectCoin>("Coin", 12).CoinValue = 100;
        Place<CollectCoin>("PetrolCan", 16).ObjectType = CollectCoin.ObjectTypeEnum.PetrolCan;
        Place<CollectCoin>("NitroBottle", 20).ObjectType = CollectCoin.ObjectTypeEnum.NitroBottle;
        Place<CollectCoin>("Diamond", 24).ObjectType = CollectCoin.ObjectTypeEnum.Diamond;
        Place<CollectCoin>("Shield", 28).ObjectType = CollectCoin.ObjectTypeEnum.Shield;
        // The mines sit behind the shield at x 32 and 40, and the medipack at x 48 comes after
        // them, so the car meets the items in the order asserted below.
        Place<MineExplode>("Mine1", 32);
        Place<MineExplode>("Mine2", 40);
        Place<CollectCoin>("Medipack", 48).ObjectType = CollectCoin.ObjectTypeEnum.Medipack;
        int diamonds = GameSettings.Instance.MyMoney.Diamonds;

        PlayerLoopRunner.HoldKey(KeyCode.UpArrow);
        Time.timeScale = 5;
        // Once the shield is active, the car has passed everything from the coin at x 12 to the
        // shield at x 28.
        RunUntil(() => GameStatus.Instance.IsShieldActive);
        Assert.Equal((int)Math.Round(100 * GameStatus.Instance.CoinFactor), GameStatus.Instance.LevelMoney);
        Assert.True(GameStatus.Instance.CurrentFuel > 20);
        Assert.Equal(1, GameStatus.Instance.CurrentNitro);
        Assert.Equal(diamonds + 1, GameSettings.Instance.MyMoney.Diamonds);

        RunUntil(() => !GameStatus.Instance.IsShieldActive);
        // No damage here means the first mine was met while the shield was still on; the second
        // mine then damages the car and the medipack clears it.
        Assert.False(GameStatus.Instance.IsCarDamaged);
        RunUntil(() => GameStatus.Instance.IsCarDamaged);
        RunUntil(() => !GameStatus.Instance.IsCarDamaged);
        Time.timeScale = 1;
        PlayerLoopRunner.ReleaseKey(KeyCode.UpArrow);
    }

    [Fact]
    public void AFlipALongJumpAndAHighJumpScoreAndGiveTheirAchievements()
    {
        StartRace();
        // The car prefab holds its rotate points; the flip angle is read from them.
        Existing("RotatePointBack").transform.SetParent(car.transform, false);
        Existing("RotatePointBack").transform.localPosition = new Vector3(-1, 0, 0);
        Existing("RotatePointFront").transform.SetParent(car.transform, false);
        Existing("RotatePointFront").transform.localPosition = new Vector3(1, 0, 0);
        // The car is made kinematic so that physics does not change the position and rotation set
        // by hand.
        car.GetComponent<Rigidbody>().isKinematic = true;
        Vector3 start = car.transform.position;

        car.transform.position = start + new Vector3(0, 30, 0);
        // Clockwise, once round and a little more, as a flip turns the car.
        for (int angle = 5; angle <= 395; angle += 15)
        {
            car.transform.rotation = Quaternion.Euler(0, 0, -angle);
            car.transform.position += new Vector3(1, 0, 0);
            PlayerLoopRunner.RunFrame();
        }
        // Dropping back to the start height lands the car, and the five frames that follow let the
        // landing be scored.
        car.transform.position = new Vector3(car.transform.position.x, start.y, start.z);
        PlayerLoopRunner.RunFrames(5);

        // Each text is cut at '\r' and only its first line is kept, which is the name of the
        // trick.
        string[] texts = Existing("CarTexts").GetComponentsInChildren<TextMeshPro>().Select(t => t.text.Split('\r')[0]).ToArray();
        Assert.Contains("FLIP", texts);
        Assert.Contains("LONG JUMP", texts);
        Assert.Contains("HIGH JUMP", texts);
        Assert.True(GameStatus.Instance.LevelBonusPoints > 0);
        Assert.Equal(1, GameStatus.Instance.SumFlips);
        // The achievements reach the server some frames later, so this waits for them and does not
        // assert at once.
        RunUntil(() => new[] { "A_Flip", "A_LongJump", "A_HighJump" }.All(a => user.Achievements.Any(x => x.AchievementCode == a)));
    }

    [Fact]
    public void GameOverPostsTheResultShowsRanksAndStarsAndTheWheelPaysOut()
    {
        StartRace();
        // The coin is worth exactly the level's one-star goal, so the run reaches one star.
        Place<CollectCoin>("Coin", 15).CoinValue = server.State.Price("L1_1S").P;
        PlayerLoopRunner.HoldKey(KeyCode.UpArrow);
        Time.timeScale = 5;
        RunUntil(() => GameStatus.Instance.MaxDistance > 20);
        PlayerLoopRunner.ReleaseKey(KeyCode.UpArrow);
        // Emptying the tank ends the race, and the game-over sequence follows within the limit of
        // 30.
        GameStatus.Instance.CurrentFuel = 0;
        RunUntil(() => Active("GameOver(Clone)/Main/ButtonGarage"), 30);
        Time.timeScale = 1;

        Score score = server.State.Scores.Single();
        Assert.Equal(GameStatus.Instance.TotalPoints, score.Points);
        Assert.Equal(GameStatus.Instance.MaxDistance, score.Distance);
        Assert.Equal("1", TextOf("GameOver(Clone)/Main/LeaderboardPolaroid/Panel/TextOverallRank"));
        Assert.Equal(Color.white, Existing("GameOver(Clone)/StarGameOverCanvas/Stars/ImageResultStar1").GetComponent<Image>().color);

        // The wheel stops where the server turned it; a try-again slot asks the server for another turn.
        RunUntil(() => Active("WheelOfFortune(Clone)"));
        Time.timeScale = 5;
        // At most five turns are tried; the loop stops as soon as the win window appears.
        for (int turn = 0; turn < 5 && Existing("WheelOfFortuneWin(Clone)") == null; turn++)
        {
            Existing("Level").GetComponent<GameController>().TurnWheelOfFortune();
            // Each turn waits until either the win window opens or the wheel's button is enabled
            // again for another turn.
            RunUntil(() => Existing("WheelOfFortuneWin(Clone)") != null || Existing("WheelOfFortune(Clone)/WheelOfFortuneBackground/WheelOfFortuneImage/Button").GetComponent<Button>().enabled);
        }
        // Waiting until the client's coins equal the server user's coins shows the payout came
        // back from the server.
        RunUntil(() => GameSettings.Instance.MyMoney.Coins == user.Coins);
        Time.timeScale = 1;
        Existing("WheelOfFortuneWin(Clone)").GetComponentInChildren<Button>().onClick.Invoke();
        RunUntil(() => Active("GameOver(Clone)/Main/ButtonTryAgain"));
    }
}
