// Stand-in for MahApps.Metro's FlyoutsControl (outside code no registry here serves): holds the
// window's flyouts, all in one cell so each is drawn over the window's content.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }
    }
}
