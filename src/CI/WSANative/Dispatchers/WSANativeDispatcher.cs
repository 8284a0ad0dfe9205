using System;
using CI.WSANative.Dispatchers.Core;

namespace CI.WSANative.Dispatchers
{
    /// <summary>
    /// Represents a queue for inter-thread operations on Unity.
    /// </summary>
    public static class WSANativeDispatcher
    {
        private static WSADispatcher _dispatcher;

        /// <summary>
        /// Initialise the WSANativeDispatcher. Must be called on the Unity main thread and before interacting with the queue.
        /// </summary>
        public static void Initialise()
        {
            // Creates the host object only once. A destroyed dispatcher compares equal to null
            // under Unity's equality, so a later call creates a new one.
            if (WSANativeDispatcher._dispatcher == null)
            {
                WSANativeDispatcher._dispatcher = new UnityEngine.GameObject("WSANativeDispatcher").AddComponent<WSADispatcher>();
            }
        }

        /// <summary>
        /// Run an action in the WSADispatcher queue on Unity.
        /// </summary>
        /// <param name="action">An action to run on the Unity thread.</param>
        public static void Invoke(Action action)
        {
            // Actions passed in before Initialise are dropped without error.
            if (WSANativeDispatcher._dispatcher != null)
            {
                WSANativeDispatcher._dispatcher.Enqueue(action);
            }
        }
    }
}
