// Stand-in for the licence ("dog") server that the licence clients (055_JalviTecDogClient through its
// HostUrl setting, 013_GartaDorSDK) call. It always refuses: every licence request (verify, activate,
// update, status, unbind...) gets 403 and a refusal answer; only the reachability probe {HostUrl}dog/IsConn
// answers 200, so that the clients go on to ask and are refused. It listens on 127.0.0.1 only.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace LicenceServer
{
    public sealed class LicenceServer : IDisposable
    {
        public const string RefusalCode = "LICENCE_REFUSED";
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Starts listening on the given prefix, e.g. http://127.0.0.1:5081/.
        /// </summary>
        public LicenceServer(string prefix)
        {
            if (!new Uri(prefix).IsLoopback)
                throw new ArgumentException("the licence server stand-in listens on 127.0.0.1 only", nameof(prefix));
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            bool probe = context.Request.Url.AbsolutePath.EndsWith("/dog/IsConn", StringComparison.OrdinalIgnoreCase);
            string body = probe ? "true"
                : "{\"Code\":\"" + RefusalCode + "\",\"Msg\":\"licence refused: no licence is granted by this server\",\"Data\":null,\"Sign\":null}";
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = probe ? 200 : 403;
            context.Response.ContentType = probe ? "text/plain" : "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
