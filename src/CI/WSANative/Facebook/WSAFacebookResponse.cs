using CI.WSANative.Facebook.Core;

namespace CI.WSANative.Facebook
{
    /// <summary>
    /// Represents an API operation response.
    /// </summary>
    public class WSAFacebookResponse<T>
    {
        /// <summary>
        /// Indicates wheterh the request was a success or failure.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The requested Facebook data.
        /// </summary>
        public T Data { get; set; }

        /// <summary>
        /// If the request was a failure, then WSAFacebookError will be populated with more details on the failure.
        /// </summary>
        public WSAFacebookError Error { get; set; }
    }
}
