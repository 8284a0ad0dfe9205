/*
 * Defines the Caribbean Thunder. Its constructor sets the Car base's name and display name, the
 * minimum and maximum engine kW, fuel and grip, and base position, consumption, weight and top
 * speed.
 */
using UnityEngine;

namespace Assets
{
    public class CaribbeanThunder : Car
    {
        public CaribbeanThunder()
        {
            // identification
            this.Name = "CaribbeanThunder";
            this.DisplayName = "Caribbean Thunder";

            // engine
            this.MinKWValue = 320;
            this.MaxKWValue = 450;

            // petrol tank
            this.MinFuelValue = 75;
            this.MaxFuelValue = 120;

            // wheel and grip
            this.MinGripValue = 1;
            this.MaxGripValue = 1.4f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.6f, 0);
            this.BaseConsumption = 0.019f;
            this.WeightInKg = 1800;
            this.MaxSpeedBase = 300;
        }
    }
}
