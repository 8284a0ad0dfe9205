/*
 * Defines the Grand Tourer. Its constructor sets the Car base's fixed name and display name, the
 * lower and upper bounds for engine kW, fuel and grip, and the base position, consumption, weight
 * and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class BigSportsCar : Car
    {
        public BigSportsCar()
        {
            // identification
            this.Name = "BigSportsCar";
            this.DisplayName = "Grand Tourer";

            // engine
            this.MinKWValue = 250;
            this.MaxKWValue = 340;

            // petrol tank
            this.MinFuelValue = 65;
            this.MaxFuelValue = 100;

            // wheel and grip
            this.MinGripValue = 0.9f;
            this.MaxGripValue = 1.3f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.55f, 0);
            this.BaseConsumption = 0.017f;
            this.WeightInKg = 1700;
            this.MaxSpeedBase = 260;
        }
    }
}
