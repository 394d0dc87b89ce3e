// Stand-in for Silverlight's Application, Deployment, MessageBox, SilverlightHost and
// DesignerProperties. The plug-in host stand-in sets Host.Source, raises Startup and shows
// RootVisual; MessageBox and unhandled errors are printed.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows
{
    public class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs(IDictionary<string, string> initParams) { InitParams = initParams; }
        public IDictionary<string, string> InitParams { get; private set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class Application
    {
        private UIElement _rootVisual;

        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public UIElement RootVisual
        {
            get { return _rootVisual; }
            set { if (_rootVisual == null) _rootVisual = value; }
        }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Builds the embedded XAML that uri names ("/Assembly;component/path.xaml") onto component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == parts[0]);
            // The path after ";component/" is used as the manifest resource name as written,
            // whereas Silverlight finds it among the assembly's compiled resources.
            using (Stream stream = assembly.GetManifestResourceStream(parts[1]))
            using (StreamReader reader = new StreamReader(stream))
            {
                Markup.XamlReader.Build(reader.ReadToEnd(), component);
            }
        }

        internal void RaiseStartup(IDictionary<string, string> initParams)
        {
            if (Startup != null) Startup(this, new StartupEventArgs(initParams));
        }

        internal void RaiseExit()
        {
            if (Exit != null) Exit(this, EventArgs.Empty);
        }

        /// <summary>An error that the loop's work threw: the app may handle it, else it is printed.</summary>
        internal static void ReportUnhandled(Exception ex)
        {
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (Current != null && Current.UnhandledException != null) Current.UnhandledException(Current, e);
            if (!e.Handled) Console.Error.WriteLine("unhandled: " + ex);
        }
    }

    public class Deployment
    {
        private static Deployment _current;
        private readonly Dispatcher _dispatcher = new Dispatcher();

        public static Deployment Current { get { return _current ?? (_current = new Deployment()); } }
        public Dispatcher Dispatcher { get { return _dispatcher; } }
    }

    public static class MessageBox
    {
        /// <summary>
        /// Returns nothing and only prints, unlike Silverlight, which shows a modal dialog and
        /// returns a MessageBoxResult.
        /// </summary>
        public static void Show(string messageBoxText)
        {
            Console.WriteLine("message box: " + messageBoxText);
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Uri Source { get; internal set; }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        /// <summary>True when the host says a designer runs the app.</summary>
        internal static bool IsInDesignTool;

        public static bool GetIsInDesignMode(System.Windows.DependencyObject element) { return IsInDesignTool; }
    }
}
