using LauncherCommon.Core;
using LauncherCommon.JSON;
using LauncherCommon.Service;
using LauncherCommon.Steam;
using LauncherLog;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace LauncherCommon.Launch
{
    public class Arma2
    {
        public static async void Run(Server server)
        {
            var paths = await GetModPaths(server.GetMods());
            if (paths == null) return;

            // DayZMod is true only when the server lists exactly one mod, the DayZ mod, and the
            // setting allows it; e.g. mods [DayZModId] gives true, [DayZModId, 5] gives false. The
            // flag switches the Steam app id and cuts the argument list short.
            Arma2Parameters parameters = new Arma2Parameters
            {
                Connect = server.Ip,
                Port = server.Gameport,
                Mods = paths,
                DayZMod = server.GetMods().Select(m => m.Id).SequenceEqual(new[] { Mod.DayZModId }) && Settings.Instance.LaunchDayZModAsSteamApp
            };

            if (server.Password)
            {
                // The prompt is prefilled with the last password used.
                string pw = await DialogService.ShowInput("Please enter a password", "Password", Settings.Instance.LastPassword);
                // A cancelled prompt joins nothing and keeps the remembered password.
                if (pw == null) return;
                Settings.Instance.LastPassword = pw;
                parameters.Password = pw;
            }

            Run(parameters);
        }

        /// <summary>
        /// Connect stays null and Port 0, so the game starts with these mods but joins no server.
        /// </summary>
        public static async void Run(Mod[] mods)
        {
            var paths = await GetModPaths(mods);
            if (paths == null) return;

            Run(new Arma2Parameters
            {
                Mods = paths
            });
        }

        /// <summary>
        /// Returns the mod paths in input order, or null when the launch should stop. That happens
        /// on the first mod whose path lookup throws SteamWorkshopException, or when the user
        /// answers No to the update warning. Mods not marked Installed still get their paths added;
        /// they are only listed in the warning.
        /// </summary>
        private static async Task<string[]> GetModPaths(IEnumerable<Mod> mods)
        {
            List<string> paths = new List<string>();
            List<Mod> needToUpdate = new List<Mod>();
            foreach (Mod mod in mods)
            {
                try
                {
                    // The DayZ mod is exempt from the update warning, though its path is still added.
                    if (mod.ModStatus != ModStatus.Installed && mod.Id != Mod.DayZModId) needToUpdate.Add(mod);
                    paths.Add(mod.GetModPath());
                }
                catch (SteamWorkshopException)
                {
                    await DialogService.ShowMessage("There was an error getting the path for " + mod.Name + ". please check you are subscribed to it.", "Steam Mod Error", MessageDialogStyle.Affirmative);
                    return null;
                }
            }

            if (needToUpdate.Count > 0)
            {
                string names = string.Join("\n", needToUpdate.Select(mod => mod.Name));
                var result = await DialogService.ShowMessage("The following mods may need validating/updating:\n" + names + "\n\nDo you still want to join the server?", "Mod Update", MessageDialogStyle.AffirmativeAndNegative);
                // Any answer other than Negative goes on with the launch.
                if (result == MessageDialogResult.Negative) return null;
            }

            return paths.ToArray();
        }

        public static async void Run(Arma2Parameters parameters)
        {
            Process[] existingArma2 = Process.GetProcessesByName("arma2oa");
            if (existingArma2.Length > 0)
            {
                var result = await DialogService.ShowMessage("ARMA 2 OA is already running, do you want to close it?", "ARMA 2 OA Running", MessageDialogStyle.AffirmativeAndNegative);
                if (result != MessageDialogResult.Affirmative) return;
                try
                {
                    existingArma2[0].Kill();
                }
                catch
                {
                    await DialogService.ShowMessage("Could not close ARMA 2.", "Error", MessageDialogStyle.Affirmative);
                    return;
                }
            }

            // Steam runs the app with the escaped argument string as the URL path; ArgumentsNoBe
            // is used, without the "0 0 " prefix that Arguments adds.
            string url = string.Format("steam://run/{0}//{1}", parameters.SteamAppId, Uri.EscapeUriString(parameters.ArgumentsNoBe));
            // The password is matched in escaped form because that is how it appears in the URL;
            // e.g. password "a b" appears as -password=a%20b and is logged as -password=***.
            string loggedUrl = parameters.Password == null
                ? url
                : url.Replace(Uri.EscapeUriString("-password=" + parameters.Password), Uri.EscapeUriString("-password=***"));
            Logger.Log<Arma2>("Launching ARMA 2 - " + loggedUrl);
            // Runs on a worker thread so the one-second pause does not block the caller; each
            // start failure is only logged, so the Steam start is still tried when the URL fails.
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    Process.Start(url);
                }
                catch(Exception e)
                {
                    Logger.Log<Arma2>(e);
                }
                System.Threading.Thread.Sleep(1000);
                try
                {
                    Process.Start(Settings.FindSteamPath());
                }
                catch (Exception e)
                {
                    Logger.Log<Arma2>(e);
                }
            });
        }
    }

    public class Arma2Parameters
    {
        public string Arma2 { get { return Settings.Instance.Arma2Path; } }
        public string WorkingDirectory { get { return Settings.Instance.Arma3Path; } }

        public string Connect { get; set; }
        public int Port { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Defaults to empty so the Concat in ArgumentsNoBe has a list when no mods are set.
        /// </summary>
        public string[] Mods { get; set; } = new string[]{};
        public bool DayZMod { get; internal set; }
        public bool NoLogs { get { return Settings.Instance.NoLogs; } }
        public bool NoPause { get { return Settings.Instance.NoPause; } }
        public bool NoSplash { get { return Settings.Instance.NoSplash; } }
        public bool WindowMode { get { return Settings.Instance.WindowMode; } }
        public bool ShowScriptErrors { get { return Settings.Instance.ShowScriptErrors; } }
        public string AdditionalParams { get { return Settings.Instance.AdditionalParams; } }
        public string Profile { get { return Settings.Instance.Arma2Profile; } }

        public int SteamAppId
        {
            get
            {
                return (DayZMod) ? 224580 : 33930;
            }
        }

        public string ArgumentsNoBe
        {
            get
            {
                List<string> parameters = new List<string>();
                if (Connect != null) parameters.Add("-connect=" + Connect);
                if (Port > 0) parameters.Add("-port=" + Port);
                if (Profile != "") parameters.Add("\"-name=" + Profile + '"');
                if (DayZMod)
                    return string.Join(" ", parameters.ToArray());

                var mods = new List<string> { Arma2, "Expansion" }.Concat(Mods).ToList();
                parameters.Add("\"-mod=" + string.Join(";", mods) + '"');
                if (Password != null) parameters.Add("\"-password=" + Password + '"');
                if (NoLogs) parameters.Add("-nologs");
                if (NoPause) parameters.Add("-nopause");
                if (NoSplash) parameters.Add("-nosplash");
                if (WindowMode) parameters.Add("-window");
                if (ShowScriptErrors) parameters.Add("-showScriptErrors");
                if (AdditionalParams != null) parameters.Add(AdditionalParams);

                return string.Join(" ", parameters.ToArray());
            }
        }

        public string Arguments
        {
            get
            {
                return "0 0 " + ArgumentsNoBe;
            }
        }
    }
}
