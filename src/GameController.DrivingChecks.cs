/*
 * Runs the per-frame driving checks of the game controller: it turns keyboard, axis and on-screen
 * input into car movement, fuel, nitro and methane use, and watches the run for stalls, empty
 * fuel, expired bonus time, mine damage, high jumps and game over. It also compares the live score
 * with the player's record and the server's daily, monthly and overall lists, which drive the
 * record panels, the leaderboard position labels and the star progress bar. Most checks are
 * edge-triggered through boolean fields (for example the record panel flags, goalNReached,
 * lastMineExploded and isGasPedalPressed), so each sound, animation or coroutine starts once per
 * change rather than on every call. Timed effects mix Time.fixedTime, DateTime.Now and coroutine
 * waits on scaled game time.
 */
using Assets;
using EaseTools;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;


public partial class GameController : MonoBehaviour
{
    /// <summary>
    /// Chooses at most one record panel per call, with priority world, then monthly, then daily,
    /// then personal. Each kind is latched by its PanelShown field, so a panel appears at most once
    /// per run. A lower kind that qualifies in the same call as a higher one is also latched, and
    /// it is not shown later.
    /// </summary>
    private void CheckRecord()
    {
        // These locals mark only records newly detected in this call; the latched fields below
        // remember earlier ones.
        bool personalNewRecord = false;
        bool dailyNewRecord = false;
        bool monthlyNewRecord = false;
        bool worldNewRecord = false;

        // While a panel coroutine is running nothing is evaluated or latched, so a record reached
        // during the animation is detected on a later call.
        if (newRecordCurrentlyShown)
            return;

        // A stored record of 0 blocks the personal panel, so a player with no earlier record never
        // gets one.
        if (Assets.GameStatus.Instance.TotalPoints > currentPlayerRecord && currentPlayerRecord > 0 && !newPersonalRecordPanelShown)
        {
            newPersonalRecordPanelShown = true;
            personalNewRecord = true;
        }

        // Server lists are compared only in single-player runs and only when server data is
        // present.
        if (serverGameInstance != null && !Assets.GameStatus.Instance.IsMultiplayerGame)
        {
            // An empty list counts any positive score as a record; otherwise the score must
            // strictly exceed the P of entry 0. For example, with HighScoreToday[0].P of 500, a
            // total of 500 does not qualify and 501 does.
            if ((serverGameInstance.HighScoreToday.Length == 0 && Assets.GameStatus.Instance.TotalPoints > 0) || (serverGameInstance.HighScoreToday.Length > 0 && Assets.GameStatus.Instance.TotalPoints > serverGameInstance.HighScoreToday[0].P))
            {
                if (!newDailyRecordPanelShown)
                {
                    newDailyRecordPanelShown = true;
                    dailyNewRecord = true;
                }
            }
            if ((serverGameInstance.HighScoreMonth.Length == 0 && Assets.GameStatus.Instance.TotalPoints > 0) || (serverGameInstance.HighScoreMonth.Length > 0 && Assets.GameStatus.Instance.TotalPoints > serverGameInstance.HighScoreMonth[0].P))
            {
                if (!newMonthlyRecordPanelShown)
                {
                    newMonthlyRecordPanelShown = true;
                    monthlyNewRecord = true;
                }
            }
            if ((serverGameInstance.HighScoreOverall.Length == 0 && Assets.GameStatus.Instance.TotalPoints > 0) || (serverGameInstance.HighScoreOverall.Length > 0 && Assets.GameStatus.Instance.TotalPoints > serverGameInstance.HighScoreOverall[0].P))
            {
                if (!newWorldRecordPanelShown)
                {
                    newWorldRecordPanelShown = true;
                    worldNewRecord = true;
                }
            }
        }

        // The return after each StartCoroutine ensures only one ShowNewRecord coroutine is started
        // per call.
        if (worldNewRecord)
        {
            StartCoroutine(ShowNewRecord(NewRecordType.World));
            return;
        }

        if (monthlyNewRecord)
        {
            StartCoroutine(ShowNewRecord(NewRecordType.Monthly));
            return;
        }

        if (dailyNewRecord)
        {
            StartCoroutine(ShowNewRecord(NewRecordType.Daily));
            return;
        }

        if (personalNewRecord)
        {
            StartCoroutine(ShowNewRecord(NewRecordType.Personal));
            return;
        }
    }

    /// <summary>
    /// Sets newRecordCurrentlyShown for its whole run, which blocks CheckRecord until the panel is
    /// gone. Text, clip and firework count depend on the record kind. Waits use scaled game time,
    /// so a world record takes 0.4 + 10 × 0.1 + 3 + 0.5 = 4.9 seconds.
    /// </summary>
    private IEnumerator ShowNewRecord(NewRecordType newRecordType)
    {
        newRecordCurrentlyShown = true;
        // Stays 0 for a value outside the four handled cases, and then no fireworks are spawned.
        int fireworkCount = 0;

        newRecordPanel.SetActive(true);

        switch (newRecordType)
        {
            case NewRecordType.Personal:
                newRecordPanel.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LanguageManager.Instance.GetTextValue("RecordPersonal");
                newRecordPanel.GetComponent<AudioSource>().clip = AudioClipRecordPersonal;
                fireworkCount = 1;
                break;
            case NewRecordType.Daily:
                newRecordPanel.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LanguageManager.Instance.GetTextValue("RecordDaily");
                newRecordPanel.GetComponent<AudioSource>().clip = AudioClipRecordDaily;
                fireworkCount = 1;
                break;
            case NewRecordType.Monthly:
                newRecordPanel.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LanguageManager.Instance.GetTextValue("RecordMonthly");
                newRecordPanel.GetComponent<AudioSource>().clip = AudioClipRecordMonthly;
                fireworkCount = 5;
                break;
            case NewRecordType.World:
                newRecordPanel.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LanguageManager.Instance.GetTextValue("RecordWorld");
                newRecordPanel.GetComponent<AudioSource>().clip = AudioClipRecordWorld;
                fireworkCount = 10;
                break;
        }

        // The panel slides in first; the sound starts only after the 0.4 second wait.
        newRecordPanel.GetComponent<EaseUI>().MoveIn();

        yield return new WaitForSeconds(0.4f);

        newRecordPanel.GetComponent<AudioSource>().Play();

        for (int i = 0; i < fireworkCount; i++)
        {
            // Each firework follows the object named "Main Camera", which is looked up again for
            // every spawn.
            GameObject fireworkInstance = Instantiate(firework);
            fireworkInstance.GetComponent<CameraFollow>().target = GameObject.Find("Main Camera").transform;
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(3);

        newRecordPanel.GetComponent<EaseUI>().MoveOut();

        yield return new WaitForSeconds(0.5f);

        // Clearing the flag after deactivation lets CheckRecord show the next pending record.
        newRecordPanel.SetActive(false);
        newRecordCurrentlyShown = false;
    }

    /// <summary>
    /// Shows the welcome window only once, gated by FirstHelpShown. The flag is set in memory here
    /// but saved only when the help sequence ends in ShowControlsHelp.
    /// </summary>
    private void ShowWelcomeScreen()
    {
        if (GameSettings.Instance.FirstHelpShown)
            return;

        GameSettings.Instance.FirstHelpShown = true;

        // Pausing with timeScale 0 freezes physics until a button handler later restores it to 1.
        Time.timeScale = 0;
        GameObject welcomeScreenInstance = Instantiate(welcomeScreen);

        // The welcome button hands over to ShowControlsHelp, which resumes the game and saves
        // settings.
        welcomeScreenInstance.transform.Find("Window/Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            welcomeScreenInstance.SetActive(false);
            ShowControlsHelp();
        });

        // Preselecting the button lets keyboard or gamepad users confirm without a pointer.
        EventSystem.current.SetSelectedGameObject(welcomeScreenInstance.transform.GetComponentInChildren<Button>().gameObject);
    }

    /// <summary>
    /// Ends the first-run sequence. On mobile it resumes and saves at once without a window.
    /// Elsewhere it shows the controls window and resumes and saves only when its button is
    /// clicked.
    /// </summary>
    private void ShowControlsHelp()
    {
        if (GameSettings.Instance.IsMobile)
        {
            Time.timeScale = 1;
            GameSettings.Instance.Save();
            return;
        }

        GameObject helpControlsInstance = Instantiate(helpControls);

        helpControlsInstance.GetComponent<HelpControls>().UpdateWindow(true);

        helpControlsInstance.transform.Find("Window/Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            helpControlsInstance.SetActive(false);
            Time.timeScale = 1;
            GameSettings.Instance.Save();
        });

        EventSystem.current.SetSelectedGameObject(helpControlsInstance.transform.GetComponentInChildren<Button>().gameObject);
    }

    /// <summary>
    /// Shows the game help, if the help for the power up was not shown before
    /// </summary>
    private void CheckGameHelp()
    {
        // Runs only while GameStatus holds a pending help request whose type is not yet in
        // HelpShown. The type is stored and saved before the window opens, so each help type is
        // shown once across sessions.
        if (Assets.GameStatus.Instance.ShowHelp != ShowHelpType.None && !GameSettings.Instance.HelpShown.Contains(GameStatus.Instance.ShowHelp))
        {
            if (!GameSettings.Instance.HelpShown.Contains(Assets.GameStatus.Instance.ShowHelp))
            {
                GameSettings.Instance.HelpShown.Add(GameStatus.Instance.ShowHelp);
                GameSettings.Instance.Save();
            }

            // The game stays paused until the window button sets timeScale back to 1.
            Time.timeScale = 0;

            helpWindow.SetActive(true);

            // Nitro and Methane each show their own key and controller images inside the
            // activation panel; any other type hides that panel entirely.
            switch (GameStatus.Instance.ShowHelp)
            {
                case ShowHelpType.Nitro:
                    helpWindow.transform.Find("Window/ActivationHelp").gameObject.SetActive(true);   
                    helpWindow.transform.Find("Window/ActivationHelp/NitroImageKey").gameObject.SetActive(true);
                    helpWindow.transform.Find("Window/ActivationHelp/NitroImageController").gameObject.SetActive(true);
                    helpWindow.transform.Find("Window/ActivationHelp/MethaneImageKey").gameObject.SetActive(false);
                    helpWindow.transform.Find("Window/ActivationHelp/MethaneImageController").gameObject.SetActive(false);                    
                    break;
                case ShowHelpType.Methane:
                    helpWindow.transform.Find("Window/ActivationHelp").gameObject.SetActive(true);
                    helpWindow.transform.Find("Window/ActivationHelp/NitroImageKey").gameObject.SetActive(false);
                    helpWindow.transform.Find("Window/ActivationHelp/NitroImageController").gameObject.SetActive(false);
                    helpWindow.transform.Find("Window/ActivationHelp/MethaneImageKey").gameObject.SetActive(true);
                    helpWindow.transform.Find("Window/ActivationHelp/MethaneImageController").gameObject.SetActive(true);
                    break;
                default:
                    helpWindow.transform.Find("Window/ActivationHelp").gameObject.SetActive(false);                     
                    break;
            }
            
            // The localization key is "Help" plus the enum name, so ShowHelpType.Nitro looks up
            // "HelpNitro".
            helpWindow.transform.Find("Window/Text").GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("Help" + GameStatus.Instance.ShowHelp.ToString());

            helpWindow.transform.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                helpWindow.SetActive(false);
                Time.timeScale = 1;
            });

            EventSystem.current.SetSelectedGameObject(helpWindow.transform.GetComponentInChildren<Button>().gameObject);

            // Clearing the request makes later calls do nothing until a new help type is set.
            GameStatus.Instance.ShowHelp = ShowHelpType.None;
        }
    }

    /// <summary>
    /// Detects a stalled car once it has travelled past MaxDistance 10 and its speed is below 5.
    /// The grace period is 10 seconds on the ground and 5 in the air, measured from
    /// lastTimeStanding, which is refreshed whenever the car moves.
    /// </summary>
    private void CheckCarMoving()
    {
        if (GameStatus.Instance.CurrentSpeed < 5 && GameStatus.Instance.MaxDistance > 10)
        {
            int checkSeconds = onGround ? 10 : 5;

            // After the grace period the warning toggles every 500 ms of real time, and the sound
            // plays only when it becomes visible.
            if ((Time.fixedTime - lastTimeStanding) > checkSeconds && (DateTime.Now - lastCarMovementWarningBlink) > TimeSpan.FromMilliseconds(500))
            {
                if (carMovementWarningVisible)
                {
                    carMovementWarning.SetActive(false);
                }
                else
                {
                    carMovementWarning.SetActive(true);
                    carMovementWarning.GetComponent<AudioSource>().Play();
                }
                carMovementWarningVisible = !carMovementWarningVisible;
                lastCarMovementWarningBlink = DateTime.Now;

                // Shows a countdown to game over. On the ground, if standing began at fixedTime
                // 100, time 110.5 shows (int)3.5 = 3, and 113.4 shows 0.
                carMovementWarning.GetComponentInChildren<Text>(true).text = ((int)(lastTimeStanding + checkSeconds + 4 - Time.fixedTime)).ToString();
            }
            // Game over comes 3.5 seconds after the grace period, at 113.5 in the example above.
            if (Time.fixedTime - lastTimeStanding > checkSeconds + 3.5)
                GameStatus.Instance.IsGameOver = true;
        }
        else
        {
            // Any movement hides the warning and restarts the stall timer.
            carMovementWarning.SetActive(false);
            lastTimeStanding = Time.fixedTime;
        }
    }

    /// <summary>
    /// Reacts only to a change in IsCarDamaged compared with the previous call: it reapplies the
    /// car parameters and shows or hides the damage smoke to match.
    /// </summary>
    private void CheckMine()
    {
        if (GameStatus.Instance.IsCarDamaged != lastMineExploded)
        {
            SetCarParams(false, false);

            if (GameStatus.Instance.IsCarDamaged)
            {
                damageSmokeInstance.SetActive(true);
            }
            else
            {
                damageSmokeInstance.SetActive(false);
            }
        }

        // Storing the current value makes the next call see only new changes.
        lastMineExploded = GameStatus.Instance.IsCarDamaged;
    }

    /// <summary>
    /// Turns input into car forces once per call. It does nothing during a multiplayer replay or
    /// before the game has started. Base consumption is charged on every call, and gas, brake or
    /// extended-mode air turning add one ConsumeFuel charge on top.
    /// </summary>
    private void CarInteraction()
    {
        if (GameStatus.Instance.MultiPlayerGameReplayGameId != null)
            return;

        bool fuelConsumptionHappened = false;

        if (!gameStarted)
            return;

        // Fuel below one base-consumption step is set to 0 rather than going negative.
        if (GameStatus.Instance.CurrentFuel >= GameStatus.Instance.CarParameter.BaseConsumption)
        {
            if ((!GameStatus.Instance.IsBonusLevel && !GameStatus.Instance.IsMultiplayerGame) || gameStarted)
                GameStatus.Instance.CurrentFuel -= GameStatus.Instance.CarParameter.BaseConsumption;
        }
        else
        {
            GameStatus.Instance.CurrentFuel = 0;
        }

        // Both values are passed to m_Car.Move. shiftEngine becomes 1 for gas and −1 for brake;
        // shiftWeight stays 0 in this method.
        float shiftWeight = 0;
        float shiftEngine = 0;

        gasPressed = false;

        bool brakePressed = false;

        // Methane Boost
        if (ignition)
        {
            // ignition is a one-shot request and is cleared even when no methane is left. A charge
            // plays the "Methan" detonator, adds an upward force of 600 × WeightInKg, counts
            // toward SumMethane and lights the methane button for 200 ms.
            if (GameStatus.Instance.CurrentMethane > 0)
            {
                GameObject.Find("Methan").GetComponent<Detonator>().Explode();
                GameStatus.Instance.CurrentMethane--;
                CarRigidbody.AddForce(new Vector3(0, 600 * GameStatus.Instance.CarParameter.WeightInKg, 0));
                lastTimeMethaneActivated = DateTime.Now;
                isMethaneButtonPressed = true;
                methaneButtonPressed.SetActive(true);
                GameStatus.Instance.SumMethane++;
            }
            ignition = false;
        }

        // Keyboard gas command
        if (((Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.UpArrow)) && !GameSettings.Instance.ExtendedControls) || Input.GetAxis("Gas") > 0) {
            // Arrow keys give gas only when extended controls are off, because in extended mode
            // the arrows rotate the car in the air. A positive "Gas" axis always counts. Keyboard
            // or axis input hides the touch controls.
            gasPressed = true;
            HideTouchControls();
        }

        // allows pressing space to go gas if extended controls activated
        // only one key is needed in this case
        if (Input.GetKey(KeyCode.Space) && GameSettings.Instance.ExtendedControls) {
            // In extended mode Space alone gives gas.
            gasPressed = true;
            HideTouchControls();
        }
            
        // Nitro Boost
        if (Input.GetButton("Nitro") || nitroButton.IsPressed)
        {
            // Nitro needs both nitro and fuel, and it forces gas on. Each call drains 0.005, so
            // 1.0 nitro lasts 200 calls; the value is clamped at 0.
            if (GameStatus.Instance.CurrentNitro > 0 && GameStatus.Instance.CurrentFuel > 0)
            {                
                ParticleSystem.EmissionModule emissionModule = NitroParticles.emission;

                emissionModule.enabled = true;
                
                gasPressed = true;
                nitroPressed = true;
                SetCarParams(false, true);

                GameStatus.Instance.CurrentNitro -= 0.005f;
                if (GameStatus.Instance.CurrentNitro < 0)
                    GameStatus.Instance.CurrentNitro = 0;

                if (!NitroAudioSource.isPlaying)
                {
                    NitroAudioSource.Play();
                }

            }
            else
            {
                // Running out of nitro or fuel is handled like releasing the button: normal car
                // parameters, paused sound, no particles and the standard grip.
                SetCarParams(false, false);
                nitroPressed = false;
                NitroAudioSource.Pause();

                ParticleSystem.EmissionModule emissionModule = NitroParticles.emission;

                emissionModule.enabled = false;

                SetWheelGrip(GameStatus.Instance.CarParameter.Grip);
            }
        }
        else
        {
            SetCarParams(false, false);
            nitroPressed = false;
            NitroAudioSource.Pause();

            ParticleSystem.EmissionModule emissionModule = NitroParticles.emission;

            emissionModule.enabled = false;

            SetWheelGrip(GameStatus.Instance.CarParameter.Grip);
        }

        // count nitro usage time
        if (nitroPressed && !lastNitroPressed)
        {
            // On the frame nitro starts, its start time is recorded.
            nitroPressedTime = DateTime.Now;
        }
        if (!nitroPressed && lastNitroPressed)
        {
            // On release, the real-time duration in milliseconds is added to SumNitro, so a 1.5
            // second burst adds 1500.
            GameStatus.Instance.SumNitro += (int)(DateTime.Now - nitroPressedTime).TotalMilliseconds;
        }
        
        lastNitroPressed = nitroPressed;

        // direct gas button command
        if (gasButton.IsPressed)
        {
            // The on-screen gas button sets gas but, unlike keys, does not hide the touch
            // controls.
            gasPressed = true;
        }

        // acknowledge gas command
        if (gasPressed && GameStatus.Instance.CurrentFuel > 0)
        {
            // Gas has an effect only with fuel left. Mud particles appear when the rear wheels are
            // on normal ground and speed is below 100.
            shiftEngine = 1;

            if (rearWheelsOnNormalGround && GameStatus.Instance.CurrentSpeed < 100)
            {
                ParticleSystem.EmissionModule emissionModuleRight = mudRight.emission;
                emissionModuleRight.enabled = true;

                ParticleSystem.EmissionModule emissionModuleLeft = mudLeft.emission;
                emissionModuleLeft.enabled = true;
            }

            fuelConsumptionHappened = true;
        }
        
        // Turns mud off in every case where the condition above fails, so both emitters always
        // share one state.
        if (!(gasPressed && rearWheelsOnNormalGround && GameStatus.Instance.CurrentFuel != 0 && GameStatus.Instance.CurrentSpeed < 100))
        {
            ParticleSystem.EmissionModule emissionModuleRight = mudRight.emission;
            emissionModuleRight.enabled = false;

            ParticleSystem.EmissionModule emissionModuleLeft = mudLeft.emission;
            emissionModuleLeft.enabled = false;
        }

        if (gasPressed)
        {
            // The pedal images are swapped only when the tracked state changes, not on every call.
            if (!isGasPedalPressed)
            {
                gasPedalNotPressed.SetActive(false);
                gasPedalPressed.SetActive(true);
                isGasPedalPressed = true;
            }
        }
        else
        {
            if (isGasPedalPressed)
            {
                gasPedalNotPressed.SetActive(true);
                gasPedalPressed.SetActive(false);
                isGasPedalPressed = false;
            }
        }


        // Keyboard brake commands   
        if (((Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.DownArrow)) && !GameSettings.Instance.ExtendedControls) || Input.GetAxis("Gas") < 0) {
            // Brake mirrors gas: left or down arrows when extended controls are off, or a negative
            // "Gas" axis.
            brakePressed = true;
            HideTouchControls();
        }

        // allows pressing left shift to brake if extended controls activated
        // only one key is needed in this case
        if (Input.GetKey(KeyCode.LeftShift) && GameSettings.Instance.ExtendedControls) {
            // In extended mode Left Shift alone brakes.
            brakePressed = true;
            HideTouchControls();
        }

        // direct brake button press command
        if (brakeButton.IsPressed)
        {
            brakePressed = true;
        }

        // acknowledge brake command
        if (brakePressed && GameStatus.Instance.CurrentFuel > 0)
        {
            // Set after the gas step, so when gas and brake are both held the brake wins with −1.
            shiftEngine = -1;
            fuelConsumptionHappened = true;
        }

        if (brakePressed)
        {
            if (!isBrakePedalPressed)
            {
                brakePedalNotPressed.SetActive(false);
                brakePedalPressed.SetActive(true);
                isBrakePedalPressed = true;
            }
        }
        else
        {
            if (isBrakePedalPressed)
            {
                brakePedalNotPressed.SetActive(true);
                brakePedalPressed.SetActive(false);
                isBrakePedalPressed = false;
            }
        }

        if (nitroPressed)
        {
            // Same change-only swap for the nitro button images.
            if (!isNitroButtonPressed)
            {
                nitroButtonNotPressed.SetActive(false);
                nitroButtonPressed.SetActive(true);
                isNitroButtonPressed = true;
            }
        }
        else
        {
            if (isNitroButtonPressed)
            {
                nitroButtonNotPressed.SetActive(true);
                nitroButtonPressed.SetActive(false);
                isNitroButtonPressed = false;
            }
        }


        // The methane highlight set by a boost is cleared after 200 ms of real time.
        if (isMethaneButtonPressed && (DateTime.Now - lastTimeMethaneActivated > TimeSpan.FromMilliseconds(200)))
        {
            methaneButtonNotPressed.SetActive(true);
            methaneButtonPressed.SetActive(false);
            isMethaneButtonPressed = false;
        }
        
        // stop car if bonus level and level has not started yet
        if ((GameStatus.Instance.IsBonusLevel || GameStatus.Instance.IsMultiplayerGame) && !gameStarted)
        {
            // Bonus and multiplayer runs send no drive input until the level has started.
            shiftWeight = shiftEngine = 0;
        }

        if (m_Car != null)
            m_Car.Move(shiftWeight, shiftEngine, shiftEngine, 0f);

        if (!onGround)
        {
            // In the air, torque about the z axis rotates the car by TurnForce. InvertControls
            // swaps the sign for each direction.
            int airTurnForce = GameStatus.Instance.CarParameter.TurnForce;
            bool isLeft = false;
            bool isRight = false;

            // Extended mode reads arrows and the "X axis" and "Turn" axes, and this turning counts
            // as fuel use. Otherwise the gas and brake inputs are reused, so right and gas turn
            // one way and left and brake the other.
            if (GameSettings.Instance.ExtendedControls)
            {
                // keyboard control of wheel move in the air
                if (Input.GetKey(KeyCode.LeftArrow) || Input.GetAxis("X axis") < 0 || Input.GetAxis("Turn") < 0)
                {
                    isLeft = true;
                    fuelConsumptionHappened = true;
                }
                if (Input.GetKey(KeyCode.RightArrow) || Input.GetAxis("X axis") > 0 || Input.GetAxis("Turn") > 0)
                {
                    isRight = true;
                    fuelConsumptionHappened = true;
                }
            }
            else
            {
                // keyboard control of wheel move in the air
                isLeft = Input.GetKey(KeyCode.LeftArrow) || brakeButton.IsPressed || Input.GetAxis("Gas") < 0;
                isRight = Input.GetKey(KeyCode.RightArrow) || gasButton.IsPressed || Input.GetAxis("Gas") > 0;
            }

            if (isLeft && GameStatus.Instance.CurrentFuel > 0)
            {
                CarRigidbody.AddTorque(0, 0, GameSettings.Instance.InvertControls ? airTurnForce : -airTurnForce);
            }

            if (isRight && GameStatus.Instance.CurrentFuel > 0)
            {
                CarRigidbody.AddTorque(0, 0, GameSettings.Instance.InvertControls ? -airTurnForce : airTurnForce);
            }
        }

        // One extra fuel charge per call, however many inputs were active.
        if (fuelConsumptionHappened)
            ConsumeFuel();
    }

    /// <summary>
    /// Subtracts a flat 0.05 and clamps at 0.
    /// </summary>
    private void ConsumeFuel()
    {
        GameStatus.Instance.CurrentFuel -= 0.05f;
        if (GameStatus.Instance.CurrentFuel < 0)
            GameStatus.Instance.CurrentFuel = 0;
    }

    /// <summary>
    /// Counts down the time limit in bonus and multiplayer runs after the start. Game over is set
    /// only once TimeLeft has dropped below zero, so 00:00 stays visible for about one more second.
    /// </summary>
    private void UpdateTimeInBonusLevel()
    {
        if ((!GameStatus.Instance.IsBonusLevel && !GameStatus.Instance.IsMultiplayerGame) || !gameStarted)
            return;

        if (GameStatus.Instance.TimeLeft.TotalSeconds < 0)
            GameStatus.Instance.IsGameOver = true;

        // Ticks once per real second. A set TimeCollected flag forces an immediate tick, which
        // also subtracts a second, refreshes the label and clears the flag.
        if (DateTime.Now - lastTimeUpdated >= TimeSpan.FromSeconds(1) || GameStatus.Instance.TimeCollected)
        {
            GameStatus.Instance.TimeCollected = false;
            GameStatus.Instance.TimeLeft -= TimeSpan.FromSeconds(1);
            lastTimeUpdated = DateTime.Now;

            // Minutes and seconds are zero-padded, so 75 seconds shows "01:15".
            timeLeftText.text = string.Format("{0:D2}:{1:D2}", GameStatus.Instance.TimeLeft.Minutes, GameStatus.Instance.TimeLeft.Seconds);
        }

        // The warning sound plays while under 5 seconds remain and stops once the time is back at
        // 5 or more.
        if (GameStatus.Instance.TimeLeft < TimeSpan.FromSeconds(5))
        {
            if (!timeOutWarningAudioSource.isPlaying)
            {
                timeOutWarningAudioSource.Play();
            }
        }
        else
        {
            if (timeOutWarningAudioSource.isPlaying)
            {
                timeOutWarningAudioSource.Stop();
            }
        }
    }

    /// <summary>
    /// With server data, the three position labels are recomputed at most once per real second.
    /// Calls in between return early and also skip the change checks below.
    /// </summary>
    private void UpdateLevelPosition()
    {
        if (serverGameInstance != null)
        {
            if ((DateTime.Now - lastPositionCheck) > TimeSpan.FromSeconds(1))
            {
                positionToday.text = GetInGameHighscorePosition(serverGameInstance.HighScoreToday, positionTodayNextPosition);
                positionMonth.text = GetInGameHighscorePosition(serverGameInstance.HighScoreMonth, positionMonthNextPosition);
                positionTotal.text = GetInGameHighscorePosition(serverGameInstance.HighScoreOverall, positionTotalNextPosition);
                lastPositionCheck = DateTime.Now;
            }
            else
            {
                return;
            }
        }

        // Each label whose text differs from the last one seen starts one flash animation and
        // stores the new text.
        if (lastPositionToday != positionToday.text)
        {
            StartCoroutine(AnimatePositionChanged(imageBackgroundToday));
            lastPositionToday = positionToday.text;
        }

        if (lastPositionMonth != positionMonth.text)
        {
            StartCoroutine(AnimatePositionChanged(imageBackgroundMonth));
            lastPositionMonth = positionMonth.text;
        }

        if (lastPositionTotal != positionTotal.text)
        {
            StartCoroutine(AnimatePositionChanged(imageBackgroundTotal));
            lastPositionTotal = positionTotal.text;
        }
    }

    /// <summary>
    /// Fades the background alpha up and then down in steps of 0.05, with 0.01 second scaled waits,
    /// about 20 steps each way.
    /// </summary>
    private IEnumerator AnimatePositionChanged(Image imageBackground)
    {
        // Fade in
        for (float f = 0f; f <= 1; f += 0.05f)
        {
            imageBackground.color = new Color(255, 255, 255, f);
            yield return new WaitForSeconds(0.01f);
        }

        // Fade out
        for (float f = 1f; f >= 0; f -= 0.05f)
        {
            imageBackground.color = new Color(255, 255, 255, f);
            yield return new WaitForSeconds(0.01f);
        }

        // Sets alpha to exactly 0 because the accumulated float steps may stop short of 0.
        imageBackground.color = new Color(255, 255, 255, 0);
    }

    /// <summary>
    /// Treats index 0 as the top entry. A null list gives "?", and an empty list or a score above
    /// entry 0's P gives "1.". The fill image shows progress toward the entry above.
    /// </summary>
    private string GetInGameHighscorePosition(HighScoreInGameEntry[] list, Image progressFillImage)
    {
        if (list == null)
        {
            progressFillImage.fillAmount = 0;
            return "?";
        }
        if (list.Length == 0)
        {
            progressFillImage.fillAmount = 0;
            return "1.";
        }
        if (GameStatus.Instance.TotalPoints > list[0].P)
        {
            progressFillImage.fillAmount = 0;
            return "1.";
        }

        string result = String.Empty;
        int currentItem = -1;

        // Scanning from the end finds the highest index whose P is at least the score. The earlier
        // check guarantees that entry 0 qualifies, so the scan always finds a match. The label is
        // N + 1, or "> N" once N reaches 20.
        for (int i = list.Length - 1; i >= 0; i--)
        {
            if (GameStatus.Instance.TotalPoints <= list[i].P)
            {
                if (list[i].N >= 20)
                {
                    result = "> " + list[i].N.ToString();
                }
                else
                {
                    result = (list[i].N + 1).ToString();
                }
                currentItem = i;
                break;
            }
        }

        if(currentItem >= 0)
        {
            int min;
            if (currentItem == list.Length - 1)
                min = 0;
            else
                min = list[currentItem + 1].P;

            int max = list[currentItem].P;

            // Example: with P values 900, 600, 300 and a score of 450, the match is index 1, min
            // is 300 and max is 600, so the fill is (450 − 300) / 300 = 0.5. For the last entry
            // min is 0.
            progressFillImage.fillAmount = (1f / (max - min)) * (GameStatus.Instance.TotalPoints - min);
        }

        // The dot is appended here, giving for example "> 20." or "4.".
        return result + ".";
    }

    /// <summary>
    /// Below 10 fuel the warning toggles every 500 ms of real time, with a sound each time it
    /// appears. At 0 fuel it stays visible and silent, because the hide branch requires fuel above
    /// 0.
    /// </summary>
    private void EmptyFuelWarning()
    {
        if (GameStatus.Instance.CurrentFuel < 10)
        {
            if ((DateTime.Now - lastEmptyFuelWarningBlink) > TimeSpan.FromMilliseconds(500))
            {
                if (emptyFuelVisible && GameStatus.Instance.CurrentFuel > 0)
                {
                    emptyFuelWarning.SetActive(false);
                }
                else
                {
                    emptyFuelWarning.SetActive(true);
                    if (GameStatus.Instance.CurrentFuel > 0)
                        emptyFuelWarning.GetComponent<AudioSource>().Play();
                }
                emptyFuelVisible = !emptyFuelVisible;
                lastEmptyFuelWarningBlink = DateTime.Now;
            }
        }
        else
        {
            // At 10 fuel or more the warning is hidden.
            if (emptyFuelWarning.activeSelf)
                emptyFuelWarning.SetActive(false);
        }
    }

    /// <summary>
    /// Drives the star progress bar in normal levels once user settings are loaded. The bar maps
    /// 0..Goal1Star to fill 0.1..0.415, then to 0.64 at Goal2Stars, 0.87 at Goal3Stars and 1 at
    /// twice Goal3Stars, capped at 1.
    /// </summary>
    private void CheckLevelProgress()
    {
        if (GameStatus.Instance.IsBonusLevel || GameStatus.Instance.IsMultiplayerGame || !GameSettings.Instance.UserSettingsLoaded)
            return;

        float progress1StartPosition = 0.415f;
        float progress2StartPosition = 0.64f;
        float progress3StartPosition = 0.87f;

        int points = GameStatus.Instance.TotalPoints;
        float newStarProgressFillAmount = 0;

        if (!goal1Reached)
        {
            // Example: with Goal1Star 1000 and 500 points, the target is 0.1 + 0.315 / 1000 × 500
            // = 0.2575.
            newStarProgressFillAmount = 0.1f + (progress1StartPosition - 0.1f) / GameStatus.Instance.CurrentLevel.Goal1Star * points;
        }
        else if (!goal2Reached)
        {
            float goal1to2 = GameStatus.Instance.CurrentLevel.Goal2Stars - GameStatus.Instance.CurrentLevel.Goal1Star;
            newStarProgressFillAmount = progress1StartPosition + (progress2StartPosition - progress1StartPosition) / goal1to2 * (points - GameStatus.Instance.CurrentLevel.Goal1Star);
        }
        else if (!goal3Reached)
        {
            float goal2to3 = GameStatus.Instance.CurrentLevel.Goal3Stars - GameStatus.Instance.CurrentLevel.Goal2Stars;
            newStarProgressFillAmount = progress2StartPosition + (progress3StartPosition - progress2StartPosition) / goal2to3 * (points - GameStatus.Instance.CurrentLevel.Goal2Stars);
        }
        else
        {
            int creditStars = GameStatus.Instance.CurrentLevel.Goal3Stars * 2;
            int goal3toCredit = creditStars - GameStatus.Instance.CurrentLevel.Goal3Stars;
            newStarProgressFillAmount = Math.Min(1, progress3StartPosition + (1 - progress3StartPosition) / goal3toCredit * (points - GameStatus.Instance.CurrentLevel.Goal3Stars));
        }

        float currentStarProgressFillAmount = starProgressObject.GetComponent<Image>().fillAmount;
        // Moves a tenth of the remaining gap per call, so a fill of 0.2 aiming at 0.3 becomes
        // 0.21.
        float fillAmountNew = currentStarProgressFillAmount + (newStarProgressFillAmount - currentStarProgressFillAmount) / 10;

        starProgressObject.GetComponent<Image>().fillAmount = fillAmountNew;

        // Each goal fires its particles, sound and image swap once, latched by goalNReached. The
        // segment above is chosen with the previous call's flags, so the bar switches segments on
        // the next call.
        if (points >= GameStatus.Instance.CurrentLevel.Goal1Star && !goal1Reached)
        {
            GameObject.Find("ImageProgress1CompletedParticles").GetComponent<ParticleSystem>().Play();
            imageProgress1Completed.SetActive(true);
            imageProgress1Completed.GetComponent<AudioSource>().Play();
            imageProgress1.SetActive(false);
            goal1Reached = true;
        }

        if (points >= GameStatus.Instance.CurrentLevel.Goal2Stars && !goal2Reached)
        {
            GameObject.Find("ImageProgress2CompletedParticles").GetComponent<ParticleSystem>().Play();
            imageProgress2Completed.SetActive(true);
            imageProgress2Completed.GetComponent<AudioSource>().Play();
            imageProgress2.SetActive(false);
            goal2Reached = true;
        }

        if (points >= GameStatus.Instance.CurrentLevel.Goal3Stars && !goal3Reached)
        {
            GameObject.Find("ImageProgress3CompletedParticles").GetComponent<ParticleSystem>().Play();
            imageProgress3Completed.SetActive(true);
            imageProgress3Completed.GetComponent<AudioSource>().Play();
            imageProgress3.SetActive(false);
            goal3Reached = true;
        }
    }

    /// <summary>
    /// Treats the car as airborne once it is 20 units above lastTimeOnGroundYPosition. While
    /// airborne, it keeps the largest height passed in and updates the label only when that height
    /// grows.
    /// </summary>
    private void ShowAirplane(int height)
    {
        if(Car.transform.position.y - lastTimeOnGroundYPosition < 20)
        {
            // hide
            if (airplaneShown)
            {                
                // On landing after a shown jump, it slides out and adds a "HIGH JUMP" entry worth
                // maximumJumpHeight × 10. It grants HighJump above 20 and also MegaHighJump above
                // 50, adds the height to SumJumpHeight and resets it for the next jump.
                airplaneImage.GetComponent<EaseUI>().MoveOut();
                airplaneText.GetComponent<EaseUI>().MoveOut();
                airplaneShown = false;

                AddTextToCar("HIGH JUMP", maximumJumpHeight * 10, TextObjectItemType.Unknown);

                if(maximumJumpHeight > 20)
                    showAchievement.Show(AchievementType.HighJump, false);

                if (maximumJumpHeight > 50)
                    showAchievement.Show(AchievementType.MegaHighJump, false);

                GameStatus.Instance.SumJumpHeight += maximumJumpHeight;
                maximumJumpHeight = 0;
            }
        }
        else
        {
            // Slide-in and sound happen only on the first airborne call; later calls just keep
            // airplaneShown true.
            if (!airplaneShown)
            {
                airplaneImage.SetActive(true);
                airplaneText.SetActive(true);
                airplaneImage.GetComponent<EaseUI>().MoveIn();
                airplaneText.GetComponent<EaseUI>().MoveIn();
                airplaneImage.GetComponent<AudioSource>().Play();
            }
            if (height > maximumJumpHeight)
            {
                airplaneText.GetComponent<Text>().text = string.Format("{0} m", height);
                maximumJumpHeight = height;
            }
            airplaneShown = true;
        }
    }

    /// <summary>
    /// Fades out the "Controls" canvas group once; nothing in this class resets
    /// touchControlsHidden.
    /// </summary>
    private void HideTouchControls()
    {
        if (!touchControlsHidden)
        {
            GameObject.Find("Controls").GetComponent<ImageFade>().FadeOut(GameObject.Find("Controls").GetComponent<CanvasGroup>());
            touchControlsHidden = true;
        }
    }

    private void CheckGameOver()
    {
        // gameOverStarted latches, so only one game-over coroutine starts. Multiplayer goes
        // straight to the scene change; other runs play the animation first.
        if (GameStatus.Instance.IsGameOver && !gameOverStarted)
        {
            gameOverStarted = true;

            if (GameStatus.Instance.IsMultiplayerGame)
                StartCoroutine(DoGoToGameOverScene());
            else
                StartCoroutine(GameOverAnimation());
        }
    }
}
