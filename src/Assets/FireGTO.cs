/*
 * Defines the Fire GTO. Its constructor sets the Car base's name and display name, its lower and
 * upper kW, fuel and grip values, and base position, consumption, weight and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class FireGTO : Car
    {
        public FireGTO()
        {
            // identification
            this.Name = "FireGTO";
            this.DisplayName = "Fire GTO";

            // engine
            this.MinKWValue = 150;
            this.MaxKWValue = 220;

            // petrol tank
            this.MinFuelValue = 50;
            this.MaxFuelValue = 85;

            // wheel and grip
            this.MinGripValue = 0.8f;
            this.MaxGripValue = 1.2f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.55f, 0);
            this.BaseConsumption = 0.014f;
            this.WeightInKg = 1400;
            this.MaxSpeedBase = 215;
        }
    }
}
