// Stand-in for the Awesomium renderer's core types (a renderer: plain stand-in, draws no page).
using System;

namespace Awesomium.Core
{
    public class WebViewEventArgs : EventArgs
    {
    }

    public delegate void WebViewEventHandler(object sender, WebViewEventArgs e);

    public class BeginNavigationRequestEventArgs : EventArgs
    {
        public BeginNavigationRequestEventArgs(Uri url)
        {
            Url = url;
        }

        public Uri Url { get; }

        public bool Cancel { get; set; }
    }

    public interface INavigationInterceptor
    {
        event EventHandler<BeginNavigationRequestEventArgs> BeginNavigation;
    }

    /// <summary>
    /// Every navigation of a WebControl passes through here; a handler that sets Cancel stops it.
    /// </summary>
    internal class NavigationInterceptor : INavigationInterceptor
    {
        public event EventHandler<BeginNavigationRequestEventArgs> BeginNavigation;

        internal bool Allows(object sender, Uri url)
        {
            var args = new BeginNavigationRequestEventArgs(url);
            BeginNavigation?.Invoke(sender, args);
            return !args.Cancel;
        }
    }
}
