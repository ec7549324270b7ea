// Stand-in for the Steam client (a host program) as its API binding shows it: only what the
// launcher's SteamWorkshop calls. It needs no running client, so Init succeeds once an app id is set.
using System;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>
        /// Like the real client, the app id comes from the SteamAppId environment variable.
        /// </summary>
        public static bool Init()
        {
            return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SteamAppId"));
        }
    }

    public static class SteamUser
    {
        /// <summary>
        /// The stand-in is always logged in as the first individual account.
        /// </summary>
        public static ulong GetSteamID()
        {
            return 76561197960265729UL;
        }
    }
}
