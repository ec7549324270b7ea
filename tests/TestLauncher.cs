using System;
using System.IO;
using System.Reflection;
using LauncherCommon.Core;
using LauncherCommon.JSON;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The launcher's state as Settings.Load leaves it, without the WPF windows Load opens: the
    /// handed-in settings, a Settings instance on a settings.ini, and the data JSON.
    /// </summary>
    internal class TestLauncherSettings : ILauncherSettings
    {
        public bool Arma2 { get; set; }
        public bool Arma3 { get; set; } = true;
        public bool UseBe { get; set; }
        public bool ShowPerfBuilds { get; set; }
        public bool UseCustomProtocol { get; set; }
        public Launcher Launcher { get; set; }
        public SteamUsage Steam { get; set; }
        public uint AppId { get; set; } = 107410;
        public string CustomProtocol { get; set; } = "launcher";
        public string DefaultModPath { get; set; } = "";
        public string LauncherName { get; set; } = "Launcher";
        public Uri NewsUri { get; set; }
        public Uri AdUri { get; set; }
        public Uri DataUri { get; set; }
        public Uri WebsiteUri { get; set; }
        public Uri SupportUri { get; set; }
        public Uri DiscordUri { get; set; }
        public Uri DonateUri { get; set; }
        public Uri ChangeLogUri { get; set; }
        public Uri StatsUri { get; set; } = new Uri("http://127.0.0.1:9/stats");
        public Uri LogBinUri { get; set; }
    }

    internal static class TestLauncher
    {
        public static string SettingsFile => Path.Combine(Path.GetDirectoryName(typeof(Settings).Assembly.Location), "settings.ini");

        /// <summary>
        /// Settings from the given ini text (a fresh temporary mod folder when it names none), and
        /// data from the given JSON.
        /// </summary>
        public static string Start(string dataJson = "{\"mods\":[],\"servers\":[]}", TestLauncherSettings launcher = null, string ini = null)
        {
            var modPath = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(modPath);
            File.WriteAllText(SettingsFile, ini ?? "[General]\nModPath=" + modPath + "\n[ARMA]\nARMA3Path=" + modPath + "\n");
            typeof(Settings).GetProperty("LauncherSettings").SetValue(null, launcher ?? new TestLauncherSettings());
            typeof(Settings).GetProperty("Instance").SetValue(null, Activator.CreateInstance(typeof(Settings), true));
            typeof(Data).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, JsonConvert.DeserializeObject<Data>(dataJson));
            return modPath;
        }
    }
}
