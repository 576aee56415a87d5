// Stand-in for the licence server behind LicenseManagement.ApiClient's ApiClient: answers its routes on 127.0.0.1 and always
// refuses - it holds no licence, activates nothing, takes nothing back and knows no product.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public class LicenseServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LicenseServer(int port)
        {
            Url = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(Url + "/");
        }

        public string Url { get; }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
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
                    return;
                }
                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string method = context.Request.HttpMethod;
            string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            string route = path.Length > 1 ? path[0] + "/" + path[1] : path[0];
            int status = 200;
            string body = "[]";

            if (method == "GET" && route == "Computer/TryFetchLicenses" && path.Length > 2)
            {
                context.Response.AddHeader("ExceptionMessage", $"No licence for {Uri.UnescapeDataString(path[2])} on this computer.");
            }
            else if (method == "GET" && (route == "Computer/FetchLicenses" || route == "Applications/Licenses"
                || route == "Computer/FetchNetworkLicenses" || route == "Applications/NetworkLicenses"))
            {
                // No licences, no network licences under any code.
            }
            else if (method == "POST" && route == "NetworkLicense")
            {
                // No machine holds a network licence.
            }
            else if (method == "POST" && route == "Computer/InsertNetworkLicense")
            {
                status = (int)HttpStatusCode.Forbidden;
                body = $"{{\"StatusCode\":{status}}}";
            }
            else if (method == "POST" && route == "Computer/ReturnLicenses")
            {
                status = (int)HttpStatusCode.Forbidden;
                body = "";
            }
            else
            {
                // Product/{name} and anything else: nothing known.
                status = (int)HttpStatusCode.NotFound;
                body = "";
            }

            Console.WriteLine($"{method} {context.Request.Url.PathAndQuery} -> {status} {body}");
            byte[] data = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
