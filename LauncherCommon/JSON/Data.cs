/*
 * Loads the launcher's shared data (mods, servers, perf builds and update info) by POSTing to the
 * configured data URL. It keeps the result in one static instance that every public static member
 * reads. GetData must run first. It tries the remote copy and caches it as data.json in the app
 * path once it parses. If that fails it falls back to the cache with a warning box, and it exits
 * with code 1 when neither works. It then sorts the servers' default view; InitialiseMods and
 * CheckVersion read the same instance afterwards.
 */
using LauncherCommon.ComponentModel;
using LauncherCommon.Core;
using LauncherCommon.Steam;
using LauncherLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using static LauncherCommon.Util.Http;

namespace LauncherCommon.JSON
{
    public class Data : ObservableObject
    {
        [JsonProperty("mods")]
        private ObservableCollection<Mod> _mods;

        [JsonProperty("servers")]
        private ObservableCollection<Server> _servers;

        /// <summary>
        /// Has no setter but starts empty, so PerfBuilds is never null even when the JSON has no
        /// perfbuilds key.
        /// </summary>
        [JsonProperty("perfbuilds")]
        private ObservableCollection<PerfBuild> _perfbuilds { get; } = new ObservableCollection<PerfBuild>();

        [JsonProperty("update")]
        private Update _update;

        public static ObservableCollection<Server> Servers { get { return Instance._servers; } }
        /// <summary>
        /// The default view is shared by every binding to the same Servers collection, so the sort
        /// added in GetData shows in each of them.
        /// </summary>
        public static ICollectionView ServersCollectionView { get { return CollectionViewSource.GetDefaultView(Servers); } }
        public static ObservableCollection<Mod> Mods { get{ return Instance._mods; } }
        /// <summary>
        /// Builds a new filtered snapshot on each read; it does not follow later changes, and
        /// adding to it leaves Mods untouched.
        /// </summary>
        public static ObservableCollection<Mod> InstalledMods { get { return new ObservableCollection<Mod>(Instance._mods.Where(mod => mod.IsInstalled)); }}
        public static ObservableCollection<PerfBuild> PerfBuilds { get { return Instance._perfbuilds; } }
        public static Update Update { get { return Instance._update; } }
        public static string DataUrl { get { return Settings.LauncherSettings.DataUri.ToString(); } }

        private static Data Instance { get; set; }
        private static string CachePath { get { return Path.Combine(Settings.Instance.AppPath, "data.json"); } }

        private Data() : base(true)
        {

        }

        public static void GetData()
        {
            Logger.Log<Data>("Starting to get data...");
            try
            {
                string json = GetRemote();
                // An empty body parses to null, which is as unusable as a broken one.
                Instance = JsonConvert.DeserializeObject<Data>(json) ?? throw new JsonException("Empty data response");
                // Cached only once it has parsed, so a broken response leaves the previous good
                // cache in place.
                SaveLocal(json);
            }
            catch (Exception e)
            {
                Logger.Log<Data>("Failed to download/parse remote json");
                Logger.Log<Data>(e);
                try
                {
                    // A missing cache file makes GetLocal return null, which JsonConvert rejects
                    // with an exception, so that case also lands in the catch below.
                    Instance = JsonConvert.DeserializeObject<Data>(GetLocal());
                    MessageBox.Show("The launcher was unable to download the latest server list but a local copy exists. Please restart the launcher in a few minutes if you want an updated server list.", "Warning");
                }
                catch (Exception e2)
                {
                    Logger.Log<Data>("Failed to download/parse local json");
                    Logger.Log<Data>(e2);
                    // Removes the cache that failed to parse before exiting, so the next start
                    // does not read it again; a missing file is simply skipped.
                    DeleteLocal();
                    MessageBox.Show("The launcher was unable to download the server list and there is no local copy saved. Please try re-opening the launcher in a few minutes.", "Error");
                    Environment.Exit(1);
                }
            }

            // Added in this order, so Sponsor is the primary key, Favourite breaks ties, then
            // Players, all descending.
            var sortProperties = new [] { "Sponsor", "Favourite", "Players" };
            foreach (var sortProperty in sortProperties)
            {
                ServersCollectionView.SortDescriptions.Add(new SortDescription(sortProperty, ListSortDirection.Descending));
            }
        }

        internal static void CheckVersion()
        {
            System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
            string local = Settings.Instance.Version;
            Logger.Log<Data>("Version check: " + entryAssembly.Location + " - " + local + " - " + Update.Version);
            // Exact string comparison: any difference from the served version, higher or lower,
            // starts the updater.
            if (local == Update.Version) return;

            Updater.Run();
        }

        public static Mod GetModById(int id)
        {
            // Searches a copy of Mods and gives the first mod with that Id, or the default value
            // when none matches.
            return Mods.ToList().Find((Mod mod) => mod.Id == id);
        }

        public static void InitialiseMods()
        {
            foreach(Mod mod in Instance._mods)
            {
                mod.Initialise();
            }
        }

        private static string GetRemote()
        {
            // Sends the client id and the Steam id as form fields; the text "not set" is sent when
            // SteamId has no value.
            return Post(DataUrl, new Dictionary<string, string>(){
                { "uid", Settings.Instance.ClientGuid },
                { "steamid", SteamWorkshop.SteamId.HasValue ? SteamWorkshop.SteamId.ToString() : "not set" }
            });
        }

        private static string GetLocal()
        {
            if (File.Exists(CachePath)) return File.ReadAllText(CachePath);
            return null;
        }

        private static void SaveLocal(string json)
        {
            File.WriteAllText(CachePath, json);
        }

        private static void DeleteLocal()
        {
            if (!File.Exists(CachePath)) return;
            try
            {
                File.Delete(CachePath);
            }
            catch(Exception e)
            {
                Logger.Log<Data>(e);
            }
        }
    }
}
