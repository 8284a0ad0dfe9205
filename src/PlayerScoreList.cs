/*
 * Loads one level's best scores for the chosen date range from the server and rebuilds the list
 * from the reply. The coroutine waits for the web request, which carries a hash of the player id,
 * level and range. It then parses the JSON into MultiplayerLeaderboard entries and removes the old
 * rows. Last, it clones the ScoreItem template once per entry and highlights the row that belongs
 * to the player.
 */
using System.Collections;
using System.Linq;
using Assets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The leaderboard's list of a level's best scores over a time range: 0 overall, 1 this month,
/// 2 this week, 3 today. Level 99 is the bonus level.
/// </summary>
public class PlayerScoreList : MonoBehaviour
{
    public int DateRange;
    public int Level;
    public GameObject ScoreItem;

    public void Refresh()
    {
        // Cancels a load that is still waiting, so a reply for an earlier level or range can't
        // fill the list after this one.
        StopAllCoroutines();
        StartCoroutine(LoadScores());
    }

    private IEnumerator LoadScores()
    {
        WWW scoreData = new WWW(string.Format("https://game-api.example/api/Scores?UserId={0}&LevelIndex={1}&DateRange={2}&HashValue={3}",
            GameSettings.Instance.PlayerId,
            Level,
            DateRange,
            WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, Level, DateRange))));

        yield return scoreData;

        // When the request fails, the rows from the last successful load stay as they were.
        if (!string.IsNullOrEmpty(scoreData.error))
        {
            yield break;
        }

        MultiplayerLeaderboard scores = JsonUtility.FromJson<MultiplayerLeaderboard>(scoreData.text);

        // The template is also a child of this list; it is skipped here so it remains to be cloned
        // below.
        foreach (Transform child in transform.Cast<Transform>().Where(child => child.gameObject != ScoreItem).ToList())
        {
            DestroyImmediate(child.gameObject);
        }

        foreach (MultiplayerLeaderboardEntry entry in scores.Entries)
        {
            GameObject item = Instantiate(ScoreItem, transform, false);
            item.SetActive(true);
            item.transform.Find("Position").GetComponent<Text>().text = entry.Position.ToString();
            item.transform.Find("Name").GetComponent<Text>().text = entry.Name;
            item.transform.Find("Points").GetComponent<Text>().text = entry.Points.ToString("N0");
            item.transform.Find("Highlight").gameObject.SetActive(entry.UserId == GameSettings.Instance.PlayerId);
        }
    }
}
