/*
 * Configures the Golf car: its engine, tank and grip ranges over the base class's 10 levels, plus
 * its position, consumption, weight and top speed. Nitro and methane keep the base defaults.
 */
using UnityEngine;

namespace Assets
{
    public class CarGolf : Car
	{
		public CarGolf ()
		{
			// identification
			this.Name = "Golf";
			this.DisplayName = "V7 GTI"; 
	
	        // engine
	        this.MinKWValue = 80;
            this.MaxKWValue = 130;

	        // petrol tank
            this.MinFuelValue = 40;
            this.MaxFuelValue = 70;

	        // wheel and grip
            this.MinGripValue = 0.7f;
            this.MaxGripValue = 1.1f;

	        // vehicle setup parameters 
	        this.BasePosition = new Vector3 (0, 0.58f, 0);
	        this.BaseConsumption = 0.01f;
	        this.WeightInKg = 1200;
	        this.MaxSpeedBase = 180;
	    }
    }
}
