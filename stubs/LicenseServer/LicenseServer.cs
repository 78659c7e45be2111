// Licence-server stand-in (stub, not the real server): a small HTTP server on loopback for tests and
// tries of TB3_Class.TB_UAM. It answers the requests TB_UAM sends to the URLs of UAM_Comon - point
// TB_UAM at it with the environment variable TB_LICENSE_SERVER=<BaseUrl> - and it ALWAYS REFUSES:
//   GET  <any path>                       -> 200 (the server is reachable)
//   POST php/tblicense_register.php       -> "limit"  (TB_UAM: Failure, LimitOver)
//   POST php/tblicense_confirmation.php   -> "limit"  (TB_UAM: Failure, LimitOver)
//   POST php/tblicense_release.php        -> "False"  (TB_UAM: Failure)
//   anything else                         -> 404
// It never grants a licence. Keys posted (form field "license") are kept in PostedKeys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TeachBoard.Stubs
{
    public sealed class LicenseServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;
        private readonly List<string> postedKeys = new List<string>();

        // Base URL (http://127.0.0.1:<free port>/), the value for TB_LICENSE_SERVER
        public string BaseUrl { get; private set; }

        public LicenseServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public string[] PostedKeys
        {
            get { lock (postedKeys) { return postedKeys.ToArray(); } }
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
                    return;     // stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    // the client went away; serve the next request
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string answer = null;
            int status = 200;

            if (request.HttpMethod == "GET")
            {
                answer = "";
            }
            else if (request.HttpMethod == "POST")
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                foreach (string pair in body.Split('&'))
                {
                    if (pair.StartsWith("license="))
                    {
                        lock (postedKeys) { postedKeys.Add(Uri.UnescapeDataString(pair.Substring(8).Replace('+', ' '))); }
                    }
                }
                if (path.EndsWith("/php/tblicense_register.php") || path.EndsWith("/php/tblicense_confirmation.php"))
                {
                    answer = "limit";
                }
                else if (path.EndsWith("/php/tblicense_release.php"))
                {
                    answer = "False";
                }
            }
            if (answer == null)
            {
                status = 404;
                answer = "not found";
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (Exception)
            {
            }
            thread.Join(2000);
        }
    }
}
