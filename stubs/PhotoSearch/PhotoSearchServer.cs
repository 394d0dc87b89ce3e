// Stand-in for the image search services that the models call (Live Search, Flickr, Daum and
// Naver) and for the images that their results name. It is reached as the HTTP proxy, listens on
// 127.0.0.1 only, and searches catalog.tsv for the keyword in titles and tags, whatever the case,
// paging the matches by each request's own paging parameters. Images are blank placeholders; any
// other URL answers 404. The answers carry what the models read, and any key is taken.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace PhotoSearch
{
    public class CatalogPhoto
    {
        public string Id, Title, Owner, ThumbnailFormat, Page;
        public string[] Tags;

        public bool Matches(string keyword)
        {
            if (string.IsNullOrWhiteSpace(keyword)) return false;
            // Only whole title words, split on single spaces, and whole tags are compared, so
            // "cats" does not find "cat". Flickr's own text search also looks in descriptions.
            return Title.Split(' ').Concat(Tags).Any(word => string.Equals(word, keyword.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }

    public class PhotoSearchServer : IDisposable
    {
        private static readonly byte[] BlankGif = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");
        private const int LargeImageBytes = 256 * 1024;
        private const int ChunkBytes = 16 * 1024;
        private const int ChunkPause = 60;
        private readonly TcpListener _listener;
        private readonly List<CatalogPhoto> _catalog;

        public PhotoSearchServer(int port, string catalogPath)
        {
            _catalog = File.ReadAllLines(catalogPath).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t'))
                .Select(f => new CatalogPhoto { Id = f[0], Title = f[1], Tags = f[2].Split(' '), Owner = f[3], ThumbnailFormat = f[4], Page = f.Length > 5 ? f[5] : null }).ToList();
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        public void Dispose() { _listener.Stop(); }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            try { Answer(client); }
            catch (IOException) { } // the client went away before the answer was sent
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
                string host = "";
                for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = line.Substring(5).Trim();
                if (requestLine.Length < 2) return;

                Uri uri = Uri.IsWellFormedUriString(requestLine[1], UriKind.Absolute) ? new Uri(requestLine[1]) : new Uri("http://" + host + requestLine[1]);
                int status = 200;
                string contentType;
                byte[] body = Answer(uri, out contentType);
                if (body == null)
                {
                    status = 404;
                    contentType = "text/plain";
                    body = Encoding.ASCII.GetBytes("not found");
                }
                string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n", status, status == 200 ? "OK" : "Not Found", contentType, body.Length);
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                // Large bodies go out in paced chunks, as over a slow line, so a download reports its progress.
                for (int sent = 0; sent < body.Length; sent += ChunkBytes)
                {
                    if (sent > 0) Thread.Sleep(ChunkPause);
                    stream.Write(body, sent, Math.Min(ChunkBytes, body.Length - sent));
                }
            }
        }

        /// <summary>The answer to one URL, or null where nothing is served.</summary>
        private byte[] Answer(Uri uri, out string contentType)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
            string host = uri.Host.ToLowerInvariant();
            string path = uri.AbsolutePath;
            contentType = "text/xml; charset=utf-8";
            XDocument answer = null;

            if (host == "api.search.live.net" && path == "/xml.aspx")
                answer = Live(query["Query"], Number(query["Image.Offset"], 0), Number(query["Image.Count"], 10));
            else if (host == "api.flickr.com" && path == "/services/rest/" && query["method"] == "flickr.photos.search")
                answer = Flickr(query["text"], Number(query["page"], 1), Number(query["per_page"], 100));
            else if (host == "apis.daum.net" && path == "/search/image")
                answer = Daum(query["q"], Number(query["pageno"], 1), Number(query["result"], 10));
            else if (host == "openapi.naver.com" && path == "/search" && query["target"] == "image")
                answer = Naver(query["query"], Number(query["start"], 1), Number(query["display"], 10));

            if (answer != null) return Encoding.UTF8.GetBytes(answer.ToString());
            return Image(path, out contentType);
        }

        private static int Number(string value, int otherwise)
        {
            int number;
            return int.TryParse(value, out number) ? number : otherwise;
        }

        /// <summary>The matches from a 0-based offset.</summary>
        private List<CatalogPhoto> Page(string keyword, int offset, int count)
        {
            return _catalog.Where(p => p.Matches(keyword)).Skip(Math.Max(offset, 0)).Take(Math.Max(count, 0)).ToList();
        }

        private static string ImageUrl(string host, CatalogPhoto photo, bool thumbnail)
        {
            return string.Format("http://{0}/images/{1}{2}.{3}", host, photo.Id, thumbnail ? "_t" : "", thumbnail ? photo.ThumbnailFormat : "jpg");
        }

        private static string SourcePage(string host, CatalogPhoto photo)
        {
            return photo.Page ?? "http://" + host + "/pages/" + photo.Id;
        }

        private XDocument Live(string keyword, int offset, int count)
        {
            XNamespace mms = "http://schemas.microsoft.com/LiveSearch/2008/04/XML/multimedia";
            const string host = "api.search.live.net";
            return new XDocument(new XElement("SearchResponse", new XAttribute(XNamespace.Xmlns + "mms", mms),
                new XElement(mms + "Image", new XElement(mms + "Results",
                    Page(keyword, offset, count).Select(p => new XElement(mms + "ImageResult",
                        new XElement(mms + "Title", p.Title),
                        new XElement(mms + "MediaUrl", ImageUrl(host, p, false)),
                        new XElement(mms + "Url", SourcePage(host, p)),
                        new XElement(mms + "Thumbnail",
                            new XElement(mms + "Url", ImageUrl(host, p, true)),
                            new XElement(mms + "ContentType", "image/" + (p.ThumbnailFormat == "jpg" ? "jpeg" : p.ThumbnailFormat)))))))));
        }

        private XDocument Flickr(string keyword, int page, int perPage)
        {
            // The photos element carries only page and perpage; Flickr's real answer also gives
            // pages and total.
            return new XDocument(new XElement("rsp", new XAttribute("stat", "ok"),
                new XElement("photos", new XAttribute("page", page), new XAttribute("perpage", perPage),
                    Page(keyword, (page - 1) * perPage, perPage).Select(p => new XElement("photo",
                        new XAttribute("id", p.Id), new XAttribute("owner", p.Owner), new XAttribute("secret", "s" + p.Id),
                        new XAttribute("server", "10" + p.Id[3]), new XAttribute("farm", "1"), new XAttribute("title", p.Title))))));
        }

        private XDocument Daum(string keyword, int page, int result)
        {
            const string host = "apis.daum.net";
            return new XDocument(new XElement("channel",
                Page(keyword, (page - 1) * result, result).Select(p => new XElement("item",
                    new XElement("title", p.Title),
                    new XElement("link", SourcePage(host, p)),
                    new XElement("image", ImageUrl(host, p, false)),
                    new XElement("thumbnail", ImageUrl(host, p, true))))));
        }

        private XDocument Naver(string keyword, int start, int display)
        {
            const string host = "openapi.naver.com";
            return new XDocument(new XElement("rss", new XElement("channel",
                Page(keyword, start - 1, display).Select(p => new XElement("item",
                    new XElement("title", p.Title),
                    new XElement("link", ImageUrl(host, p, false)),
                    new XElement("thumbnail", ImageUrl(host, p, true)))))));
        }

        /// <summary>A blank image for a catalog photo's image or thumbnail: ".../ID_t.jpg" or Flickr's ".../ID_SECRET_t.jpg".</summary>
        private byte[] Image(string path, out string contentType)
        {
            contentType = "image/gif";
            string name = Path.GetFileNameWithoutExtension(path);
            string id = name.Split('_')[0];
            CatalogPhoto photo = _catalog.FirstOrDefault(p => p.Id == id);
            if (photo == null) return null;
            bool thumbnail = name.EndsWith("_t");
            // Only the bare name, _m and _t are served here, so Flickr's other size suffixes, such
            // as _b, answer 404.
            if (!thumbnail && !name.EndsWith("_m") && name != id) return null;

            // Every image is sent as image/gif, even for a .jpg URL, and a full-size image is the
            // placeholder padded with zero bytes to 256 KB; the real image hosts send the actual
            // picture.
            byte[] image = new byte[thumbnail ? BlankGif.Length : LargeImageBytes];
            Array.Copy(BlankGif, image, BlankGif.Length);
            return image;
        }
    }
}
