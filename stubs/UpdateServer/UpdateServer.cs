// Update-server stand-in for TB3_System's SystemUpdater (TB3_System/Models/SystemUpdater.cs).
// Not part of the product: the tests compile it in and point the user setting UpdateServer at it.
// It listens on loopback only (http://127.0.0.1:<free port>/update/) and serves the protocol the
// updater reads: "version.txt" = the newest version, a line break, the installer's file name; and
// that file name = the installer bytes. Any other path answers 404.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TeachBoard.Stubs
{
    public sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread worker;
        private readonly string version;
        private readonly string fileName;
        private readonly byte[] file;

        /// <summary>Base address to put into the UpdateServer setting, ending in "/".</summary>
        public string Address { get; }

        public UpdateServer(string version, string fileName, byte[] file)
        {
            this.version = version;
            this.fileName = fileName;
            this.file = file;
            Address = "http://127.0.0.1:" + FreePort() + "/update/";
            listener.Prefixes.Add(Address);
            listener.Start();
            worker = new Thread(Serve) { IsBackground = true };
            worker.Start();
        }

        /// <summary>A loopback port nothing listens on (also used for "unreachable").</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }   // stopped

                var name = ctx.Request.Url.AbsolutePath.Substring("/update/".Length);
                byte[] body = null;
                if (name == "version.txt")
                    body = Encoding.UTF8.GetBytes(version + "\r\n" + fileName + "\r\n");
                else if (name == fileName)
                    body = file;

                try
                {
                    if (body == null)
                    {
                        ctx.Response.StatusCode = 404;
                    }
                    else
                    {
                        ctx.Response.ContentLength64 = body.Length;
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    ctx.Response.Close();
                }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
