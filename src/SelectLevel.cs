/*
 * Drives a horizontal carousel of level cards for choosing a level in single player or
 * multiplayer. The InitLevelList coroutine rebuilds the cards, asking the game server first in
 * multiplayer, and lays them out itemDistance apart around currentSelectedLevel. Update turns
 * touch swipes, the horizontal axis and the mouse wheel into calls to SelectNextLevel or
 * SelectPreviousLevel. Those slide every card one slot through EaseUI and hand the large scale,
 * shine, enabled button and playing video to the new centre card. currentSelectedLevel is a card
 * index, and availableLevelIndexList maps a card index to a 1-based level number for
 * SetBackgroundVideo, the selection methods and UpdateLevelStars. The selection methods read
 * levelList, so InitLevelList must have run before any input moves the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets;
using EaseTools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public class SelectLevel : MonoBehaviour
{
    /// <summary>
    /// Parent of the cards, where child i is card i; in single player its child count includes the
    /// trailing "Coming soon" card.
    /// </summary>
    private GameObject levelList;
    private GameObject levelListPrevious;
    private GameObject levelListNext;
    /// <summary>
    /// Card index, not level number, of the centred card; it ranges from 0 to the last child of
    /// levelList.
    /// </summary>
    private int currentSelectedLevel;
    private GameObject selectLevelListItem;

    /// <summary>
    /// Start point and start time of the current touch, in screen pixels and game seconds, used to
    /// measure a swipe when the touch ends.
    /// </summary>
    private Vector2 fingerStartPos = Vector2.zero;
    private float fingerStartTime;
    private bool isSwipe;
    /// <summary>
    /// A swipe must travel over 50 pixels and end within 0.5 seconds of its start.
    /// </summary>
    private float minSwipeDist = 50;
    private float maxSwipeTime = 0.5f;

    /// <summary>
    /// Set when a touch moves past minSwipeDist; cleared once no touch is down and 500 ms have
    /// passed since the last such move.
    /// </summary>
    private bool isSwiping;
    private DateTime levelSelectionDisabledStartTime;
    /// <summary>
    /// Edge flags so a held stick or key steps only one card: a step fires only on the frame the
    /// axis first passes 0.2 in that direction.
    /// </summary>
    private bool lastHorizontalScrollRight;
    private bool lastHorizontalScrollLeft;
    /// <summary>
    /// True while SelectNextLevel or SelectPreviousLevel runs; the public OnSelect methods return
    /// early while it is set.
    /// </summary>
    private bool levelListMoving;
    /// <summary>
    /// The centred card is drawn at scale 1 and the others at 0.7, with card centres 600 local
    /// units apart.
    /// </summary>
    const float largeScale = 1f;
    const float smallScale = 0.7f;
    const float itemDistance = 600;
    GameObject messageBox;
    GameObject fadeInOutWindow;
    /// <summary>
    /// Invoked with the 1-based level number when the centred card's button is clicked.
    /// </summary>
    public Action<int> DoSelectLevel;
    public bool IsActive;
    /// <summary>
    /// Holds 1-based level numbers; during InitLevelList it first holds the candidate levels, then
    /// only those that got a card.
    /// </summary>
    private int[] availableLevelIndexList;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Steps requested this frame by touch or axis; they are applied after all input is read,
        // so a frame moves at most once in each direction.
        bool levelnext = false;
        bool levelprevious = false;
        var v = Input.GetAxis("Vertical");
        if (Math.Abs(v) > 0.2f)
        {
            EventSystem.current.SetSelectedGameObject(null);
            var currentSelectedGameObject = this.transform.Find("Window/SF Title/GridBack").gameObject;
            EventSystem.current.SetSelectedGameObject(currentSelectedGameObject);
        }

        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    // A new touch starts a possible swipe; with several fingers, each Began
                    // overwrites the shared start point.
                    case TouchPhase.Began:
                        this.isSwipe = true;
                        this.fingerStartTime = Time.time;
                        this.fingerStartPos = touch.position;
                        break;
                    // Movement beyond 50 px marks a swipe in progress and restarts its 500 ms
                    // timer.
                    case TouchPhase.Moved:
                        float gestureDist1 = (touch.position - this.fingerStartPos).magnitude;
                        if (this.isSwipe && gestureDist1 > this.minSwipeDist)
                        {
                            this.isSwiping = true;
                            this.levelSelectionDisabledStartTime = DateTime.Now;
                        }
                        break;
                    case TouchPhase.Canceled:
                        this.isSwipe = false;
                        break;
                    // Example: a touch from x=300 to x=200 with y changing by 10, in 0.3 s, gives
                    // direction (-100, 10); x dominates, swipeType is (-1, 0), so levelnext is set
                    // and the list follows the finger to the left.
                    case TouchPhase.Ended:
                        float gestureTime = Time.time - this.fingerStartTime;
                        float gestureDist = (touch.position - this.fingerStartPos).magnitude;

                        if (this.isSwipe && gestureTime < this.maxSwipeTime && gestureDist > this.minSwipeDist)
                        {
                            Vector2 direction = touch.position - this.fingerStartPos;
                            Vector2 swipeType = Vector2.zero;

                            // A mostly vertical swipe gets swipeType.x = 0 and changes no level.
                            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                            {
                                swipeType = Vector2.right * Mathf.Sign(direction.x);
                            }
                            else
                            {
                                swipeType = Vector2.up * Mathf.Sign(direction.y);
                            }

                            if (swipeType.x != 0.0f)
                            {
                                if (swipeType.x > 0.0f)
                                {
                                    levelprevious = true;
                                }
                                else
                                {
                                    levelnext = true;
                                }
                            }
                        }

                        break;
                }
            }
        }
        else
        {
            if (this.isSwiping)
            {
                if (DateTime.Now - this.levelSelectionDisabledStartTime > TimeSpan.FromMilliseconds(500))
                {
                    this.isSwiping = false;
                }
            }
        }

        // Example: pushing the stick right sets levelnext on the first frame past 0.2; later
        // frames see lastHorizontalScrollRight and add nothing until the axis returns between -0.2
        // and 0.2, which clears both flags.
        if (Input.GetAxis("Horizontal") > 0.2f)
        {
            if (!this.lastHorizontalScrollRight)
            {
                levelnext = true;
            }
            this.lastHorizontalScrollRight = true;
        }
        else if (Input.GetAxis("Horizontal") < -0.2f)
        {
            if (!this.lastHorizontalScrollLeft)
            {
                levelprevious = true;
            }
            this.lastHorizontalScrollLeft = true;
        }
        else
        {
            this.lastHorizontalScrollLeft = false;
            this.lastHorizontalScrollRight = false;
        }

        // The wheel has no edge flag, so each frame with wheel movement steps one card; these
        // calls also bypass the levelListMoving check of the OnSelect methods.
        if (Input.GetAxis("Mouse ScrollWheel") > 0f ||
            levelnext)
        {
            this.SelectNextLevel();
        }

        if (Input.GetAxis("Mouse ScrollWheel") < 0f ||
            levelprevious)
        {
            this.SelectPreviousLevel();
        }
    }

    /// <summary>
    /// Sets up multiplayer state before the rebuild: InitLevelList reads IsMultiplayerGame to
    /// choose the server path and MultiplayerOpponentId for its request.
    /// </summary>
    internal void ShowLevelListMultiplayer(int player2Id)
    {
        GameStatus.Instance.IsMultiplayerGame = true;
        GameStatus.Instance.CurrentCarIndex = 13;
        GameStatus.Instance.MultiPlayerGame = null;
        GameStatus.Instance.MultiplayerOpponentId = player2Id;

        this.StartCoroutine(InitLevelList());
    }

    /// <summary>
    /// Coroutine that rebuilds the carousel and must be started with StartCoroutine; in multiplayer
    /// it ends early with a message box, leaving the list empty, when the request fails or the
    /// server refuses.
    /// </summary>
    public IEnumerator InitLevelList()
    {
        this.selectLevelListItem = Resources.Load<GameObject>("MainMenu/ButtonLevel");
        this.messageBox = Resources.Load<GameObject>("MessageBox");
        this.levelList = this.transform.Find("Window/LevelList").gameObject;
        this.levelListPrevious = this.transform.Find("Window/LevelListButtonLeft").gameObject;
        this.levelListNext = this.transform.Find("Window/LevelListButtonRight").gameObject;
        this.fadeInOutWindow = GameObject.Find("FadeInOut");

        // Single player uses the stored LastLevelSelected value directly as the starting card
        // index; multiplayer starts at card 0.
        if (!GameStatus.Instance.IsMultiplayerGame)
        {
            this.currentSelectedLevel = GameSettings.Instance.LastLevelSelected;
        }
        else
        {
            this.currentSelectedLevel = 0;
        }

        // Children are copied to a list first so the transform is not changed while being
        // enumerated; DestroyImmediate empties levelList at once, so the new cards get child
        // indexes from 0 and the layout loop counts only them.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in this.levelList.transform)
            children.Add(child.gameObject);
        children.ForEach(child => GameObject.DestroyImmediate(child));

        if (GameStatus.Instance.IsMultiplayerGame)
        {
            // The request carries both player ids and a hash computed from them; the yield below
            // suspends the coroutine until the WWW download completes.
            var multiplayerGameInitFormAction = new WWW(string.Format(
                "https://www.game-server.example/xracer25d/api/MultiplayerGameInit2?Player1Id={0}&Player2Id={1}&HashValue={2}",
                GameSettings.Instance.PlayerId,
                GameStatus.Instance.MultiplayerOpponentId,
                WWW.EscapeURL(HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, GameStatus.Instance.MultiplayerOpponentId))
                ));
            yield return multiplayerGameInitFormAction;
            // Any transport error yields null, handled below as a failed request; otherwise the
            // response text is parsed from JSON.
            MultiplayerGameInitResult2 multiplayerGameInitResult = string.IsNullOrEmpty(multiplayerGameInitFormAction.error) ? JsonUtility.FromJson<MultiplayerGameInitResult2>(multiplayerGameInitFormAction.text) : null;
            multiplayerGameInitFormAction.Dispose();

            if (multiplayerGameInitResult == null) // request failed
            {
                // Closing the message box runs ClickBackButton, so the player leaves through the
                // normal back action.
                MessageBox.Show(SmartLocalization.LanguageManager.Instance.GetTextValue("StartChallenge"), SmartLocalization.LanguageManager.Instance.GetTextValue("CheckInternetConnection"), MessageBoxButtons.OK, delegate { ClickBackButton(); }, null);
                yield break;
            }

            // Stored before the result check; values 1 and 2 end the coroutine, and any other
            // value goes on to build the cards.
            this.availableLevelIndexList = multiplayerGameInitResult.LevelIndexList;

            if (multiplayerGameInitResult.Result == 1) // game already exists
            {

                MessageBox.Show(SmartLocalization.LanguageManager.Instance.GetTextValue("StartChallenge"), SmartLocalization.LanguageManager.Instance.GetTextValue("MultiplayerGameAlreadyRunning"), MessageBoxButtons.OK, delegate { ClickBackButton(); }, null);
                yield break;
            }
            else if (multiplayerGameInitResult.Result == 2) // maximum game limit reached
            {

                MessageBox.Show(SmartLocalization.LanguageManager.Instance.GetTextValue("StartChallenge"), SmartLocalization.LanguageManager.Instance.GetTextValue("MultiplayerGameMaximumReached"), MessageBoxButtons.OK, delegate { ClickBackButton(); }, null);
                yield break;
            }

            // The server's Player2Id replaces the id that was passed to ShowLevelListMultiplayer.
            GameStatus.Instance.MultiplayerOpponentId = multiplayerGameInitResult.Player2Id;

            // When level 19 is offered, the last entry is dropped, 19 is put first and the start
            // card becomes 1. Example: [3, 7, 19] becomes [19, 3, 7], and card 1 shows level 3
            // with 19 to its left.
            if (availableLevelIndexList.Contains(19))
            {
                var tmpLevelIndexList = availableLevelIndexList.ToList();
                tmpLevelIndexList.RemoveAt(availableLevelIndexList.Length - 1);
                tmpLevelIndexList.Insert(0, 19);
                availableLevelIndexList = tmpLevelIndexList.ToArray();
                currentSelectedLevel = 1;
            }
        }
        else
        {
            // Example: with 5 available levels this is [1, 2, 3, 4, 5].
            this.availableLevelIndexList = Enumerable.Range(1, Level.AvailableLevels.Length).ToArray();
        }

        List<int> cardLevelIndexList = new List<int>();
        foreach (var levelIndex in availableLevelIndexList)
        {
            // Level numbers are 1-based, so AvailableLevels, VideoClips and LevelImages are all
            // indexed with levelIndex - 1.
            var level = Level.AvailableLevels[levelIndex - 1];

            // Hidden levels never get a card, and multiplayer-only levels are skipped outside
            // multiplayer.
            if (level.IsHidden ||
                GameStatus.Instance.IsMultiplayerGame && !this.availableLevelIndexList.Any(x => x == levelIndex))
            {
                continue;
            }

            if (!GameStatus.Instance.IsMultiplayerGame &&
                level.IsMultiplayerLevelOnly)
            {
                continue;
            }

            cardLevelIndexList.Add(levelIndex);
            // SetParent with worldPositionStays false keeps the prefab's local layout inside
            // levelList.
            var newGameObject = GameObject.Instantiate(this.selectLevelListItem);
            newGameObject.transform.SetParent(this.levelList.transform, false);
            newGameObject.transform.Find("Video").gameObject.GetComponent<VideoPlayer>().clip = MainMenu.VideoClips[levelIndex - 1];
            newGameObject.transform.Find("LevelImage").gameObject.GetComponent<Image>().sprite = MainMenu.LevelImages[levelIndex - 1];
            newGameObject.transform.Find("LevelText").gameObject.GetComponent<Text>().text = level.DisplayName;
            // The foreach variable is a fresh variable on each iteration, so each button's lambda
            // reports its own level number.
            newGameObject.GetComponent<Button>().onClick.AddListener(() => this.DoSelectLevel(levelIndex));

            if (!GameStatus.Instance.IsMultiplayerGame)
            {
                // Any currency other than the four tested here shows the diamond icon.
                if (level.Price.Currency == Currency.Treasures)
                {
                    newGameObject.transform.Find("PanelLocked/ImageCostCoin").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("TreasureChest");
                }
                else if (level.Price.Currency == Currency.Stars)
                {
                    newGameObject.transform.Find("PanelLocked/ImageCostCoin").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Star");
                }
                else if (level.Price.Currency == Currency.Coins)
                {
                    newGameObject.transform.Find("PanelLocked/ImageCostCoin").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("CoinGold");
                }
                else if (level.Price.Currency == Currency.MultiplayerGames)
                {
                    newGameObject.transform.Find("PanelLocked/ImageCostCoin").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("MultiplayerGames");
                }
                else
                {
                    newGameObject.transform.Find("PanelLocked/ImageCostCoin").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Diamond");
                }

                if (level.ChestCollected)
                {
                    newGameObject.transform.Find("ImageChest").gameObject.SetActive(true);
                }
                else
                {
                    newGameObject.transform.Find("ImageChest").gameObject.SetActive(false);
                }

                // Progress currencies show owned / required: 4 collected chests against a price of
                // 10 shows "4 / 10". Other currencies show the price alone. N0 adds the current
                // culture's group separators, so 1500 reads 1,500 under en-US.
                if (level.Price.Currency == Currency.Treasures)
                {
                    newGameObject.transform.Find("PanelLocked/LevelCost").gameObject.GetComponent<Text>().text = string.Format("{0} / {1}", Level.AvailableLevels.Count(x => x.ChestCollected), level.Price.Value.ToString("N0"));

                }
                else if (level.Price.Currency == Currency.MultiplayerGames)
                {
                    newGameObject.transform.Find("PanelLocked/LevelCost").gameObject.GetComponent<Text>().text = string.Format("{0} / {1}", GameSettings.Instance.MultiplayerGamesPlayed, level.Price.Value.ToString("N0"));
                }
                else if (level.Price.Currency == Currency.Stars)
                {
                    newGameObject.transform.Find("PanelLocked/LevelCost").gameObject.GetComponent<Text>().text = string.Format("{0} / {1}", Level.AvailableLevels.Sum(x => x.StarsReached), level.Price.Value.ToString("N0"));
                }
                else
                {
                    newGameObject.transform.Find("PanelLocked/LevelCost").gameObject.GetComponent<Text>().text = level.Price.Value.ToString("N0");
                }

                // For unlocked levels SetStars hides PanelLocked and shows the star panel, so the
                // price set above stays visible only on locked cards.
                SelectLevel.SetStars(levelIndex - 1, newGameObject);
            }
            else
            {
                // In multiplayer every card looks unlocked and shows the diamond reward range: the
                // localized Win text followed by min-max, such as 10-20.
                newGameObject.transform.Find("PanelStars").gameObject.SetActive(false);
                newGameObject.transform.Find("PanelLocked/ImageLock").gameObject.SetActive(false);
                newGameObject.transform.Find("PanelLocked").gameObject.GetComponent<Image>().enabled = false;
                newGameObject.transform.Find("ImageChest").gameObject.SetActive(false);
                newGameObject.transform.Find("PanelLocked/ImageCostCoin").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Diamond");

                newGameObject.transform.Find("PanelLocked/LevelCost").gameObject.GetComponent<Text>().text = string.Format("{0} {1}-{2}", SmartLocalization.LanguageManager.Instance.GetTextValue("Win"), level.MultiplayerDiamondsMin, level.MultiplayerDiamondsMax);
            }
        }

        // From here on card i shows level availableLevelIndexList[i]; the skipped levels have no card.
        this.availableLevelIndexList = cardLevelIndexList.ToArray();

        // Single player appends a final "Coming soon" card with no level and no click listener
        // added here, so levelList has one more child than availableLevelIndexList has entries.
        if (!GameStatus.Instance.IsMultiplayerGame)
        {
            GameObject newGameObject = GameObject.Instantiate(this.selectLevelListItem);
            newGameObject.transform.SetParent(this.levelList.transform, false);
            Sprite sprite = Resources.Load<Sprite>("LevelImageComingSoon");
            newGameObject.transform.Find("LevelImage").gameObject.GetComponent<Image>().sprite = sprite;
            newGameObject.transform.Find("LevelText").gameObject.GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("ComingSoon");
            newGameObject.transform.Find("ImageChest").gameObject.SetActive(false);
            newGameObject.transform.Find("PanelStars").gameObject.SetActive(false);
            newGameObject.transform.Find("PanelLocked").gameObject.SetActive(false);
        }

        // Lays the cards out relative to the selected card: with currentSelectedLevel 2, card 0
        // sits at x = -1200, card 2 at 0 and card 3 at 600. FinalPosition is set too, because the
        // selection methods start each ease from it.
        for (int i = 0; i < this.levelList.transform.childCount; i++)
        {
            Transform child = this.levelList.transform.GetChild(i);
            Vector3 childPosition = child.transform.localPosition;
            EaseUI childEaseUI = child.GetComponent<EaseUI>();
            GameObject backgroundShine = child.transform.Find("ImageBackgroundShine").gameObject;
            childPosition.x = itemDistance * (i - currentSelectedLevel);
            childPosition.y = -10;
            child.transform.localPosition = childPosition;
            childEaseUI.FinalPosition = new Vector2(childPosition.x, childPosition.y);

            // Only the centred card's button is enabled, so clicks on side cards do nothing.
            if (i != this.currentSelectedLevel)
            {
                child.transform.localScale = new Vector3(smallScale, smallScale, smallScale);
                backgroundShine.SetActive(false);
                child.GetComponent<Button>().enabled = false;
            }
            else
            {
                // The centred card gets full scale, its video fading in and playing, and UI focus;
                // the back button's down navigation points at it.
                child.transform.localScale = new Vector3(largeScale, largeScale, largeScale);
                backgroundShine.SetActive(true);
                child.GetComponent<Button>().enabled = true;
                FadeInRawImage(child.transform.Find("Video").GetComponent<RawImage>());
                child.transform.Find("Video").GetComponent<VideoPlayer>().Play();
                EventSystem.current.SetSelectedGameObject(child.gameObject);
                this.transform.Find("Window/SF Title/GridBack").GetComponent<Button>().navigation = new Navigation { selectOnDown = child.GetComponent<Button>() };
            }
            child.GetComponent<Button>().navigation = new Navigation { selectOnUp = this.transform.Find("Window/SF Title/GridBack").GetComponent<Button>() };
        }

        // Only the previous arrow is set here; it shows when cards lie to the left of the start
        // card.
        this.levelListPrevious.SetActive(this.currentSelectedLevel > 0);

        SetBackgroundVideo();
    }

    /// <summary>
    /// Invokes the back button's own onClick handlers, the same path a user press takes.
    /// </summary>
    private void ClickBackButton()
    {
        this.transform.Find("Window/SF Title/GridBack").GetComponent<Button>().onClick.Invoke();
    }

    void FadeInRawImage(RawImage rawImage)
    {
        this.StartCoroutine(DoFadeInRawImage(rawImage));
    }

    /// <summary>
    /// Steps alpha up from 0 by 0.02 with a 0.01 s unscaled wait each time, about 50 steps, so the
    /// fade takes at least half a second and still runs when Time.timeScale is 0; the last line
    /// makes alpha exactly 1 despite float rounding.
    /// </summary>
    static IEnumerator DoFadeInRawImage(RawImage rawImage)
    {
        rawImage.color = new Color(1, 1, 1, 0);
        for (float alpha = 0f; alpha < 1f; alpha += 0.02f)
        {
            rawImage.color = new Color(1, 1, 1, alpha);
            yield return new WaitForSecondsRealtime(0.01f);
        }
        rawImage.color = new Color(1, 1, 1, 1);
    }

    void FadeOutRawImage(RawImage rawImage)
    {
        this.StartCoroutine(DoFadeOutRawImage(rawImage));
    }

    /// <summary>
    /// Works like the fade-in but lowers alpha by 0.03 per step, about 34 steps, and ends at
    /// exactly 0.
    /// </summary>
    static IEnumerator DoFadeOutRawImage(RawImage rawImage)
    {
        rawImage.color = new Color(1, 1, 1, 1);
        for (float alpha = 1f; alpha > 0f; alpha -= 0.03f)
        {
            rawImage.color = new Color(1, 1, 1, alpha);
            yield return new WaitForSecondsRealtime(0.01f);
        }
        rawImage.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// i is an index into AvailableLevels. Stars beyond the reached count are dimmed to 10% alpha;
    /// the reached ones are shown at full alpha.
    /// </summary>
    static void SetStars(int i, GameObject levelListItem)
    {
        // Example: StarsReached 2 lights stars 1 and 2 and dims star 3; a locked level only hides
        // PanelStars and leaves PanelLocked as it was.
        if (!Level.AvailableLevels[i].IsLocked)
        {
            levelListItem.transform.Find("PanelStars").gameObject.SetActive(true);
            levelListItem.transform.Find("PanelLocked").gameObject.SetActive(false);

            levelListItem.transform.Find("PanelStars/ImageStar1").gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, Level.AvailableLevels[i].StarsReached < 1 ? 0.1f : 1f);
            levelListItem.transform.Find("PanelStars/ImageStar2").gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, Level.AvailableLevels[i].StarsReached < 2 ? 0.1f : 1f);
            levelListItem.transform.Find("PanelStars/ImageStar3").gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, Level.AvailableLevels[i].StarsReached < 3 ? 0.1f : 1f);
        }
        else
        {
            levelListItem.transform.Find("PanelStars").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Public entry point that, unlike the private step method, skips the step while
    /// levelListMoving is set.
    /// </summary>
    public void OnSelectPreviousLevel()
    {
        if (this.levelListMoving)
        {
            return;
        }

        this.SelectPreviousLevel();
    }

    /// <summary>
    /// Maps the card index back to its level number; the trailing "Coming soon" card has none and
    /// keeps the video of the level before it.
    /// </summary>
    private void SetBackgroundVideo()
    {
        // Example: with five level cards and a Coming soon card, centring card 5 fails 5 < 5, so
        // the background clip stays unchanged.
        if (this.currentSelectedLevel < this.availableLevelIndexList.Length)
        {
            this.transform.Find("Panel/BackgroundVideo").gameObject.GetComponent<VideoPlayer>().clip = MainMenu.VideoClips[this.availableLevelIndexList[this.currentSelectedLevel] - 1];
        }
    }

    /// <summary>
    /// Steps one card left and does nothing on card 0; every card is moved, not only the two that
    /// change role, so the spacing stays 600 across the list.
    /// </summary>
    private void SelectPreviousLevel()
    {
        if (this.currentSelectedLevel == 0)
        {
            return;
        }

        this.levelListMoving = true;

        try
        {
            for (int i = 0; i < this.levelList.transform.childCount; i++)
            {
                Transform child = this.levelList.transform.GetChild(i);
                EaseUI childEaseUI = child.GetComponent<EaseUI>();
                GameObject backgroundShine = child.transform.Find("ImageBackgroundShine").gameObject;

                // Each ease starts from the previous target rather than the card's live position,
                // and StopAllCoroutines ends a running ease, so quick repeated steps still leave
                // cards on exact multiples of itemDistance.
                childEaseUI.StartPosition = childEaseUI.FinalPosition;
                childEaseUI.FinalPosition = new Vector2(childEaseUI.StartPosition.x + itemDistance, childEaseUI.StartPosition.y);
                childEaseUI.StopAllCoroutines();
                childEaseUI.MoveIn();

                // The outgoing centre card shrinks, loses its shine and button, and its video
                // stops and fades out.
                if (i == this.currentSelectedLevel)
                {
                    childEaseUI.StartScale = new Vector2(largeScale, largeScale);
                    childEaseUI.FinalScale = new Vector2(smallScale, smallScale);
                    childEaseUI.ScaleIn();
                    backgroundShine.SetActive(false);
                    child.GetComponent<Button>().enabled = false;
                    child.transform.Find("Video").GetComponent<VideoPlayer>().Stop();
                    this.FadeOutRawImage(child.transform.Find("Video").GetComponent<RawImage>());
                }

                // The card to the left becomes the centre: its video fades in and plays, its scale
                // grows, and the button and focus move to it.
                if (i == this.currentSelectedLevel - 1)
                {
                    this.FadeInRawImage(child.transform.Find("Video").GetComponent<RawImage>());
                    child.transform.Find("Video").GetComponent<VideoPlayer>().Play();
                    childEaseUI.StartScale = new Vector2(smallScale, smallScale);
                    childEaseUI.FinalScale = new Vector2(largeScale, largeScale);
                    childEaseUI.ScaleIn();

                    // The "Coming soon" card has no level and gets no shine.
                    if (i < this.availableLevelIndexList.Length &&
                        !Level.AvailableLevels[this.availableLevelIndexList[i] - 1].IsLocked)
                    {
                        backgroundShine.SetActive(true);
                    }
                    child.GetComponent<Button>().enabled = true;
                    EventSystem.current.SetSelectedGameObject(child.gameObject);
                }
            }

            // The index changes only after the loop, because the loop compares each card against
            // the old centre.
            this.currentSelectedLevel--;

            if (this.currentSelectedLevel == 0)
            {
                this.levelListPrevious.SetActive(false);
            }

            this.levelListNext.SetActive(true);

            this.SetBackgroundVideo();
        }
        finally
        {
            // Runs even if a lookup above throws, so the OnSelect methods are not blocked
            // afterwards.
            this.levelListMoving = false;
        }
    }

    /// <summary>
    /// Same guard as OnSelectPreviousLevel, for the next direction.
    /// </summary>
    public void OnSelectNextLevel()
    {
        if (this.levelListMoving)
        {
            return;
        }

        SelectNextLevel();
    }

    /// <summary>
    /// Shows the panel and starts its entry transition; each GetComponentInChildren call returns
    /// the first match, which may be on this object itself.
    /// </summary>
    public void MoveIn()
    {
        this.IsActive = true;
        this.gameObject.SetActive(true);
        this.GetComponentInChildren<EaseUI>().MoveIn();
        this.GetComponentInChildren<EaseUI>().RotateIn();
        this.GetComponentInChildren<EaseUI>().ScaleIn();
        this.GetComponentInChildren<TransitionalObject>().TriggerTransition();
    }

    /// <summary>
    /// Coroutine: after starting the exit transitions it waits 0.5 s of scaled time and deactivates
    /// the object, which also stops coroutines still running on this component, such as fades.
    /// </summary>
    public IEnumerator MoveOut()
    {
        this.IsActive = false;
        this.GetComponentInChildren<EaseUI>().MoveOut();
        this.GetComponentInChildren<EaseUI>().RotateOut();
        this.GetComponentInChildren<EaseUI>().ScaleOut();
        this.GetComponentInChildren<TransitionalObject>().TriggerFadeOut();
        yield return new WaitForSeconds(0.5f);
        this.gameObject.SetActive(false);

    }

    /// <summary>
    /// The upper bound uses the child count, so the Coming soon card can be centred. Example: five
    /// levels plus that card give six children, and stepping stops once card 5 is centred.
    /// </summary>
    private void SelectNextLevel()
    {
        if (this.currentSelectedLevel >= this.levelList.transform.childCount - 1)
        {
            return;
        }

        this.levelListMoving = true;
        try
        {
            for (int i = 0; i < this.levelList.transform.childCount; i++)
            {
                Transform child = this.levelList.transform.GetChild(i);
                EaseUI childEaseUI = child.GetComponent<EaseUI>();
                GameObject backgroundShine = child.transform.Find("ImageBackgroundShine").gameObject;

                childEaseUI.StartPosition = childEaseUI.FinalPosition;
                childEaseUI.FinalPosition = new Vector2(childEaseUI.StartPosition.x - itemDistance, childEaseUI.StartPosition.y);
                childEaseUI.StopAllCoroutines();
                childEaseUI.MoveIn();

                if (i == this.currentSelectedLevel)
                {
                    childEaseUI.StartScale = new Vector2(largeScale, largeScale);
                    childEaseUI.FinalScale = new Vector2(smallScale, smallScale);
                    childEaseUI.ScaleIn();
                    backgroundShine.SetActive(false);
                    child.GetComponent<Button>().enabled = false;
                    child.transform.Find("Video").GetComponent<VideoPlayer>().Stop();
                    this.FadeOutRawImage(child.transform.Find("Video").GetComponent<RawImage>());
                }

                if (i == this.currentSelectedLevel + 1)
                {
                    this.FadeInRawImage(child.transform.Find("Video").GetComponent<RawImage>());
                    child.transform.Find("Video").GetComponent<VideoPlayer>().Play();
                    childEaseUI.StartScale = new Vector2(smallScale, smallScale);
                    childEaseUI.FinalScale = new Vector2(largeScale, largeScale);
                    childEaseUI.ScaleIn();

                    // The Coming soon card fails i < Length (i = 5 with five levels) and gets no
                    // shine; locked levels get none either.
                    if (i < this.availableLevelIndexList.Length &&
                        !Level.AvailableLevels[this.availableLevelIndexList[i] - 1].IsLocked)
                    {
                        backgroundShine.SetActive(true);
                    }
                    
                    child.GetComponent<Button>().enabled = true;
                    EventSystem.current.SetSelectedGameObject(child.gameObject);
                }
            }

            this.currentSelectedLevel++;

            // The next arrow hides on the last child; the previous arrow shows because a card now
            // lies to the left.
            if (this.currentSelectedLevel == this.levelList.transform.childCount - 1)
            {
                this.levelListNext.SetActive(false);
            }

            this.levelListPrevious.SetActive(true);

            this.SetBackgroundVideo();
        }
        finally
        {
            this.levelListMoving = false;
        }
    }

    /// <summary>
    /// Refreshes the stars of each level card; the "Coming soon" card has none.
    /// </summary>
    public void UpdateLevelStars()
    {
        // Child i matches entry i because InitLevelList adds the cards in list order, and the loop
        // bound stops before the trailing card.
        for (int i = 0; i < this.availableLevelIndexList.Length; i++)
        {
            GameObject levelListItem = this.levelList.transform.GetChild(i).gameObject;
            SelectLevel.SetStars(this.availableLevelIndexList[i] - 1, levelListItem);
        }

    }
}
