/*
 * Declares plain data holders nested in GameController, plus a few flow steps around the wheel of
 * fortune and level navigation. WheelOfFortuneTryAgain posts the player id, game guid and their
 * hash, stores the integer reply in wheelOfFortuneTargetPosition and enables the wheel button. If
 * the reply cannot be used, it shows the shared connection error window, whose button restarts the
 * same coroutine. StartBonusLevel is guarded by isNavigating, so repeated taps load the Level
 * scene only once. CollectWin removes the win window and the wheel container before
 * ShowTryAgainButton runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityStandardAssets.Vehicles.Car;
using Assets;
using TMPro;
using UnityEngine.Networking;

public partial class GameController : MonoBehaviour {
    /// <summary>
    /// Bundles a spawned text object with its start position, offset, type and alpha; every member
    /// is a plain auto-property with no checks.
    /// </summary>
    private class TextObjectItem
    {
        public Vector3 StartPosition
        {
            get;
            set;
        }

        public Vector3 Offset
        {
            get;
            set;
        }

        public GameObject GameObject
        {
            get;
            set;
        }

        public TextObjectItemType Type
        {
            get;
            set;
        }

        public float Alpha
        {
            get;
            set;
        }
    }

    public enum TextObjectItemType {Unknown = 0x0, Wheely = 0x1}

    /// <summary>
    /// Pairs a level object and its terrain with two independent flags; nothing here ties the flags
    /// to whether the objects are set.
    /// </summary>
    private class LevelSegment   {
        public bool Activated { get; set; }
        public bool Created { get; set; }    
        public GameObject Level { get; set; }
        public GameObject LevelTerrain { get; set; }
    }

    /// <summary>
    /// Holds one car's object, materials, wheels, name label, a list of recorded positions and a
    /// current position index; every member is a settable property with no validation.
    /// </summary>
    public class GhostCar
    {
        public int Index {get;set;}
        public bool IsGhost {get; set;}
        public GameObject Car {get;set;}
        public List<Material> Materials {get;set;}
        public List<GameObject> Wheels {get;set;}
        public GameObject Name {get;set;}
        public TextMeshPro NameText {get;set;}
        public List<CarPosition> Positions {get;set;}
        public int CurrentPositionIndex {get;set;}
        [HideInInspector]public Renderer ObjectRenderer {get;set;}
        [HideInInspector]public Vector3 LastPosition {get;set;}
        [HideInInspector]public Vector3 CurrentVelocity {get;set;}
    }

    public enum NewRecordType {Unknown = 0x0, Personal = 0x1, Daily = 0x2, Monthly = 0x3, World = 0x4}

    private IEnumerator WheelOfFortuneTryAgain()
    {
        var form = new WWWForm();
        form.AddField("UserId", GameSettings.Instance.PlayerId.ToString());
        form.AddField("GameId", serverGameInstance.GameGuid);
        // The hash covers the same player id and game guid sent in the fields above, so a change
        // to either field must also be made in this call.
        form.AddField("HashValue", HashCommonFunctions.ComputeHash(GameSettings.Instance.PlayerId, serverGameInstance.GameGuid));

        var wheelOfFortune = new WWW("https://www.game-server.example/xracer25d/api/WheelOfFortune", form);

        yield return wheelOfFortune;

        try {
            // A reply that is not an integer throws here and the empty catch swallows it, skipping
            // the button lines, so canTurnWheel keeps its earlier value for the check below.
            wheelOfFortuneTargetPosition = int.Parse(wheelOfFortune.text);
            canTurnWheel = true;

            wheelOfFortuneInstance.transform.Find("WheelOfFortuneImage/Button").GetComponent<Button>().enabled = true;
            EventSystem.current.SetSelectedGameObject(wheelOfFortuneInstance.transform.Find("WheelOfFortuneImage/Button").gameObject);
        } catch {
            
        }

        if (canTurnWheel == false) {
            connectionErrorWindow.SetActive(true);
            EventSystem.current.SetSelectedGameObject(connectionErrorWindow.transform.GetComponentInChildren<Button>().gameObject);
            // The handler clears all listeners before restarting the coroutine, so a second
            // failure adds exactly one new listener instead of stacking retries.
            connectionErrorWindow.GetComponentInChildren<Button>().onClick.AddListener(() => {
                connectionErrorWindow.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                connectionErrorWindow.SetActive(false);
                StartCoroutine(WheelOfFortuneTryAgain());
            });
        }
    }

    private void NavigateToBonusLevel()
    {
        StartCoroutine(StartBonusLevel());
    }

    private IEnumerator StartBonusLevel()
    {
        // Do nothing when the user tapped the button multiple times
        if (isNavigating) {
            yield break;
        }
        isNavigating = true;

        // The level index is written before the fader starts loading the Level scene.
        GameStatus.Instance.CurrentLevelIndex = 99;

        GameObject gameobject = GameObject.Find("FancySceneFader");
        gameobject.GetComponent<FancySceneFader>().LoadScene("Level");
    }

    private void CollectWin(GameObject winWindow)
    {
        Destroy(winWindow);
        Destroy(wheelOfFortuneInstanceContainer);

        StartCoroutine(ShowTryAgainButton());
    }

    public void ShareGameResult()
    {
        Steamworks.SteamScreenshots.TriggerScreenshot();
    }
}
