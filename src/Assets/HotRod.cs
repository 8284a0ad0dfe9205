/*
 * Defines the Hot Rod. Its constructor sets the Car base's name and display name, the minimum and
 * maximum engine kW, fuel and grip, and base position, consumption, weight and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class HotRod : Car
    {
        public HotRod()
        {
            // identification
            this.Name = "HotRod";
            this.DisplayName = "Hot Rod";

            // engine
            this.MinKWValue = 200;
            this.MaxKWValue = 280;

            // petrol tank
            this.MinFuelValue = 50;
            this.MaxFuelValue = 90;

            // wheel and grip
            this.MinGripValue = 0.8f;
            this.MaxGripValue = 1.2f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.55f, 0);
            this.BaseConsumption = 0.016f;
            this.WeightInKg = 1100;
            this.MaxSpeedBase = 230;
        }
    }
}
