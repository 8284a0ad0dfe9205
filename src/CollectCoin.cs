/*
 * Pickup behaviour for coins and power-ups. It spins while visible, and on first contact with the
 * player it plays its sound and applies one effect to the shared GameStatus and GameSettings
 * singletons, chosen by ObjectType. Once the collected flag is set, Update floats the object
 * upward, fades its alpha to zero and then schedules its destruction. Collect() starts the same
 * sound and fade but applies no effect, and it blocks any later trigger from applying one.
 */
using System;
using Assets;
using UnityEngine;

public class CollectCoin : MonoBehaviour
{
    /// <summary>
    /// Set once, by the trigger or Collect(). It stops the effect from being applied twice and
    /// starts the fade-out in Update.
    /// </summary>
    private bool collected;
    /// <summary>
    /// Keeps Destroy from being scheduled again on every frame of its one-second delay.
    /// </summary>
    private bool destroyed;
    public int CoinValue;

    public enum ObjectTypeEnum
    {
        Coin,
        PetrolCan,
        NitroBottle,
        Shield,
        Methane,
        Time,
        Medipack,
        Diamond,
        Magnet
    }

    public ObjectTypeEnum ObjectType;
    /// <summary>
    /// Reading renderer.material gives this renderer its own material instance, so the fade changes
    /// only this pickup.
    /// </summary>
    private Material material;
    private Renderer objectRenderer;

    public bool RotateObject = true;

    public float speed = 100;

    // Use this for initialization
    void Start()
    {
        objectRenderer = GetComponentInChildren<Renderer>();
        material = objectRenderer.material;
        objectRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }

    public Boolean IsCollected()
    {
        return collected;
    }

    // Update is called once per frame
    void Update()
    {
        if (RotateObject)
        {
            // A null renderer, such as before Start has run, still rotates. Otherwise rotation is
            // skipped while off screen.
            if (objectRenderer == null || objectRenderer.isVisible)
                transform.Rotate(Vector3.up, speed * Time.deltaTime);
        }

        if (collected && !destroyed)
        {
            transform.Translate(new Vector3(0, 25*Time.deltaTime, 0));
            var color = material.color;
            // Alpha drops by 2 per second and is clamped at 0, so full alpha 1 reaches exactly 0
            // in about half a second. That exact value lets the equality test below succeed.
            color.a = Math.Max(0, color.a - 2*Time.deltaTime);
            material.SetColor("_Color",color);
            transform.Rotate(Vector3.up, 500 * Time.deltaTime);
            if (color.a == 0)
            {
                destroyed = true;
                // The object keeps rising and spinning during the one-second delay.
                GameObject.Destroy(this.gameObject, 1.0f);
            }
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!collider.attachedRigidbody.gameObject.CompareTag("Player"))
            return;

        // A second trigger entry is ignored, so each pickup applies its effect once.
        if (collected)
            return;

        collected = true;
        // Indexed by GameStatus.Instance.CurrentStage, so the stage must be within 0..25. Later
        // stages get smaller factors.
        var stageParameterFactor = new[]
        {
            1.0f,
            0.8f,
            0.6f,
            0.5f,
            0.4f,
            0.3f,
            0.25f,
            0.22f,
            0.2f,
            0.18f,
            0.16f,
            0.14f,
            0.12f,
            0.10f,
            0.09f,
            0.08f,
            0.07f,
            0.06f,
            0.05f,
            0.04f,
            0.03f,
            0.02f,
            0.01f,
            0.005f,
            0.003f,
            0.001f
        };
        GetComponent<AudioSource>().Play();

        switch (ObjectType)
        {
            case ObjectTypeEnum.PetrolCan:
                // For example, stage 0 adds 50 fuel and stage 3 adds 50 × 0.5 = 25, capped at
                // MaxFuel.
                var fuelToAdd = 50 * stageParameterFactor[GameStatus.Instance.CurrentStage];
                if (fuelToAdd < 0)
                    fuelToAdd = 1;
                // LuckyFuel is flagged only when the tank was empty before this refill.
                if (GameStatus.Instance.CurrentFuel == 0)
                    GameStatus.Instance.LuckyFuel = true;
                GameStatus.Instance.CurrentFuel += fuelToAdd;
                if (GameStatus.Instance.CurrentFuel > GameStatus.Instance.CarParameter.MaxFuel)
                    GameStatus.Instance.CurrentFuel = GameStatus.Instance.CarParameter.MaxFuel;

                break;
            case ObjectTypeEnum.NitroBottle:
                GameStatus.Instance.CurrentNitro++;
                if (GameStatus.Instance.CurrentNitro > GameStatus.Instance.CarParameter.MaxNitro)
                    GameStatus.Instance.CurrentNitro = GameStatus.Instance.CarParameter.MaxNitro;
                GameStatus.Instance.ShowHelp = ShowHelpType.Nitro;
                break;
            case ObjectTypeEnum.Methane:
                GameStatus.Instance.CurrentMethane++;
                if (GameStatus.Instance.CurrentMethane > GameStatus.Instance.CarParameter.MaxMethane)
                    GameStatus.Instance.CurrentMethane = GameStatus.Instance.CarParameter.MaxMethane;
                GameStatus.Instance.ShowHelp = ShowHelpType.Methane;
                break;
            case ObjectTypeEnum.Shield:
                GameObject.Find("Shield").GetComponent<ParticleSystem>().Play();
                GameObject.Find("Shield").GetComponent<AudioSource>().Play();
                GameStatus.Instance.IsShieldActive = true;
                GameStatus.Instance.ShieldTimeLeftInSeconds = 30;
                GameStatus.Instance.ShowHelp = ShowHelpType.Shield;
                break;
            case ObjectTypeEnum.Magnet:
                GameObject.Find("Magnet").GetComponentInChildren<ParticleSystem>().Play();
                GameObject.Find("Magnet").GetComponent<AudioSource>().Play();
                GameStatus.Instance.IsMagnetActive = true;
                // The magnet lasts 30 seconds if upgraded and 15 otherwise.
                GameStatus.Instance.MagnetTimeLeftInSeconds = (GameSettings.Instance.MagnetUpgraded) ? 30 : 15;
                GameStatus.Instance.ShowHelp = ShowHelpType.Magnet;
                break;
            case ObjectTypeEnum.Time:
                // For example, stage 2 adds 30 × 0.6 = 18 seconds.
                GameStatus.Instance.TimeLeft += TimeSpan.FromSeconds(30*stageParameterFactor[GameStatus.Instance.CurrentStage]);
                GameStatus.Instance.TimeCollected = true;
                break;
            case ObjectTypeEnum.Medipack:
                GameStatus.Instance.IsCarDamaged = false;
                GameStatus.Instance.ShowHelp = ShowHelpType.Medipack;
                break;
            case ObjectTypeEnum.Diamond:
                GameStatus.Instance.LevelDiamonds++;
                GameSettings.Instance.MyMoney.Diamonds++;
                GameStatus.Instance.DiamondCollected = true;
                break;
            default:
                // Coin is the only enum value without its own case, so it lands here. For example,
                // CoinValue 5 with CoinFactor 1.5 gives 7.5, which Math.Round turns into 8.
                var amount = (int)Math.Round(CoinValue * GameStatus.Instance.CoinFactor);
                GameStatus.Instance.LevelMoney += amount;
                GameStatus.Instance.CoinCollected = true;
                break;
        }
    }

    /// <summary>
    /// Plays the sound and starts the fade without applying any effect. A later OnTriggerEnter then
    /// returns early.
    /// </summary>
    public void Collect()
    {
        GetComponent<AudioSource>().Play();
        collected = true;        
    }
}
