namespace CI.WSANative.Facebook.Core
{
    /// <summary>
    /// Represents a CI.WSANative.Facebook.WSAFacebookResponse return object for a request.
    /// </summary>
    public class WSAFacebookDataResponse
    {
        /// <summary>
        /// The requested Facebook data.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Used for paging through Facebook data.
        /// </summary>
        public object Paging { get; set; }
    }
}
