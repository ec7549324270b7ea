using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using LauncherCommon.Core;
using MahApps.Metro.Controls.Dialogs;

namespace LauncherCommon.Window
{
    /// <summary>
    /// Interaction logic for LauncherMain.xaml
    /// </summary>
    public partial class LauncherMain
    {
        public LauncherMain()
        {
            InitializeComponent();
            Loaded += (sender, args) => Settings.Loaded();
            DataContext = Root.Instance;
        }

        /// <summary>
        /// Runs on every Loaded event, alongside the Settings.Loaded handler added in the
        /// constructor.
        /// </summary>
        private async void LauncherMain_OnLoaded(object sender, RoutedEventArgs e)
        {
            var result = await this.ShowMessageAsync("Please Consider Donating!", 
                "The launcher is run completely from server listing and donations from you!\n" +
                "Please consider donating to keep to the launcher alive.", 
                MessageDialogStyle.AffirmativeAndNegative);

            // Only an affirmative answer opens the donation page; declining leaves the launcher as
            // it is.
            if (result == MessageDialogResult.Affirmative)
                Process.Start(Settings.LauncherSettings.DonateUri.ToString());
        }
    }
}
