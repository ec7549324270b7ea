using System;
using System.Windows;
using LauncherCommon.Core;
using LauncherCommon.Window;

namespace Launcher
{
    public static class Program
    {
        /// <summary>
        /// Loads the settings, then shows the launcher window the settings ask for.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            Settings.Load(new AppLauncherSettings());
            Window window = Settings.IsCustomLauncher ? (Window)new LauncherCustom() : new LauncherMain();
            // The loading window came first, so the launcher's window is named the main one here.
            application.MainWindow = window;
            application.Run(window);
        }
    }
}
