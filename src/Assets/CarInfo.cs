/*
 * Serializable record of one owned car: its index, six upgrade levels, a status code and a colour
 * stored as a long.
 */
using System;
using UnityEngine;

namespace Assets
{
    [Serializable]
    public class CarInfo
    {
        public int UsersCarId;
        public int CarIndex;

        public int KWLevel;
        public int FuelLevel;
        public int WheelLevel;
        public int NitroLevel;
        public int MethaneLevel;
        public int HandlingLevel;

        public int Status;
        public long Color;
    }
}
