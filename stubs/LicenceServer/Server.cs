// Stand-in for the desktop tool's licence server (called by CLI.InfoHelpers): loopback only, knows no key, always refuses.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace LicenceServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>Base address, e.g. http://127.0.0.1:5080 (the ini setting "licenceServer").</summary>
        public string Url { get; }

        /// <summary>Starts answering on 127.0.0.1 at this port (0: a free one).</summary>
        public Server(int port = 0)
        {
            if (port == 0)
            {
                var tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                port = ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var query = context.Request.QueryString;
                int code = 200;
                object answer;
                if (string.IsNullOrEmpty(query["app"]) || string.IsNullOrEmpty(query["device"]))
                {
                    code = 400;
                    answer = new Dictionary<string, string> { ["status"] = "app and device are required" };
                }
                else if (context.Request.Url.AbsolutePath == "/api/check")
                {
                    // No device was ever activated here.
                    answer = new Dictionary<string, string> { ["status"] = "key not found", ["username"] = "" };
                }
                else if (context.Request.Url.AbsolutePath == "/api/active")
                {
                    // No key was ever issued here.
                    answer = new Dictionary<string, string> { ["status"] = "Key not found.." };
                }
                else
                {
                    code = 404;
                    answer = new Dictionary<string, string> { ["status"] = "not found" };
                }
                byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            using (var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 5080))
            {
                Console.WriteLine("Licence server stand-in on " + server.Url + " (refuses every check). Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
