/*
 * Launches the ARMA 3 executable directly, either to join a server or with a chosen set of mods.
 * As in the ARMA 2 launcher, GetModPaths supplies paths, with null meaning stop, and the filled
 * Arma3Parameters go to Run(Arma3Parameters). That method checks the executable exists, offers to
 * close running arma3 and arma3_x64 processes and logs the command line with the password masked.
 * It then starts the exe in the ARMA 3 folder. When HigherProcessPriority is on, it spends about
 * five seconds raising the game's priority. Arma3Parameters picks the BattlEye launcher or a 32-
 * or 64-bit exe from settings and from whether arma3_x64.exe exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LauncherLog;
using LauncherCommon;
using System.Diagnostics;
using LauncherCommon.JSON;
using System.IO;
using MahApps.Metro.Controls.Dialogs;
using LauncherCommon.Service;
using LauncherCommon.Steam;
using LauncherCommon.Core;

namespace LauncherCommon.Launch
{
    public class Arma3
    {

        public static async void Run(Server server)
        {
            var paths = await GetModPaths(server.GetMods());
            if (paths == null) return;

            // Server DLCs are folder names; Arguments turns them into paths under the ARMA 3
            // directory.
            Arma3Parameters parameters = new Arma3Parameters()
            {
                Connect = server.Ip,
                Port = server.Gameport,
                Mods = paths,
                DLCs = server.DLCs
            };

            if (server.Password)
            {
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
            if(paths == null) return;

            Run(new Arma3Parameters()
            {
                Mods = paths
            });
        }

        /// <summary>
        /// Returns paths in input order, or null to stop the launch. Unlike the ARMA 2 version,
        /// every mod not marked Installed is listed in the warning, with no DayZ exemption.
        /// </summary>
        private static async Task<string[]> GetModPaths(IEnumerable<Mod> mods)
        {
            List<string> paths = new List<string>();
            List<Mod> needToUpdate = new List<Mod>();
            foreach (Mod mod in mods)
            {
                try
                {
                    if (mod.ModStatus != ModStatus.Installed) needToUpdate.Add(mod);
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
                if (result == MessageDialogResult.Negative) return null;
            }

            return paths.ToArray();
        }

        public static async void Run(Arma3Parameters parameters)
        {
            // Parameters.Arma3 is the BattlEye launcher when UseBe is set, otherwise the 64-bit or
            // 32-bit executable.
            if (!File.Exists(parameters.Arma3))
            {
                await DialogService.ShowMessage("Could not find ARMA 3, please make sure the path is correct in the app settings.", "Error", MessageDialogStyle.Affirmative);
                return;
            }

            // Both executable names are collected since either build may be running.
            Process[] existingArma3 = Process.GetProcessesByName("arma3")
                .Concat(Process.GetProcessesByName("arma3_x64"))
                .ToArray();
            if (existingArma3.Length > 0)
            {
                var result = await DialogService.ShowMessage("ARMA 3 is already running, do you want to close it?", "ARMA 3 Running", MessageDialogStyle.AffirmativeAndNegative);
                if (result != MessageDialogResult.Affirmative) return;
                try
                {
                    // A kill failure is logged and passed on to the outer catch, which tells the
                    // user and stops the launch.
                    foreach (Process arma3 in existingArma3)
                    {
                        try
                        {
                            arma3.Kill();
                        }
                        catch (Exception ex)
                        {
                            Logger.Log<Arma3>("Could not kill ARMA 3 process");
                            Logger.Log<Arma3>(ex);
                            // Rethrowing ends the loop, so processes after the one that failed are
                            // not tried.
                            throw;
                        }
                        
                    }
                    
                }
                catch
                {
                    await DialogService.ShowMessage("Could not close ARMA 3.", "Error", MessageDialogStyle.Affirmative);
                    return;
                }
            }

            // Arguments holds the password unescaped inside quotes, so a plain replace masks it;
            // e.g. password "pw" turns "-password=pw" into "-password=***" in the log only.
            string loggedArguments = parameters.Password == null
                ? parameters.Arguments
                : parameters.Arguments.Replace("-password=" + parameters.Password, "-password=***");
            Logger.Log<Arma3>("Launching ARMA 3 - " + parameters.Arma3 + "|" + loggedArguments);
            // Disposing the Process object after Start releases only its handle; the game keeps
            // running.
            using (Process p = new Process())
            {
                p.StartInfo.FileName = parameters.Arma3;
                p.StartInfo.Arguments = parameters.Arguments;
                p.StartInfo.WorkingDirectory = parameters.WorkingDirectory;
                p.Start();
            }

            if (!Settings.Instance.HigherProcessPriority) return;

            // Polls until five seconds after the start, setting High priority on the first
            // matching process each time one is found. Failures, such as the process having
            // exited, are ignored. The 250 ms pause applies only after a process was found.
            DateTime started = DateTime.Now;
            do
            {
                // Looks up the executable that was launched: under BattlEye the 64-bit one only
                // when Use64Bit is on.
                Process process = Process.GetProcessesByName(Arma3Parameters.Has64BitExe && (Settings.Instance.Use64Bit || !Settings.LauncherSettings.UseBe) ? "arma3_x64" : "arma3").FirstOrDefault();
                if(process != null)
                {
                    try
                    {
                        process.PriorityClass = ProcessPriorityClass.High;
                    }
                    catch { }

                    System.Threading.Thread.Sleep(250);
                }
            } while (DateTime.Now - started < TimeSpan.FromSeconds(5));
        }
    }

    public class Arma3Parameters
    {
        /// <summary>
        /// Under BattlEye the launcher exe is started and the game exe is passed to it through -exe
        /// in Arguments; without it the 64-bit exe is preferred whenever it exists.
        /// </summary>
        public string Arma3 { get {
                return Settings.LauncherSettings.UseBe ?
                    Path.Combine(Settings.Instance.Arma3Path, "arma3battleye.exe") :
                    Path.Combine(Settings.Instance.Arma3Path, Has64BitExe ? "arma3_x64.exe" : "arma3.exe");
            } }
        public string WorkingDirectory { get { return Settings.Instance.Arma3Path; } }

        public string Connect { get; set; }
        public int Port { get; set; }
        public string Password { get; set; }
        public string[] Mods { get; set; }
        public string[] DLCs { get; set; }
        public bool NoLogs { get { return Settings.Instance.NoLogs; } }
        public bool NoPause { get { return Settings.Instance.NoPause; } }
        public bool NoSplash { get { return Settings.Instance.NoSplash; } }
        public bool WindowMode { get { return Settings.Instance.WindowMode; } }
        public bool ShowScriptErrors { get { return Settings.Instance.ShowScriptErrors; } }
        public string AdditionalParams { get { return Settings.Instance.AdditionalParams; } }
        public string Profile { get { return Settings.Instance.Arma3Profile; } }
        /// <summary>
        /// Checked against the disk on every read, not cached.
        /// </summary>
        public static bool Has64BitExe { get { return File.Exists(Path.Combine(Settings.Instance.Arma3Path, "arma3_x64.exe")); } }
       

        public string Arguments
        {
            get
            {
                List<string> parameters = new List<string>();
                if (Settings.LauncherSettings.UseBe)
                {
                    string exePath = (Has64BitExe && Settings.Instance.Use64Bit)
                        ? "arma3_x64.exe"
                        : "arma3.exe";
                    parameters.AddRange(new [] { "2", "1", "1", "-exe " + exePath });
                }

                if (Connect != null) parameters.Add("-connect=" + Connect);
                if (Port > 0) parameters.Add("-port=" + Port);
                if (Profile != "") parameters.Add("\"-name=" + Profile + '"');

                var mods = new List<string>();
                if(DLCs != null && DLCs.Length > 0) mods.AddRange(DLCs.Select((string d) => Path.Combine(Settings.Instance.Arma3Path, d)));
                if(Mods != null && Mods.Length > 0) mods.AddRange(Mods);
                if (mods.Count > 0) parameters.Add("\"-mod=" + string.Join(";", mods) + '"');
                if (Password != null) parameters.Add("\"-password=" + Password + '"');
                if (NoLogs) parameters.Add("-nologs");
                if (NoPause) parameters.Add("-nopause");
                if (NoSplash) parameters.Add("-nosplash");
                if (WindowMode) parameters.Add("-window");
                if (ShowScriptErrors) parameters.Add("-showScriptErrors");
                // AdditionalParams is appended last, unchanged, after all switches built here.
                if (AdditionalParams != null) parameters.Add(AdditionalParams);

                return string.Join(" ", parameters.ToArray());
            }
        }
    }
}
