// Stand-in for the product's licence server (the SOAP 1.1 service behind FenvaRen's *Binding classes), which cannot be
// had. It listens on this machine and refuses every request: it answers that it is reachable, and then no serial is
// valid, no version allowed, no units, no activation (a SOAP fault), and no removal or request is accepted.
// Usage: LicenseServer.exe [port]   (default 8731; FenvaRen's LicenseServiceUrl setting points at it)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace LicenseServer
{
    public static class Program
    {
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        const string ServiceNs = "https://activation.example/activate_roboftp/";

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            Start(port);
            Console.WriteLine("Licence server stand-in listening on http://127.0.0.1:{0}/ (refuses every request)", port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1:port and answers on a background thread until the listener is stopped.</summary>
        public static HttpListener Start(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { break; }
                    catch (ObjectDisposedException) { break; }
                    Answer(context);
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context)
        {
            string operation = "";
            try
            {
                XDocument request = XDocument.Load(context.Request.InputStream);
                XElement body = request.Root.Element(XName.Get("Body", SoapNs));
                XElement call = body == null ? null : body.Elements().FirstOrDefault();
                if (call != null)
                    operation = call.Name.LocalName.EndsWith("Request") ? call.Name.LocalName.Substring(0, call.Name.LocalName.Length - "Request".Length) : call.Name.LocalName;
            }
            catch (System.Xml.XmlException) { }

            string result;
            switch (operation)
            {
                case "ServerReachable": result = "true"; break;
                case "GetUnits": result = "0"; break;
                case "SerialNumberValid":
                case "VersionAllowed":
                case "RemoveLicense":
                case "SubmitUpgradeRequestToSales":
                case "SubmitEvalExtensionRequest":
                case "SubmitReauthRequest": result = "false"; break;
                default: result = null; break; // ActivateLicense and anything else: a fault
            }

            string content = result != null
                ? string.Format("<{0}Response xmlns=\"{1}\"><Result>{2}</Result></{0}Response>", operation, ServiceNs, result)
                : string.Format("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>{0} refused: this licence server stand-in grants no licence.</faultstring></soap:Fault>",
                    operation.Length > 0 ? operation : "Request");
            byte[] bytes = Encoding.UTF8.GetBytes(string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"{0}\"><soap:Body>{1}</soap:Body></soap:Envelope>", SoapNs, content));
            context.Response.StatusCode = result != null ? 200 : 500;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
