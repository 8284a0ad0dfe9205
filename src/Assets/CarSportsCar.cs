/*
 * Defines the Sports Coupe, whose Name is "SportsCar" rather than the class name. Its constructor
 * sets the Car base's kW, fuel and grip bounds, base position, consumption, weight and top speed.
 */
using UnityEngine;

namespace Assets
{
    public class CarSportsCar : Car
    {
        public CarSportsCar()
        {
            // identification
            this.Name = "SportsCar";
            this.DisplayName = "Sports Coupe";

            // engine
            this.MinKWValue = 140;
            this.MaxKWValue = 200;

            // petrol tank
            this.MinFuelValue = 50;
            this.MaxFuelValue = 80;

            // wheel and grip
            this.MinGripValue = 0.8f;
            this.MaxGripValue = 1.2f;

            // vehicle setup parameters
            this.BasePosition = new Vector3(0, 0.5f, 0);
            this.BaseConsumption = 0.013f;
            this.WeightInKg = 1250;
            this.MaxSpeedBase = 210;
        }
    }
}
