// Stand-in for the sign-in/licence server: answers every request of the sign-in library with a refusal, always; it never issues a token.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    public class RefusingServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string Address { get; }

        public RefusingServer(int port)
        {
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                // Device code, token, refresh, logout, user info: all refused as an unauthorised client.
                Console.WriteLine("refused: " + ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath);
                byte[] body = Encoding.UTF8.GetBytes("{\"error\":\"unauthorized_client\",\"error_description\":\"access refused\"}");
                ctx.Response.StatusCode = 401;
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }

        public static void Main(string[] args)
        {
            using (var server = new RefusingServer(args.Length > 0 ? int.Parse(args[0]) : 18080))
            {
                Console.WriteLine("licence server stand-in on " + server.Address + " (refuses everything); Enter stops it");
                Console.ReadLine();
            }
        }
    }
}
