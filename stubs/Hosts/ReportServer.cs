// Stand-in for the game's report server: an HTTP listener on 127.0.0.1 that answers /report/status from
// Status and keeps the form fields of each /report/index post.
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public class ReportServer
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>The server's address, e.g. http://127.0.0.1:40123, for the game data's "ip".</summary>
        public string Url { get; private set; }

        /// <summary>What /report/status answers; "0" turns the game's reporting off.</summary>
        public volatile string Status = "1";

        /// <summary>The form fields of each report, in order of arrival.</summary>
        public ConcurrentQueue<NameValueCollection> Reports { get; } = new ConcurrentQueue<NameValueCollection>();

        public void Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public void Stop() => _listener.Close();

        private async Task Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = await _listener.GetContextAsync();
                    string path = context.Request.Url.AbsolutePath, reply = "";
                    if (path == "/report/status")
                        reply = Status;
                    else if (path == "/report/index")
                        Reports.Enqueue(HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd()));
                    else
                        context.Response.StatusCode = 404;
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
            catch (System.ObjectDisposedException)
            {
            }
        }
    }
}
