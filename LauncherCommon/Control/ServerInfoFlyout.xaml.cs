using System.Threading.Tasks;
using System.Windows;
using LauncherCommon.JSON;

namespace LauncherCommon.Control
{
    /// <summary>
    /// The details of one server, shown in the window's server info flyout.
    /// </summary>
    public partial class ServerInfoFlyout
    {
        public ServerInfoFlyout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the server, queries it again with its players, and opens the flyout.
        /// </summary>
        public void Show(Server server)
        {
            DataContext = server;
            ModsList.ItemsSource = server.GetMods();
            Task.Run(() => server.RefreshServer(true));
            Root.Instance.ServerInfoFlyoutIsOpen = true;
        }

        private void Join_Click(object sender, RoutedEventArgs e)
        {
            ((Server)DataContext).Join();
        }
    }
}
