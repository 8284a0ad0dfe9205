/*
 * Runs a car selection and upgrade screen. At start it makes a display-only copy of every
 * available car under the presentation platform, strips physics, audio, light and driving
 * components from each, and keeps the copies hidden in a list in the same order as
 * Car.AvailableCars. Selection comes from the ElementSelection click event, the mouse wheel or
 * horizontal swipes. Each change shows one car through LoadCar, which refreshes the parameter
 * panels, lock overlay, price and stats through UpdateCarParameters. Unlock and upgrade purchases
 * open a shop window, and a coroutine posts each purchase to a server, applying the money and
 * level changes locally only when the reply text is "0".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Assets;
using UnityStandardAssets.ImageEffects;
using SmartLocalization;

public class UpdateCarManager : MonoBehaviour
{
    /// <summary>
    /// Index into both Car.AvailableCars and carList, which share their order because carList is
    /// filled by iterating AvailableCars; SelectCar and the neighbour checks in CheckSwipeGesture
    /// keep later changes in range, while Start takes it from the saved setting as is.
    /// </summary>
    int carIndex;

    /// <summary>
    /// The one preview object that is currently active; LoadCar deactivates it before activating
    /// the next, so at most one car is visible, and ColorValueChanged recolours it.
    /// </summary>
    GameObject currentCar;
    GameObject carLockedPanel;

    List<GameObject> carList = new List<GameObject>();

    /// <summary>
    /// One-way latch so CheckQuality only does its camera work on the first frame the setting is
    /// true; nothing here resets it.
    /// </summary>
    bool lastDisableImageEffects = false;

    ShowAchievement showAchievement;
    GameObject buySomething;
    GameObject messageBox;
    GameObject buttonStart;
    /// <summary>
    /// Non-null while a purchase dialog is open; set by UpdateComponent and UnlockCar, cleared by
    /// the dialog's Closed callback, and checked to suppress the back button and scroll or swipe
    /// navigation.
    /// </summary>
    GameObject shopWindow;

    /// <summary>
    /// The money object seen on the previous frame; Update compares it with != and refreshes the
    /// panels whenever that comparison reports a change, so the first frame compares against null.
    /// </summary>
    MyMoney lastMoney = null;

    void Start()
    {
        // Called here as well as in Update so effects are already off before the first rendered
        // frame.
        CheckQuality();

        // Hides the banner ad while this screen is shown, only on non-mobile, non-Xbox builds
        // where ads are not hidden.
        if (!GameSettings.Instance.IsMobile && !GameSettings.Instance.HideAds && !GameSettings.Instance.IsXBox)
        {
            CI.WSANative.Advertising.WSANativeBannerAd.SetAdVisibility(CI.WSANative.Advertising.WSABannerAdType.Microsoft, false);
        }

        carLockedPanel = GameObject.Find("CarLockedPanel");
        // Prefabs are only loaded here; a fresh dialog is instantiated from them for every
        // purchase or message.
        buySomething = Resources.Load<GameObject>("BuySomething");

        buttonStart = GameObject.Find("ButtonStart");
        messageBox = Resources.Load<GameObject>("MessageBox");

        foreach (var car in Car.AvailableCars)
        {
            // The prefab path is built from the car's Name, so every entry in AvailableCars needs
            // a matching prefab under Cars.
            GameObject go = Resources.Load<GameObject>(string.Format("Cars/{0}", car.Name));

            // Each copy is placed at its own BasePosition and stays inactive until LoadCar selects
            // it.
            GameObject goNew = Instantiate(go, car.BasePosition, Quaternion.identity);

            goNew.SetActive(false);

            // Assigning transform.parent keeps the world position just set, so the car stays at
            // BasePosition under the platform.
            goNew.transform.parent = GameObject.Find("PresentationPlatform").transform;

            // Particle emission is switched off rather than the systems removed, so effects stay
            // attached but emit nothing.
            foreach (var p in goNew.GetComponentsInChildren<ParticleSystem>())
            {
                var em = p.emission;
                em.enabled = false;
            }
            // Joints go before rigidbodies because a ConfigurableJoint depends on a Rigidbody and
            // Unity will not remove a component another one requires; DestroyImmediate removes
            // them at once, before anything else runs on the copy.
            foreach (var cj in goNew.GetComponentsInChildren<ConfigurableJoint>())
            {
                DestroyImmediate(cj);
            }
            foreach (var rb in goNew.GetComponentsInChildren<Rigidbody>())
            {
                DestroyImmediate(rb);
            }
            foreach (var lense in goNew.GetComponentsInChildren<LensFlare>())
            {
                DestroyImmediate(lense);
            }
            foreach (var col in goNew.GetComponentsInChildren<Collider>())
            {
                DestroyImmediate(col);
            }
            foreach (var light in goNew.GetComponentsInChildren<Light>())
            {
                DestroyImmediate(light);
            }
            foreach (var wheel in goNew.GetComponentsInChildren<WheelEffects>())
            {
                DestroyImmediate(wheel);
            }
            foreach (var audioSource in goNew.GetComponentsInChildren<AudioSource>())
            {
                DestroyImmediate(audioSource);
            }
            // Input, audio and driving scripts are removed so the preview cannot react to
            // controls, play sounds or drive.
            foreach (var control in goNew.GetComponentsInChildren<CarUserControl>())
            {
                DestroyImmediate(control);
            }
            foreach (var control in goNew.GetComponentsInChildren<CarAudio>())
            {
                DestroyImmediate(control);
            }
            foreach (var control in goNew.GetComponentsInChildren<CarController>())
            {
                DestroyImmediate(control);
            }

            carList.Add(goNew);
        }

        // Restores the last chosen car so the screen opens where the player left it.
        carIndex = GameSettings.Instance.LastCarSelected;

        // Keeps the selection strip's highlight in step with carIndex before the car is shown.
        GameObject.Find("Canvas").GetComponentInChildren<ElementSelection>().SetSelectedIndex(GameSettings.Instance.LastCarSelected);
        LoadCar();
        // Does nothing until user settings are loaded; LoadUserSettings repeats it after loading.
        UpdateAllCars();
        if (GameStatus.Instance.IsBonusLevel)
        {
            buttonStart.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("StartBonusLevel");
        }
        else
        {
            // The localized text is a format string that receives the current level index.
            buttonStart.GetComponentInChildren<Text>().text = string.Format(LanguageManager.Instance.GetTextValue("StartLevel"), GameStatus.Instance.CurrentLevelIndex);
        }

        // Clicks in the selection strip arrive as an index and go through SelectCar's bounds
        // check.
        GameObject.Find("Canvas").GetComponentInChildren<ElementSelection>().onElementClicked.AddListener((i) =>
        {
            SelectCar(i);
        });

        EventSystem.current.SetSelectedGameObject(buttonStart);

        showAchievement = GameObject.Find("AchievementCanvas").GetComponent<ShowAchievement>();

        // Loads user settings in the background only if they are not loaded yet, then refreshes
        // what was skipped.
        StartCoroutine(LoadUserSettings());
    }

    /// <summary>
    /// Ignores indexes outside AvailableCars. The parameter shadows the field, so the field is set
    /// through this.
    /// </summary>
    void SelectCar(int carIndex)
    {
        if (carIndex < 0 || carIndex >= Car.AvailableCars.Length)
        {
            return;
        }

        this.carIndex = carIndex;

        LoadCar();

        // The Start button is hidden for locked cars, so focus is only moved to it when it is
        // active.
        if (buttonStart.activeSelf)
        {
            //Workaround because new ButtonNavigation doesn't always work correctly
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(buttonStart);
        }
    }


    /// <summary>
    /// Level.Init runs before the user info is loaded. Afterwards the lock and price elements and
    /// the parameter panels are refreshed, since both returned early while the loaded flag was
    /// false.
    /// </summary>
    IEnumerator LoadUserSettings()
    {
        if (GameSettings.Instance.UserSettingsLoaded == false)
        {
            Level.Init();
            yield return GameSettings.Instance.LoadUserInfoAsync();
            UpdateAllCars();
            UpdateCarParameters();
        }
    }

    /// <summary>
    /// Effects check, then gesture and scroll navigation, then the back button, then the
    /// money-change refresh, every frame.
    /// </summary>
    public void Update()
    {
        CheckQuality();
        CheckSwipeGesture();

        // Joystick button 1 leaves for the main menu, but not while a shop window is open.
        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && shopWindow == null)
        {
            GoToMainMenu();
        }

        // A purchase changes MyMoney, which this detects so the upgrade panels show the new
        // affordability without an explicit call.
        if (lastMoney != GameSettings.Instance.MyMoney)
        {
            UpdateCarParameters();
        }

        lastMoney = GameSettings.Instance.MyMoney;
    }

    /// <summary>
    /// Turns off depth of field once the settings disable image effects.
    /// </summary>
    void CheckQuality()
    {
        if (!lastDisableImageEffects && GameSettings.Instance.DisableImageEffects)
        {
            GameObject camera = GameObject.Find("Main Camera");
            if (camera != null)
            {
                var depthOfField = camera.GetComponent<DepthOfField>();
                if (depthOfField != null)
                {
                    depthOfField.enabled = false;

                    // The depth texture is only dropped when a DepthOfField was found. The latch
                    // is set even if no camera was found, so the lookup is not retried.
                    Camera.main.depthTextureMode = DepthTextureMode.None;
                }
            }


            lastDisableImageEffects = true;
        }
    }

    /// <summary>
    /// Kept across frames because a touch begins and ends on different frames.
    /// </summary>
    private float fingerStartTime = 0.0f;
    private Vector2 fingerStartPos = Vector2.zero;

    private bool isSwipe = false;
    /// <summary>
    /// A swipe must travel more than 50 pixels in under 0.5 seconds.
    /// </summary>
    private float minSwipeDist = 50.0f;
    private float maxSwipeTime = 0.5f;

    /// <summary>
    /// Turns a quick horizontal finger movement into next or previous car. Example: a touch
    /// starting at (100,300) and ending 0.3 s later at (20,310) travels about 80.6 pixels, |dx| 80
    /// beats |dy| 10, sign(-80) gives x = -1, so horizontalScrollRight is set and the index goes up
    /// by one.
    /// </summary>
    void CheckSwipeGesture()
    {
        bool horizontalScrollLeft = false;
        bool horizontalScrollRight = false;

        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        isSwipe = true;
                        fingerStartTime = Time.time;
                        fingerStartPos = touch.position;
                        break;

                    // A cancelled touch must not count as a swipe when it later ends.
                    case TouchPhase.Canceled:
                        isSwipe = false;
                        break;

                    case TouchPhase.Ended:

                        float gestureTime = Time.time - fingerStartTime;
                        float gestureDist = (touch.position - fingerStartPos).magnitude;

                        // All three conditions are needed: the touch began without being
                        // cancelled, was fast enough and went far enough.
                        if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                        {
                            Vector2 direction = touch.position - fingerStartPos;
                            Vector2 swipeType = Vector2.zero;

                            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                            {
                                // the swipe is horizontal:
                                swipeType = Vector2.right * Mathf.Sign(direction.x);
                            }
                            else
                            {
                                // the swipe is vertical:
                                swipeType = Vector2.up * Mathf.Sign(direction.y);
                            }

                            // Vertical swipes leave x at zero and so change nothing.
                            if (swipeType.x != 0.0f)
                            {
                                if (swipeType.x > 0.0f)
                                {
                                    horizontalScrollLeft = true;
                                }
                                else
                                {
                                    horizontalScrollRight = true;
                                }
                            }
                        }

                        break;
                }
            }
        }

        // Navigation only runs with no shop window open. It hands the neighbour index to
        // ElementSelection instead of changing carIndex here, and the bounds checks stop it at the
        // first and last car.
        if (shopWindow == null)
        {
            if (carIndex < Car.AvailableCars.Length - 1)
            {
                // Wheel up or a leftward finger swipe moves to the next car.
                if (Input.GetAxis("Mouse ScrollWheel") > 0f || horizontalScrollRight)
                {
                    GameObject.Find("Canvas").GetComponentInChildren<ElementSelection>().SetManualSelection(carIndex + 1);
                }
            }
            if (carIndex > 0)
            {
                if (Input.GetAxis("Mouse ScrollWheel") < 0f || horizontalScrollLeft)
                {
                    GameObject.Find("Canvas").GetComponentInChildren<ElementSelection>().SetManualSelection(carIndex - 1);
                }
            }
        }
    }

    /// <summary>
    /// Updates the name label, swaps the visible preview to carList[carIndex] and refreshes all
    /// panels for that car.
    /// </summary>
    void LoadCar()
    {
        GameObject.Find("CarName").GetComponent<Text>().text = Car.AvailableCars[carIndex].DisplayName;

        if (currentCar != null)
        {
            currentCar.SetActive(false);
        }

        carList[carIndex].SetActive(true);
        currentCar = carList[carIndex];

        UpdateCarParameters();
    }

    /// <summary>
    /// Copies each car's lock state and price into the matching selection element by position, so
    /// elements must not outnumber AvailableCars.
    /// </summary>
    void UpdateAllCars()
    {
        if (GameSettings.Instance.UserSettingsLoaded == false)
        {
            return;
        }

        var elementSelection = GameObject.Find("Canvas").GetComponentInChildren<ElementSelection>();
        for (int i = 0; i < elementSelection.elements.Length; i++)
        {
            elementSelection.elements[i].IsLocked = Car.AvailableCars[i].IsLocked;
            elementSelection.elements[i].Price = Car.AvailableCars[i].Price;
        }
        elementSelection.UpdateElements();
    }

    /// <summary>
    /// Refreshes everything that depends on the selected car and on progress. It returns early
    /// until user settings are loaded, because lock states, prices and levels come from them.
    /// </summary>
    void UpdateCarParameters()
    {
        if (GameSettings.Instance.UserSettingsLoaded == false)
        {
            return;
        }

        // Each of the five panels redraws itself for carIndex.
        GameObject.Find("CarParameter").transform.Find("Motor").GetComponentInChildren<UpdateCarComponent>().UpdateStatus(carIndex);
        GameObject.Find("CarParameter").transform.Find("Fuel").GetComponentInChildren<UpdateCarComponent>().UpdateStatus(carIndex);
        GameObject.Find("CarParameter").transform.Find("Wheels").GetComponentInChildren<UpdateCarComponent>().UpdateStatus(carIndex);
        GameObject.Find("CarParameter").transform.Find("Methane").GetComponentInChildren<UpdateCarComponent>().UpdateStatus(carIndex);
        GameObject.Find("CarParameter").transform.Find("Nitro").GetComponentInChildren<UpdateCarComponent>().UpdateStatus(carIndex);

        // The Methane panel is hidden while level 2 is locked and Nitro while level 4 is locked;
        // neither is shown again here.
        if (Level.AvailableLevels[2].IsLocked)
        {
            GameObject.Find("CarParameter").transform.Find("Methane").gameObject.SetActive(false);
        }
        if (Level.AvailableLevels[4].IsLocked)
        {
            GameObject.Find("CarParameter").transform.Find("Nitro").gameObject.SetActive(false);
        }

        bool isLocked = Assets.Car.AvailableCars[carIndex].IsLocked;

        // The overlay fades only when the lock state changes. lastIsLocked starts true, so an
        // unlocked first car fades the overlay out from half-opaque, while a locked first car gets
        // no fade here.
        if (lastIsLocked == false && isLocked == true)
        {
            carLockedPanel.transform.Find("Content").gameObject.SetActive(true);
            // LeanTween drives the panel colour over 0.5 s from transparent black to 50 % black.
            LeanTween.value(carLockedPanel, (value) =>
            {
                carLockedPanel.GetComponent<Image>().color = value;
            }, new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 0.5f), 0.5f);
        }

        if (lastIsLocked == true && isLocked == false)
        {
            carLockedPanel.transform.Find("Content").gameObject.SetActive(false);
            LeanTween.value(carLockedPanel, (value) =>
            {
                carLockedPanel.GetComponent<Image>().color = value;
            }, new Color(0f, 0f, 0f, 0.5f), new Color(0f, 0f, 0f, 0f), 0.5f);
        }

        // Only unlocked cars can be started.
        buttonStart.SetActive(!isLocked);

        lastIsLocked = isLocked;

        // The price icon follows the currency; any other currency keeps the sprite already shown.
        if (Assets.Car.AvailableCars[carIndex].Price.Currency == Currency.Coins)
        {
            carLockedPanel.transform.Find("Content/Panel/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("CoinGold");
        }

        if (Assets.Car.AvailableCars[carIndex].Price.Currency == Currency.Diamonds)
        {
            carLockedPanel.transform.Find("Content/Panel/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Diamond");
        }

        // "N0" prints the price with digit grouping and no decimals.
        carLockedPanel.transform.Find("Content/Panel/Text").GetComponent<Text>().text = Assets.Car.AvailableCars[carIndex].Price.Value.ToString("N0");

        string carProperties;
        if (GameSettings.Instance.UseMetricSystem)
        {
            carProperties = string.Format("{0}: {1} {2}\r\n{3}: {4} {5}", LanguageManager.Instance.GetTextValue("VMax"), Assets.Car.AvailableCars[carIndex].MaxSpeed , "km/h", LanguageManager.Instance.GetTextValue("Weight"), Assets.Car.AvailableCars[carIndex].WeightInKg, "kg");
        }
        else
        {
            // Imperial values are converted and truncated: 200 km/h × 0.62 gives 124 mph, and 1200
            // kg × 2.2 gives 2640 lbs.
            carProperties = string.Format("{0}: {1} {2}\r\n{3}: {4} {5}", LanguageManager.Instance.GetTextValue("VMax"), (int)(Assets.Car.AvailableCars[carIndex].MaxSpeed * 0.62f), "mph", LanguageManager.Instance.GetTextValue("Weight"), (int)(Assets.Car.AvailableCars[carIndex].WeightInKg * 2.2f), "lbs");

        }
        GameObject.Find("CarProperties").GetComponent<Text>().text = carProperties;

        // Cars 0 to 2 need no level, 3 to 5 need level 3, 6 to 8 need level 6, and 9 onward need
        // level 9. The message shows levelNeeded + 1, so car 7 with level 6 locked asks for level
        // 7.
        int levelNeeded = 0;

        if (carIndex > 2)
        {
            levelNeeded = 3;
        }

        if (carIndex > 5)
        {
            levelNeeded = 6;
        }

        if (carIndex > 8)
        {
            levelNeeded = 9;
        }

        if ((carIndex > 2 && Level.AvailableLevels[3].IsLocked) ||
            (carIndex > 5 && Level.AvailableLevels[6].IsLocked) ||
            (carIndex > 8 && Level.AvailableLevels[9].IsLocked))
        {
            // While the required level is locked, the buy button is replaced by the unlock-level
            // hint.
            carLockedPanel.transform.Find("Content/Button").gameObject.SetActive(false);
            carLockedPanel.transform.Find("Content/UnlockLevelFirst").GetComponent<Text>().text = string.Format(LanguageManager.Instance.GetTextValue("UnlockLevel"), levelNeeded + 1);
            carLockedPanel.transform.Find("Content/UnlockLevelFirst").gameObject.SetActive(true);
        }
        else
        {
            carLockedPanel.transform.Find("Content/UnlockLevelFirst").gameObject.SetActive(false);
            carLockedPanel.transform.Find("Content/Button").gameObject.SetActive(true);

            // When the car can be bought, focus goes to the buy button so a controller can reach
            // it.
            if (isLocked) {
                //Workaround because new ButtonNavigation doesn't always work correctly
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetSelectedGameObject(carLockedPanel.transform.Find("Content/Button").gameObject);
            }
        }

        // The first Button under CarParameter becomes the target below Start.
        Button firstUpdateButton = GameObject.Find("CarParameter").GetComponentInChildren<Button>();

        // Explicit navigation: down goes to the first upgrade button and up to the main menu
        // button. Left and right stay unset, so they go nowhere.
        buttonStart.GetComponent<Button>().navigation = new Navigation()
        {
            mode = Navigation.Mode.Explicit,
            selectOnDown = firstUpdateButton,
            selectOnUp = GameObject.Find("ButtonMainMenu").GetComponent<Button>()
        };
    }

    /// <summary>
    /// Starts true, which decides the first fade in UpdateCarParameters.
    /// </summary>
    private bool lastIsLocked = true;

    /// <summary>
    /// Sets two fill bars as fractions of maxValue: base 2, current 3, max 5 gives fills of 0.4 and
    /// 0.6.
    /// </summary>
    void UpdateComponentUpgradeImage(GameObject gameObject, float baseValue, float currentValue, float maxValue)
    {
        Transform current = gameObject.transform.Find("Current");

        current.GetComponent<Image>().fillAmount = (1f / maxValue) * baseValue;

        Transform additional = gameObject.transform.Find("Additional");

        additional.GetComponent<Image>().fillAmount = (1f / maxValue) * currentValue;
    }

    /// <summary>
    /// Sums the five upgrade levels across all cars; this total drives the upgrade-count
    /// achievements.
    /// </summary>
    public static int GetTotalUpgradeCount()
    {
        int count = 0;

        foreach (var car in Car.AvailableCars)
        {
            count += car.CurrentFuelLevel;
            count += car.CurrentGripLevel;
            count += car.CurrentKWLevel;
            count += car.CurrentMethaneLevel;
            count += car.CurrentNitroLevel;
        }

        return count;
    }

    /// <summary>
    /// Opens the purchase dialog for one component and disables the selection strip meanwhile.
    /// Index 1 to 5 means motor, fuel, wheels, nitro, methane, the same numbering
    /// UpgradeComponentAsync applies and sends to the server; any other index leaves the dialog
    /// without information.
    /// </summary>
    void UpdateComponent(Assets.Money money, int componentIndex, Button focusElement)
    {
        GameObject.Find("Canvas").GetComponentInChildren<ElementSelection>().Disabled = true;
        shopWindow = Instantiate(buySomething);

        switch (componentIndex)
        {
            case 1:
                shopWindow.GetComponent<UnlockElement>().SetInformation(UnlockElementType.CarComponentMotor, money);
                break;
            case 2:
                shopWindow.GetComponent<UnlockElement>().SetInformation(UnlockElementType.CarComponentFuel, money);
                break;
            case 3:
                shopWindow.GetComponent<UnlockElement>().SetInformation(UnlockElementType.CarComponentWheels, money);
                break;
            case 4:
                shopWindow.GetComponent<UnlockElement>().SetInformation(UnlockElementType.CarComponentNitro, money);
                break;
            case 5:
                shopWindow.GetComponent<UnlockElement>().SetInformation(UnlockElementType.CarComponentMethane, money);
                break;
        }

        // The sound plays as the upgrade request is started, before the server replies.
        shopWindow.GetComponent<UnlockElement>().BuySuccessFul = () =>
        {
            StartCoroutine(UpgradeComponentAsync(componentIndex));
            GetComponent<AudioSource>().Play();
        };

        // On close, the strip is re-enabled, focus goes back to the upgrade button that opened the
        // dialog, and shopWindow is cleared so navigation resumes.
        shopWindow.GetComponent<UnlockElement>().Closed = () =>
        {
            GameObject.Find("Canvas").GetComponentInChildren<ElementSelection>().Disabled = false;
            //Workaround because new ButtonNavigation doesn't always work correctly
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(focusElement.gameObject);
            this.shopWindow = null;
        };
    }

    /// <summary>
    /// Levels run from 0 to KWUpdateCount - 1, so with a count of 5 a car at level 4 is maxed and
    /// no dialog opens; the other four Update methods follow the same rule.
    /// </summary>
    public void UpdateMotor()
    {
        if (Assets.Car.AvailableCars[carIndex].CurrentKWLevel >= Assets.Car.AvailableCars[carIndex].KWUpdateCount - 1)
        {
            return;
        }

        UpdateComponent(Assets.Car.AvailableCars[carIndex].UpdatePriceKW, 1, GameObject.Find("CarParameter").transform.Find("Motor").GetComponentInChildren<Button>());
    }

    public void UpdateFuel()
    {
        if (Assets.Car.AvailableCars[carIndex].CurrentFuelLevel >= Assets.Car.AvailableCars[carIndex].FuelUpdateCount - 1)
        {
            return;
        }

        UpdateComponent(Assets.Car.AvailableCars[carIndex].UpdatePriceFuel, 2, GameObject.Find("CarParameter").transform.Find("Fuel").GetComponentInChildren<Button>());
    }

    public void UpdateWheels()
    {

        if (Assets.Car.AvailableCars[carIndex].CurrentGripLevel >= Assets.Car.AvailableCars[carIndex].GripUpdateCount - 1)
        {
            return;
        }

        UpdateComponent(Assets.Car.AvailableCars[carIndex].UpdatePriceGrip, 3, GameObject.Find("CarParameter").transform.Find("Wheels").GetComponentInChildren<Button>());
    }

    public void UpdateNitro()
    {
        if (Assets.Car.AvailableCars[carIndex].CurrentNitroLevel >= Assets.Car.AvailableCars[carIndex].NitroUpdateCount - 1)
        {
            return;
        }

        UpdateComponent(Assets.Car.AvailableCars[carIndex].UpdatePriceNitro, 4, GameObject.Find("CarParameter").transform.Find("Nitro").GetComponentInChildren<Button>());
    }

    public void UpdateMethane()
    {
        if (Assets.Car.AvailableCars[carIndex].CurrentMethaneLevel >= Assets.Car.AvailableCars[carIndex].MethaneUpdateCount - 1)
        {
            return;
        }

        UpdateComponent(Assets.Car.AvailableCars[carIndex].UpdatePriceMethane, 5, GameObject.Find("CarParameter").transform.Find("Methane").GetComponentInChildren<Button>());
    }

    /// <summary>
    /// The selection is stored and saved before the level scene loads, so it survives the scene
    /// change.
    /// </summary>
    public void StartGame()
    {
        GameSettings.Instance.LastCarSelected = carIndex;
        GameSettings.Instance.Save();
        GameStatus.Instance.CurrentCarIndex = carIndex;
        GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("Level");
    }

    /// <summary>
    /// During a bonus level, leaving asks for confirmation first; Yes loads the main menu and No
    /// does nothing further.
    /// </summary>
    public void GoToMainMenu()
    {
        if (GameStatus.Instance.IsBonusLevel)
        {
            var messageBoxGo = Instantiate(messageBox);
            messageBoxGo.GetComponent<MessageBox>().Show(LanguageManager.Instance.GetTextValue("BonusLevel"), LanguageManager.Instance.GetTextValue("CancelBonusLevel"), MessageBoxButtons.YesNo);
            messageBoxGo.GetComponent<MessageBox>().Button1 = () =>
            {
                GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("MainMenu");
            };
            messageBoxGo.GetComponent<MessageBox>().Button2 = () => { };
        }
        else
        {
            GameObject.Find("FancySceneFader").GetComponent<FancySceneFader>().LoadScene("MainMenu");
        }
    }

    /// <summary>
    /// The colour is stored in GameStatus along with a changed flag, then applied to the visible
    /// preview.
    /// </summary>
    public void ColorValueChanged(float value)
    {
        GameStatus.Instance.CarColorChanged = true;
        GameStatus.Instance.CarColor = value;
        Car.ChangeCarColor(currentCar, value);
    }

    /// <summary>
    /// Like UpdateComponent, but a cancelled purchase puts focus back on the buy button, and
    /// closing does not move focus.
    /// </summary>
    public void UnlockCar()
    {
        GameObject.Find("Canvas").GetComponentInChildren<ElementSelection>().Disabled = true;
        shopWindow = Instantiate(buySomething);
        shopWindow.GetComponent<UnlockElement>().SetInformation(UnlockElementType.Car, Car.AvailableCars[carIndex].Price);
        shopWindow.GetComponent<UnlockElement>().BuySuccessFul = () => {
            StartCoroutine(UnlockCarAsync());
        };
        shopWindow.GetComponent<UnlockElement>().BuyCanceled = () => {
            EventSystem.current.SetSelectedGameObject(carLockedPanel.transform.Find("Content/Button").gameObject);
        };
        shopWindow.GetComponent<UnlockElement>().Closed = () =>
        {
            GameObject.Find("Canvas").GetComponentInChildren<ElementSelection>().Disabled = false;
            this.shopWindow = null;
        };
    }

	/// <summary>
	/// Posts the player id, the 1-based car index and a hash of both. Only the reply "0" applies
	/// the purchase locally; any other reply leaves money and lock state unchanged.
	/// </summary>
	IEnumerator UnlockCarAsync()
	{
        WWWForm form = new WWWForm();
        form.AddField("UserId", GameSettings.Instance.PlayerId);
		form.AddField("CarIndex", carIndex + 1);
		form.AddField("HashValue", HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, carIndex + 1));
	
		WWW unlockRequest = new WWW("https://www.game-backend.example/xracer25d/api/UserCar", form);

	    yield return unlockRequest;

		if (unlockRequest.text == "0")
		{
			// The price is deducted locally, matching the purchase the server confirmed.
			GameSettings.Instance.MyMoney -= Assets.Car.AvailableCars[carIndex].Price;
			Assets.Car.AvailableCars[carIndex].IsLocked = false;
            UpdateCarParameters();
            UpdateAllCars();

            // The car is unlocked now, so Start is visible and takes focus.
            EventSystem.current.SetSelectedGameObject(buttonStart);

        }

        // Checked after every unlock attempt, whatever the reply was.
        bool allCarsUnlocked = true;
        foreach (var itm in Assets.Car.AvailableCars)
        {
            if (itm.IsLocked == true)
            {
                allCarsUnlocked = false;
                break;
            }
        }

        if (allCarsUnlocked)
        {
            showAchievement.Show(AchievementType.BuyAllCars, false);
        }
    }

    /// <summary>
    /// Sends the component number as CarParameter and includes it in the hash. On reply "0" the
    /// money is deducted, and the level is raised only while it is below its count - 1 cap.
    /// </summary>
    IEnumerator UpgradeComponentAsync(int component)
    {
        WWWForm form = new WWWForm();
        form.AddField("UserId", GameSettings.Instance.PlayerId);
        form.AddField("CarIndex", carIndex + 1);
        form.AddField("CarParameter", component);
        form.AddField("HashValue", HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, carIndex + 1, component));

        WWW upgradeRequest = new WWW("https://www.game-backend.example/xracer25d/api/UserCarUpgrade", form);

        yield return upgradeRequest;

        if (upgradeRequest.text == "0")
        {
            if (component == 1)
            {
                GameSettings.Instance.MyMoney -= Assets.Car.AvailableCars[carIndex].UpdatePriceKW;
                if (Assets.Car.AvailableCars[carIndex].CurrentKWLevel < Assets.Car.AvailableCars[carIndex].KWUpdateCount - 1)
                {
                    Assets.Car.AvailableCars[carIndex].CurrentKWLevel++;
                }
            }

            if (component == 2)
            {
                GameSettings.Instance.MyMoney -= Assets.Car.AvailableCars[carIndex].UpdatePriceFuel;
                if (Assets.Car.AvailableCars[carIndex].CurrentFuelLevel < Assets.Car.AvailableCars[carIndex].FuelUpdateCount - 1)
                {
                    Assets.Car.AvailableCars[carIndex].CurrentFuelLevel++;
                }
            }

            if (component == 3)
            {
                GameSettings.Instance.MyMoney -= Assets.Car.AvailableCars[carIndex].UpdatePriceGrip;
                if (Assets.Car.AvailableCars[carIndex].CurrentGripLevel < Assets.Car.AvailableCars[carIndex].GripUpdateCount - 1)
                {
                    Assets.Car.AvailableCars[carIndex].CurrentGripLevel++;
                }
            }

            if (component == 4)
            {
                GameSettings.Instance.MyMoney -= Assets.Car.AvailableCars[carIndex].UpdatePriceNitro;
                if (Assets.Car.AvailableCars[carIndex].CurrentNitroLevel < Assets.Car.AvailableCars[carIndex].NitroUpdateCount - 1)
                {
                    Assets.Car.AvailableCars[carIndex].CurrentNitroLevel++;
                }
            }

            if (component == 5)
            {
                GameSettings.Instance.MyMoney -= Assets.Car.AvailableCars[carIndex].UpdatePriceMethane;
                if (Assets.Car.AvailableCars[carIndex].CurrentMethaneLevel < Assets.Car.AvailableCars[carIndex].MethaneUpdateCount - 1)
                {
                    Assets.Car.AvailableCars[carIndex].CurrentMethaneLevel++;
                }
            }

            // Achievements below the current count are shown again on every purchase.
            int upCount = GetTotalUpgradeCount();

            // With a total of 12, the 1, 5 and 10 upgrade achievements are shown but not the 50.
            if (upCount > 0)
            {
                showAchievement.Show(AchievementType.Upgrade1Time, force: false);
            }

            if (upCount >= 5)
            {
                showAchievement.Show(AchievementType.Upgrade5Times, force: false);
            }

            if (upCount >= 10)
            {
                showAchievement.Show(AchievementType.Upgrade10Times, force: false);
            }

            if (upCount >= 50)
            {
                showAchievement.Show(AchievementType.Upgrade50Times, force: false);
            }

            bool allCarsUpgradedCompletly = true;
            foreach (var car in Assets.Car.AvailableCars)
            {
                if (car.CurrentFuelLevel != car.FuelUpdateCount - 1 ||
                    car.CurrentGripLevel != car.GripUpdateCount - 1 ||
                    car.CurrentKWLevel != car.KWUpdateCount - 1 ||
                    car.CurrentMethaneLevel != car.MethaneUpdateCount - 1 ||
                    car.CurrentNitroLevel != car.NitroUpdateCount - 1)
                {
                    allCarsUpgradedCompletly = false;
                }

                // Any single component at its top level on any car triggers this achievement.
                if (car.CurrentFuelLevel == car.FuelUpdateCount - 1 ||
                    car.CurrentGripLevel == car.GripUpdateCount - 1 ||
                    car.CurrentKWLevel == car.KWUpdateCount - 1 ||
                    car.CurrentMethaneLevel == car.MethaneUpdateCount - 1 ||
                    car.CurrentNitroLevel == car.NitroUpdateCount - 1)
                {
                    showAchievement.Show(AchievementType.UpgradeAComponentComplete, force: false);
                }

                // All five components of one car at their top level trigger this one.
                if (car.CurrentFuelLevel == car.FuelUpdateCount - 1 &&
                    car.CurrentGripLevel == car.GripUpdateCount - 1 &&
                    car.CurrentKWLevel == car.KWUpdateCount - 1 &&
                    car.CurrentMethaneLevel == car.MethaneUpdateCount - 1 &&
                    car.CurrentNitroLevel == car.NitroUpdateCount - 1)
                {
                    showAchievement.Show(AchievementType.UpgradeAllComponentsOfACar, force: false);
                }

            }

            // After the refresh, if the focused object is gone or inactive, focus falls back to
            // the Start button.
            UpdateCarParameters();

            if (EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject.activeSelf == false)
            {
                EventSystem.current.SetSelectedGameObject(buttonStart);
            }
        }
    }
}
