/*
 * Serves as the launcher's shared view model. A static Instance exposes commands for binding: some
 * open external pages from LauncherSettings, others open in-app flyouts. It also exposes flyout
 * visibility flags, the news address and the window title. Each command is built on first read and
 * cached in its backing field. The four flyout flags form one exclusive group: setting any one
 * clears the other three and raises change notifications for all four, so at most one flyout is
 * open at a time.
 */
using System.Diagnostics;
using System.Windows.Input;
using LauncherCommon.Control;
using static LauncherCommon.Core.Settings;
using LauncherCommon.ComponentModel;
using LauncherCommon.Input;

namespace LauncherCommon
{
    public class Root : ObservableObject
    {
        /// <summary>
        /// The UI binds to this shared instance. It has a public setter, so code reading it gets
        /// whatever instance was last assigned.
        /// </summary>
        public static Root Instance { get; set; } = new Root();

        public Root() : base(true)
        {
        }

        private ICommand _donateCommand;

        /// <summary>
        /// The command is created on first access and reused after that, so every binding reads the
        /// same command object. The other command properties follow the same pattern.
        /// </summary>
        public ICommand DonateCommand
        {
            get
            {
                return _donateCommand
                       ?? (_donateCommand = new CommandHandler(DonateCmd, true));
            }
        }

        private ICommand _websiteCommand;

        public ICommand WebsiteCommand
        {
            get
            {
                return _websiteCommand
                       ?? (_websiteCommand = new CommandHandler(WebsiteCmd, true));
            }
        }

        private ICommand _settingsCommand;

        public ICommand SettingsCommand
        {
            get
            {
                return _settingsCommand
                       ?? (_settingsCommand = new CommandHandler(SettingsCmd, true));
            }
        }

        private ICommand _supportCommand;

        public ICommand SupportCommand
        {
            get
            {
                return _supportCommand
                       ?? (_supportCommand = new CommandHandler(SupportCmd, true));
            }
        }

        private ICommand _discordCommand;
        public ICommand DiscordCommand
        {
            get
            {
                return _discordCommand
                       ?? (_discordCommand = new CommandHandler(DiscordCmd, true));
            }
        }

        private ICommand _changeLogCommand;
        public ICommand ChangeLogCommand
        {
            get
            {
                return _changeLogCommand
                       ?? (_changeLogCommand = new CommandHandler(ChangeLogCmd, true));
            }
        }

        private bool _settingsFlyoutIsOpen;
        public bool SettingsFlyoutIsOpen
        {
            get { return _settingsFlyoutIsOpen; }
            // This setter assigns the sibling backing fields, not their properties. Going through
            // PlayersFlyoutIsOpen and the rest would run their setters, and those would clear the
            // value just stored here. All four notifications are raised even when nothing changed.
            // Example: with Players open, setting this to true leaves Settings true and Players
            // false. Setting it to false leaves all four false.
            set
            {
                _settingsFlyoutIsOpen = value;
                _playersFlyoutIsOpen = false;
                _serverInfoFlyoutIsOpen = false;
                _changeLogFlyoutIsOpen = false;
                OnPropertyChanged("PlayersFlyoutIsOpen");
                OnPropertyChanged("SettingsFlyoutIsOpen");
                OnPropertyChanged("ServerInfoFlyoutIsOpen");
                OnPropertyChanged("ChangeLogFlyoutIsOpen");
            }
        }

        private bool _playersFlyoutIsOpen;
        public bool PlayersFlyoutIsOpen
        {
            get { return _playersFlyoutIsOpen; }
            // Follows the same exclusive rule as SettingsFlyoutIsOpen: it keeps this flag and
            // clears Settings, ServerInfo and ChangeLog.
            set
            {
                _playersFlyoutIsOpen = value;
                _settingsFlyoutIsOpen = false;
                _serverInfoFlyoutIsOpen = false;
                _changeLogFlyoutIsOpen = false;
                OnPropertyChanged("PlayersFlyoutIsOpen");
                OnPropertyChanged("SettingsFlyoutIsOpen");
                OnPropertyChanged("ServerInfoFlyoutIsOpen");
                OnPropertyChanged("ChangeLogFlyoutIsOpen");
            }
        }

        private bool _serverInfoFlyoutIsOpen;

        public bool ServerInfoFlyoutIsOpen
        {
            get { return _serverInfoFlyoutIsOpen; }
            set
            {
                _serverInfoFlyoutIsOpen = value;
                _settingsFlyoutIsOpen = false;
                _playersFlyoutIsOpen = false;
                _changeLogFlyoutIsOpen = false;
                OnPropertyChanged("PlayersFlyoutIsOpen");
                OnPropertyChanged("SettingsFlyoutIsOpen");
                OnPropertyChanged("ServerInfoFlyoutIsOpen");
                OnPropertyChanged("ChangeLogFlyoutIsOpen");
            }
        }

        private bool _changeLogFlyoutIsOpen;
        public bool ChangeLogFlyoutIsOpen
        {
            get { return _changeLogFlyoutIsOpen; }
            set
            {
                _changeLogFlyoutIsOpen = value;
                _serverInfoFlyoutIsOpen = false;
                _settingsFlyoutIsOpen = false;
                _playersFlyoutIsOpen = false;
                OnPropertyChanged("PlayersFlyoutIsOpen");
                OnPropertyChanged("SettingsFlyoutIsOpen");
                OnPropertyChanged("ServerInfoFlyoutIsOpen");
                OnPropertyChanged("ChangeLogFlyoutIsOpen");
            }
        }

        public System.Uri NewsUri => LauncherSettings.NewsUri;

        /// <summary>
        /// The setter is internal, so only code in this assembly can attach the flyout instance.
        /// </summary>
        public ServerInfoFlyout ServerInfoFlyout { get; internal set; }

        public string WindowTitle => LauncherSettings.LauncherName;

        /// <summary>
        /// Hands the fixed donation address to Process.Start so the system opens it.
        /// </summary>
        private static void DonateCmd()
        {
            Process.Start(
                "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID");
        }

        /// <summary>
        /// Opens the configured website address. WebsiteUri comes from LauncherSettings, so
        /// changing the page needs no code change here. The Support and Discord commands work the
        /// same way.
        /// </summary>
        private static void WebsiteCmd()
        {
            Process.Start(LauncherSettings.WebsiteUri.ToString());
        }

        /// <summary>
        /// Sets the property rather than the field, so the other flyouts close and bindings are
        /// notified.
        /// </summary>
        private void SettingsCmd()
        {

            SettingsFlyoutIsOpen = true;
        }

        private void ChangeLogCmd()
        {

            ChangeLogFlyoutIsOpen = true;
        }

        private static void SupportCmd()
        {
            Process.Start(LauncherSettings.SupportUri.ToString());
        }

        private static void DiscordCmd()
        {
            Process.Start(LauncherSettings.DiscordUri.ToString());
        }
    }
}
