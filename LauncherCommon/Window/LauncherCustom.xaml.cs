/*
 * Code-behind for a window that binds to the shared Root instance, loads settings when shown and
 * saves them on close. Its embedded news view stays on the configured news page: popup requests
 * and navigations elsewhere are cancelled and handed to the system browser, but only for absolute
 * http or https URLs.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Awesomium.Core;
using LauncherCommon.Core;
using MahApps.Metro.Controls.Dialogs;

namespace LauncherCommon.Window
{
    /// <summary>
    /// Interaction logic for LauncherCustom.xaml
    /// </summary>
    public partial class LauncherCustom
    {
        public LauncherCustom()
        {
            InitializeComponent();
            Loaded += (sender, args) => Settings.Loaded();
            Closing += (sender, args) => Settings.Instance.SaveSettings(false);
            DataContext = Root.Instance;
            // Gives the shared Root this window's flyout so other code can show server details
            // through it.
            Root.Instance.ServerInfoFlyout = ServerInfo;
            // Awesomium
            NewsView.ShowCreatedWebView += (sender, e) => 
            {
                var view = (Awesomium.Windows.Controls.WebControl)sender;
                OpenInSystemBrowser(view.TargetURL.AbsoluteUri);
                // Cancelling stops the control from opening its own popup view.
                e.Cancel = true;
            };
        }

        private static void OpenInSystemBrowser(string url)
        {
            Uri uri;
            // Relative or malformed URLs and other schemes, such as file:, are dropped so they
            // never reach Process.Start.
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                return;
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                return;
            Process.Start(uri.AbsoluteUri);
        }

        private void NewsView_NativeViewInitialized(object sender, WebViewEventArgs e)
        {
            // If the service is unavailable, navigation inside the news view goes unfiltered.
            var interceptor = NewsView.GetService(typeof(INavigationInterceptor)) as INavigationInterceptor;

            if (interceptor != null)
                interceptor.BeginNavigation += (sender2, ev) => 
                {
                    var url = ev.Url.ToString();
                    // The news page itself may load; the match is by exact string form.
                    if (url == Settings.LauncherSettings.NewsUri.ToString())
                        return;
                    OpenInSystemBrowser(url);
                    ev.Cancel = true;
                };
        }
    }
}
