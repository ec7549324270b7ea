namespace LauncherCommon.Window
{
    /// <summary>
    /// Shown while Settings.Load runs, closed once the launcher's window has loaded.
    /// </summary>
    public partial class Loading
    {
        public Loading()
        {
            InitializeComponent();
        }
    }
}
