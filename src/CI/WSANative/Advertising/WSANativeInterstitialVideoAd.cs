using System;

namespace CI.WSANative.Advertising
{
    /// <summary>
    /// A simple api to run native advertising on Windows Store.
    /// </summary>
    public static class WSANativeInterstitialVideoAd
    {
        #region Static Actions. Platform specific code should assign these.

        /// <summary>
        /// Action to run on platform specific code to request ad.
        /// </summary>
        public static Action<string, string> _Request;

        /// <summary>
        /// Action to show an ad.
        /// </summary>
        public static Action<WSAInterstitialAdType> _Show;

        /// <summary>
        /// Action to close an ad.
        /// </summary>
        public static Action<WSAInterstitialAdType> _Close;

        #endregion

        #region Public Actions

        /// <summary>
        /// Action for ad ready event. Will pass a WSAInterstitialAdType based on whether an image or a video ad was received.
        /// </summary>
        public static Action<WSAInterstitialAdType> AdReady { get; set; }

        /// <summary>
        /// Action for ad cancelled event. Will pass a WSAInterstitialAdType based on whether an image or a video ad was cancelled.
        /// </summary>
        public static Action<WSAInterstitialAdType> Cancelled { get; set; }

        /// <summary>
        /// Action for ad completed event. Will pass a WSAInterstitialAdType based on whether an image or a video ad was completed.
        /// </summary>
        public static Action<WSAInterstitialAdType> Completed { get; set; }

        /// <summary>
        /// Action for ad error event. Will pass a WSAInterstitialAdType and error string based on whether an image or a video ad raised an error.
        /// </summary>
        public static Action<WSAInterstitialAdType, string> ErrorOccurred { get; set; }

        #endregion

        #region Private properties

        /// <summary>
        /// The Microsoft app id. Used to authentiate ad requests.
        /// </summary>
        private static string _msAppId;

        /// <summary>
        /// The Microsoft ad unit id. Used to authentiate ad requests.
        /// </summary>
        private static string _msAdUnitId;

        #endregion

        #region Static methods

        /// <summary>
        /// The Microsoft app id. Used to authentiate ad requests.
        /// </summary>
        public static void Initialise(string appId, string adUnitId)
        {
            // These ids and handlers are separate from the image ad class, so each class must be
            // initialised on its own.
            _msAppId = appId;
            _msAdUnitId = adUnitId;
        }

        /// <summary>
        /// Requests both Microsoft ad types - does not guarentee an ad came back.
        /// </summary>
        public static void RequestAd()
        {
            // With no platform handler assigned, the request is dropped and no ad events follow.
            if(_Request != null)
            {
                // The handler gets the app id first and the ad unit id second.
                _Request(_msAppId, _msAdUnitId);
            }
        }

        /// <summary>
        /// Shows the requested ad - uses the WSAInterstitialAdType to determine whether it's an image or a video ad
        /// </summary>
        public static void ShowAd(WSAInterstitialAdType adType)
        {
            // Does nothing unless platform code has assigned _Show. The type tells the handler
            // which ad to show.
            if (_Show != null)
            {
                _Show(adType);
            }
        }

        /// <summary>
        /// Closes an ad - faking the click/dismiss behaviour of the ads.
        /// </summary>
        /// <param name="adType"></param>
        public static void CloseAd(WSAInterstitialAdType adType)
        {
            // Does nothing unless platform code has assigned _Close. Nothing in this class raises
            // AdReady, Cancelled, Completed or ErrorOccurred.
            if(_Close != null)
            {
                _Close(adType);
            }
        }

        #endregion       
    }
}
