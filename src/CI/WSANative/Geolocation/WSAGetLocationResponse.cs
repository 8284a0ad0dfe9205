namespace CI.WSANative.Geolocation
{
    /// <summary>
    /// Represent moe detail status data for GetLocation operation
    /// </summary>
    public class WSAGetLocationResponse
    {
        /// <summary>
        /// Indicates if the location request operation was a success.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Equals to WSAGeolocationAccessStatus.Allowed if the location was successfully retrieved.
        /// Otherwise WSAGeolocationAccessStatus.Denied or WSAGeolocationAccessStatus.Unspecified.
        /// </summary>
        public WSAGeolocationAccessStatus AccessStatus { get; set; }

        /// <summary>
        /// Represents location data if request operation was a success.
        /// </summary>
        public WSAGeoPosition GeoPosition { get; set; }
    }
}
