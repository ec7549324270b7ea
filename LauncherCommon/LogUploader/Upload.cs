using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LauncherCommon.Core;
using LauncherCommon.Service;
using LauncherCommon.Util;
using LauncherLog;
using MahApps.Metro.Controls.Dialogs;

namespace LauncherCommon.LogUploader
{
    /// <summary>
    /// Posts a log to the log bin and tells the user the address it can be read at.
    /// </summary>
    public class Upload
    {
        public static void UploadLauncherLog()
        {
            UploadLog("launcher", Settings.Logfile);
        }

        public static void UploadArma2Log()
        {
            UploadLog("ARMA 2", NewestLog("ArmA 2 OA"));
        }

        public static void UploadArma3Log()
        {
            UploadLog("ARMA 3", NewestLog("Arma 3"));
        }

        /// <summary>
        /// The game's newest .rpt log in its folder under the local application data, or null.
        /// </summary>
        private static string NewestLog(string folder)
        {
            var directory = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), folder));
            if (!directory.Exists)
                return null;
            return directory.GetFiles("*.rpt").OrderByDescending(file => file.LastWriteTimeUtc).FirstOrDefault()?.FullName;
        }

        private static async void UploadLog(string name, string path)
        {
            try
            {
                var address = await Task.Run(() => Send(path));
                await DialogService.ShowMessage("The " + name + " log can be read at:\n" + address, "Log uploaded", MessageDialogStyle.Affirmative);
            }
            catch (Exception e)
            {
                Logger.Log<Upload>(e);
                await DialogService.ShowMessage("The " + name + " log could not be uploaded: " + e.Message, "Error", MessageDialogStyle.Affirmative);
            }
        }

        /// <summary>
        /// Reads the log while its writer may still hold it, and answers with the address the log
        /// bin gives for it.
        /// </summary>
        internal static string Send(string path)
        {
            if (path == null || !File.Exists(path))
                throw new FileNotFoundException("There is no log to upload", path);
            string text;
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            {
                text = reader.ReadToEnd();
            }

            var answer = Http.Post(Settings.LauncherSettings.LogBinUri, new Dictionary<string, string> { { "text", text } }).Trim();
            Uri address;
            if (!Uri.TryCreate(answer, UriKind.Absolute, out address))
                throw new LogBinException("The log bin answered without an address");
            return address.ToString();
        }
    }
}
