using System.Threading.Tasks;
using LauncherCommon.JSON;

namespace LauncherCommon.Control
{
    /// <summary>
    /// The players of the chosen server.
    /// </summary>
    public partial class PlayersView
    {
        public PlayersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the server, queries its players, and opens the flyout.
        /// </summary>
        public void Show(Server server)
        {
            DataContext = server;
            Task.Run(() => server.RefreshServer(true));
            Root.Instance.PlayersFlyoutIsOpen = true;
        }
    }
}
