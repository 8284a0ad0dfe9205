/*
 * Drives the main menu's Facebook login and connect window against the in-process server, steering
 * what the sign-in answers through the two environment variables that SignIn sets. Each test first
 * creates a server user named Racer and opens the menu, then changes that user or a second one on
 * the server and checks the client's settings and scene objects. The finally blocks put the
 * variables back, so later tests see the values from before.
 */
using System;
using System.Linq;
using Assets;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Facebook from the main menu: the login fills the name and asks the server for the profile of that Facebook
/// user, the connect window keeps the profile chosen, the page opens with its achievement. The sign-in stand-in
/// answers with the user that FACEBOOK_USER_ID and FACEBOOK_USER_NAME name, else as cancelled.
/// </summary>
public class FacebookTests : GameFixture
{
    /// <summary>
    /// Read when the test object is built, before any SignIn call, so that the finally blocks can
    /// restore exactly these values.
    /// </summary>
    private readonly string oldFacebookId = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID");
    private readonly string oldFacebookName = Environment.GetEnvironmentVariable("FACEBOOK_USER_NAME");
    private ServerUser user;
    private MainMenu menu;

    private void StartMenu()
    {
        // The user is created with the fixture's Steam id, the same one the fixture sets as
        // STEAM_ID, before the menu starts.
        user = NewUser("Racer");
        menu = OpenMainMenu();
    }

    private static void SignIn(string id, string name)
    {
        // A null value removes the variable, so SignIn(null, null) leaves no signed-in user.
        Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", id);
        Environment.SetEnvironmentVariable("FACEBOOK_USER_NAME", name);
    }

    [Fact]
    public void TheLoginFillsTheNameAndLoadsTheFacebookProfileAndThePageGivesItsAchievement()
    {
        try
        {
            StartMenu();
            // The player info window is opened first because every later check looks at its
            // Facebook panel.
            menu.OnClickShowUserInfo();
            SignIn(null, null);
            menu.OnClickFacebookLogin();
            // Two frames give the sign-in answer time to arrive; with no user the Facebook id
            // stays empty and only the Connect button shows.
            PlayerLoopRunner.RunFrames(2);
            Assert.True(string.IsNullOrEmpty(GameSettings.Instance.FacebookId));
            Assert.True(Active("PlayerInfoWindow/Window/PanelFacebook/Connect"));

            // The server knows this Facebook user: the game takes its profile from the server.
            SignIn("fb-200", "Anna Racer");
            user.FacebookId = "fb-200";
            // A distinctive coin count lets the test recognise that the server's profile, not the
            // local one, was loaded.
            user.Coins = 4321;
            menu.OnClickFacebookLogin();
            Assert.Equal("Anna Racer", Existing("ChangeInputFieldPlayerName").GetComponent<InputField>().text);
            Assert.True(Active("PlayerInfoWindow/Window/PanelFacebook/Connected"));
            Assert.False(Active("PlayerInfoWindow/Window/PanelFacebook/Connect"));
            Assert.Equal("fb-200", GameSettings.Instance.FacebookId);
            // The coins come from a later server answer, so the test waits for them instead of
            // checking at once.
            RunUntil(() => GameSettings.Instance.MyMoney.Coins == 4321);
            Assert.Equal(user.Id, PlayerPrefs.GetInt("PlayerId"));

            string opened = null;
            Action<string> listener = url => opened = url;
            // The listener is attached only around the click and removed straight after, so it
            // cannot outlive this test.
            Application.UrlOpened += listener;
            menu.OnClickFacebook();
            Application.UrlOpened -= listener;
            Assert.Equal("https://www.facebook.com/Big3Software/", opened);
            // The achievement pops up only after the server has stored A_Facebook for the user.
            RunUntil(() => Active("AchievementPanel"));
            Assert.Contains(user.Achievements, a => a.AchievementCode == "A_Facebook");
            Assert.Equal("AchievementFacebookTitle", TextOf("AchievementPanel/AchievementTitle"));
        }
        finally
        {
            SignIn(oldFacebookId, oldFacebookName);
        }
    }

    [Fact]
    public void TheConnectWindowComparesBothProfilesAndKeepsTheLocalOneWhenChosen()
    {
        try
        {
            StartMenu();
            // A second profile that already owns the Facebook id: CreateUser opens level 1 and car
            // 1, so it ends with 3 levels and 2 cars against the local user's 1 and 1.
            ServerUser other = server.State.CreateUser("Anna", "76561190000000090", "AUT");
            other.FacebookId = "fb-300";
            other.Coins = 7000;
            other.Diamonds = 70;
            other.UnlockLevel(2);
            other.UnlockLevel(3);
            other.UnlockCar(2);
            SignIn("fb-300", "Anna");

            menu.OnClickFacebookConnectExisting();
            RunUntil(() => Active("FacebookConnectWindow"));
            // The coin count is shown with a thousands separator, so 7000 appears as 7,000.
            Assert.Equal("7,000", TextOf("FacebookConnectWindow/Window/ServerUser/Coins/CurrentMoney"));
            Assert.Equal("70", TextOf("FacebookConnectWindow/Window/ServerUser/Diamonds/CurrentMoney"));
            Assert.Equal("3", TextOf("FacebookConnectWindow/Window/ServerUser/Levels/CurrentValue"));
            Assert.Equal("2", TextOf("FacebookConnectWindow/Window/ServerUser/Cars/CurrentValue"));
            Assert.Equal("1", TextOf("FacebookConnectWindow/Window/LocalUser/Levels/CurrentValue"));
            Assert.Equal("1", TextOf("FacebookConnectWindow/Window/LocalUser/Cars/CurrentValue"));

            // Back: nothing is connected.
            menu.FacebookConnectBackButton();
            Assert.False(Active("FacebookConnectWindow"));
            Assert.True(string.IsNullOrEmpty(GameSettings.Instance.FacebookId));
            Assert.Equal("fb-300", other.FacebookId);

            menu.OnClickFacebookConnectExisting();
            RunUntil(() => Active("FacebookConnectWindow"));
            // Choosing the local profile asks for confirmation first; Button1Clicked confirms it,
            // which moves the Facebook id from the other profile to the local user while the game
            // keeps the local id and Guid.
            menu.FacebookConnectLocal();
            Assert.Equal("LocalProfile", TextOf("MessageBox(Clone)/Window/Title"));
            Existing("MessageBox(Clone)").GetComponent<MessageBox>().Button1Clicked();
            RunUntil(() => !Active("FacebookConnectWindow"));
            Assert.Equal("fb-300", user.FacebookId);
            Assert.Null(other.FacebookId);
            Assert.Equal(user.Id, GameSettings.Instance.PlayerId);
            Assert.Equal(user.Guid, GameSettings.Instance.PlayerGuid);
            // activeSelf checks only the panel's own flag, not its parents' state.
            Assert.True(Existing("PlayerInfoWindow/Window/PanelFacebook/Connected").activeSelf);
        }
        finally
        {
            SignIn(oldFacebookId, oldFacebookName);
        }
    }
}
