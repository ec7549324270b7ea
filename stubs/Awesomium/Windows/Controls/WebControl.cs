// Stand-in for Awesomium's WebControl (a renderer: plain stand-in). It draws no page and reads
// nothing from the web; it keeps its addresses and raises its events so the launcher's code runs.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Awesomium.Core;

[assembly: XmlnsDefinition("http://schemas.awesomium.com/winfx", "Awesomium.Windows.Controls")]

namespace Awesomium.Windows.Controls
{
    public class ShowCreatedWebViewEventArgs : CancelEventArgs
    {
    }

    public delegate void ShowCreatedWebViewEventHandler(object sender, ShowCreatedWebViewEventArgs e);

    public class WebControl : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri),
            typeof(WebControl), new PropertyMetadata(null, OnSourceChanged, CoerceSource));

        private readonly NavigationInterceptor _interceptor = new NavigationInterceptor();

        public WebControl()
        {
            Loaded += (sender, e) => NativeViewInitialized?.Invoke(this, new WebViewEventArgs());
        }

        public event WebViewEventHandler NativeViewInitialized;

        public event ShowCreatedWebViewEventHandler ShowCreatedWebView;

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// The address the view would open a new window for.
        /// </summary>
        public Uri TargetURL { get; private set; }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(INavigationInterceptor) ? _interceptor : null;
        }

        /// <summary>
        /// A navigation the interceptor cancels leaves Source where it was.
        /// </summary>
        private static object CoerceSource(DependencyObject d, object value)
        {
            var control = (WebControl)d;
            var url = value as Uri;
            if (url == null || control._interceptor.Allows(control, url))
                return value;
            return control.Source;
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WebControl)d).TargetURL = e.NewValue as Uri;
        }
    }
}
