using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LauncherCommon.ComponentModel;
using LauncherCommon.Core;
using LauncherCommon.Launch;
using LauncherCommon.Service;
using LauncherLog;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using SteamQuery;

namespace LauncherCommon.JSON
{
    /// <summary>
    /// A server entry deserialized from JSON, with the live state its queries fill in.
    /// </summary>
    public class Server : ObservableObject
    {
        public Server() : base(true)
        {
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("ip")]
        public string Ip { get; set; }

        [JsonProperty("port")]
        public int Gameport { get; set; }

        /// <summary>
        /// The Steam query port, the game port + 1 when the JSON leaves it out
        /// </summary>
        [JsonProperty("queryport")]
        public int QueryPort { get; set; }

        /// <summary>
        /// 2 for an ARMA 2 server, 3 for an ARMA 3 server
        /// </summary>
        [JsonProperty("game")]
        public int Game { get; set; }

        [JsonProperty("password")]
        public bool Password { get; set; }

        [JsonProperty("sponsor")]
        public bool Sponsor { get; set; }

        /// <summary>
        /// Folders of the DLCs the server runs, relative to the ARMA 3 folder
        /// </summary>
        [JsonProperty("dlcs")]
        public string[] DLCs { get; set; }

        [JsonProperty("mods")]
        public int[] ModIds { get; set; } = new int[] { };

        /// <summary>
        /// How favourites and the history name the server
        /// </summary>
        public string Address => Ip + ":" + Gameport;

        public bool Favourite => Settings.Instance.Favourites.Contains(this);

        public bool Online { get; private set; }

        public string Map { get; private set; }

        public int Players { get; private set; }

        public int MaxPlayers { get; private set; }

        public List<Player> PlayerList { get; private set; } = new List<Player>();

        /// <summary>
        /// Ids the mod list doesn't hold are left out.
        /// </summary>
        public Mod[] GetMods()
        {
            return ModIds.Select(Data.GetModById).Where(mod => mod != null).ToArray();
        }

        /// <summary>
        /// Queries the server for its live state, and for its players when asked. A server that
        /// doesn't answer is marked offline.
        /// </summary>
        public void RefreshServer(bool players)
        {
            try
            {
                var address = Dns.GetHostAddresses(Ip).First(a => a.AddressFamily == AddressFamily.InterNetwork);
                using (var query = new Query(new IPEndPoint(address, QueryPort > 0 ? QueryPort : Gameport + 1)))
                {
                    var info = query.GetInfo();
                    Map = info.Map;
                    Players = int.Parse(info.PlayerCount);
                    MaxPlayers = int.Parse(info.MaxPlayers);
                    if (players)
                        PlayerList = query.GetPlayers().Players;
                }
                Online = true;
            }
            catch (Exception e)
            {
                Online = false;
                Logger.Log<Server>(Logger.Level.Error, "Query of " + Address + " failed: " + e.Message);
            }

            foreach (var property in new[] { "Online", "Map", "Players", "MaxPlayers", "PlayerList" })
                OnPropertyChanged(property);
        }

        public void ToggleFavourite()
        {
            Settings.Instance.Favourites.Toggle(this);
            Settings.Instance.SaveSettings(false);
            OnPropertyChanged("Favourite");
        }

        /// <summary>
        /// Records the server in the history and starts its game with its mods.
        /// </summary>
        public void Join()
        {
            Settings.Instance.History.Add(this);
            Settings.Instance.SaveSettings(false);
            if (Game == 2)
                Arma2.Run(this);
            else
                Arma3.Run(this);
        }

        /// <summary>
        /// Joins the server a protocol link names, such as "launcher://127.0.0.1:2302/".
        /// </summary>
        public static void Parse(string link)
        {
            Logger.Log<Server>("Parsing link " + link);
            var server = Find(link);
            if (server == null)
            {
                DialogService.ShowMessage("The server in the link " + link + " could not be found.", "Server not found", MessageDialogStyle.Affirmative);
                return;
            }
            server.Join();
        }

        /// <summary>
        /// The server the link names by address and game port, or null when the link is of
        /// another protocol or names no listed server.
        /// </summary>
        internal static Server Find(string link)
        {
            Uri uri;
            if (!Uri.TryCreate(link, UriKind.Absolute, out uri)
                || !string.Equals(uri.Scheme, Settings.LauncherSettings.CustomProtocol, StringComparison.OrdinalIgnoreCase))
                return null;
            return Data.Servers.FirstOrDefault(server => server.Ip == uri.Host && server.Gameport == uri.Port);
        }
    }
}
