/*
 * Awards an achievement once and announces it. Show drops non-multiplayer achievements during a
 * multiplayer game, everything on a bonus level, and already completed ones unless forced, then
 * marks the achievement completed and starts a coroutine. That coroutine checks a checksum, posts
 * the award to a web service, records it in SteamUserStats, adds the reward money, and slides a
 * panel in and out. The achievementShown flag makes later coroutines wait so panels appear one at
 * a time. Start must run first, since it finds and hides the panel that the coroutine fills.
 */
using System.Collections;
using System.Linq;
using Assets;
using EaseTools;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;

public class ShowAchievement : MonoBehaviour {

    GameObject achievementPanel;
    bool achievementShown;

    // Use this for initialization
    void Start() {
        // GameObject.Find sees only active objects, so the panel is looked up before being hidden.
        this.achievementPanel = GameObject.Find("AchievementPanel");
        this.achievementPanel.SetActive(false);
    }

    // Update is called once per frame
    void Update() {

    }

    public void Show(AchievementType achievementType, bool force = false)
    {
        if (GameStatus.Instance.IsMultiplayerGame && 
            achievementType != AchievementType.PlayAMultiplayerGame &&
            achievementType != AchievementType.Play10MultiplayerGames &&
            achievementType != AchievementType.Play100MultiplayerGames &&
            achievementType != AchievementType.WinAMultiplayerGame &&
            achievementType != AchievementType.Win10MultiplayerGames &&
            achievementType != AchievementType.Win100MultiplayerGames)
        {
            return;
        }

        if (GameStatus.Instance.IsBonusLevel)
        {
            return;
        }

        var achievement = GameSettings.Instance.Achievements.FirstOrDefault(x => x.AchievementType == achievementType);

        if (achievement.Completed && !force)
        {
            return;
        }

        // Completed is set before the coroutine runs, so a second call for the same type returns
        // early unless force is set.
        achievement.Completed = true;

        this.StartCoroutine(ShowAchievementImpl(achievement, force));
    }

    IEnumerator ShowAchievementImpl(Achievement achievement, bool force = false)
    {
        // A failed checksum stops everything here: nothing is sent, stored, paid or shown, though
        // Completed is already set.
        if (!GameStatus.Instance.VerifyChecksum())
        {
            yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("UserId", GameSettings.Instance.PlayerId);
        form.AddField("CarIndex", GameStatus.Instance.CurrentCarIndex + 1);
        form.AddField("AchievementCode", $"A_{achievement.AchievementType}");
        // The hash covers the same player id, one-based car index and A_-prefixed code sent in the
        // other fields.
        form.AddField("HashValue", HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, GameStatus.Instance.CurrentCarIndex + 1, $"A_{achievement.AchievementType}"));
        WWW userAchievementsData = new WWW("https://www.racing-scores.example/xracer25d/api/UserAchievements", form);
        yield return userAchievementsData;

        // These run after the request finishes, whatever its response.
        SteamUserStats.SetAchievement(achievement.AchievementType.ToString());
        SteamUserStats.StoreStats();

        var result = userAchievementsData.text;
        GameSettings.Instance.MyMoney += achievement.Money;

        // Polls every 0.5 s while another panel is on screen; the finally below resets the flag
        // even if the display steps throw.
        while (achievementShown)
        {
            yield return new WaitForSeconds(500.0f / 1000);
        }

        try
        {
            achievementShown = true;
            this.achievementPanel.transform.Find("AchievementTitle").GetComponent<Text>().text = achievement.GetTitle();
            this.achievementPanel.SetActive(true);
            this.achievementPanel.transform.Find("ImageTrophy").GetComponent<Image>().sprite = Resources.Load<Sprite>(string.Format("Achievements/{0}-1", achievement.AchievementType));

            if (achievement.Money.Currency == Currency.Coins)
            {
                this.achievementPanel.transform.Find("AchievementCoinImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("CoinGold");
            }
            else
            {
                this.achievementPanel.transform.Find("AchievementCoinImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Diamond");
            }
           
            this.achievementPanel.transform.Find("AchievementReward").GetComponent<Text>().text = achievement.Money.Value.ToString("N0");
            this.achievementPanel.GetComponent<EaseUI>().MoveIn();
            // Sound starts 0.3 s after the move-in, the panel holds 3 s, then gets 1 s to move out
            // before deactivation, about 4.3 s per achievement.
            yield return new WaitForSeconds(00.3f);
            this.achievementPanel.GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(03.0f);
            this.achievementPanel.GetComponent<EaseUI>().MoveOut();
            yield return new WaitForSeconds(01.0f);
            this.achievementPanel.SetActive(false);
        }
        finally
        {
            achievementShown = false;
        }
    }
}
