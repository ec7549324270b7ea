/*
 * Code-behind for the main window: it binds to the shared Root instance, loads settings when shown
 * and saves them on close. Click handlers act on the server or mod bound to the clicked button. On
 * load it asks for a donation and opens the donation page if the user agrees. The play buttons
 * start a game with all installed mods.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LauncherCommon.Core;
using LauncherCommon.JSON;
using LauncherCommon.Launch;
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
            Closing += (sender, args) => Settings.Instance.SaveSettings(false);
            DataContext = Root.Instance;
            // Gives the shared Root this window's flyout, which Info_Click later shows.
            Root.Instance.ServerInfoFlyout = ServerInfo;
        }

        /// <summary>
        /// An async void event handler, so awaiting the dialog does not block the UI thread.
        /// </summary>
        private async void LauncherMain_OnLoaded(object sender, RoutedEventArgs e)
        {
            var result = await this.ShowMessageAsync("Please Consider Donating!", 
                "The launcher is run completely from server listing and donations from you!\n" +
                "Please consider donating to keep to the launcher alive.", 
                MessageDialogStyle.AffirmativeAndNegative);

            // Only the affirmative choice opens the page; declining does nothing.
            if (result == MessageDialogResult.Affirmative)
                Process.Start(Settings.LauncherSettings.DonateUri.ToString());
        }

        /// <summary>
        /// Returns the clicked element's DataContext, set by the item binding; if it is another
        /// type, the cast throws InvalidCastException.
        /// </summary>
        private static T Item<T>(object sender)
        {
            return (T)((FrameworkElement)sender).DataContext;
        }

        private void Join_Click(object sender, RoutedEventArgs e)
        {
            Item<Server>(sender).Join();
        }

        private void Info_Click(object sender, RoutedEventArgs e)
        {
            Root.Instance.ServerInfoFlyout.Show(Item<Server>(sender));
        }

        private void Players_Click(object sender, RoutedEventArgs e)
        {
            Players.Show(Item<Server>(sender));
        }

        private void Favourite_Click(object sender, RoutedEventArgs e)
        {
            Item<Server>(sender).ToggleFavourite();
        }

        private void Website_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Item<Mod>(sender).Website.ToString());
        }

        private void PlayArma2_Click(object sender, RoutedEventArgs e)
        {
            // ToArray passes a copy, so later changes to the installed list do not affect this
            // launch.
            Arma2.Run(Data.InstalledMods.ToArray());
        }

        private void PlayArma3_Click(object sender, RoutedEventArgs e)
        {
            Arma3.Run(Data.InstalledMods.ToArray());
        }
    }
}
