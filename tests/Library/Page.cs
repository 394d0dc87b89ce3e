using System;
using System.Windows;
using System.Windows.Browser;
using SilverlightHost;

namespace ZenvoVo.Tests.Library
{
    /// <summary>
    /// The page and the app that the library's calls run in: the host stand-in's own object
    /// element, an Application served from http, and the UI loop.
    /// </summary>
    internal static class Page
    {
        static Page()
        {
            new Application();
            Application.Current.Host.Source = new Uri("http://localhost/ClientBin/App.xap");
            HtmlPage.SetUp(PluginHost.CreateObjectElement("App", "theme=dark, size=2,broken, feed=/photos?q=cat"), true);
        }

        /// <summary>Makes the UI loop this thread's: async completions then come back to it.</summary>
        public static void Ensure()
        {
            Deployment.Current.Dispatcher.RunUntil(() => true, TimeSpan.Zero);
        }

        public static bool RunUntil(Func<bool> done, int milliseconds = 5000)
        {
            Ensure();
            return Deployment.Current.Dispatcher.RunUntil(done, TimeSpan.FromMilliseconds(milliseconds));
        }
    }
}
