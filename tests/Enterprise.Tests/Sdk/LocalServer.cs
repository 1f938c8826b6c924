/*
 * A loopback HTTP server for the SDK tests. The constructor claims a free URL, starts an
 * HttpListener and runs Serve in the background. Serve handles one request at a time, saving its
 * method, path, query, headers and body, and answers with the current Status and Answer as JSON.
 * Tests therefore set those two before a call and read the request after it. Each request
 * overwrites the last one, and Dispose closes the listener, which makes the pending
 * GetContextAsync throw and Serve return.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Enterprise.Tests.Sdk
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 for the SDK tests: it keeps the last request and answers with the set status and body.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LocalServer()
        {
            Url = FreeUrl();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// An address on 127.0.0.1 at a port that is free now.
        /// </summary>
        public static string FreeUrl()
        {
            // Port 0 lets the system pick an unused port, which is read and then released; the URL
            // ends in / as HttpListener prefixes require.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        public string Url { get; }
        public int Status { get; set; } = 200;
        public string Answer { get; set; } = "";
        public string Method { get; private set; }
        public string Path { get; private set; }
        public NameValueCollection Query { get; private set; }
        public NameValueCollection Headers { get; private set; }
        public string Body { get; private set; }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Body = new StreamReader(context.Request.InputStream).ReadToEnd();
                Method = context.Request.HttpMethod;
                Path = context.Request.Url.AbsolutePath;
                Query = new NameValueCollection(context.Request.QueryString);
                Headers = new NameValueCollection(context.Request.Headers);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Answer);
                context.Response.StatusCode = Status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
