/*
 * Serializable record with two string fields and one int field.
 */
using System;
using UnityEngine;

namespace Assets
{ 
    [Serializable]
    public class PricesInfo
    {
        public string C;
        public int P;
        public string W;
    }
}
