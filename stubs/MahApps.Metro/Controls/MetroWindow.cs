// Stand-in for MahApps.Metro's MetroWindow (outside code no registry here serves): a plain WPF
// Window that lays its Flyouts over its content.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register("Flyouts", typeof(FlyoutsControl), typeof(MetroWindow));

        public MetroWindow()
        {
            // One cell holds the content and, drawn after it and so on top, the flyouts.
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var flyouts = new FrameworkElementFactory(typeof(ContentPresenter));
            flyouts.SetBinding(ContentPresenter.ContentProperty,
                new Binding("Flyouts") { RelativeSource = RelativeSource.TemplatedParent });
            grid.AppendChild(flyouts);
            var root = new FrameworkElementFactory(typeof(AdornerDecorator));
            root.AppendChild(grid);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(root);
            Template = new ControlTemplate(typeof(MetroWindow)) { VisualTree = border };
        }

        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }
    }
}
