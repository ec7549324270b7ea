// Stand-in for the Steam client's workshop (UGC) interface: subscriptions are kept in memory, and
// each installed item is a folder under steamapps/workshop/content/<app id> beside this assembly.
// A download advances one step each time its progress is asked for, then installs the item.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    [Flags]
    public enum EItemState : uint
    {
        None = 0,
        Subscribed = 1,
        Installed = 4,
        Downloading = 16
    }

    public static class SteamUGC
    {
        private const ulong ItemSize = 4 * 1024 * 1024;

        private const ulong Step = ItemSize / 4;

        private static readonly object StateLock = new object();

        /// <summary>
        /// Bytes fetched so far of each subscribed item that is not installed.
        /// </summary>
        private static readonly Dictionary<ulong, ulong> Downloads = new Dictionary<ulong, ulong>();

        private static readonly HashSet<ulong> Subscribed = new HashSet<ulong>();

        private static string ItemFolder(ulong item)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "steamapps", "workshop", "content",
                Environment.GetEnvironmentVariable("SteamAppId") ?? "0", item.ToString());
        }

        public static EItemState GetItemState(ulong item)
        {
            lock (StateLock)
            {
                var state = EItemState.None;
                if (Subscribed.Contains(item) || Directory.Exists(ItemFolder(item)))
                    state |= EItemState.Subscribed;
                if (Downloads.ContainsKey(item))
                    state |= EItemState.Downloading;
                else if (Directory.Exists(ItemFolder(item)))
                    state |= EItemState.Installed;
                return state;
            }
        }

        public static bool GetItemInstallInfo(ulong item, out string folder)
        {
            folder = ItemFolder(item);
            return (GetItemState(item) & EItemState.Installed) != 0;
        }

        public static void SubscribeItem(ulong item)
        {
            lock (StateLock)
            {
                Subscribed.Add(item);
                if (!Directory.Exists(ItemFolder(item)))
                    Downloads[item] = 0;
            }
        }

        public static void UnsubscribeItem(ulong item)
        {
            lock (StateLock)
            {
                Subscribed.Remove(item);
                Downloads.Remove(item);
                if (Directory.Exists(ItemFolder(item)))
                    Directory.Delete(ItemFolder(item), true);
            }
        }

        /// <summary>
        /// Fetches a subscribed item again, as verifying its files does.
        /// </summary>
        public static bool DownloadItem(ulong item)
        {
            lock (StateLock)
            {
                if ((GetItemState(item) & EItemState.Subscribed) == 0)
                    return false;
                Downloads[item] = 0;
                return true;
            }
        }

        public static bool GetItemDownloadInfo(ulong item, out ulong downloaded, out ulong total)
        {
            lock (StateLock)
            {
                downloaded = 0;
                total = 0;
                if (!Downloads.TryGetValue(item, out downloaded))
                    return false;
                total = ItemSize;
                Downloads[item] = downloaded + Step;
                if (downloaded + Step >= ItemSize)
                {
                    Downloads.Remove(item);
                    Directory.CreateDirectory(ItemFolder(item));
                }
                return true;
            }
        }
    }
}
