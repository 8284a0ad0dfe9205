/*
 * Defines the Muscle V8, whose Name is "MuscleCar" rather than the class name. Its constructor
 * fills the Car base's kW, fuel and grip bounds, base position, consumption, weight and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class CarMuscleCar : Car
    {
        public CarMuscleCar()
        {
            // identification
            this.Name = "MuscleCar";
            this.DisplayName = "Muscle V8";

            // engine
            this.MinKWValue = 110;
            this.MaxKWValue = 170;

            // petrol tank
            this.MinFuelValue = 45;
            this.MaxFuelValue = 75;

            // wheel and grip
            this.MinGripValue = 0.7f;
            this.MaxGripValue = 1.1f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.6f, 0);
            this.BaseConsumption = 0.012f;
            this.WeightInKg = 1500;
            this.MaxSpeedBase = 190;
        }
    }
}
