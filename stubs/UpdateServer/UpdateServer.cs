// Stand-in for the update service that the tray updater asks: not the real server.
// Usage: mono UpdateServer.exe <port> <releases folder>; listens on http://127.0.0.1:<port>/.
// The folder holds <kind>/<version>/<file> for the kinds winsetup, winplay, winsetup_lite and
// winplay_lite, and lang/<version>/<locale>.xml for the language packs.
//   GET /dravelor/versions/?v=..&p=..&l=..[&a=2]  the newest version, player (pver) and language
//       pack (lang) held, as XML; a=2 asks for the Lite product (winsetup_lite, winplay_lite)
//   GET /dravelor/versions/lang/?locale=xx         the newest language pack held for that locale
//   GET /dravelor/versions/<kind>/<version>/<file> that file
// Files are sent whole or from the start of a "Range: bytes=N-[M]" header on.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace UpdateServer
{
    public static class Program
    {
        private const string Prefix = "/dravelor/versions/";
        private static string root;

        public static void Main(string[] args)
        {
            root = Path.GetFullPath(args[1]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("UpdateServer on port " + args[0] + " serving " + root);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Answer(ctx);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                try { ctx.Response.Close(); } catch { }
            }
        }

        private static void Answer(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Replace('\\', '/');
            Console.WriteLine(ctx.Request.HttpMethod + " " + path + ctx.Request.Url.Query);
            if (!path.StartsWith(Prefix))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            string rest = path.Substring(Prefix.Length).Trim('/');
            if (rest == "")
            {
                string lite = ctx.Request.QueryString["a"] == "2" ? "_lite" : "";
                string xml = "<versions><version>" + Newest("winsetup" + lite) + "</version><pver>" + Newest("winplay" + lite)
                    + "</pver><lang>" + Newest("lang") + "</lang></versions>";
                Send(ctx, Encoding.UTF8.GetBytes(xml), "text/xml");
                return;
            }
            string file = null;
            if (rest == "lang")
            {
                string locale = Path.GetFileName(ctx.Request.QueryString["locale"] ?? "");
                string version = Newest("lang", locale + ".xml");
                if (version != "0.0")
                    file = Path.Combine(root, "lang", version, locale + ".xml");
            }
            else if (!rest.Split('/').Contains(".."))
            {
                file = Path.Combine(root, rest);
            }
            if (file == null || !File.Exists(file))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            Send(ctx, File.ReadAllBytes(file), "application/octet-stream");
        }

        /// <summary>The highest version folder under kind (holding the file, if one is named); "0.0" when none.</summary>
        private static string Newest(string kind, string file = null)
        {
            string dir = Path.Combine(root, kind);
            if (!Directory.Exists(dir))
                return "0.0";
            string best = "0.0";
            foreach (string sub in Directory.GetDirectories(dir))
            {
                string name = Path.GetFileName(sub);
                if ((file == null || File.Exists(Path.Combine(sub, file))) && Compare(name, best) > 0)
                    best = name;
            }
            return best;
        }

        private static int Compare(string a, string b)
        {
            int[] x = a.Split('.').Select(Part).ToArray();
            int[] y = b.Split('.').Select(Part).ToArray();
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int d = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
                if (d != 0)
                    return d;
            }
            return 0;
        }

        private static int Part(string s)
        {
            int n;
            return int.TryParse(s, out n) ? n : 0;
        }

        private static void Send(HttpListenerContext ctx, byte[] data, string type)
        {
            long from = 0, to = data.Length - 1;
            string range = ctx.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                string[] ends = range.Substring(6).Split(',')[0].Split('-');
                from = long.Parse(ends[0]);
                if (ends.Length > 1 && ends[1] != "")
                    to = Math.Min(to, long.Parse(ends[1]));
                if (from > to)
                {
                    ctx.Response.StatusCode = 416;
                    ctx.Response.AddHeader("Content-Range", "bytes */" + data.Length);
                    return;
                }
                ctx.Response.StatusCode = 206;
                ctx.Response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + data.Length);
            }
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = to - from + 1;
            ctx.Response.OutputStream.Write(data, (int)from, (int)(to - from + 1));
        }
    }
}
