using System.Windows;
using LauncherCommon.Core;

namespace LauncherCommon.Control
{
    /// <summary>
    /// The changelog's topics; showing them counts them as seen.
    /// </summary>
    public partial class ChangeLogView
    {
        public ChangeLogView()
        {
            InitializeComponent();
        }

        private void ChangeLogView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                ChangeLog.MarkSeen();
        }
    }
}
