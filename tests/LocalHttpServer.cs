using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// An HTTP listener on loopback that answers each request with the handler's status and body.
    /// </summary>
    internal class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LocalHttpServer(Func<HttpListenerRequest, string, Tuple<int, byte[]>> handler)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(Address);
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = _listener.GetContext();
                        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        var answer = handler(context.Request, body);
                        context.Response.StatusCode = answer.Item1;
                        try
                        {
                            context.Response.OutputStream.Write(answer.Item2, 0, answer.Item2.Length);
                            context.Response.Close();
                        }
                        catch (HttpListenerException)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public string Address { get; }

        public static Tuple<int, byte[]> Text(string text, int status = 200)
        {
            return Tuple.Create(status, Encoding.UTF8.GetBytes(text));
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
