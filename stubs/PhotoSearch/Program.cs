// Starts the photo search stand-in: PhotoSearch [port] (default: PHOTOSEARCH_PORT, else 8089).
using System;
using System.IO;
using System.Threading;

namespace PhotoSearch
{
    /// <summary>
    /// Serves the program folder's catalog.tsv until the process is killed.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PHOTOSEARCH_PORT") ?? "8089";
            using (PhotoSearchServer server = new PhotoSearchServer(int.Parse(port), Path.Combine(AppContext.BaseDirectory, "catalog.tsv")))
            {
                Console.WriteLine("photo search stand-in on 127.0.0.1:" + server.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
