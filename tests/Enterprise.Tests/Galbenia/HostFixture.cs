/*
 * Boots the web host once for a test class and gives the tests an HttpClient pointed at it. A
 * loopback port is taken by binding to port 0 and releasing it. A content folder named after that
 * port receives an appsettings.json whose Galbenia PathMap ties Tests to Enterprise.Tests.
 * System.Server.Run then runs on a background thread, so it cannot keep the test process alive.
 * The constructor waits until a TCP connect to the port succeeds, trying up to 100 times 100 ms
 * apart.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Enterprise.Tests.Galbenia
{
    /// <summary>
    /// Starts the web host through System.Server.Run on 127.0.0.1, once for the test class.
    /// </summary>
    public class HostFixture
    {
        public HttpClient Client { get; }

        public HostFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string contentRoot = Path.Combine(Path.GetTempPath(), "galbenia-host-" + port);
            Directory.CreateDirectory(contentRoot);
            File.WriteAllText(Path.Combine(contentRoot, "appsettings.json"), "{ \"Galbenia\": { \"PathMap\": { \"Tests\": \"Enterprise.Tests\" } } }");
            string url = "http://127.0.0.1:" + port;
            var thread = new Thread(() => System.Server.Run(new[] { "--urls", url, "--contentRoot", contentRoot })) { IsBackground = true };
            thread.Start();

            // Redirects stay unfollowed so the tests can read the 302 and its Location header
            // themselves.
            Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(url) };
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (var socket = new TcpClient("127.0.0.1", port)) break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
