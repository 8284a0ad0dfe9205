using System;

namespace CI.WSANative.Geolocation
{
    /// <summary>
    /// Provides functions to work with location data.
    /// </summary>
    public static class WSANativeGeolocation
    {
        /// <summary>
        /// Gets the user's current location if they have provided consent.
        /// </summary>
        /// <param name="desiredAccuracyInMeters">The desired level of accuracy, in meters. If the Geolocator cannot provide a position within the given accuracy, it will provide the best accuracy it is capable of.</param>
        /// <param name="response">Result of the request.</param>
        public static void GetUsersLocation(int desiredAccuracyInMeters, Action<WSAGetLocationResponse> response)
        {
        }
    }
}
