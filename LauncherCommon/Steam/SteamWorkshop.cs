using System;
using System.Threading.Tasks;
using Steamworks;

namespace LauncherCommon.Steam
{
    /// <summary>
    /// The workshop items of the game, through the Steam client's API.
    /// </summary>
    public static class SteamWorkshop
    {
        private const int ProgressInterval = 500;

        /// <summary>
        /// The logged in user, once Init has succeeded
        /// </summary>
        public static ulong? SteamId { get; private set; }

        /// <summary>
        /// False when the Steam client can't be reached for the game.
        /// </summary>
        public static bool Init(uint appId)
        {
            Environment.SetEnvironmentVariable("SteamAppId", appId.ToString());
            if (!SteamAPI.Init())
                return false;
            SteamId = SteamUser.GetSteamID();
            return true;
        }

        public static bool IsInstalled(ulong id)
        {
            return (SteamUGC.GetItemState(id) & EItemState.Installed) != 0;
        }

        public static bool IsSubscribed(ulong id)
        {
            return (SteamUGC.GetItemState(id) & EItemState.Subscribed) != 0;
        }

        public static string GetModPath(ulong id)
        {
            string folder;
            if (!SteamUGC.GetItemInstallInfo(id, out folder))
                throw new SteamWorkshopException("Workshop item " + id + " is not installed");
            return folder;
        }

        public static void Subscribe(ulong id)
        {
            SteamUGC.SubscribeItem(id);
        }

        public static void Unsubscribe(ulong id)
        {
            SteamUGC.UnsubscribeItem(id);
        }

        /// <summary>
        /// Has the client fetch the item again, which checks its files.
        /// </summary>
        public static void Verify(ulong id)
        {
            SteamUGC.DownloadItem(id);
        }

        /// <summary>
        /// Reports the bytes processed and the total on a worker until the item is installed, then
        /// calls complete; it stops without complete when the item is unsubscribed.
        /// </summary>
        public static void DownloadProgress(ulong id, Action<ulong, ulong> progress, Action complete)
        {
            Task.Run(async () =>
            {
                EItemState state;
                while (((state = SteamUGC.GetItemState(id)) & EItemState.Downloading) != 0 || (state & EItemState.Installed) == 0)
                {
                    if ((state & EItemState.Subscribed) == 0)
                        return;
                    ulong processed, total;
                    SteamUGC.GetItemDownloadInfo(id, out processed, out total);
                    progress(processed, total);
                    await Task.Delay(ProgressInterval);
                }
                complete();
            });
        }
    }
}
