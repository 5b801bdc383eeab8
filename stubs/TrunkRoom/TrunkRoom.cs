// Stand-in for the store (the "trunk room") the reader's download manager fetches bought books
// from: not the real server. It only hands out the book files it holds; it checks no account,
// rental or licence and sends no keys.
// Usage: mono TrunkRoom.exe <port> <books folder> [KB per second]; listens on http://127.0.0.1:<port>/.
//   GET <any path>?file=<name>   the book file <name> from the folder, or 404 when it is not there
// A proxy-form request (absolute URL) is answered the same way. The optional rate slows the
// sending down, so that a download can be watched.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace TrunkRoom
{
    public static class Program
    {
        private static string root;
        private static int rate;

        public static void Main(string[] args)
        {
            root = Path.GetFullPath(args[1]);
            rate = args.Length > 2 ? int.Parse(args[2]) : 0;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("TrunkRoom on port " + args[0] + " serving " + root);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                new Thread(() => Answer(ctx)) { IsBackground = true }.Start();
            }
        }

        private static void Answer(HttpListenerContext ctx)
        {
            try
            {
                string name = ctx.Request.QueryString["file"] ?? "";
                string file = Path.Combine(root, name);
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.RawUrl);
                if (name.Length == 0 || Path.GetFileName(name) != name || !File.Exists(file))
                {
                    ctx.Response.StatusCode = 404;
                }
                else
                {
                    using (FileStream fs = File.OpenRead(file))
                    {
                        ctx.Response.ContentType = "application/octet-stream";
                        ctx.Response.ContentLength64 = fs.Length;
                        byte[] buffer = new byte[rate > 0 ? rate * 1024 / 10 : 65536];
                        int length;
                        while ((length = fs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ctx.Response.OutputStream.Write(buffer, 0, length);
                            if (rate > 0)
                                Thread.Sleep(100);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            try { ctx.Response.Close(); } catch { }
        }
    }
}
