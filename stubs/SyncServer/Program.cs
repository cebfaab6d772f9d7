// Stand-in for the SOLTAZO server's SyncNow endpoint, which is not in this repository. A GET of
// <prefix>SyncNow counts one more sync and answers its number and start time as plain text; any other
// path answers 404. It runs until stopped.
using System;
using System.Net;
using System.Text;

namespace SyncServer
{
    class Program
    {
        static void Main(string[] args)
        {
            string prefix = "http://localhost:80/soltazo/";
            if (args.Length > 0)
                prefix = args[0];

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening on " + prefix);

            string syncPath = new Uri(prefix).AbsolutePath + "SyncNow";
            int syncs = 0;
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerResponse response = context.Response;
                if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == syncPath)
                {
                    syncs++;
                    string body = "Sync " + syncs + " started at " + DateTime.Now.ToString("o");
                    Console.WriteLine(body);
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    response.ContentType = "text/plain; charset=utf-8";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
                response.Close();
            }
        }
    }
}
