/*
 * Defines the Boxer Turbo. Its constructor sets the Car base's name and display name, the minimum
 * and maximum engine kW, fuel and grip, and base position, consumption, weight and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class Porsche : Car
    {
        public Porsche()
        {
            // identification
            this.Name = "Porsche";
            this.DisplayName = "Boxer Turbo";

            // engine
            this.MinKWValue = 220;
            this.MaxKWValue = 300;

            // petrol tank
            this.MinFuelValue = 60;
            this.MaxFuelValue = 95;

            // wheel and grip
            this.MinGripValue = 0.9f;
            this.MaxGripValue = 1.3f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.5f, 0);
            this.BaseConsumption = 0.015f;
            this.WeightInKg = 1400;
            this.MaxSpeedBase = 250;
        }
    }
}
