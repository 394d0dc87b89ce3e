using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PhotoSearch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenvoVo.Tests
{
    /// <summary>
    /// Runs an app in the plug-in host stand-in, a process of its own, with the photo search
    /// stand-in behind the proxy setting, and gives what the host printed.
    /// </summary>
    public static class AppSession
    {
        public const string Simple = "002_LiveSearchSimpleImageSearch/bin/{0}/net10.0/LiveSearch_SimpleImageSearch.dll";
        public const string Mashup = "003_MashupImageSearch/bin/{0}/net10.0/MashupImageSearch.dll";

        private static readonly Lazy<PhotoSearchServer> Server = new Lazy<PhotoSearchServer>(() => new PhotoSearchServer(0, Path.Combine(AppContext.BaseDirectory, "catalog.tsv")));

        /// <summary>The repository root and the build configuration, read off this assembly's folder.</summary>
        private static string Root { get { return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../..")); } }
        private static string Configuration { get { return new DirectoryInfo(AppContext.BaseDirectory).Parent.Name; } }

        /// <summary>The host's output cut at each "show": the text pictures of the tree, in order.</summary>
        public static string[] Shows(string output)
        {
            return output.Split(new[] { "ImageSearchVIew" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The lines of the thumbnails' images in a text picture.</summary>
        public static string Thumbnails(string show)
        {
            return string.Join("\n", show.Split('\n').Where(l => l.Contains("Image Source=") && !l.Contains("imgLarge")));
        }

        public static string Run(string app, string commands, params string[] flags)
        {
            return Run(Server.Value.Port, app, commands, flags);
        }

        /// <summary>As above, with the proxy at the given port; where nothing listens, every request fails.</summary>
        public static string Run(int proxyPort, string app, string commands, params string[] flags)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Path.Combine(Root, string.Format("stubs/SilverlightHost/bin/{0}/net10.0/SilverlightHost.dll", Configuration)));
            start.ArgumentList.Add(Path.Combine(Root, string.Format(app, Configuration)));
            foreach (string flag in flags) start.ArgumentList.Add(flag);
            start.Environment["http_proxy"] = start.Environment["HTTP_PROXY"] = "http://127.0.0.1:" + proxyPort;
            start.Environment.Remove("no_proxy");
            start.Environment.Remove("NO_PROXY");

            using (Process host = Process.Start(start))
            {
                Task<string> output = host.StandardOutput.ReadToEndAsync();
                Task<string> errors = host.StandardError.ReadToEndAsync();
                host.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
                host.StandardInput.Close();
                Assert.True(host.WaitForExit(60000), "the host did not stop");
                return output.Result + errors.Result;
            }
        }
    }
}
