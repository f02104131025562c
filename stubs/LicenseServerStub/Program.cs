// Stand-in for both licence servers (the activation host at DataHostAddress and the local license
// Web API). It is not the real server: it refuses every request, whatever its path or method,
// with 403 Forbidden, and prints one line per request: the method and the path.
// Usage: mono LicenseServerStub.exe [port]   (default 7111, on localhost)
using System;
using System.Net;

namespace LicenseServerStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 7111;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Console.WriteLine($"Licence server stand-in refusing every request on localhost:{port}");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}");
                try
                {
                    context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                    context.Response.Close();
                }
                catch (ObjectDisposedException)
                {
                    // The listener has already answered this request itself (411 for a body
                    // without a length).
                }
            }
        }
    }
}
