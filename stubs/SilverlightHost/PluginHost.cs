// Stand-in for the page and the Silverlight plug-in that host an app: it sets up the page with the
// plug-in's object element, creates the app's App, raises Startup with the page's initParams,
// shows RootVisual and runs the UI loop. Typed commands, one a line, stand in for the user.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ZenvoVo.Tests")]

namespace SilverlightHost
{
    public class PluginHost
    {
        private readonly Application _app;
        private readonly TextWriter _out;

        /// <summary>Loads the app's assembly into the page and starts it.</summary>
        public PluginHost(string appAssemblyPath, bool htmlAccess, bool designer, string initParams, TextWriter output)
        {
            _out = output;
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(appAssemblyPath));
            string name = assembly.GetName().Name;

            HtmlElement plugin = CreateObjectElement(name, initParams);
            HtmlPage.SetUp(plugin, htmlAccess);
            System.ComponentModel.DesignerProperties.IsInDesignTool = designer;

            Type appType = assembly.GetTypes().First(t => typeof(Application).IsAssignableFrom(t));
            Run(() =>
            {
                Application app = (Application)Activator.CreateInstance(appType);
                // In Silverlight, Host.Source is the address the .xap was actually downloaded
                // from; here it is always a fixed localhost ClientBin address built from the
                // assembly name, whatever page would have hosted it.
                app.Host.Source = new Uri("http://localhost/ClientBin/" + name + ".xap");
            });
            _app = Application.Current;
            Run(() => _app.RaiseStartup(ParseInitParams(initParams)));
            Run(() => ((FrameworkElement)_app.RootVisual).RaiseLoaded());
        }

        /// <summary>The plug-in's object element, its params and its install prompt.</summary>
        internal static HtmlElement CreateObjectElement(string name, string initParams)
        {
            HtmlElement plugin = new HtmlElement("object");
            plugin.SetAttribute("id", "silverlightControl");
            plugin.SetAttribute("data", "data:application/x-silverlight-2,");
            plugin.SetAttribute("type", "application/x-silverlight-2");
            plugin.SetAttribute("width", "100%");
            plugin.SetAttribute("height", "100%");
            string[][] parameters =
            {
                new[] { "source", "ClientBin/" + name + ".xap" },
                new[] { "onError", "onSilverlightError" },
                new[] { "background", "white" },
                new[] { "minRuntimeVersion", "2.0.31005.0" },
                new[] { "autoUpgrade", "true" },
                new[] { "initParams", initParams ?? "" },
            };
            foreach (string[] parameter in parameters)
            {
                HtmlElement param = new HtmlElement("param");
                param.SetAttribute("name", parameter[0]);
                param.SetAttribute("value", parameter[1]);
                plugin.AppendChild(param);
            }
            plugin.InnerText = "\n\t<!-- install prompt -->\n\t<a href=\"#install\">Install the plug-in</a>\n";
            return plugin;
        }

        public FrameworkElement Root { get { return (FrameworkElement)_app.RootVisual; } }

        private static IDictionary<string, string> ParseInitParams(string initParams)
        {
            return (initParams ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
        }

        /// <summary>Runs work as the loop would, then what it queued.</summary>
        private static void Run(Action action)
        {
            Deployment.Current.Dispatcher.BeginInvoke(action);
            Deployment.Current.Dispatcher.RunIdle();
        }

        /// <summary>Reads commands until quit or the end of input, running the loop between them.</summary>
        public void RunCommands(TextReader input)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (string line = input.ReadLine(); line != null; line = input.ReadLine())
                {
                    lines.Add(line);
                    Deployment.Current.Dispatcher.BeginInvoke(() => { }); // wakes the loop
                }
                lines.CompleteAdding();
                Deployment.Current.Dispatcher.BeginInvoke(() => { });
            }) { IsBackground = true }.Start();

            while (true)
            {
                Deployment.Current.Dispatcher.RunUntil(() => lines.Count > 0 || lines.IsCompleted, TimeSpan.FromDays(1));
                string line;
                if (!lines.TryTake(out line)) break;
                string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                Execute(words);
                _out.Flush();
            }
            Run(() => _app.RaiseExit());
            _out.Flush();
        }

        private void Execute(string[] words)
        {
            switch (words[0])
            {
                case "show":
                    Show(Root, 0);
                    break;
                case "type":
                    TextBox box = (TextBox)Find(words[1]);
                    Run(() => box.Text = words.Length > 2 ? words[2] : "");
                    break;
                case "click":
                    ButtonBase button = (ButtonBase)(words.Length > 2 ? ItemChild(words[1], words[2]) : Find(words[1]));
                    Run(() => button.PerformClick());
                    break;
                case "select":
                    Selector selector = (Selector)Find(words[1]);
                    Run(() => selector.SelectedIndex = int.Parse(words[2]));
                    break;
                case "wheel":
                    UIElement over = (UIElement)Find(words[1]);
                    // The pointer here is synthetic. MouseEnter is raised on the named element at
                    // a fixed point (10,10), and it is never followed by MouseLeave.
                    Run(() => over.RaiseMouse(0, new Point(10, 10)));
                    ScriptObject wheel = new ScriptObject();
                    wheel.SetProperty("wheelDelta", 120.0 * double.Parse(words[2], CultureInfo.InvariantCulture));
                    // A browser would give onmousewheel the real pointer offset; here the offset
                    // is always 10,10, the same point used for MouseEnter above.
                    Run(() => HtmlPage.Plugin.RaiseEvent("onmousewheel", new HtmlEventArgs(wheel) { OffsetX = 10, OffsetY = 10 }));
                    break;
                case "wait":
                    Deployment.Current.Dispatcher.Run(TimeSpan.FromMilliseconds(int.Parse(words[1])));
                    break;
                default:
                    _out.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }

        private object Find(string name)
        {
            object element = Root.FindName(name);
            if (element == null) throw new ArgumentException("no element named " + name);
            return element;
        }

        /// <summary>"NAME INDEX CHILD": the element CHILD in item INDEX of the items control NAME.</summary>
        private object ItemChild(string itemsControl, string rest)
        {
            string[] parts = rest.Split(' ');
            FrameworkElement item = (FrameworkElement)VisualTreeHelper.GetChild((DependencyObject)Find(itemsControl), int.Parse(parts[0]));
            return item.FindName(parts[1]);
        }

        /// <summary>A text picture of the tree: one element a line, indented by depth.</summary>
        private void Show(DependencyObject element, int depth)
        {
            StringBuilder line = new StringBuilder(new string(' ', depth * 2) + element.GetType().Name);
            FrameworkElement framework = element as FrameworkElement;
            if (framework != null && !string.IsNullOrEmpty(framework.Name)) line.Append(" " + framework.Name);
            if (element is TextBlock) line.Append(" Text=\"" + ((TextBlock)element).Text + "\"");
            if (element is TextBox) line.Append(" Text=\"" + ((TextBox)element).Text + "\"");
            if (element is ContentControl && ((ContentControl)element).Content is string) line.Append(" Content=\"" + ((ContentControl)element).Content + "\"");
            if (element is Control && !((Control)element).IsEnabled) line.Append(" IsEnabled=False");
            if (element is Selector) line.Append(" SelectedIndex=" + ((Selector)element).SelectedIndex);
            if (element is Image && ((Image)element).Source is System.Windows.Media.Imaging.BitmapImage) line.Append(" Source=" + ((System.Windows.Media.Imaging.BitmapImage)((Image)element).Source).UriSource);
            if (element is RangeBase) line.Append(" Value=" + ((RangeBase)element).Value.ToString(CultureInfo.InvariantCulture));
            if (element is UIElement && ((UIElement)element).Visibility != Visibility.Visible) line.Append(" Visibility=" + ((UIElement)element).Visibility);
            if (element is ScrollViewer) line.Append(" VerticalOffset=" + ((ScrollViewer)element).VerticalOffset.ToString(CultureInfo.InvariantCulture) + " ScrollableHeight=" + ((ScrollViewer)element).ScrollableHeight.ToString(CultureInfo.InvariantCulture));
            _out.WriteLine(line);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++) Show(VisualTreeHelper.GetChild(element, i), depth + 1);
        }
    }
}
