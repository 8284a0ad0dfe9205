namespace CI.WSANative.Facebook
{
    /// <summary>
    /// Gets or sets the URL for the user's default profile picture.
    /// </summary>
    public class WSAFacebookPicture
    {
        /// <summary>        
        /// Gets or sets the actual URL for User Picture.
        /// </summary>
        public WSAFacebookPictureData Data { get; set; }
    }

    /// <summary>
    /// User Picture data.
    /// </summary>
    public class WSAFacebookPictureData
    {
        /// <summary>
        /// Gets the URL for the user's default profile picture.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// A value of true indicates that the user has no picture and this image is a default place holder.
        /// </summary>
        public bool IsSilhouette { get; set; }
    }
}
