using Assets;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandardAssets.Vehicles.Car;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine.Profiling;
using UnityEngine.Rendering;

/// <summary>
/// The purpose of this class is to create the level
/// </summary>
public partial class GameController : MonoBehaviour
{
    // The rigidbody object for car movement 
    private GameObject Car;
    private Rigidbody CarRigidbody;

    private GameObject Lights;

    private Vector3 levelStartPointPosition;
    private LevelSegment[] levelSegmentCreated;
    private GameObject levelGameObject;
    private GameObject levelTerrainGameObject;

    private GameObject buttonViewAd;

    private Camera mainCamera;

    private GameObject gasPedalNotPressed; // Visible on normal state
    private GameObject gasPedalPressed; // Visible when Gaspedal button is pressed
    private GameObject brakePedalNotPressed; // Visible on normal state
    private GameObject brakePedalPressed; // Visible on brake state
    private GameObject methaneButtonNotPressed; // Visible on normal state
    private GameObject methaneButtonPressed; // Visible on methane state
    private GameObject nitroButtonNotPressed; // Visible on normal state
    private GameObject nitroButtonPressed; // Visible on nitro state

    private Text positionToday;
    private Text positionMonth;
    private Text positionTotal;

    private Image imageBackgroundToday;
    private Image imageBackgroundMonth;
    private Image imageBackgroundTotal;

    private Image positionTodayNextPosition;
    private Image positionMonthNextPosition;
    private Image positionTotalNextPosition;

    private GameObject speedometerLightsOn; // Visible when car lights are on
    private GameObject speedometerCarAir; // Visible when car is in air

    private GameObject emptyFuelWarning; // Visible when fuel is empty

    private GameObject multiplayerNameFront;
    private GameObject multiplayerNameBack;
    private GameObject carMovementWarning; // Visible when car is not moving and emtpyFuelWarning is visibile

    private GameObject speedometerNeedle;
    private GameObject speedometerNeedleMax;
    private GameObject fuelmeterNeedle;

    private GameObject airplaneImage; // Visible when car is in the air

    private GameObject airplaneText; // Visible when car is in the air and has speed equals or higher than 5. If it still airborn, then is stops blinking

    private float lastTimeStanding; // The time when the car speed is lower than 0.5

    private ShowAchievement showAchievement;

    private GameObject totalPointsEffect; // Object which makes the total points effect

    private TextMeshProUGUI stageText;

    private DateTime lastTimeTimePlayedUpdated; // Last time, when the points are calculated and transfered to database

    // Progress bar images
    private GameObject imageProgress1;
    private GameObject imageProgress1Completed;

    private GameObject imageProgress2;
    private GameObject imageProgress2Completed;

    private GameObject imageProgress3;
    private GameObject imageProgress3Completed;

    private UnityStandardAssets.Vehicles.Car.CarController m_Car;   // Is the instance of the CarController, which calcuate the car movement
    private CarAudio carAudio;                                      // Is the instance of the CarAudio, which calucates the car sound

    private Image nitroMeter;                                       // The actual nitro meter in UI
    private Image methaneMeter;                                     // The actual methane meter in UI
    private GameObject nitroMethane;                                // Both, the nitro and methane meters in UI

    public GameObject levelCreationDebugObject;                     // Is the object where the debug stuff for the level creation goes. Set in inspector

    private Text distanceText;
    private TextMeshProUGUI multiplayerNameFrontOpponentName;
    private TextMeshProUGUI multiplayerNameFrontOpponentDistance;
    private TextMeshProUGUI multiplayerNameBackOpponentName; 
    private TextMeshProUGUI multiplayerNameBackOpponentDistance;

    private Text moneyText;

    private GameObject newRecordPanel;                              // This panel makes a visible notification if user reaches a new record

    private GameObject hiddenAreaPanel;                             // This panel indicates, if player has reached hidden area

    private GameObject helpWindow;                                  // Help window, which is viewed in the beginning of each new game

    private GameObject connectionErrorWindow;                       // Error window which shows up for few seconds if we can't connect database.

    private GameObject helpControls;                                // Help window instance about controls

    private GameObject welcomeScreen;                               // Welcome screen instance

    private GameObject carText;                                     // The object for texts for special cars

    private GameObject backdriveLimiter;                            // The object for backdriving limiter

    private ButtonPressed gasButton;                                // The script instance of gaspedal button

    private ButtonPressed brakeButton;                              // The script instance of brake button

    private ButtonPressed nitroButton;                              // The script instance of nitro button

    private ButtonPressed methaneButton;                            // The script instance of methane button

    private GameObject gameControls;                                // Game menu to pause the game

    private GameObject multiPlayerGameControls;

    private GameObject mudRightTire;                                // Right -tire have the mud droplet wwhich drops
    private GameObject mudLeftTire;                                 // Left-tire have the mud droplet which drops

    private GameObject starProgressObject;                          // Empty gameobject with text GetProgress()

    private GameObject firework;                                    // Object which makes firework, when new record is reached

    private ParticleSystem mudLeft;
    private ParticleSystem mudRight;
    private ParticleSystem nitroEffect;

    // Car debugging variable
    private GameObject Mud;                                         // Mud particle effect

    private GameObject gameOverObject;                              // The game over menu panel

    private GameObject gameOverUserSync;                            // Object with text "User Synced"

    private GameObject screenshotResource;                          // If users wants to take a screeenshot of the game, he can share that with name, date and distance traveled

    private GameObject screenshotObject;                            // THe actual object when we can view the screenshot

    private bool useFixedCarParameters = false;                     // If player not uses his own car

    private int fixedCarIndex = -1;

    private int savedCarKW;                                         // The saved car KW when bonus level started

    private int savedCarFuel;                                       // The saved car fuel when bonus level started

    private int savedCarGrip;                                       // The saved car grip when bonus level started

    private int savedCarNitro;                                      // The saved car nitro when bonus level started

    private int savedCarMethane;                                    // The saved car methane when bonus level started


    private GameObject multiplayerReplay;

    private int currentMultiplayerFollow = 1;                       // When multi player replay screen player, we can follow the movements of player1 and player2

    private Vector3 carStartPosition;

    // Debug panel stuff
    private GameObject debugPanel;

    private int fixedCarFuel;                                       // The debug car fuel parameter
    private int fixedCarKW;                                         // The debug car KW parameter
    private int fixedCarGrip;                                       // The debug car Grip parameter
    private int fixedCarNitro;                                      // The debug carr Nitro parameter

    private int fixedCarMethane;                                    // The debug car methane
    private InputField debugLoggingInputField;
    // Debug panel stuff

    // Countdown panel stuff
    private GameObject countdownPanel;

    // Time panel stuff
    private GameObject timePanel;
    private Text timeLeftText;
    private AudioSource timeOutWarningAudioSource;
    // Time panel stuff

    private WheelCollider[] wheelColliders = new WheelCollider[4];          // Standard tire friction wheel colliders

    private ShadowQuality SavedShadowQuality;                   // For toggle turning on and off shadows when car is in the air

    private float levelSegmentDimensions;                       // This holds the level segment dimensions

    private bool gameOverUserAchievementSummaryPosted;

    private GameObject replayText;

    private GameObject pauseWindow;
    private GameObject settingsWindow;
    private GameObject carTexts;                                    // Parent of the texts that rise above the car
    private GameObject damageSmoke;
    private GameObject damageSmokeInstance;
    private GameObject firstLevelSegmentGameObject;                 // Terrain piece of index -1, reused at index 3
    private GameObject RotatePointBack;                             // Back and front points of the car, for the flip angle
    private GameObject RotatePointFront;
    private ParticleSystem NitroParticles;
    private AudioSource NitroAudioSource;
    private AudioClip AudioClipRecordPersonal;
    private AudioClip AudioClipRecordDaily;
    private AudioClip AudioClipRecordMonthly;
    private AudioClip AudioClipRecordWorld;

    private GameObject wheelOfFortuneResource;
    private GameObject wheelOfFortuneWinCoinsResource;
    private GameObject wheelOfFortuneBonusLevelResource;
    private GameObject wheelOfFortuneTryAgainResource;
    private GameObject wheelOfFortune2xResource;
    private GameObject wheelOfFortuneWinResource;
    private GameObject wheelOfFortuneInstanceContainer;
    private GameObject wheelOfFortuneInstance;
    private GameObject wheelBonusLevelSound;
    private GameObject wheelWonSound;
    private int wheelOfFortuneTargetPosition;                       // The slot the server turned the wheel to
    private int currentwheelOfFortunePosition;
    private bool canTurnWheel;

    private List<GhostCar> ghostCars = new List<GhostCar>();
    private MultiPlayerGameResult multiPlayerGameResult;
    private StartGame serverGameInstance;                           // This game as the server registered it, with the high scores
    private GameEndResult gameEndResult;
    private byte[] gameResultScreenshot;
    private List<TextObjectItem> textObjectList = new List<TextObjectItem>();

    private int currentPlayerRecord;
    private int speedometerType;
    private int flipIndex;
    private int backflipIndex;
    private int maximumJumpHeight;
    private int numberOfStarsReached;
    private int stageTextDownForLevel;

    private float carPositionX;                                     // The car's x position
    private float distance;                                         // The distance driven since the start
    private float lastPositionOnGround;
    private float lastTimeOnGroundYPosition;

    private bool gameStarted;
    private bool startGameError;
    private bool ignition;                                          // Methane requested, fired at the next physics step
    private bool lastNitro;
    private bool onGround;
    private bool lastOnGround;
    private bool gasPressed;
    private bool nitroPressed;
    private bool lastNitroPressed;
    private bool isGasPedalPressed;
    private bool isBrakePedalPressed;
    private bool isNitroButtonPressed;
    private bool isMethaneButtonPressed;
    private bool rearWheelsOnNormalGround;
    private bool carMovementWarningVisible;
    private bool emptyFuelVisible;
    private bool lastMineExploded;
    private bool newRecordCurrentlyShown;
    private bool newPersonalRecordPanelShown;
    private bool newDailyRecordPanelShown;
    private bool newMonthlyRecordPanelShown;
    private bool newWorldRecordPanelShown;
    private bool goal1Reached;
    private bool goal2Reached;
    private bool goal3Reached;
    private bool airplaneShown;
    private bool touchControlsHidden;
    private bool gameOverStarted;
    private bool currentlyTurningLightsOnOff;
    private bool lastIsInDarkArea;
    private bool pauseActive;
    private bool isNavigating;

    private DateTime startTime;
    private DateTime lastTimeUpdated;
    private DateTime lastCarMovementWarningBlink;
    private DateTime lastTimeMethaneActivated;
    private DateTime nitroPressedTime;
    private DateTime lastPositionCheck;
    private DateTime lastEmptyFuelWarningBlink;
    private DateTime stageTextShown;
    private string lastPositionToday;
    private string lastPositionMonth;
    private string lastPositionTotal;

    // Use this for initialization
    void Start()
    {
        // Finds the main camera
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        // Turn off mouse cursor
        Cursor.visible = false;

        // Set the time for now
        lastTimeTimePlayedUpdated = DateTime.Now;

        // Set sounds on
        GameSettings.Instance.SetSoundVolume();

        // This is needed here, so the physics works correctly for the camera. Otherwhise almost 0, then 1, 
        // then 0 again when you start playing and camera stops abruptly for second or two.
        Time.timeScale = 1f;

        // Init the level created details array
        levelSegmentCreated = new LevelSegment[100];
        // Every slot gets its own LevelSegment up front, so code that reads the 100 entries by
        // index never finds a null slot.
        for(int i = 0; i < levelSegmentCreated.Length; i++)
        {
            levelSegmentCreated[i] = new LevelSegment();
        }

        // GameStatus is reset before any lookups below, because several of them branch on its
        // flags (multiplayer, bonus level, replay id, current level).
        GameStatus.Instance.Reset(false);

        #region Control panel init
        // Init of game controll pause
        gameControls = GameObject.Find("GameControls");

        // If gamecontrol was already created, probably not needed
        if (gameControls == null)
        {
            // Inits the prefab object
            GameObject gameControlsResource = Resources.Load<GameObject>("GameControls");

            // Instantiate the prefabs
            gameControls = Instantiate(gameControlsResource);

            // Get the "Pause" button and add a listener for it
            GameObject.Find("ButtonPause").GetComponent<Button>().onClick.AddListener(() => PausePressed());

            // Finds the pause window
            pauseWindow = GameObject.Find("PauseMenu");

            // Get the "Continue" button and add a listener for it
            pauseWindow.transform.Find("PauseWindow/ButtonContinue").GetComponent<Button>().onClick.AddListener(() => ContinueGame());

            // Get the "Restart" button and add a listener for it
            pauseWindow.transform.Find("PauseWindow/ButtonRestart").GetComponent<Button>().onClick.AddListener(() => RestartGame());

            // Get the "Settings" button and add a listener for it
            pauseWindow.transform.Find("PauseWindow/ButtonSettings").GetComponent<Button>().onClick.AddListener(() => ShowSettings());

            // Get the "MainMenu" button and add a listener for it
            pauseWindow.transform.Find("PauseWindow/ButtonMainMenu").GetComponent<Button>().onClick.AddListener(() => GoToMainMenu());

            // The pause window is hidden only after all its buttons are wired. GameObject.Find and
            // Transform.Find on an inactive parent path would not reach them otherwise, and a
            // later GameObject.Find("PauseMenu") returns null once it is inactive.
            pauseWindow.SetActive(false);
        }
        #endregion Control panel init

        #region Multiplayer panel init
        // Finds the multiplayer replay instance
        multiPlayerGameControls = GameObject.Find("MultiPlayerGameControls");

        // Set multiplayer replay panel off, if not visible
        multiPlayerGameControls.SetActive(GameStatus.Instance.IsMultiplayerGame);

        // If is multiplayer game, we need to create the game window
        if (!String.IsNullOrEmpty(GameStatus.Instance.MultiPlayerGameReplayGameId))
        {
            // Get the "Switch player" button and add a listener            
            multiPlayerGameControls.transform.Find("ButtonPlayerSwitch").GetComponent<Button>().onClick.AddListener(() => MultiplayerFollowPlayer(currentMultiplayerFollow == 1 ? 0 : 1));

            // Finally get the "back" button and add a listener
            multiPlayerGameControls.transform.Find("ButtonBack").GetComponent<Button>().onClick.AddListener(() => StartCoroutine(DoGoToGameOverScene()));

            // Get the replay text
            replayText = multiPlayerGameControls.transform.Find("ReplayText").gameObject;
        }
        else
        {
            // Outside a replay, the back, switch and replay-text children are hidden, and
            // replayText stays null.
            multiPlayerGameControls.transform.Find("ButtonBack").gameObject.SetActive(false);
            multiPlayerGameControls.transform.Find("ButtonPlayerSwitch").gameObject.SetActive(false);
            multiPlayerGameControls.transform.Find("ReplayText").gameObject.SetActive(false);
        }
        #endregion Multiplayer panel init

        // Adjust the UI for mobile
        AdjustUIForMobile();

        // Find the pedals
        gasPedalNotPressed = GameObject.Find("GasPedalNotPressed");
        gasPedalPressed = GameObject.Find("GasPedalPressed");
        // Each "pressed" image is found while still active and then hidden. GameObject.Find skips
        // inactive objects, so the lookup must come first.
        gasPedalPressed.SetActive(false);

        brakePedalNotPressed = GameObject.Find("BrakePedalNotPressed");
        brakePedalPressed = GameObject.Find("BrakePedalPressed");
        brakePedalPressed.SetActive(false);

        methaneButtonNotPressed = GameObject.Find("ButtonMethaneNotPressed");
        methaneButtonPressed = GameObject.Find("ButtonMethanePressed");
        methaneButtonPressed.SetActive(false);

        nitroButtonNotPressed = GameObject.Find("ButtonNitroNotPressed");
        nitroButtonPressed = GameObject.Find("ButtonNitroPressed");
        nitroButtonPressed.SetActive(false);

        positionToday = GameObject.Find("PositionToday").GetComponent<Text>();
        positionMonth = GameObject.Find("PositionMonth").GetComponent<Text>();
        positionTotal = GameObject.Find("PositionTotal").GetComponent<Text>();

        // The background for the word position
        imageBackgroundToday = GameObject.Find("ImageBackgroundToday").GetComponent<Image>();
        imageBackgroundMonth = GameObject.Find("ImageBackgroundMonth").GetComponent<Image>();
        imageBackgroundTotal = GameObject.Find("ImageBackgroundTotal").GetComponent<Image>();

        positionTodayNextPosition = imageBackgroundToday.transform.Find("NextPosition").GetComponent<Image>();
        positionMonthNextPosition = imageBackgroundMonth.transform.Find("NextPosition").GetComponent<Image>();
        positionTotalNextPosition = imageBackgroundTotal.transform.Find("NextPosition").GetComponent<Image>();

        // Find the speedometer objects
        speedometerLightsOn = GameObject.Find("SpeedometerLightsOn");
        speedometerLightsOn.SetActive(false);   // Turn it off at startup

        speedometerCarAir = GameObject.Find("SpeedometerCarAir");
        speedometerCarAir.SetActive(false);     // Turn it off at startup

        emptyFuelWarning = GameObject.Find("EmptyFuelWarning");
        emptyFuelWarning.SetActive(false);      // Turn it off at startup

        carMovementWarning = GameObject.Find("CarMovementWarning");
        carMovementWarning.SetActive(false);    // Turn it off at startup

        if (GameStatus.Instance.IsMultiplayerGame)
        {
            // These six fields are only assigned in a multiplayer game and stay null otherwise.
            multiplayerNameFront = GameObject.Find("MultiplayerNameFront");
            multiplayerNameFrontOpponentName = GameObject.Find("OpponentNameFront").GetComponent<TextMeshProUGUI>();
            multiplayerNameFrontOpponentDistance = GameObject.Find("OpponentDistanceFront").GetComponent<TextMeshProUGUI>();
            multiplayerNameFront.SetActive(false);      // Turn it off at startup

            multiplayerNameBack = GameObject.Find("MultiplayerNameBack");
            multiplayerNameBackOpponentName = GameObject.Find("OpponentNameBack").GetComponent<TextMeshProUGUI>();
            multiplayerNameBackOpponentDistance = GameObject.Find("OpponentDistanceBack").GetComponent<TextMeshProUGUI>();
            multiplayerNameBack.SetActive(false);       // Turn it off at startup
        }

        // Find the needles for meters
        speedometerNeedle = GameObject.Find("SpeedometerNeedle");
        speedometerNeedleMax = GameObject.Find("SpeedometerNeedleMax");

        // Find the needles for meters
        fuelmeterNeedle = GameObject.Find("FuelmeterNeedle");

        // Find the airplane objects
        airplaneImage = GameObject.Find("AirplaneImage");
        airplaneText = GameObject.Find("AirplaneText");
        airplaneImage.SetActive(false);
        airplaneText.SetActive(false);
        
        // This and the other Resources.Load results below (help controls, welcome screen,
        // firework, car text) are only the prefabs. They are not instantiated here.
        totalPointsEffect = Resources.Load<GameObject>("TotalPointsEffect");

        // Find the progress images
        imageProgress1 = GameObject.Find("ImageProgress1");
        imageProgress1Completed = GameObject.Find("ImageProgress1Completed");
        imageProgress1Completed.SetActive(false);

        imageProgress2 = GameObject.Find("ImageProgress2");
        imageProgress2Completed = GameObject.Find("ImageProgress2Completed");
        imageProgress2Completed.SetActive(false);

        imageProgress3 = GameObject.Find("ImageProgress3");
        imageProgress3Completed = GameObject.Find("ImageProgress3Completed");
        imageProgress3Completed.SetActive(false);

        // Find the starcanvas
        GameObject.Find("StarCanvas").GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        // Find the new record panel
        newRecordPanel = GameObject.Find("NewRecordPanel");
        newRecordPanel.SetActive(false);

        // Find the hidden area panel
        hiddenAreaPanel = GameObject.Find("HiddenAreaPanel");
        hiddenAreaPanel.SetActive(false);

        // Find the help window and turn if off
        helpWindow = GameObject.Find("HelpWindow");
        helpWindow.SetActive(false);

        // Find the error window and turn if off
        connectionErrorWindow = Instantiate(Resources.Load<GameObject>("ConnectionErrorWindow"));
        connectionErrorWindow.SetActive(false);

        // Init help controls
        helpControls = Resources.Load<GameObject>("HelpControls");

        welcomeScreen = Resources.Load<GameObject>("WelcomeScreen");

        #region Gameover panel init
        // Find the backdriving limiter and turn if off
        backdriveLimiter = Instantiate(Resources.Load<GameObject>("BackDriveLimiter"));

        // If the scene already holds a "GameOver" object, none of its button listeners are added
        // here and buttonViewAd stays null.
        gameOverObject = GameObject.Find("GameOver");

        // Instance of gameover object was not present in origin scene, probably not needed
        if (gameOverObject == null)
        {
            // Inits the prefab object
            GameObject gameOverResource = Resources.Load<GameObject>("GameOver");

            // Instantiate the prefabs
            gameOverObject = Instantiate(gameOverResource);

            // RenderCamera is not found, associate the canvas with camera
            gameOverObject.transform.Find("StarGameOverCanvas").GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

            // Find the buttons and add listener to them
            gameOverObject.transform.Find("Main/ButtonBack").GetComponent<Button>().onClick.AddListener(() => GameOverButtonBack());
            gameOverObject.transform.Find("Main/ButtonTryAgain").GetComponent<Button>().onClick.AddListener(() => RestartGame());
            gameOverObject.transform.Find("Main/ButtonGarage").GetComponent<Button>().onClick.AddListener(() => GoToGarage());
            gameOverObject.transform.Find("Main/ButtonViewAd").GetComponent<Button>().onClick.AddListener(() => ShowInterstitialVideoAd());
            gameOverObject.transform.Find("Main/ImagePolaroid/ButtonShare").GetComponent<Button>().onClick.AddListener(() => ShareGameResult());

            // Find the view ad button
            buttonViewAd = gameOverObject.transform.Find("Main/ButtonViewAd").gameObject;
        }

        // Hidden in both cases, after its children were looked up.
        gameOverObject.SetActive(false);
        #endregion Gameover panel init

        screenshotResource = Resources.Load<GameObject>("Screenshot");
        screenshotObject = Instantiate(screenshotResource);
        screenshotObject.SetActive(false);

        starProgressObject = GameObject.Find("StarProgressFill");
        firework = Resources.Load<GameObject>("Firework");

        // Bonus level and multiplayer levels don't use player's own car
        if (GameStatus.Instance.IsBonusLevel || SceneManager.GetActiveScene().name == "level99_city")
        {
            // Bonus levels and the "level99_city" scene always drive car 6, whatever car the
            // player selected.
            fixedCarIndex = 6;

            // Save the current parameters
            savedCarKW = Assets.Car.AvailableCars[fixedCarIndex].CurrentKWLevel;
            savedCarFuel = Assets.Car.AvailableCars[fixedCarIndex].CurrentFuelLevel;
            savedCarGrip = Assets.Car.AvailableCars[fixedCarIndex].CurrentGripLevel;
            savedCarNitro = Assets.Car.AvailableCars[fixedCarIndex].CurrentNitroLevel;
            savedCarMethane = Assets.Car.AvailableCars[fixedCarIndex].CurrentMethaneLevel;

            // Set the car parameters to maximum
            fixedCarFuel = 9;
            fixedCarKW = 9;
            fixedCarGrip = 9;
            fixedCarMethane = 9;
            fixedCarNitro = 9;

            // CurrentCarIndex is overwritten so the prefab load below picks the fixed car.
            GameStatus.Instance.CurrentCarIndex = fixedCarIndex;

            // This can't use player's own car parameters
            useFixedCarParameters = true;
        }

        if (GameStatus.Instance.IsMultiplayerGame)
        {
            // This block runs after the bonus block. A multiplayer game therefore ends with car
            // 13, overwriting car 6 and its saved levels if both conditions hold.
            fixedCarIndex = 13;

            // Save the current parameters
            savedCarKW = Assets.Car.AvailableCars[fixedCarIndex].CurrentKWLevel;
            savedCarFuel = Assets.Car.AvailableCars[fixedCarIndex].CurrentFuelLevel;
            savedCarGrip = Assets.Car.AvailableCars[fixedCarIndex].CurrentGripLevel;
            savedCarNitro = Assets.Car.AvailableCars[fixedCarIndex].CurrentNitroLevel;
            savedCarMethane = Assets.Car.AvailableCars[fixedCarIndex].CurrentMethaneLevel;

            // Set the car parameters to maximum
            fixedCarFuel = 9;
            fixedCarKW = 9;
            fixedCarGrip = 9;
            fixedCarMethane = 9;
            fixedCarNitro = 9;

            GameStatus.Instance.CurrentCarIndex = fixedCarIndex;

            // This can't use player's own car parameters
            useFixedCarParameters = true;
        }

        #region Init real car stuff
        // Get the car prefab
        // It's in Resources folder, and the current Car-object have index LevelIndex
        GameObject carResource = Resources.Load<GameObject>(string.Format("Cars/{0}", Assets.Car.AvailableCars[GameStatus.Instance.CurrentCarIndex].Name));

        // Instance the prefab
        Car = Instantiate(carResource, GameObject.Find("Car").transform, false);

        // Finds the rigidbody
        CarRigidbody = Car.GetComponent<Rigidbody>();

        // Tag the car as the player
        Car.tag = "Player";

        // Find the lights object        
        Lights = GameObject.Find("Lights");

        //Find the nitro particles        
        NitroParticles = GameObject.Find("NitroParticles").GetComponent<ParticleSystem>();

        // Find the nitro audio source
        NitroAudioSource = GameObject.Find("NitroParticles").GetComponent<AudioSource>();

        // Init the rotatepoints
        RotatePointBack = GameObject.Find("RotatePointBack");
        RotatePointFront = GameObject.Find("RotatePointFront");

        // Add the reference for the gameobject
        GameStatus.Instance.CarGameObject = Car;

        // Add car to main camera, then move the camera with car 
        GameObject.Find("Main Camera").GetComponent<MoveCamera>().Car = Car.transform;

        
        // When a "FollowCam" exists it is switched off together with MoveCamera2, leaving
        // MoveCamera as the only camera follower.
        if(GameObject.Find("FollowCam") != null)
        {
            GameObject.Find("FollowCam").SetActive(false);
            mainCamera.GetComponent<MoveCamera2>().enabled = false;
        }
        #endregion Init real car stuff

        #region Init the car text stuff
        // Find the empty object for car texts
        carTexts = GameObject.Find("CarTexts");

        // Load the carText object and add transform parent
        carText = Resources.Load<GameObject>("CarText2");
        #endregion Init the car text stuff        

        #region Init the level stuff
        // Init the level
        if (String.Compare(SceneManager.GetActiveScene().name, "level", true) == 0)
        {
            // Init the level object
            levelGameObject = Resources.Load<GameObject>(string.Format("Levels/{0}", GameStatus.Instance.CurrentLevel.Name));

            // Finds the terrain, levelTerrainGameObject.SetActive is false on resources
            levelTerrainGameObject = Resources.Load<GameObject>(string.Format("Levels/{0}Terrain", GameStatus.Instance.CurrentLevel.Name));
        }
        else
        {
            // Only root objects are considered. If several match, the last one found wins.
            foreach (GameObject go in FindObjectsOfType<GameObject>())
            {
                // Level object is the level title object and color tiles etc.
                if (go.name.IndexOf("Level") >= 0 && go.name.IndexOf("Terrain") < 0 && go.name.IndexOf("Single") < 0 && go.transform.parent == null)
                {
                    Assets.Level.Init();
                    // The index is read from the characters after the first five of the name, so
                    // "Level12" gives 12. Any other text after "Level" makes int.Parse throw.
                    GameStatus.Instance.CurrentLevelIndex = int.Parse(go.name.Substring(5));
                    levelGameObject = go;
                    // The scene copies are deactivated, because they act as templates for the
                    // segments created below.
                    levelGameObject.SetActive(false);
                }
                // LevelTerrain object is the actual 3D magic
                else if (go.name.IndexOf("Level") >= 0 && go.name.IndexOf("Terrain") >= 0 && go.transform.parent == null)
                {
                    levelTerrainGameObject = go;
                    levelTerrainGameObject.SetActive(false);
                }
            }
        }        

        PrepareLevelForMobile();
        #endregion Init the level stuff

        // Get the start position of level and object segment dimensions for creating the segments step by step
        levelStartPointPosition = levelGameObject.transform.Find("StartPoint").transform.position;

        // Calculate the segment dimensions from the moving floor, because all tiles should be the same dimensions
        levelSegmentDimensions = GetLevelDimensions();

        // Instance the first level
        CreateLevelSegmentSyncron(0);

        // Create 3 segments of ground from "Ground" object
        CreateLevelTerrainSegment(-1);          
        // Terrain is built for the segment before, at and after the start, so ground exists on
        // both sides of the car at spawn.
        CreateLevelTerrainSegment(0);      
        CreateLevelTerrainSegment(1);

        SetCameraParameter();

        #region Create single instance level stuff
        // For level index 3, for example, the name is "Level3Single".
        string levelSingleObjectName = string.Format("Level{0}Single", GameStatus.Instance.CurrentLevelIndex);
        GameObject levelSingle = GameObject.Find(levelSingleObjectName);

        // If planes are not created yet
        if (levelSingle == null)
        {
            GameObject planeInstance = Resources.Load<GameObject>(string.Format("Levels/Level{0}Single", GameStatus.Instance.CurrentLevelIndex));

            if (planeInstance != null)
            {
                // The camera target is set on the loaded prefab before instantiating, so the new
                // instance carries that target.
                foreach (CameraFollow cameraFollow in planeInstance.GetComponentsInChildren<CameraFollow>())
                {
                    if (cameraFollow != null)
                    {
                        cameraFollow.target = GameObject.Find("Main Camera").transform;
                    }
                }

                Instantiate(planeInstance);
            }
        }
        else
        {
            // When the scene already holds the single-instance object, only its camera targets are
            // updated.
            foreach (CameraFollow cameraFollow in levelSingle.GetComponentsInChildren<CameraFollow>())
            {
                cameraFollow.target = GameObject.Find("Main Camera").transform;
            }
        }
        #endregion Create single instance level stuff

        // The start position is taken after the first segment and terrain exist.
        carStartPosition = GetStartPosition();

        #region SingleBlock Cube Stuff
        GameObject startCube = GameObject.Find("StartCube");
        // Only x is moved, so the start cube keeps its height and depth.
        startCube.transform.position = new Vector3(carStartPosition.x, startCube.transform.position.y, startCube.transform.position.z);

        GameObject carSpawnPoint = GameObject.Find("CarSpawnPoint");
        if(carSpawnPoint != null)
        {
            // With a spawn point the car keeps the point's height. Without one it is raised by 1.
            // In both cases it sits at z = 2 and 5 units ahead on x.
            Car.transform.position = new Vector3(carSpawnPoint.transform.position.x + 5, carSpawnPoint.transform.position.y, 2);
        }
        else
        {
            // Move the car 5 units ahead of the start position
            Car.transform.position = new Vector3(carStartPosition.x + 5, carStartPosition.y + 1, 2);
        }
        #endregion SingleBlock Cube Stuff 
        
        // If sky is specified, init it
        if (!String.IsNullOrEmpty(GameStatus.Instance.CurrentLevel.Sky))
        {
            // Sky is a Resources path used as given, with no folder prefix, unlike SkyBox and
            // BackgroundSound.
            GameObject skyObject = Resources.Load<GameObject>(GameStatus.Instance.CurrentLevel.Sky);
            GameObject skyObject2 = Instantiate(skyObject);

            // Set the MoveCamera script parameters
            GameObject.Find("Main Camera").GetComponent<MoveCamera>().BackgroundBack = skyObject2;
        }

        // If skyBox is specified, init it. All skyboxes can be found from Skybox folder
        if (!String.IsNullOrEmpty(GameStatus.Instance.CurrentLevel.SkyBox))
        {
            RenderSettings.skybox = Resources.Load<Material>(string.Format("Skybox/{0}", GameStatus.Instance.CurrentLevel.SkyBox));
        }

        showAchievement = GameObject.Find("AchievementCanvas").GetComponent<ShowAchievement>();

        // If background sound is specified, instance it. All background sounds can be found from Sound folder
        if (!String.IsNullOrEmpty(GameStatus.Instance.CurrentLevel.BackgroundSound))
        {
            Instantiate(Resources.Load(string.Format("Sound/{0}", GameStatus.Instance.CurrentLevel.BackgroundSound)));
        }

        // Set the gravity
        Physics.gravity = new Vector3(0, GameStatus.Instance.CurrentLevel.Gravity, 0);

        // Init the level stage stuff
        stageText = GameObject.Find("LevelStage").GetComponent<TextMeshProUGUI>();
        stageText.gameObject.SetActive(false);

        // Init the components
        m_Car = Car.GetComponent<CarController>();
        // m_Car and carAudio are read from the spawned car before InitCar runs.
        carAudio = Car.GetComponent<CarAudio>();

        // Find the nitro and methane meters in UI
        nitroMeter = GameObject.Find("NitroMeter").GetComponent<Image>();
        methaneMeter = GameObject.Find("MethaneMeter").GetComponent<Image>();

        // Find the nitro and methane parent object
        nitroMethane = GameObject.Find("NitroMethane");

        // Hide the nitro & methane meters when currenr level isn't >=3 (starting from 0)
        if(GameStatus.Instance.CurrentLevelIndex < 3)
        {
            nitroMethane.SetActive(false);
        }

        // Init the button scripts
        #region Init gas & brake & nitro & methane button scripts
        gasButton = GameObject.Find("ButtonGas").GetComponent<ButtonPressed>();

        brakeButton = GameObject.Find("ButtonBrake").GetComponent<ButtonPressed>();
        nitroButton = GameObject.Find("ButtonNitro").GetComponent<ButtonPressed>();
        methaneButton = GameObject.Find("ButtonMethane").GetComponent<ButtonPressed>();
        #endregion Init gas & brake & nitro & methane button scripts

        // Find the texts and add listeners
        distanceText = GameObject.Find("Distance").GetComponent<Text>();
        moneyText = GameObject.Find("Money").GetComponent<Text>();

        // Instantiate 
        GameObject mudPrefab;
        // Mobile uses a separate mud prefab. Both wheels get their own instance of the same
        // prefab.
        if (GameSettings.Instance.IsMobile)
        {
            mudPrefab = Resources.Load<GameObject>("Cars/MudMobile");
        }
        else
        {
            mudPrefab = Resources.Load<GameObject>("Cars/Mud");
        }

        mudLeft = Instantiate(mudPrefab, GameObject.Find("MudLeft").transform, false).GetComponent<ParticleSystem>();
        mudRight = Instantiate(mudPrefab, GameObject.Find("MudRight").transform, false).GetComponent<ParticleSystem>();

        // Find and init the wheel colliders
        if (GameObject.Find("WheelHubFrontRight") != null)
        {
            // The order is front-right, rear-right, front-left, rear-left. Without
            // "WheelHubFrontRight", the array keeps four null entries.
            wheelColliders = new WheelCollider[]
            {
                GameObject.Find("WheelHubFrontRight").GetComponent<WheelCollider>(),
                GameObject.Find("WheelHubRearRight").GetComponent<WheelCollider>(),
                GameObject.Find("WheelHubFrontLeft").GetComponent<WheelCollider>(),
                GameObject.Find("WheelHubRearLeft").GetComponent<WheelCollider>()
            };
        }
        
        // InitCar runs after the car, mud particles and wheel colliders are all found.
        InitCar();

        #region Init Light
        // A scene-provided "ManualSceneLight" stops the default light from being created, but
        // level intensity and sun angle still apply to every directional light below.
        GameObject light = GameObject.Find("ManualSceneLight");

        // Create default light if custom lights are not used
        if (light == null)
        {
            // Create lights
            GameObject lightInstance = Resources.Load<GameObject>("Light");

            Instantiate(lightInstance);
        }

        // A single level value is used for red, green and blue, giving a grey ambient. For
        // example, 0.5 gives (0.5, 0.5, 0.5).
        RenderSettings.ambientLight = new Color(GameStatus.Instance.CurrentLevel.AmbientLight, GameStatus.Instance.CurrentLevel.AmbientLight, GameStatus.Instance.CurrentLevel.AmbientLight);
        float saveIntensity = GameStatus.Instance.CurrentLevel.DirectionalLight;

        // Finds all lights from the game, sets the light intensity and correct sun rotation to light
        Light[] ls = FindObjectsOfType<Light>();
        foreach (Light l in ls)
        {
            if (l.type == LightType.Directional)
            {
                l.intensity = saveIntensity;
                // Only the x angle comes from the level, and every directional light gets the same
                // rotation.
                l.transform.rotation = Quaternion.Euler(GameStatus.Instance.CurrentLevel.SunRotation, 0, 0);
            }
        }
        #endregion Init Light

        #region Init debug panel
        // Find the buttons and add listener to them
        GameObject.Find("ButtonDebug").GetComponent<Button>().onClick.AddListener(() => ShowDebugPanel());
        // Debug listeners are added while the button and panel are still active, because they are
        // hidden right after.
        GameObject.Find("DebugSliderKW").GetComponent<Slider>().onValueChanged.AddListener((value) => SetDebugCarParameterKW(value));
        GameObject.Find("DebugSliderFuel").GetComponent<Slider>().onValueChanged.AddListener((value) => SetDebugCarParameterFuel(value));
        GameObject.Find("DebugSliderWheels").GetComponent<Slider>().onValueChanged.AddListener((value) => SetDebugCarParameterWheels(value));

        debugPanel = GameObject.Find("DebugPanel");
        debugLoggingInputField = GameObject.Find("DebugLogging").GetComponent<InputField>();

        debugPanel.SetActive(false);
        #endregion Init debug panel

        #region Init countdown panel
        countdownPanel = GameObject.Find("CountdownPanel");
        countdownPanel.SetActive(false);
        #endregion Init countdown panel

        #region Init time panel
        timePanel = GameObject.Find("TimePanel");
        timeLeftText = timePanel.transform.Find("Text").GetComponent<Text>();
        timeOutWarningAudioSource = timePanel.GetComponent<AudioSource>();
        timePanel.SetActive(false);
        #endregion Init time panel

        #region Init help panel
        // We have the variable, when it is bonus level
        if (GameStatus.Instance.IsBonusLevel)
        {
            GameStatus.Instance.ShowHelp = ShowHelpType.BonusLevel;
            // Bonus levels force the bonus-level help and hide the star progress canvas.
            GameObject.Find("StarCanvas").SetActive(false);
        }
        #endregion Init help panel

        if (GameStatus.Instance.IsMultiplayerGame)
        {
            // Turn off the gameobjects which we are not using; a bonus level has hidden the star canvas already.
            if (!GameStatus.Instance.IsBonusLevel)
            {
                GameObject.Find("StarCanvas").SetActive(false);
            }
            GameObject.Find("HighscorePanel").SetActive(false);
        }
        
        // A value of 0 leaves the skybox material's current rotation untouched.
        // RenderSettings.skybox must be set when a nonzero value is given.
        if (GameStatus.Instance.CurrentLevel.DefaultSkyBoxRotation != 0f)
        {
            // Set the skybox rotation value by default
            RenderSettings.skybox.SetFloat("_Rotation", GameStatus.Instance.CurrentLevel.DefaultSkyBoxRotation);
        }

        // Hide the debug button
        GameObject.Find("ButtonDebug").SetActive(false);

        // Show the count down and the start the game
        StartCoroutine(StartGame());
        InitWheelOfFortune();

        // The standstill timer starts on the physics clock, matching Time.fixedTime comparisons.
        lastTimeStanding = Time.fixedTime;

        SetCoinFactor();

        // Music is only changed when a BackgroundMusic instance exists in the running game.
        if (BackgroundMusic.Instance != null)
        {
            if (GameStatus.Instance.CurrentLevel.PlayBackgroundMusic)
            {
                BackgroundMusic.Instance.PlayGameMusic();
            }
            else
            {
                BackgroundMusic.Instance.StopGameMusic();
            }
        }

        if(GameStatus.Instance.CurrentLevelIndex < 3)
        {
            // Methane is hidden below level index 3 and nitro below index 5, so methane unlocks
            // two levels before nitro.
            GameObject.Find("ButtonMethane").SetActive(false);
        }

        if (GameStatus.Instance.CurrentLevelIndex < 5)
        {
            GameObject.Find("ButtonNitro").SetActive(false);
        }

        AudioClipRecordPersonal = Resources.Load<AudioClip>("Sound/RecordPersonal");
        AudioClipRecordDaily = Resources.Load<AudioClip>("Sound/RecordDaily");
        AudioClipRecordMonthly = Resources.Load<AudioClip>("Sound/RecordMonthly");
        AudioClipRecordWorld = Resources.Load<AudioClip>("Sound/RecordWorld");

        // Fix for stopping the car movement, when replay exits
        if (GameStatus.Instance.MultiPlayerGameReplayGameId != null)
        {
            // In a replay the spawned car is disabled and the driving controls canvas is hidden.
            Car.SetActive(false);

            GameObject.Find("MainGameControlsCanvas").SetActive(false);
        }
    }

    /// <summary>
    /// Every frame once the race has started: keeps the car's state that the checks read
    /// (position, distance, speed, ground contact, play time, recorded path), updates the meters,
    /// then runs the checks. After game over nothing runs.
    /// </summary>
    void Update()
    {
        // A run that the pause menu ends has been posted there; the checks below start the
        // game-over sequence only for a run that ends by itself.
        if (!gameStarted || GameStatus.Instance.IsGameOver)
        {
            return;
        }

        // Methane fires once a press; held down it fires again when the pressed image turns back.
        if ((Input.GetButtonDown("Methane") || methaneButton.IsPressed) && !isMethaneButtonPressed)
        {
            MethaneButtonPressed();
        }

        carPositionX = Car.transform.position.x;
        // The car starts 5 units ahead of the start position.
        distance = Math.Max(0, carPositionX - carStartPosition.x - 5);
        GameStatus.Instance.MaxDistance = Math.Max(GameStatus.Instance.MaxDistance, (int)distance);
        GameStatus.Instance.CurrentSpeed = m_Car != null ? m_Car.CurrentSpeed : CarRigidbody.velocity.magnitude * 3.6f;
        GameStatus.Instance.PlayTimeInSeconds = (int)(DateTime.Now - startTime).TotalSeconds;

        onGround = wheelColliders.Any(wheel => wheel != null && wheel.isGrounded);
        rearWheelsOnNormalGround = wheelColliders[1] != null && wheelColliders[1].isGrounded && wheelColliders[3] != null && wheelColliders[3].isGrounded;
        if (onGround)
        {
            lastTimeOnGroundYPosition = Car.transform.position.y;
        }

        // A multiplayer run records the car's path ten times a second for the other player's ghost.
        List<CarPosition> positions = GameStatus.Instance.CurrentCarPositions;
        int timeInMS = (int)(DateTime.Now - startTime).TotalMilliseconds;
        if (positions != null && (positions.Count == 0 || timeInMS - positions[positions.Count - 1].TimeInMS >= 100))
        {
            positions.Add(new CarPosition { TimeInMS = timeInMS, Position = Car.transform.position, Rotation = Car.transform.eulerAngles.z });
        }

        UpdateMeters();
        MoveGhostCars();

        CheckGameHelp();
        CheckJump();
        CheckFlip();
        CheckBackFlip();
        ShowAirplane((int)(Car.transform.position.y - lastTimeOnGroundYPosition));
        CheckGenerateLevelSegment();
        CheckMine();
        CheckCave();
        CheckStage();
        CheckLevelProgress();
        UpdateLevelPosition();
        CheckRecord();
        UpdateTextObjects();
        UpdateTimeInBonusLevel();
        EmptyFuelWarning();
        CheckCarMoving();
        CheckGameOver();
    }

    /// <summary>
    /// Driving runs at the physics rate, as the fuel and nitro it uses are counted per step.
    /// </summary>
    void FixedUpdate()
    {
        if (!GameStatus.Instance.IsGameOver)
        {
            CarInteraction();
        }
    }

    // The speedometer dials' full scale in km/h, by speedometer type (Speedometer200, 280, 360).
    private static readonly float[] SpeedometerFullScale = { 200f, 280f, 360f };

    /// <summary>
    /// Distance, points, speed, fuel, nitro and methane as the dashboard shows them. The needles
    /// turn from 135 degrees (empty) to -135 degrees (full scale).
    /// </summary>
    private void UpdateMeters()
    {
        if (GameSettings.Instance.UseMetricSystem)
        {
            distanceText.text = string.Format("{0:N0} m", (int)distance);
        }
        else
        {
            distanceText.text = string.Format("{0:N0} ft", (int)(distance * 3.28f));
        }

        moneyText.text = GameStatus.Instance.TotalPoints.ToString("N0");

        float fullScale = SpeedometerFullScale[speedometerType];
        speedometerNeedle.transform.localRotation = Quaternion.Euler(0, 0, 135 - 270 * Mathf.Clamp01(GameStatus.Instance.CurrentSpeed / fullScale));
        speedometerNeedleMax.transform.localRotation = Quaternion.Euler(0, 0, 135 - 270 * Mathf.Clamp01(GameStatus.Instance.CarParameter.MaxSpeed / fullScale));
        fuelmeterNeedle.transform.localRotation = Quaternion.Euler(0, 0, 135 - 270 * Mathf.Clamp01(GameStatus.Instance.CurrentFuel / GameStatus.Instance.CarParameter.MaxFuel));
        nitroMeter.fillAmount = GameStatus.Instance.CurrentNitro / GameStatus.Instance.CarParameter.MaxNitro;
        methaneMeter.fillAmount = GameStatus.Instance.CurrentMethane / GameStatus.Instance.CarParameter.MaxMethane;
        speedometerCarAir.SetActive(!onGround);
    }

    /// <summary>
    /// Switches the car's lights and the lights symbol on the speedometer.
    /// </summary>
    private void ActivateLights(bool activate)
    {
        Lights.SetActive(activate);
        speedometerLightsOn.SetActive(activate);
    }

    /// <summary>
    /// The rear wheels throw mud only while the gas is pressed on the ground, so it starts off.
    /// </summary>
    private void SetWheelMud()
    {
        ParticleSystem.EmissionModule emissionModuleLeft = mudLeft.emission;
        emissionModuleLeft.enabled = false;
        ParticleSystem.EmissionModule emissionModuleRight = mudRight.emission;
        emissionModuleRight.enabled = false;
    }

    /// <summary>
    /// The ghost cars drive their recorded runs at the time since the start, their names above
    /// them. The labels at the screen's edges tell how far the opponent is ahead or behind the car
    /// that the camera follows.
    /// </summary>
    private void MoveGhostCars()
    {
        int timeInMS = (int)(DateTime.Now - startTime).TotalMilliseconds;
        foreach (GhostCar ghost in ghostCars.Where(g => g.Positions.Count > 0))
        {
            while (ghost.CurrentPositionIndex < ghost.Positions.Count - 1 && ghost.Positions[ghost.CurrentPositionIndex + 1].TimeInMS <= timeInMS)
            {
                ghost.CurrentPositionIndex++;
            }

            CarPosition target = ghost.Positions[ghost.CurrentPositionIndex];
            Vector3 velocity = ghost.CurrentVelocity;
            Vector3 targetPosition = new Vector3(target.Position.x, target.Position.y, ghost.Car.transform.position.z);
            ghost.Car.transform.position = Vector3.SmoothDamp(ghost.Car.transform.position, targetPosition, ref velocity, 0.1f);
            ghost.CurrentVelocity = velocity;
            Vector3 euler = ghost.Car.transform.eulerAngles;
            ghost.Car.transform.rotation = Quaternion.Euler(euler.x, euler.y, target.Rotation);
            ghost.LastPosition = ghost.Car.transform.position;
            ghost.Name.transform.position = ghost.Car.transform.position + new Vector3(0, 3f, 0);
        }

        if (multiplayerNameFront == null || ghostCars.Count == 0)
        {
            return;
        }

        bool replay = GameStatus.Instance.MultiPlayerGameReplayGameId != null;
        Transform followed = replay ? ghostCars[currentMultiplayerFollow].Car.transform : Car.transform;
        Transform opponent = replay ? ghostCars[ghostCars.Count - 1 - currentMultiplayerFollow].Car.transform : ghostCars[0].Car.transform;
        float gap = opponent.position.x - followed.position.x;
        multiplayerNameFront.SetActive(gap > 10);
        multiplayerNameBack.SetActive(gap < -10);
        multiplayerNameFrontOpponentDistance.text = string.Format("{0:N0} m", (int)Math.Abs(gap));
        multiplayerNameBackOpponentDistance.text = multiplayerNameFrontOpponentDistance.text;
    }
}
