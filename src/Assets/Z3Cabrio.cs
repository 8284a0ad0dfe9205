/*
 * Defines the Z3 Cabrio. Its constructor sets the Car base's name and display name, the lower and
 * upper kW, fuel and grip values, and base position, consumption, weight and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class Z3Cabrio : Car
    {
        public Z3Cabrio()
        {
            // identification
            this.Name = "Z3Cabrio";
            this.DisplayName = "Z3 Cabrio";

            // engine
            this.MinKWValue = 160;
            this.MaxKWValue = 230;

            // petrol tank
            this.MinFuelValue = 50;
            this.MaxFuelValue = 85;

            // wheel and grip
            this.MinGripValue = 0.85f;
            this.MaxGripValue = 1.25f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.5f, 0);
            this.BaseConsumption = 0.013f;
            this.WeightInKg = 1200;
            this.MaxSpeedBase = 220;
        }
    }
}
