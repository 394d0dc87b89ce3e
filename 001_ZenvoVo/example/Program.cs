// A few of the library's calls on input that this example makes, and what they give.
using System;
using System.Collections.Generic;
using System.Windows;
using ZenvoVo.Collections;
using ZenvoVo.Utility;
using ZenvoVo.XmlSerializer;

namespace ZenvoVo.Example
{
    public class Photo
    {
        public string Title { get; set; }
        public List<string> Tags { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            QueryStringHelper query = new QueryStringHelper("http://example.org/search?q=black%20cat&page=2");
            query.QueryString["page"] = "3";
            Console.WriteLine("query:  {0} -> {1}", query.QueryString["q"], query);

            Console.WriteLine("color:  #FF8000 -> {0}", "#FF8000".ToColor());

            // The right edge, 90 + 30 = 120, and the top, -5, both lie outside the 100x100 screen
            // rect passed in.
            Rect aligned = new Rect(90, -5, 30, 20).AlignInScreen(new Rect(0, 0, 100, 100));
            Console.WriteLine("rect:   (90,-5 30x20) in 100x100 -> ({0},{1})", aligned.X, aligned.Y);

            ObservableDictionary<string, int> sizes = new ObservableDictionary<string, int>();
            // The handler sets IsCanceled only for Remove actions, so the Add below goes through
            // and only the Remove on the next line meets the veto.
            sizes.CollectionChanging += (s, e) => e.IsCanceled = e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove;
            sizes.Add("thumbnail", 120);
            Console.WriteLine("veto:   Remove(thumbnail) -> {0}, count {1}", sizes.Remove("thumbnail"), sizes.Count);

            // TrimStart drops a leading U+FEFF byte-order mark from the serialized text; text
            // without one is unchanged.
            string xml = new Photo { Title = "Sleeping cat", Tags = new List<string> { "cat", "pet" } }.SerializeToXml().TrimStart('\uFEFF');
            // Newlines become spaces so the whole document prints on one console line.
            Console.WriteLine("xml:    {0}", xml.Replace(Environment.NewLine, " "));
        }
    }
}
