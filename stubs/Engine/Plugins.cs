// Stand-ins for outside packages that no registry serves: Steamworks (user id, name and UI language from the
// settings STEAM_ID, STEAM_NAME and STEAM_LANGUAGE, with defaults; achievements are kept), SmartLocalization
// (the language files are not here: GetTextValue returns the key itself) and OneSignal's types.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    internal static class SteamSettings
    {
        internal static string Get(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(ulong.Parse(SteamSettings.Get("STEAM_ID", "76561190000000001"))); }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return SteamSettings.Get("STEAM_NAME", "Player"); }
    }

    public static class SteamUtils
    {
        public static string GetSteamUILanguage() { return SteamSettings.Get("STEAM_LANGUAGE", "english"); }
    }

    public static class SteamUserStats
    {
        /// <summary>The achievements set so far, stored or not.</summary>
        public static readonly HashSet<string> Achievements = new HashSet<string>();

        /// <summary>
        /// Always returns true, even for a name that is already set or not defined; Steamworks
        /// returns false when the achievement is unknown to the app or the stats have not been
        /// received.
        /// </summary>
        public static bool SetAchievement(string name) { return Achievements.Add(name) || true; }

        public static bool StoreStats() { return true; }
    }

    public static class SteamScreenshots
    {
        public static int TriggeredCount { get; private set; }

        /// <summary>
        /// Only counts the calls; unlike Steamworks, no screenshot is taken and nothing is written
        /// to the user's library.
        /// </summary>
        public static void TriggerScreenshot() { TriggeredCount++; }
    }
}

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static readonly LanguageManager instance = new LanguageManager();

        public static LanguageManager Instance { get { return instance; } }

        public string CurrentLanguage { get; private set; } = "en";

        public event Action<LanguageManager> OnChangeLanguage;

        public string GetTextValue(string key) { return key; }

        public void ChangeLanguage(string languageCode)
        {
            CurrentLanguage = languageCode;
            OnChangeLanguage?.Invoke(this);
        }
    }
}

namespace SmartLocalization.Editor
{
    public class LocalizedText : UnityEngine.MonoBehaviour
    {
        public string localizedKey = "INSERT_KEY_HERE";
    }
}

public class OSSubscriptionState
{
    public string userId;
}

public class OSSubscriptionStateChanges
{
    public OSSubscriptionState to;
    public OSSubscriptionState from;
}
