/*
 * Defines the Lagoon Roadster. Its constructor sets the Car base's name and display name, the
 * lower and upper kW, fuel and grip values, and base position, consumption, weight and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class Lagoon : Car
    {
        public Lagoon()
        {
            // identification
            this.Name = "Lagoon";
            this.DisplayName = "Lagoon Roadster";

            // engine
            this.MinKWValue = 260;
            this.MaxKWValue = 360;

            // petrol tank
            this.MinFuelValue = 65;
            this.MaxFuelValue = 100;

            // wheel and grip
            this.MinGripValue = 0.95f;
            this.MaxGripValue = 1.35f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.5f, 0);
            this.BaseConsumption = 0.016f;
            this.WeightInKg = 1350;
            this.MaxSpeedBase = 270;
        }
    }
}
