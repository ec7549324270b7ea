using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace LauncherCommon.Service
{
    /// <summary>
    /// Asks the user through the launcher's window, on the UI thread from whichever thread calls.
    /// </summary>
    public static class DialogService
    {
        public static Task<MessageDialogResult> ShowMessage(string message, string title, MessageDialogStyle style)
        {
            return Application.Current.Dispatcher.Invoke(() => LauncherWindow.ShowMessageAsync(title, message, style));
        }

        /// <summary>
        /// Answers with the text entered, or null when the user cancels.
        /// </summary>
        public static Task<string> ShowInput(string message, string title, string defaultText)
        {
            return Application.Current.Dispatcher.Invoke(() =>
                LauncherWindow.ShowInputAsync(title, message, new MetroDialogSettings { DefaultText = defaultText }));
        }

        /// <summary>
        /// The launcher's own window; the loading window is a plain Window and never chosen.
        /// </summary>
        private static MetroWindow LauncherWindow => Application.Current.Windows.OfType<MetroWindow>().First();
    }
}
