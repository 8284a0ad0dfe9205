using System;

namespace CI.WSANative.Facebook
{   
    /// <summary>
    /// Return type for WSARequestAPIOperation for /v2.x/me
    /// </summary>
    [Serializable]
    public class FacebookUser
    {        
        /// <summary>
        /// <para>
        /// Gets or sets the non-temporary identifier for the calling user, as string.
        /// </para>
        /// <para>
        /// Use this to identify individual users in your app. If people log in with different accounts, their id 
        /// values will differ. However, a person will have the same id value for your app across different logins. 
        /// Use this id to know whether a person has used your app before.
        /// </para>
        /// </summary>
        public string id;

        /// <summary>
        /// <para>
        /// Gets or sets the user's locale, which specifies the language the user has chosen to use on the Facebook 
        /// website, as string.
        /// </para>
        /// <para>
        /// This may be useful if your app has multiple client-side locales available.
        /// </para>
        /// </summary>
        public string locale;

        /// <summary>
        /// <para>
        /// Gets or sets the calling user's name.
        /// </para>
        /// </summary>
        public string name;
    }
}
