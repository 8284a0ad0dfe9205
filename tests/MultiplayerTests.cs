/*
 * Runs the multiplayer flows end to end through the main menu, the Level race, GameOver and
 * Showroom, against a rival kept by the test server. StartMenu creates the user and the rival and
 * unlocks levels for both before opening the menu. Tests then add games or friends straight into
 * server.State and, where the client caches them, reload the user info before the menu reads it.
 * RecordedRun supplies ghost data, ChooseFirstLevelCard picks the level for a new game, and
 * RaceStarted tells when the countdown has ended. Some tests point GAME_SERVER at an address that
 * gives no answer, then point it back.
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
/// Multiplayer: new games, friends, open and completed games, the race against a ghost, the GameOver
/// and Showroom scenes, all against a second player kept by the stand-in server.
/// </summary>
public class MultiplayerTests : GameFixture
{
    private ServerUser user;
    private ServerUser rival;
    private MainMenu menu;

    /// <summary>
    /// Level 2 is unlocked for both players on every call. Passing false leaves level 3 locked,
    /// which keeps the multiplayer menu closed.
    /// </summary>
    private void StartMenu(bool levelThreeOpen = true)
    {
        user = NewUser("Racer");
        rival = server.State.CreateUser("Rival", "76561190000000099", "FRA");
        foreach (ServerUser player in new[] { user, rival })
        {
            player.UnlockLevel(2);
            if (levelThreeOpen)
            {
                player.UnlockLevel(3);
            }
        }
        menu = OpenMainMenu();
    }

    /// <summary>A run of player 1 as GameOver records it: 1 ms, 10 m, 20 m, ... to the right.</summary>
    private static string RecordedRun()
    {
        // Builds 100 samples that read 0,5,0,0| then 100,7,0,0| and so on. The first field rises
        // by 100 and the second by 2 per sample.
        return string.Concat(Enumerable.Range(0, 100).Select(i => string.Format("{0},{1},0,0|", i * 100, 5 + i * 2)));
    }

    private static void ChooseFirstLevelCard()
    {
        // Waits for the cards and for SelectLevel to be the active screen, because Return acts on
        // the focused card, the first one.
        RunUntil(() => Existing("SelectLevel/Window/LevelList")?.transform.childCount > 0 && Active("SelectLevel"));
        PlayerLoopRunner.PressKey(KeyCode.Return);
        PlayerLoopRunner.RunFrames(2);
    }

    private static bool RaceStarted()
    {
        // The race counts as started once the Level scene is active, the countdown text has
        // reached GO! and the panel is hidden. The ?. keeps the check false until the countdown
        // text exists.
        return SceneManager.GetActiveScene().name == "Level" && Existing("CountdownPanel/Text")?.GetComponent<TextMeshProUGUI>().text == "GO!" && !Active("CountdownPanel");
    }

    [Fact]
    public void TheMultiplayerMenuIsLockedUntilLevelThreeAndCountsOpenAndCompletedGames()
    {
        StartMenu(false);
        menu.OnClickMultiplayer();
        Assert.Equal("MultiplayerLockedText", TextOf("MessageBox(Clone)/Window/Description"));
        Existing("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();

        // Level 3 is opened for both players, and the games are added before LoadUserInfoAsync so
        // that the menu counts come from the reloaded info.
        foreach (ServerUser player in new[] { user, rival })
        {
            player.UnlockLevel(3);
        }
        // One open game from the rival and one completed game give a count of 1 in each submenu.
        server.State.MultiplayerGames.Add(new MultiplayerGame { Player1Id = rival.Id, Player2Id = user.Id, LevelIndex = 1, Player1Points = 100, Player1Data = RecordedRun() });
        server.State.MultiplayerGames.Add(new MultiplayerGame { Player1Id = user.Id, Player2Id = rival.Id, LevelIndex = 2, Player1Points = 50, Player2Points = 70, Completed = true });
        // The reload must finish within its 20-second limit.
        Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.LoadUserInfoAsync(), 20f));
        menu.OnClickMultiplayer();
        Assert.True(Active("Multiplayer"));
        Assert.Equal("1", Existing("OpenMultiplayerGamesSubMenu/OpenMultiplayerGamesText").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("1", Existing("CompletedMultiplayerGamesSubMenu/CompletedMultiplayerGamesText").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void ANewGameAgainstAFriendSaysWhenOneIsRunningAndAFoundPlayerStartsTheRace()
    {
        StartMenu();
        // Rival is the only friend, while Otto can be reached only through the search.
        user.Friends.Add(rival.Id);
        ServerUser other = server.State.CreateUser("Otto", "76561190000000098", "AUT");
        other.UnlockLevel(2);
        // An open game with the rival already exists, so picking the rival as an opponent is
        // refused with MultiplayerGameAlreadyRunning.
        server.State.MultiplayerGames.Add(new MultiplayerGame { Player1Id = user.Id, Player2Id = rival.Id, LevelIndex = 1 , Player1Points = 10 });

        menu.OnClickMultiplayer();
        menu.OnClickMultiplayerNewGame();
        menu.OnClickMultiplayerNewGameFriends();
        RunUntil(() => Existing("FriendList")?.transform.childCount == 1);
        Transform friend = Existing("FriendList").transform.GetChild(0);
        Assert.Equal("Rival", friend.Find("Name").GetComponent<TextMeshProUGUI>().text);
        friend.GetComponent<Button>().onClick.Invoke();
        RunUntil(() => MessageBox.IsActive);
        Assert.Equal("MultiplayerGameAlreadyRunning", GameObject.Find("MessageBox(Clone)/Window/Description").GetComponent<Text>().text);
        GameObject.Find("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();

        menu.OnClickMultiplayerNewGameSearch();
        // The partial name Ott finds Otto as the only match.
        Existing("MultiplayerNewGameSearch/InputField").GetComponent<InputField>().text = "Ott";
        menu.OnClickSearch();
        RunUntil(() => Existing("SearchResultList")?.transform.childCount == 1);
        Existing("SearchResultList").transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
        ChooseFirstLevelCard();
        RunUntil(RaceStarted);
        // The new game on the server has the user as player 1 and the found player as player 2,
        // and the client holds its id in StartMultiPlayerGamePlayer1Result.
        MultiplayerGame game = server.State.MultiplayerGames.Single(g => g.Player2Id == other.Id);
        Assert.Equal(user.Id, game.Player1Id);
        Assert.Equal(game.Id, GameStatus.Instance.StartMultiPlayerGamePlayer1Result.GameId);
    }

    [Fact]
    public void YesOnTheConfirmBoxDeletesAFriendAndReloadsTheList()
    {
        StartMenu();
        user.Friends.Add(rival.Id);
        menu.OnClickMultiplayer();
        menu.OnClickMultiplayerNewGame();
        menu.OnClickMultiplayerNewGameFriends();
        RunUntil(() => Existing("FriendList")?.transform.childCount == 1);

        // Deleting asks for confirmation first, and Button1 is the answer that deletes.
        Existing("FriendList").transform.GetChild(0).Find("DeleteFriend").GetComponent<Button>().onClick.Invoke();
        GameObject.Find("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();
        RunUntil(() => Existing("FriendList").transform.childCount == 0);
        Assert.Empty(user.Friends);
    }

    [Fact]
    public void AnOpenGameRacesTheFirstPlayersGhostAndTheResultShowsTheWinner()
    {
        StartMenu();
        // The rival is player 1, with a recorded run and 100 points. The user answers as player 2,
        // and the game pays 5 diamonds.
        var game = new MultiplayerGame { Player1Id = rival.Id, Player2Id = user.Id, LevelIndex = 1, Player1CarIndex = 14, Player1Points = 100, Player1Data = RecordedRun(), PriceDiamonds = 5 };
        server.State.MultiplayerGames.Add(game);
        Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.LoadUserInfoAsync(), 20f));

        menu.OnClickMultiplayer();
        menu.OnClickMultiplayerRevengeStart();
        Existing("OpenGamesList").transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
        RunUntil(RaceStarted);
        // The rival appears as a ghost car among the children of Car.
        GameObject ghost = GameObject.Find("Car").transform.Cast<Transform>().Single(t => t.name.EndsWith("Ghost(Clone)")).gameObject;
        Assert.True(ghost.activeSelf);
        // Starting the race marks the game on the server as started by player 2.
        Assert.True(game.Player2Started);
        PlayerLoopRunner.RunFrames(60);
        // After 60 frames the ghost must have moved past x = 6, following the recorded samples
        // that start at 5.
        Assert.True(ghost.transform.position.x > 6);

        // 150 beats the rival's 100, so the user wins.
        GameStatus.Instance.LevelMoney = 150;
        // Leaving the race goes through GameOver, which reports the result and completes the game.
        Existing("Level").GetComponent<GameController>().GoToMainMenu();
        RunUntil(() => SceneManager.GetActiveScene().name == "GameOver");
        RunUntil(() => Active("Buttons") && game.Completed);
        Assert.Equal(150, game.Player2Points);
        // Both start at 1000 Elo points: the winner gains 16, the loser loses them.
        RunUntil(() => Existing("ResultPanel/PanelPlayer2/Panel/EloPoints")?.GetComponents<TextMeshProUGUI>().FirstOrDefault()?.text == "+16");
        Assert.Equal("-16", Existing("ResultPanel/PanelPlayer1/Panel/EloPoints").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("150", Existing("ResultPanel/PanelPlayer2/Panel/Points").GetComponent<TextMeshProUGUI>().text);
        // The chest is offered after the win, and collecting it adds the game's diamonds to the
        // balance.
        Assert.True(Active("TreasureChest"));
        int diamonds = GameSettings.Instance.MyMoney.Diamonds;
        Existing("GameOver").GetComponent<GameOver>().CollectTreasureChest();
        Assert.Equal(diamonds + game.PriceDiamonds, GameSettings.Instance.MyMoney.Diamonds);
    }

    [Fact]
    public void AnOpenGameOnTheBonusLevelStartsTheRace()
    {
        StartMenu();
        // LevelIndex 99 is the bonus level.
        server.State.MultiplayerGames.Add(new MultiplayerGame { Player1Id = rival.Id, Player2Id = user.Id, LevelIndex = 99, Player1CarIndex = 14, Player1Points = 100, Player1Data = RecordedRun() });
        Assert.True(PlayerLoopRunner.RunCoroutine(GameSettings.Instance.LoadUserInfoAsync(), 20f));
        GameSettings.Instance.HelpShown.Add(ShowHelpType.BonusLevel);

        menu.OnClickMultiplayer();
        menu.OnClickMultiplayerRevengeStart();
        Existing("OpenGamesList").transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
        RunUntil(RaceStarted);
        // A bonus race shows neither the star canvas nor the highscore panel.
        Assert.False(Active("StarCanvas"));
        Assert.False(Active("HighscorePanel"));
    }

    [Fact]
    public void ARaceThatCannotReachTheServerToStartSaysSoAndGoesBackToTheMainMenu()
    {
        StartMenu();
        // The three ways into a multiplayer race each set a different GameStatus field, and all
        // must fail the same way when the server cannot be reached.
        Action[] starts =
        {
            () => GameStatus.Instance.MultiplayerOpponentId = rival.Id,                                         // a new game
            () => GameStatus.Instance.MultiPlayerGame = new MultiPlayerListEntry { GameId = "1", LevelIndex = 1 }, // a revenge
            () => GameStatus.Instance.MultiPlayerGameReplayGameId = "1",                                       // a replay
        };
        foreach (Action start in starts)
        {
            start();
            GameStatus.Instance.IsMultiplayerGame = true;
            GameStatus.Instance.CurrentLevelIndex = 1;
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9");
            // The Level scene loads while the server is unreachable, and the wait ends when the
            // error box appears.
            LoadScene("Level", () => Existing("MessageBox(Clone)") != null);
            // The address is restored before dismissing, so the main menu that loads next can
            // reach the server again.
            Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
            Assert.Equal("CheckInternetConnection", TextOf("MessageBox(Clone)/Window/Description"));
            Existing("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();
            RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && Active("StartMenu"));
        }
    }

    [Fact]
    public void ACompletedGameIsListedWithItsWinnerAndReplaysBothRuns()
    {
        StartMenu();
        // The user, as player 1, scored 50 and the rival 70, so player 2 is the winner and shown
        // in bold.
        server.State.MultiplayerGames.Add(new MultiplayerGame { Player1Id = user.Id, Player2Id = rival.Id, LevelIndex = 1, Player1CarIndex = 1, Player2CarIndex = 14, Player1Points = 50, Player2Points = 70, Player1Data = RecordedRun(), Player2Data = RecordedRun(), Completed = true, Player2Started = true });

        menu.OnClickMultiplayer();
        menu.OnClickMultiplayerCompletedGames();
        RunUntil(() => Existing("CompletedGamesList")?.transform.childCount == 1);
        Transform item = Existing("CompletedGamesList").transform.GetChild(0);
        Assert.Equal(FontStyles.Bold, item.Find("Player2Name").GetComponent<TextMeshProUGUI>().fontStyle);
        Assert.NotEqual(FontStyles.Bold, item.Find("Player1Name").GetComponent<TextMeshProUGUI>().fontStyle);

        // Opening a completed game goes straight to GameOver with the result. Replay then races
        // again with both recorded runs as ghosts.
        item.GetComponent<Button>().onClick.Invoke();
        RunUntil(() => SceneManager.GetActiveScene().name == "GameOver" && Active("Buttons"));
        Existing("GameOver").GetComponent<GameOver>().OnClickReplay();
        RunUntil(RaceStarted);
        Assert.Equal(2, GameObject.Find("Car").transform.Cast<Transform>().Count(t => t.name.EndsWith("Ghost(Clone)") && t.gameObject.activeSelf));
    }

    [Fact]
    public void WithoutTheServerTheFriendsTheLevelsAndTheHallOfFameStayUsable()
    {
        StartMenu();
        Assert.Empty(ExceptionsLoggedBy(() =>
        {
            menu.OnClickMultiplayer();
            menu.OnClickMultiplayerNewGame();
            // From here on every request fails. Each screen must still end its loading and react
            // without throwing.
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9");
            menu.OnClickMultiplayerNewGameFriends();
            // The friend list gives up loading and hides its animation.
            RunUntil(() => !Active("MultiplayerFriendList/LoadingAnimation"));

            menu.OnClickBackInMultiplayerFriendsList();
            // A random opponent needs the server, so the failure is reported in a message box.
            menu.OnClickMultiplayerNewGameRandom();
            RunUntil(() => MessageBox.IsActive);
            Assert.Equal("CheckInternetConnection", TextOf("MessageBox(Clone)/Window/Description"));
            Existing("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();

            menu.OnClickHallOfFame();
            // The Showroom still loads and ends its loading animation. With no podium loaded,
            // clicking first place opens no box.
            RunUntil(() => SceneManager.GetActiveScene().name == "Showroom" && Existing("LoadingAnimation") != null && !Active("LoadingAnimation"));
            Existing("Showroom").GetComponent<EloHighscore>().OnClickPlayer1();
            Assert.False(MessageBox.IsActive);
        }));
    }

    [Fact]
    public void TheResultPollAsksAgainAfterAFailedAnswer()
    {
        StartMenu();
        var game = new MultiplayerGame { Player1Id = user.Id, Player2Id = rival.Id, LevelIndex = 1, Player1CarIndex = 1, Player2CarIndex = 14, Player1Points = 50, Player2Points = 70, Completed = true, Player2Started = true };
        server.State.MultiplayerGames.Add(game);
        // GameOver is loaded directly for a replay of the completed game, with its first result
        // requests failing.
        GameStatus.Instance.IsMultiplayerGame = true;
        GameStatus.Instance.MultiPlayerGameReplayGameId = game.Id;
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9");
        LoadScene("GameOver", () => true);
        // Thirty frames without a server let the result request fail. The address is then
        // restored, and the poll must ask again to show the 70 points.
        PlayerLoopRunner.RunFrames(30);
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        RunUntil(() => Active("Buttons"));
        Assert.Equal("70", Existing("ResultPanel/PanelPlayer2/Panel/Points").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void TheHallOfFameShowsThePodiumAndAChallengeStartsANewGame()
    {
        StartMenu();
        // The rival gets 1500 points and 3 games played, and first place on the podium must then
        // show the rival.
        rival.EloPoints = 1500;
        rival.MultiplayerGamesPlayed = 3;
        menu.OnClickHallOfFame();
        RunUntil(() => SceneManager.GetActiveScene().name == "Showroom" && Existing("TextFirst")?.GetComponent<TextMeshPro>().text == "Rival");
        Assert.Equal("1500", Existing("PointsFirst").GetComponent<TextMeshPro>().text);

        // Challenging first place asks for confirmation, then level selection, then the race. The
        // server ends up holding a game with the user as player 1.
        Existing("Showroom").GetComponent<EloHighscore>().OnClickPlayer1();
        GameObject.Find("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();
        ChooseFirstLevelCard();
        RunUntil(RaceStarted);
        Assert.Contains(server.State.MultiplayerGames, g => g.Player1Id == user.Id && g.Player2Id == rival.Id);
    }
}
