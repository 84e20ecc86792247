using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DotNetService.Tests
{
    /// <summary>
    /// A web server on 127.0.0.1 for the URL tasks: /status/N answers status N with the body
    /// "answer to METHOD /status/N", and every request is kept as "METHOD path". It reads no
    /// request body: Mono's HttpListener refuses the POST without Content-Length that TaskWebService
    /// sends.
    /// </summary>
    public class Web
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> requests = new List<string>();

        public Web()
        {
            listener.Start();
            Url = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)listener.LocalEndpoint).Port);
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public bool Received(string request)
        {
            return Log.Wait(() => { lock (requests) { return requests.Contains(request); } });
        }

        private void Serve()
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                {
                    string[] requestLine = reader.ReadLine().Split(' ');
                    while (reader.ReadLine() != "")
                    {
                    }
                    string request = requestLine[0] + " " + requestLine[1];
                    lock (requests)
                    {
                        requests.Add(request);
                    }
                    string body = "answer to " + request;
                    byte[] response = Encoding.ASCII.GetBytes(string.Format(
                        "HTTP/1.1 {0} Status\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n{2}", requestLine[1].Split('/')[2], body.Length, body));
                    client.GetStream().Write(response, 0, response.Length);
                }
            }
        }
    }
}
