// Stand-in for Steamworks.NET (Valve's Steam sign-in and store service, not on this machine): reports that Steam is not running.
using UnityEngine;

public static class SteamManager
{
    public static bool Initialized { get { return false; } }
}

namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    // Registers nothing: without Steam no callback ever arrives.
    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>();
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlay(string pchDialog)
        {
            Debug.LogWarning("Steam is not running: overlay \"" + pchDialog + "\" not shown");
        }
    }
}
