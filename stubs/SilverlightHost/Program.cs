// Starts an app in the plug-in host stand-in:
//   SilverlightHost APP.dll [--no-html-access] [--designer] [--init-params "k=v,k=v"]
// then reads typed commands (show, type, click, select, wheel, wait, quit) from standard input.
using System;
using System.Linq;

namespace SilverlightHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: SilverlightHost APP.dll [--no-html-access] [--designer] [--init-params k=v,k=v]");
                return 2;
            }
            int initIndex = Array.IndexOf(args, "--init-params");
            string initParams = initIndex >= 0 && initIndex + 1 < args.Length ? args[initIndex + 1] : "";
            PluginHost host = new PluginHost(args[0], !args.Contains("--no-html-access"), args.Contains("--designer"), initParams, Console.Out);
            host.RunCommands(Console.In);
            return 0;
        }
    }
}
