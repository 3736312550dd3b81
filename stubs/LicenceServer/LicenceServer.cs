// Stand-in for the licensing web service …/Activation/SimpleLicence.svc (SOAP 1.1, namespace
// http://tempuri.org/), which can't be reached from here. It always refuses: CheckForUpdates and
// PlaceOrder answer Success=false with an Error text, GetPrice answers no Amount; other operations
// get a SOAP fault. It listens on 127.0.0.1 and answers whatever host a request names, so the
// programs reach it through http_proxy=http://127.0.0.1:PORT.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    public class LicenceServer : IDisposable
    {
        private readonly TcpListener listener;

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// Starts listening on 127.0.0.1; port 0 takes a free one.
        /// </summary>
        public LicenceServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(client));
            }
        }

        private static void Answer(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                string action = "";
                int length = 0;
                bool expectContinue = false;
                string line;
                while ((line = ReadLine(stream)).Length > 0)
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0)
                        continue;
                    string name = line.Substring(0, colon).Trim().ToLowerInvariant();
                    string value = line.Substring(colon + 1).Trim();
                    if (name == "soapaction")
                        action = value.Trim('"');
                    else if (name == "content-length")
                        length = int.Parse(value);
                    else if (name == "expect")
                        expectContinue = value.ToLowerInvariant() == "100-continue";
                }
                if (expectContinue)
                    Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                // Only a Content-Length body is read here; a request body sent with chunked
                // transfer encoding, which an HTTP/1.1 service accepts, is not read in this stub.
                var body = new byte[length];
                for (int read = 0; read < length;)
                    read += stream.Read(body, read, length - read);

                string operation = action.Substring(action.LastIndexOf('/') + 1);
                string result = Result(operation);
                string status = result == null ? "500 Internal Server Error" : "200 OK";
                string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                    + "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                    + (result == null
                        ? "<s:Fault><faultcode>s:Client</faultcode><faultstring>Unknown operation " + operation + "</faultstring></s:Fault>"
                        : "<" + operation + "Response xmlns=\"http://tempuri.org/\"><" + operation + "Result xmlns:a=\"http://schemas.datacontract.org/2004/07/WebSimpleLicence\">"
                          + result + "</" + operation + "Result></" + operation + "Response>")
                    + "</s:Body></s:Envelope>";
                byte[] content = Encoding.UTF8.GetBytes(envelope);
                Write(stream, "HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: "
                    + content.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(content, 0, content.Length);
            }
        }

        /// <summary>
        /// The result element's content, or null for an operation the stand-in doesn't answer.
        /// </summary>
        private static string Result(string operation)
        {
            switch (operation)
            {
                case "CheckForUpdates":
                    return Refusal("Licenca ne omogoča posodobitev.");
                case "PlaceOrder":
                    return Refusal("Naročila ni mogoče sprejeti.");
                case "GetPrice":
                    return "";
                default:
                    return null;
            }
        }

        private static string Refusal(string error)
        {
            return "<a:Error>" + error + "</a:Error><a:Success>false</a:Success>";
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// LicenceServer.exe [port], 8731 by default; runs until it is stopped.
        /// </summary>
        private static void Main(string[] args)
        {
            using (var server = new LicenceServer(args.Length > 0 ? int.Parse(args[0]) : 8731))
            {
                Console.WriteLine("Licensing service stand-in on 127.0.0.1:" + server.Port + "; it refuses every request.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
