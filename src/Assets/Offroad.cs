/*
 * Defines the Offroad 4x4. Its constructor sets the Car base's name, display name and kW, fuel and
 * grip bounds, and a base position higher than the other cars', plus consumption, weight and top
 * speed.
 */
using UnityEngine;

namespace Assets
{
    public class Offroad : Car
    {
        public Offroad()
        {
            // identification
            this.Name = "Offroad";
            this.DisplayName = "Offroad 4x4";

            // engine
            this.MinKWValue = 170;
            this.MaxKWValue = 240;

            // petrol tank
            this.MinFuelValue = 70;
            this.MaxFuelValue = 110;

            // wheel and grip
            this.MinGripValue = 1;
            this.MaxGripValue = 1.4f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.9f, 0);
            this.BaseConsumption = 0.016f;
            this.WeightInKg = 2000;
            this.MaxSpeedBase = 170;
        }
    }
}
