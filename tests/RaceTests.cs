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

    private void StartRace(Action<ServerUser> seed = null)
    {
        user = NewUser("Racer");
        seed?.Invoke(user);
        Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.LoadUserInfoAsync(), 20f));
        GameStatus.Instance.CurrentLevelIndex = 1;
        GameStatus.Instance.CurrentCarIndex = 0;
        LoadScene("Level", Started);
        car = GameStatus.Instance.CarGameObject;
    }

    /// <summary>The countdown has said "GO!" and gone.</summary>
    private static bool Started()
    {
        return Existing("CountdownPanel/Text")?.GetComponent<TextMeshProUGUI>().text == "GO!" && !Active("CountdownPanel");
    }

    private static void RunFast(float seconds)
    {
        Time.timeScale = 5;
        PlayerLoopRunner.RunFrames((int)(seconds * 60 / 5));
        Time.timeScale = 1;
    }

    /// <summary>A pickup or mine that the level would hold, a trigger on the track ahead of the car.</summary>
    private T Place<T>(string name, float x) where T : Component
    {
        var script = (T)PlayerLoopRunner.AddScript(name, typeof(T));
        script.transform.position = new Vector3(x, car.transform.position.y, car.transform.position.z);
        var trigger = script.gameObject.AddComponent<BoxCollider>();
        trigger.size = new Vector3(2, 4, 4);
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

        user.IsLocked = true;
        LoadScene("Level", () => Active("ConnectionErrorWindow(Clone)"));
        user.IsLocked = false;
        Existing("ConnectionErrorWindow(Clone)").GetComponentInChildren<Button>().onClick.Invoke();
        RunUntil(() => server.State.Games.Count == 2 && Started());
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
        Assert.NotEqual(Quaternion.Euler(0, 0, 135), Existing("SpeedometerNeedle").transform.localRotation);

        GameStatus.Instance.CurrentNitro = 1;
        PlayerLoopRunner.HoldKey(KeyCode.N);
        PlayerLoopRunner.RunFrames(10);
        Assert.True(GameStatus.Instance.CurrentNitro < 1);
        Assert.True(Existing("NitroParticles").GetComponent<ParticleSystem>().emission.enabled);
        PlayerLoopRunner.ReleaseKey(KeyCode.N);

        GameStatus.Instance.CurrentMethane = 1;
        PlayerLoopRunner.PressKey(KeyCode.M);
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

        race.GoToMainMenu();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Assert.Single(server.State.Scores);
    }
}
