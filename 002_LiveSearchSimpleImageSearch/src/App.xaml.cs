using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using LiveSearch_SimpleImageSearch.View;
using LiveSearch_SimpleImageSearch.Commands;

namespace LiveSearch_SimpleImageSearch
{
    public partial class App : Application
    {
        /// <summary>
        /// True when there is no HTML host. The view model treats this as design mode and shows
        /// sample data.
        /// </summary>
        public static bool IsBlend
        {
            get
            {
                return !HtmlPage.IsEnabled;
            }
        }

        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            // Init is idempotent, so constructing App again does not add a second SelectionChanged
            // subscription.
            CommandRegister.Init();

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new ImageSearchVIew();
        }

        private void Application_Exit(object sender, EventArgs e)
        {
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism. On IE this will display it a yellow alert 
            // icon in the status bar and Firefox will display a script error.
            if (!System.Diagnostics.Debugger.IsAttached)
            {

                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                e.Handled = true;
                // Reporting is queued on the dispatcher so the browser call runs after this
                // handler returns.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }
        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            // Any failure while reporting is swallowed, since this path already handles an
            // unhandled error.
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Keeps the text inside the double-quoted script literal. Backslashes are doubled
                // first so later escapes are not doubled again, and "\r\n" is replaced before "\n"
                // and "\r" so one CRLF yields a single \n.
                errorMsg = errorMsg.Replace("\\", "\\\\").Replace('"', '\'').Replace("\r\n", @"\n").Replace("\n", @"\n").Replace("\r", @"\n");

                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight 2 Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
    }
}
