/*
 * Describes a buyable car whose stats are tuned through upgrade levels, and holds the shared list
 * of car types. Each upgradable stat (KW, fuel, grip, nitro, methane) has a Min value, a Max
 * value, a count of levels and a current level. The derived properties interpolate linearly
 * between Min and Max, both for the current level and for the level above it. The price arrays
 * hold one cost per level, and the UpdatePrice properties return the next level's entry, or null
 * at the top. The base constructor sets defaults, and subclass constructors then add their own
 * ranges.
 */
using UnityEngine;
using System.Linq;

namespace Assets
{
    public abstract class Car
    {
        #region Properties

        public bool IsHidden { get; set; }

        /// <summary>
        /// <code>true</code> if is locked car.
        /// </summary>
        public bool IsLocked { get; set; }

        public string Name { get; protected set; }
        public string DisplayName { get; protected set; }

        /// <summary>
        /// For each stat, UpdateCount is the number of levels, so the current level runs from 0 to
        /// UpdateCount - 1. The count must be above 1, or the step between levels divides by zero.
        /// </summary>
        public float MinKWValue { get; protected set; }
        public float MaxKWValue { get; protected set; }
        public int KWUpdateCount { get; protected set; }

        public float MinFuelValue { get; protected set; }
        public float MaxFuelValue { get; protected set; }
        public int FuelUpdateCount { get; protected set; }

        public float MinGripValue { get; protected set; }
        public float MaxGripValue { get; protected set; }
        public int GripUpdateCount { get; protected set; }

        public float MinNitroValue { get; protected set; }
        public float MaxNitroValue { get; protected set; }
        public int NitroUpdateCount { get; protected set; }

        public float MinMethaneValue { get; protected set; }
        public float MaxMethaneValue { get; protected set; }
        public int MethaneUpdateCount { get; protected set; }

        public float TurnForceBase { get; set; }
        /// <summary>
        /// Scales the base force by weight relative to 1200 kg and truncates to int. With the
        /// default 8000, a 1200 kg car gets 8000 and an 1800 kg car gets 12000.
        /// </summary>
        public int TurnForce { get { return (int)(this.TurnForceBase / 1200 * this.WeightInKg); } }

        /// <summary>
        /// Each level adds (Max - Min) / (Count - 1). For the Golf engine, 80 + 50 / 9 × level
        /// gives 80 at level 0, about 96.7 at level 3 and 130 at level 9.
        /// </summary>
        public float MaxFuel { get { return this.MinFuelValue + (this.MaxFuelValue - this.MinFuelValue) / (this.FuelUpdateCount - 1) * this.CurrentFuelLevel; } }
        public float MaxNitro { get { return this.MinNitroValue + (this.MaxNitroValue - this.MinNitroValue) / (this.NitroUpdateCount - 1) * this.CurrentNitroLevel; } }
        public float Grip { get { return this.MinGripValue + (this.MaxGripValue - this.MinGripValue) / (this.GripUpdateCount - 1) * this.CurrentGripLevel; } }
        public float KW { get { return this.MinKWValue + (this.MaxKWValue - this.MinKWValue) / (this.KWUpdateCount - 1) * this.CurrentKWLevel; } }
        public float MaxMethane { get { return this.MinMethaneValue + (this.MaxMethaneValue - this.MinMethaneValue) / (this.MethaneUpdateCount - 1) * this.CurrentMethaneLevel; } }
        /// <summary>
        /// Uses the same formula one level higher, giving the value an upgrade would reach. Nothing
        /// limits it to Max: at level 9 the Golf engine's UpdateKW is about 135.6.
        /// </summary>
        public float UpdateMaxFuel { get { return this.MinFuelValue + (this.MaxFuelValue - this.MinFuelValue) / (this.FuelUpdateCount - 1) * (this.CurrentFuelLevel + 1); } }
        public float UpdateMaxNitro { get { return this.MinNitroValue + (this.MaxNitroValue - this.MinNitroValue) / (this.NitroUpdateCount - 1) * (this.CurrentNitroLevel + 1); } }
        public float UpdateGrip { get { return this.MinGripValue + (this.MaxGripValue - this.MinGripValue) / (this.GripUpdateCount - 1) * (this.CurrentGripLevel + 1); } }
        public float UpdateKW { get { return this.MinKWValue + (this.MaxKWValue - this.MinKWValue) / (this.KWUpdateCount - 1) * (this.CurrentKWLevel + 1); } }
        public float UpdateMaxMethane { get { return this.MinMethaneValue + (this.MaxMethaneValue - this.MinMethaneValue) / (this.MethaneUpdateCount - 1) * (this.CurrentMethaneLevel + 1); } }

        public Money Price { get; internal set; }
        /// <summary>
        /// Each array holds one cost per level, indexed by level. PriceWheel belongs to the grip
        /// stat.
        /// </summary>
        public Money[] PriceKW { get; internal set; }
        public Money[] PriceFuel { get; internal set; }
        public Money[] PriceWheel { get; internal set; }
        public Money[] PriceMethane { get; internal set; }
        public Money[] PriceNitro { get; internal set; }

        public float BaseConsumption { get; protected set; }

        /// <summary>
        /// Weight in kilogram.
        /// </summary>
        public float WeightInKg { get; protected set; }

        public int MaxSpeedBase { get; protected set; }
        public int MaxReverseSpeed { get; protected set; }
        /// <summary>
        /// Each KW level adds 1% of the base top speed, and the result is truncated. A base of 180
        /// at level 9 gives 180 + 1.8 × 9 = 196.2, so 196. This uses the engine level, not the KW
        /// value.
        /// </summary>
        public int MaxSpeed { get { return (int)(this.MaxSpeedBase + (this.MaxSpeedBase / 100f) * this.CurrentKWLevel); } }

        public int CurrentGripLevel { get; set; }
        public int CurrentKWLevel { get; set; }
        public int CurrentFuelLevel { get; set; }
        public int CurrentMethaneLevel { get; set; }
        public int CurrentNitroLevel { get; set; }

        public Money UpdatePriceKW
        {
            get
            {
                // Returns the next level's price, or null once the level is at or past the last
                // index. With 10-entry arrays, level 8 reads index 9 and level 9 returns null. A
                // slot that was never filled also comes back as null.
                if (this.CurrentKWLevel >= this.PriceKW.Length - 1)
                    return null;
                else
                    return this.PriceKW[this.CurrentKWLevel + 1];
            }
        }

        public Money UpdatePriceGrip
        {
            get
            {
                // Grip prices come from PriceWheel, with the same null rule.
                if (this.CurrentGripLevel >= this.PriceWheel.Length - 1)
                    return null;
                else
                    return this.PriceWheel[this.CurrentGripLevel + 1];
            }
        }

        public Money UpdatePriceFuel
        {
            get
            {
                if (this.CurrentFuelLevel >= this.PriceFuel.Length - 1)
                    return null;
                else
                    return this.PriceFuel[this.CurrentFuelLevel + 1];
            }
        }

        public Money UpdatePriceNitro
        {
            get
            {
                if (this.CurrentNitroLevel >= this.PriceNitro.Length - 1)
                    return null;
                else
                    return this.PriceNitro[this.CurrentNitroLevel + 1];
            }
        }

        public Money UpdatePriceMethane
        {
            get
            {
                if (this.CurrentMethaneLevel >= this.PriceMethane.Length - 1)
                    return null;
                else
                    return this.PriceMethane[this.CurrentMethaneLevel + 1];
            }
        }

        public Vector3 BasePosition { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// Recolors every mesh renderer under carObject whose object is tagged "ChangeColor". The
        /// color argument is used as the hue of an HSL color with full saturation, half lightness
        /// and full alpha.
        /// </summary>
        public static void ChangeCarColor(GameObject carObject, float color)
        {
            // Nothing changes while the shared game status flag is off.
            if (!GameStatus.Instance.CarColorChanged)
                return;

            var meshes = carObject.GetComponentsInChildren<MeshRenderer>().Where(x => x.gameObject.tag == "ChangeColor");
            var colorRgb = Utilities.HslToRgba(new Vector4(color, 1, 0.5f, 1));

            foreach (var mesh in meshes)
            {
                // Reading materials gives this renderer its own material instances, so other
                // objects that share the material keep their color.
                foreach (var m in mesh.materials)
                {
                    m.color = colorRgb;
                }
            }
        }

        /// <summary>
        /// Holds one shared instance per car type, 14 in all. Levels and lock state set on these
        /// objects are seen by every reader of the array.
        /// </summary>
        public static Car[] AvailableCars = { 
            new CarGolf (),
            new CarMuscleCar (),
            new Zegato (),				
            new CarSportsCar (),			
            new FireGTO (),
            new Z3Cabrio (),
            new CarPolice (),
            new Offroad (),
            new HotRod (),
            new Porsche (),
            new BigSportsCar (),
            new Bugatti (),
            new Lagoon (),
            new CaribbeanThunder (),
        };

        #endregion

        /// <summary>
        ///  Initializes a new instance of the <see cref = "T:Car"/> class.
        /// </summary>
        public Car()
        {
            // Every car starts locked. All five price arrays get 10 slots to match the default 10
            // levels, and their entries stay null until assigned.
            this.IsLocked = true;

            this.PriceKW = new Money[10];
            this.PriceFuel = new Money[10];
            this.PriceWheel = new Money[10];
            this.PriceMethane = new Money[10];
            this.PriceNitro = new Money[10];

            // Nitro and methane default to 1 through 10 over 10 levels, which is a step of exactly
            // 1 per level.
            this.MinNitroValue = 1;
            this.MaxNitroValue = 10;
            this.NitroUpdateCount = 10;

            this.MinMethaneValue = 1;
            this.MaxMethaneValue = 10;
            this.MethaneUpdateCount = 10;

            // KW, fuel and grip get only their level counts here. Their Min and Max stay 0 until
            // the subclass constructor body sets them, which runs after this one.
            this.KWUpdateCount = 10;
            this.FuelUpdateCount = 10;
            this.GripUpdateCount = 10;

            this.MaxReverseSpeed = 50;

            // Base turn force, which TurnForce then scales by weight.
            this.TurnForceBase = 8000;
        }
    }
}
