namespace CI.WSANative.Facebook
{
    /// <summary>
    /// Represents a CI.WSANative.Facebook.WSAFacebookResponse return object for a login request.
    /// </summary>
    public class WSAFacebookLoginResult
    {
        /// <summary>
        /// Indicates whether login was successful.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// An Access Token assigned to the user upon login. If login failed the access token will be null.
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// Error message for the failed login request.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
