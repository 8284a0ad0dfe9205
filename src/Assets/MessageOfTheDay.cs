/*
 * Serializable holder for a single message string.
 */
using System;
using UnityEngine;

namespace Assets
{
    [Serializable]
    public class MessageOfTheDay
    {
        public string Message;
    }
}
