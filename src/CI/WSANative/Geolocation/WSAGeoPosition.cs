namespace CI.WSANative.Geolocation
{
    /// <summary>
    /// Represents a geographic position data that is consist of latitude and longitude.
    /// </summary>
    public class WSAGeoPosition
    {
        /// <summary>
        /// Gets or sets the geographic latitude.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets geographic longitude.
        /// </summary>
        public double Longitude { get; set; }
    }
}
