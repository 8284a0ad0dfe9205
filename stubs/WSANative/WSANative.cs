// Stand-in for the missing pieces of the WSANative plug-in (Windows Store platform code) beside src/CI: banner
// ads (an ad service: no ad is ever shown), the Facebook bridge (a sign-in service: no user is ever signed in),
// the dispatcher that runs queued actions on the main thread, and the types src/CI names. Compiled into the game.
using System;
using System.Collections.Generic;
using CI.WSANative.Facebook.Core;

namespace CI.WSANative.Advertising
{
    public enum WSAInterstitialAdType { Microsoft, AdDuplex }

    public enum WSABannerAdType { Microsoft, AdDuplex }

    public static class WSANativeBannerAd
    {
        /// <summary>With no ad service there is nothing to show or hide.</summary>
        public static void SetAdVisibility(WSABannerAdType adType, bool visible) { }
    }
}

namespace CI.WSANative.Facebook.Core
{
    public class WSAFacebookError
    {
        public string Message { get; set; }
    }
}

namespace CI.WSANative.Facebook
{
    public static class WSANativeFacebook
    {
        public static void GetUserDetails(Action<WSAFacebookResponse<FacebookUser>> response)
        {
            response(new WSAFacebookResponse<FacebookUser> { Success = false, Error = new WSAFacebookError { Message = "Not signed in" } });
        }
    }
}

namespace CI.WSANative.Geolocation
{
    public enum WSAGeolocationAccessStatus { Unspecified, Allowed, Denied }
}

namespace CI.WSANative.Dispatchers.Core
{
    public class WSADispatcher : UnityEngine.MonoBehaviour
    {
        private readonly Queue<Action> actions = new Queue<Action>();

        public void Enqueue(Action action)
        {
            lock (actions)
                actions.Enqueue(action);
        }

        void Update()
        {
            while (true)
            {
                Action next;
                lock (actions)
                {
                    if (actions.Count == 0)
                        return;
                    next = actions.Dequeue();
                }
                next();
            }
        }
    }
}
