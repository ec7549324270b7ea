using System.Diagnostics;
using System.Windows;
using LauncherCommon.JSON;

namespace LauncherCommon.Control
{
    /// <summary>
    /// The settings flyout's content, bound to Settings.Instance.
    /// </summary>
    public partial class SettingsView
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        private void PerfBuild_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext has to be a PerfBuild. Its URL is handed to the
            // shell to open.
            Process.Start(((PerfBuild)((FrameworkElement)sender).DataContext).Url.ToString());
        }
    }
}
