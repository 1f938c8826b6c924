using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Enterprise.Tests.AcWeb
{
    /// <summary>
    /// Starts the accounting web program through its own start (Ac.Web.Ui.Program.Main) on
    /// 127.0.0.1 with its shipped appsettings.json, once for the test class.
    /// </summary>
    public class AcWebHostFixture
    {
        public Uri BaseAddress { get; }

        public AcWebHostFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            BaseAddress = new Uri("http://127.0.0.1:" + port);
            var thread = new Thread(() => global::Ac.Web.Ui.Program.Main(new[] { "--urls", BaseAddress.ToString(), "--contentRoot", AppContext.BaseDirectory })) { IsBackground = true };
            thread.Start();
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

        /// <summary>
        /// A client with its own session cookie.
        /// </summary>
        public HttpClient NewClient()
        {
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = BaseAddress };
        }
    }
}
