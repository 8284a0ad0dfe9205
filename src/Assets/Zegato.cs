/*
 * Defines the Zegato GT. Its constructor sets the Car base's name and display name, the minimum
 * and maximum engine kW, fuel and grip, and base position, consumption, weight and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class Zegato : Car
    {
        public Zegato()
        {
            // identification
            this.Name = "Zegato";
            this.DisplayName = "Zegato GT";

            // engine
            this.MinKWValue = 120;
            this.MaxKWValue = 180;

            // petrol tank
            this.MinFuelValue = 45;
            this.MaxFuelValue = 80;

            // wheel and grip
            this.MinGripValue = 0.75f;
            this.MaxGripValue = 1.15f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.55f, 0);
            this.BaseConsumption = 0.012f;
            this.WeightInKg = 1300;
            this.MaxSpeedBase = 200;
        }
    }
}
