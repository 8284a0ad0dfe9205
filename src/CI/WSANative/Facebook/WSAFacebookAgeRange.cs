namespace CI.WSANative.Facebook
{
    /// <summary>
    /// Gets or sets the calling user's age. Requires the public_profile permission.
    /// </summary>
    public class WSAFacebookAgeRange
    {
        /// <summary>
        /// Gets or sets the minimum age limit.
        /// </summary>
        public int Min { get; set; }

        /// <summary>
        /// Gets or sets the maximum age limit.
        /// </summary>
        public int Max { get; set; }
    }
}
