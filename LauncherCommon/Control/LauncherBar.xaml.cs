namespace LauncherCommon.Control
{
    public partial class LauncherBar
    {
        public LauncherBar()
        {
            InitializeComponent();
        }
    }
}
