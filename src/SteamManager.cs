using Steamworks;

/// <summary>
/// Whether the Steam client answered when the game started.
/// </summary>
public static class SteamManager
{
    public static bool Initialized
    {
        get { return SteamUser.GetSteamID().m_SteamID != 0; }
    }
}
