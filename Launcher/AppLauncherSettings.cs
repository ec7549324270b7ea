using System;
using System.Configuration;
using LauncherCommon.Core;

namespace Launcher
{
    /// <summary>
    /// The launcher's switches and service addresses, each read from the appSettings of App.config.
    /// </summary>
    public class AppLauncherSettings : ILauncherSettings
    {
        private static string Value(string key)
        {
            // A missing key throws here, with the key's name, instead of passing null on to a
            // parser.
            return ConfigurationManager.AppSettings[key] ?? throw new ConfigurationErrorsException("App.config lacks " + key);
        }

        /// <summary>
        /// bool.Parse takes only "True" or "False" in any case, with surrounding spaces allowed;
        /// any other text throws FormatException.
        /// </summary>
        private static bool Switch(string key) => bool.Parse(Value(key));

        private static Uri Address(string key) => new Uri(Value(key));

        /// <summary>
        /// Every read goes back to App.config; nothing is cached in this class.
        /// </summary>
        public bool Arma2 => Switch("Arma2");
        public bool Arma3 => Switch("Arma3");
        public bool UseBe => Switch("UseBe");
        public bool ShowPerfBuilds => Switch("ShowPerfBuilds");
        public bool UseCustomProtocol => Switch("UseCustomProtocol");
        /// <summary>
        /// Enum.Parse here is case-sensitive and also accepts a number as text.
        /// </summary>
        public LauncherCommon.Core.Launcher Launcher => (LauncherCommon.Core.Launcher)Enum.Parse(typeof(LauncherCommon.Core.Launcher), Value("Launcher"));
        public SteamUsage Steam => (SteamUsage)Enum.Parse(typeof(SteamUsage), Value("Steam"));
        public uint AppId => uint.Parse(Value("AppId"));
        public string CustomProtocol => Value("CustomProtocol");
        public string DefaultModPath => Value("DefaultModPath");
        public string LauncherName => Value("LauncherName");
        public Uri NewsUri => Address("NewsUri");
        public Uri AdUri => Address("AdUri");
        public Uri DataUri => Address("DataUri");
        public Uri WebsiteUri => Address("WebsiteUri");
        public Uri SupportUri => Address("SupportUri");
        public Uri DiscordUri => Address("DiscordUri");
        public Uri DonateUri => Address("DonateUri");
        public Uri ChangeLogUri => Address("ChangeLogUri");
        public Uri StatsUri => Address("StatsUri");
        public Uri LogBinUri => Address("LogBinUri");
    }
}
