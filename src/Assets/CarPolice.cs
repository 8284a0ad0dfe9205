/*
 * Defines the Police Interceptor, whose Name is "Police" rather than the class name. Its
 * constructor sets the Car base's kW, fuel and grip bounds, base position, consumption, weight and
 * top speed.
 */
using UnityEngine;

namespace Assets
{
    public class CarPolice : Car
    {
        public CarPolice()
        {
            // identification
            this.Name = "Police";
            this.DisplayName = "Police Interceptor";

            // engine
            this.MinKWValue = 180;
            this.MaxKWValue = 250;

            // petrol tank
            this.MinFuelValue = 60;
            this.MaxFuelValue = 90;

            // wheel and grip
            this.MinGripValue = 0.85f;
            this.MaxGripValue = 1.25f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.6f, 0);
            this.BaseConsumption = 0.015f;
            this.WeightInKg = 1600;
            this.MaxSpeedBase = 225;
        }
    }
}
