// Stand-in for the file part of the Backendless server: it keeps one file store per app and
// serves it under any of the app's API keys.
//   GET <address><appId>/<any key>/files/<path>  answers the file kept under <folder>/<appId>/files/<path>, or 404
//   PUT <address><appId>/<any key>/files/<path>  stores the request body there
// Usage: BackendlessServer.exe <folder> <address>, such as BackendlessServer.exe /tmp/backend http://localhost:8085/
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace BackendlessServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: BackendlessServer.exe <folder> <address>");
                return 2;
            }

            string folder = Path.GetFullPath(args[0]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[1]);
            listener.Start();
            Console.WriteLine("Keeping files in " + folder + ", listening on " + args[1]);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(folder, context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(string folder, HttpListenerContext context)
        {
            string[] segments = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            if (segments.Length < 4 || segments[2] != "files")
            {
                context.Response.StatusCode = 404;
                return;
            }

            string filePath = Path.Combine(new[] { folder, segments[0], "files" }.Concat(segments.Skip(3)).ToArray());
            if (context.Request.HttpMethod == "PUT")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (FileStream file = File.Create(filePath))
                {
                    context.Request.InputStream.CopyTo(file);
                }
            }
            else if (File.Exists(filePath))
            {
                byte[] content = File.ReadAllBytes(filePath);
                context.Response.ContentLength64 = content.Length;
                context.Response.OutputStream.Write(content, 0, content.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }
    }
}
