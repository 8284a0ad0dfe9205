/*
 * Defines the Hyper W16. Its constructor sets the Car base's name and display name, the minimum
 * and maximum engine kW, fuel and grip, and its base position, consumption, weight and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class Bugatti : Car
    {
        public Bugatti()
        {
            // identification
            this.Name = "Bugatti";
            this.DisplayName = "Hyper W16";

            // engine
            this.MinKWValue = 300;
            this.MaxKWValue = 420;

            // petrol tank
            this.MinFuelValue = 70;
            this.MaxFuelValue = 110;

            // wheel and grip
            this.MinGripValue = 0.95f;
            this.MaxGripValue = 1.35f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.5f, 0);
            this.BaseConsumption = 0.018f;
            this.WeightInKg = 1900;
            this.MaxSpeedBase = 290;
        }
    }
}
