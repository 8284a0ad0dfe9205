// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: a login answers with the user id and name
// that the settings FACEBOOK_USER_ID and FACEBOOK_USER_NAME name, else as cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public class AccessToken
    {
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    public interface IPayResult : IResult { }

    internal class Result : ILoginResult, IGraphResult, IPayResult
    {
        public string Error { get; internal set; }
        public bool Cancelled { get; internal set; }
        public string RawResult { get; internal set; } = string.Empty;
        public IDictionary<string, object> ResultDictionary { get; internal set; } = new Dictionary<string, object>();
        public AccessToken AccessToken { get; internal set; }
    }

    public static class FB
    {
        private static string UserId { get { return Environment.GetEnvironmentVariable("FACEBOOK_USER_ID"); } }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Permissions are ignored and no sign-in dialog shows in this stub, whereas the SDK asks
        /// the user to sign in and grant them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new Result();
            if (string.IsNullOrEmpty(UserId))
                result.Cancelled = true;
            else
            {
                IsLoggedIn = true;
                result.AccessToken = new AccessToken { UserId = UserId, TokenString = "token-" + UserId };
            }
            callback?.Invoke(result);
        }

        /// <summary>
        /// The query, method and form data are ignored in this stub: a signed-in call always
        /// answers id and name, whereas the Graph API answers what the query asks for.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new Result();
            if (!IsLoggedIn)
                result.Error = "Not logged in";
            else
            {
                result.ResultDictionary["id"] = UserId;
                result.ResultDictionary["name"] = Environment.GetEnvironmentVariable("FACEBOOK_USER_NAME") ?? string.Empty;
            }
            callback?.Invoke(result);
        }

        public static class Canvas
        {
            /// <summary>
            /// Every payment is declined here at once, with no dialog, unlike the SDK, which shows
            /// the payment flow.
            /// </summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                callback?.Invoke(new Result { Cancelled = true, Error = "Payment declined" });
            }
        }
    }
}

namespace Facebook.Unity.Example
{
    /// <summary>The SDK example's menu: a window of labels, text fields and buttons.</summary>
    public abstract class MenuBase : MonoBehaviour
    {
        protected string LastResponse { get; set; } = string.Empty;

        protected abstract void GetGui();

        protected void LabelAndTextField(string label, ref string text) { }

        protected bool Button(string label) { return false; }

        protected void HandleResult(IResult result)
        {
            LastResponse = result == null ? "Null Response" : result.Error ?? (result.Cancelled ? "Cancelled Response" : "Success Response");
            Debug.Log(LastResponse);
        }

        protected void OnGUI() { GetGui(); }
    }
}
