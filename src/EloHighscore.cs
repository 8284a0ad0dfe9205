/*
 * Shows the multiplayer Elo leaderboard and lets the player challenge someone on it. Start wires
 * up the scene objects and begins a coroutine that downloads the board, fills a scrolling list
 * with entries from the fourth place on, and writes the top three names and points onto the
 * podium. Clicking any other player asks for confirmation. A yes opens the level selector for that
 * opponent, and the chosen level then loads the "Level" scene through the callback set in Start.
 * The field eloList holds the last download, and it stays null until a download succeeds.
 */
using Assets;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EloHighscore : MonoBehaviour
{
    bool isNavigating;
    private AsyncOperation asyncOperation;
    private MultiplayerLeaderboard eloList;
    private GameObject hallOfFameItem;
    private GameObject loadingAnimation;
    private GameObject hallOfFameList;
    private GameObject selectLevelObject;
    private SelectLevel selectLevel;

    // Use this for initialization
    void Start()
    {
        // GameObject.Find skips inactive objects, so the selector and the loading animation are
        // looked up before they are deactivated.
        selectLevelObject = GameObject.Find("SelectLevel");
        selectLevel = selectLevelObject.GetComponent<SelectLevel>();
        // The selector reports the chosen level index to StartMultiplayerGame(int), not to
        // StartMultiPlayerGame, which takes an entry.
        selectLevel.DoSelectLevel = StartMultiplayerGame;
        selectLevelObject.SetActive(false);

        hallOfFameItem = Resources.Load<GameObject>("HallOfFameItem");

        loadingAnimation = GameObject.Find("LoadingAnimation");
        loadingAnimation.SetActive(false);

        hallOfFameList = GameObject.Find("HallOfFameList");
        LoadEloHighscore();

        // Gives the back button initial focus so a controller can navigate the screen.
        EventSystem.current.SetSelectedGameObject(GameObject.Find("BackButton").GetComponentInChildren<Button>().gameObject);
    }

    void Update()
    {
        // The back action is ignored while a message box is open.
        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && !MessageBox.IsActive)
            OnClickBack();
    }

    public void OnClickPlayer1()
    {
        // Length guards keep a short or missing board from indexing past the podium entries, and
        // taps are ignored while a dialog or the level selector is showing.
        if (eloList != null && eloList.Entries.Length > 0 && !MessageBox.IsActive && !selectLevel.IsActive)
        {
            StartMultiPlayerGame(eloList.Entries[0] as MultiplayerLeaderboardEntry);
        }
    }

    public void OnClickPlayer2()
    {
        if (eloList != null && eloList.Entries.Length > 1 && !MessageBox.IsActive && !selectLevel.IsActive)
        {
            StartMultiPlayerGame(eloList.Entries[1] as MultiplayerLeaderboardEntry);
        }
    }

    public void OnClickPlayer3()
    {
        if (eloList != null && eloList.Entries.Length > 2 && !MessageBox.IsActive && !selectLevel.IsActive)
        {
            StartMultiPlayerGame(eloList.Entries[2] as MultiplayerLeaderboardEntry);
        }
    }

    private void LoadEloHighscore()
    {
        StartCoroutine(LoadEloImpl());
    }

    private IEnumerator LoadEloImpl()
    {
        loadingAnimation.SetActive(true);
        loadingAnimation.GetComponent<LoadingAnimation>().BeginAnimation();
        // The request sends the player id and a URL-escaped value computed from that id.
        WWW result = new WWW(string.Format("https://www.racing-api.example/xracer25d/api/MultiplayerLeaderboard?UserId={0}&HashValue={1}", 
            GameSettings.Instance.PlayerId, WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId))));
        yield return result;

        // Any transport error leaves eloList null instead of parsing the response.
        eloList = string.IsNullOrEmpty(result.error) ? JsonUtility.FromJson<MultiplayerLeaderboard>(result.text) : null;
        result.Dispose();

        try
        {
            List<GameObject> children = new List<GameObject>();
            // Children are collected first and destroyed afterwards, so the transform is not
            // changed while it is being enumerated.
            foreach (Transform child in hallOfFameList.transform) children.Add(child.gameObject);
            children.ForEach(child => Destroy(child));

            // A failed download leaves the list and the podium empty.
            if (eloList == null)
            {
                // Leaving the iterator here still runs the finally block, so the loading animation
                // is hidden on failure, and the podium code below is never reached.
                yield break;
            }

            int previousPosition = 0;

            // Indices 0 to 2 go to the podium, so the list starts at index 3.
            for (int i = 3; i < eloList.Entries.Length; i++)
            {
                // Declared inside the loop, so each click handler below captures its own entry.
                Assets.MultiplayerLeaderboardEntry entry = eloList.Entries[i];

                GameObject item = Instantiate(hallOfFameItem);
                item.transform.SetParent(hallOfFameList.transform, false);
                // Positions over 100 show ">100", and a repeated position shows blank. For
                // example, positions 4, 5, 5, 6 display as "4", "5", "", "6". previousPosition
                // starts at 0, so the first row always shows its number.
                if (entry.Position > 100)
                {
                    item.transform.Find("Position").GetComponent<TextMeshProUGUI>().text = ">100";
                }
                else if (previousPosition != entry.Position)
                {
                    item.transform.Find("Position").GetComponent<TextMeshProUGUI>().text = entry.Position.ToString();
                }
                else
                {
                    item.transform.Find("Position").GetComponent<TextMeshProUGUI>().text = string.Empty;
                }
                item.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = entry.Name;
                // "N0" adds group separators and no decimals, so 12345 shows as "12,345" in an
                // English culture. The podium uses plain ToString.
                item.transform.Find("Points").GetComponent<TextMeshProUGUI>().text = entry.Points.ToString("N0");

                previousPosition = entry.Position;

                // The row belonging to the current player is tinted in all three columns.
                if (entry.UserId == GameSettings.Instance.PlayerId)
                {
                    item.transform.Find("Position").GetComponent<TextMeshProUGUI>().color = new Color(1f, 0.85f, 0f);
                    item.transform.Find("Name").GetComponent<TextMeshProUGUI>().color = new Color(1f, 0.85f, 0f);
                    item.transform.Find("Points").GetComponent<TextMeshProUGUI>().color = new Color(1f, 0.85f, 0f);
                }

                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    StartMultiPlayerGame(entry);
                });
            }

            Button button = null;
            // Pressing down from the third podium button moves to the first list row.
            if (hallOfFameList.transform.childCount > 0)
            {
                button = hallOfFameList.transform.GetChild(0).GetComponentInChildren<Button>();
                Navigation player3Navigation = GameObject.Find("Player3Button").GetComponentInChildren<Button>().navigation;
                player3Navigation.selectOnDown = button.GetComponentInChildren<Button>();
                GameObject.Find("Player3Button").GetComponentInChildren<Button>().navigation = player3Navigation;
            }
            // Only when a second row exists is the first row set to explicit navigation, with up
            // going to the third podium button and down going to the second row. The button is
            // always set here, because more than one child implies more than zero.
            if (hallOfFameList.transform.childCount > 1)
            {
                Button nextButton = hallOfFameList.transform.GetChild(1).GetComponentInChildren<Button>();
                Navigation nav = button.navigation;
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnUp = GameObject.Find("Player3Button").GetComponentInChildren<Button>();
                nav.selectOnDown = nextButton;
                button.GetComponentInChildren<Button>().navigation = nav;
            }

            GameObject container = gameObject.transform.Find("Panel/Scroll View/Viewport/HallOfFameList").gameObject;
            Rect rect = ((RectTransform)container.transform).rect;
        }
        finally
        {
            loadingAnimation.GetComponent<LoadingAnimation>().StopAnimation();
            loadingAnimation.SetActive(false);
        }

        // The podium fields use 3D TextMeshPro objects, unlike the UI text in the list rows.
        if (eloList.Entries.Length > 0)
        {
            GameObject.Find("TextFirst").GetComponent<TextMeshPro>().text = eloList.Entries[0].Name;
        }
        if (eloList.Entries.Length > 1)
        {
            GameObject.Find("TextSecond").GetComponent<TextMeshPro>().text = eloList.Entries[1].Name;
        }
        if (eloList.Entries.Length > 2)
        {
            GameObject.Find("TextThird").GetComponent<TextMeshPro>().text = eloList.Entries[2].Name;
        }

        if (eloList.Entries.Length > 0)
        {
            GameObject.Find("PointsFirst").GetComponent<TextMeshPro>().text = eloList.Entries[0].Points.ToString();
        }
        if (eloList.Entries.Length > 1)
        {
            GameObject.Find("PointsSecond").GetComponent<TextMeshPro>().text = eloList.Entries[1].Points.ToString();
        }
        if (eloList.Entries.Length > 2)
        {
            GameObject.Find("PointsThird").GetComponent<TextMeshPro>().text = eloList.Entries[2].Points.ToString();
        }
    }

    private void StartMultiPlayerGame(MultiplayerLeaderboardEntry entry)
    {
        // A player cannot challenge themselves, so their own entry does nothing when clicked.
        if (GameSettings.Instance.PlayerId == entry.UserId)
        {
            return;
        }

        string message = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("StartMultiplayerGame"), entry.Name);

        // Only the yes button has an action. It passes the opponent's id on to ChallengeAccepted.
        MessageBox.Show(SmartLocalization.LanguageManager.Instance.GetTextValue("StartMultiplayerGameTitle"),
                message, MessageBoxButtons.YesNo, () => ChallengeAccepted(entry.UserId), null);
    }

    private void ChallengeAccepted(int player2Id)
    {
        // Slides the level selector in and lists the levels available for a match against this
        // opponent.
        selectLevel.MoveIn();
        selectLevel.ShowLevelListMultiplayer(player2Id);

    }

    private void StartMultiplayerGame(int levelIndex)
    {
        // The level index is stored in the shared game status and settings are saved before the
        // scene fade starts.
        GameStatus.Instance.CurrentLevelIndex = levelIndex;
        GameSettings.Instance.Save();

        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("Level");
    }

    public void OnClickBackInSelectLevel()
    {
        // MoveOut is a coroutine, so it must be started rather than called.
        StartCoroutine(selectLevel.MoveOut());
    }

    public void OnClickBack()
    {
        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("MainMenu");
    }

}
