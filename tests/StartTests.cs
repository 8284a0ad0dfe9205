/*
 * Tests that start the game from the SplashScreen scene and check what the player sees next. Each
 * test first prepares a user and other data on the server state. It then calls StartGame, and
 * after that advances frames with RunUntil until the expected window is active. The cases are a
 * returning player's daily rewards followed by the news, a locked account, the multiplayer badge
 * counts, and the quit confirmation on Escape.
 */
using System;
using System.Linq;
using Assets;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The start as the host runs it: the splash screen loads the main menu, which loads the profile.
/// </summary>
public class StartTests : GameFixture
{
    /// <summary>
    /// Loads the splash screen and waits until it hands over to the MainMenu scene. The windows
    /// that open after that are left for the caller to wait for.
    /// </summary>
    private MainMenu StartGame()
    {
        LoadScene("SplashScreen", () => SceneManager.GetActiveScene().name == "MainMenu");
        return Existing("MainMenu").GetComponent<MainMenu>();
    }

    [Fact]
    public void AReturningPlayerSeesTheDailyRewardsThenTheNewsPageByPageThenTheStartMenu()
    {
        ServerUser user = NewUser("Racer");
        // A last online day of yesterday makes the player a returning one, which the test expects
        // to bring up the daily reward window first.
        user.LastOnlineDay = DateTime.Today.AddDays(-1);
        // The news must then have two pages: a welcome text first, then this message.
        server.State.MessagesOfTheDay.Add(new MessageOfTheDay { Message = "New track" });
        MainMenu mainMenu = StartGame();

        RunUntil(() => Active("DailyRewardWindow"));
        Assert.Equal(user.Coins, GameSettings.Instance.MyMoney.Coins);
        Assert.Equal(user.Diamonds, GameSettings.Instance.MyMoney.Diamonds);
        Assert.Equal(new[] { "2,000", "3,000", "5,000", "10", "1,000" },
            Enumerable.Range(1, 5).Select(i => TextOf("DailyRewardWindow/Window/Reward" + i + "/Content/TextValue")));
        Assert.Equal("Day 6", TextOf("DailyRewardWindow/Window/Reward5/Day"));
        Assert.False(Active("NewsWindow"));

        // The news appears only after the rewards are confirmed. By then the start menu is already
        // active, with the ad and rate buttons hidden.
        mainMenu.OnClickOKDailyRewards();
        RunUntil(() => Active("NewsWindow"));
        Assert.True(Active("StartMenu"));
        Assert.False(Active("StartMenu/InternalAdButton") || Active("StartMenu/RateButton"));
        Assert.Equal("1 / 2", TextOf("NewsWindow/Window/NewsCount"));
        Assert.Equal("Welcome back to the race!", Existing("NewsWindow").GetComponent<TextMeshProUGUI>().text);

        // Each OK moves to the next page. The OK on the last page closes the window.
        mainMenu.OnNewsWindowOK();
        Assert.Equal("2 / 2", TextOf("NewsWindow/Window/NewsCount"));
        Assert.Equal("New track", Existing("NewsWindow").GetComponent<TextMeshProUGUI>().text);
        mainMenu.OnNewsWindowOK();
        Assert.False(Active("NewsWindow"));
    }

    [Fact]
    public void ALockedPlayerGetsTheErrorPanel()
    {
        NewUser("Cheater").IsLocked = true;
        StartGame();

        // A locked server user must end on the error panel of the loading window, with no title
        // and no start menu.
        RunUntil(() => Active("LoadUserInfoWindow/Window/Error"));
        Assert.False(Active("LoadUserInfoWindow/Window/SF Title"));
        Assert.False(Active("StartMenu"));
    }

    [Fact]
    public void TheMultiplayerBadgeCountsOpenAndCompletedGames()
    {
        ServerUser user = NewUser("Host");
        ServerUser rival = server.State.CreateUser("Rival", "76561190000000078", "DEU");
        // An unfinished game in which the user is the second player and only the rival has points.
        server.State.MultiplayerGames.Add(new MultiplayerGame { Player1Id = rival.Id, Player2Id = user.Id, LevelIndex = 1, Player1Points = 100 });
        // A completed game in which the user is the first player.
        server.State.MultiplayerGames.Add(new MultiplayerGame { Player1Id = user.Id, Player2Id = rival.Id, LevelIndex = 1, Player1Points = 100, Player2Points = 50, Completed = true });
        MainMenu mainMenu = StartGame();
        RunUntil(() => Active("StartMenu"));

        // As its InvokeRepeating does every 15 seconds.
        mainMenu.SendMessage("CheckMultiplayerGames");
        RunUntil(() => Active("OpenMultiplayerGamesMain"));

        // The main badge shows 2, the total of the two games, while each submenu badge counts its
        // own kind, one open and one completed.
        Assert.Equal("2", Existing("OpenMultiplayerGamesMain/OpenMultiplayerGamesText").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("1", Existing("OpenMultiplayerGamesSubMenu/OpenMultiplayerGamesText").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("1", Existing("CompletedMultiplayerGamesSubMenu/CompletedMultiplayerGamesText").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void EscapeAsksBeforeQuittingNoClosesTheBoxYesQuits()
    {
        NewUser("Racer");
        StartGame();
        RunUntil(() => Active("StartMenu"));

        // The first Escape is answered with Button2, which closes the box and leaves no quit
        // request. The second Escape is answered with Button1, which requests the quit.
        PlayerLoopRunner.PressKey(KeyCode.Escape);
        RunUntil(() => MessageBox.IsActive);
        Existing("MessageBox(Clone)").GetComponent<MessageBox>().Button2Clicked();
        RunUntil(() => Existing("MessageBox(Clone)") == null);
        Assert.False(Application.QuitRequested);

        PlayerLoopRunner.PressKey(KeyCode.Escape);
        RunUntil(() => MessageBox.IsActive);
        Existing("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();
        Assert.True(Application.QuitRequested);
    }
}
