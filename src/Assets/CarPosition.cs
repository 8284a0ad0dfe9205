/*
 * Serializable record of a car's position and rotation at a time in milliseconds.
 */
using System;
using UnityEngine;

namespace Assets
{
    [Serializable]
    public class CarPosition
    {
        public int TimeInMS { get; set; }
        public Vector3 Position { get; set; }
        public float Rotation { get; set; }


    }
}
