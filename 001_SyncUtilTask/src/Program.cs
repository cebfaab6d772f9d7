/*
 * Sends a GET request to a built-in local URL, or to the first command-line argument, and prints
 * the response body.
 */
using System;
using System.Net; 

namespace SyncUtilTask
{
    class Program
    {
        static void Main(string[] args)
        {
            string url = "http://localhost/soltazo/SyncNow";
            if (args.Length > 0)
                url = args[0];
            using (WebClient wc = new WebClient())
            {
                // WebClient throws a WebException on an HTTP error status or a failed connection,
                // and nothing here catches it.
                string res = wc.DownloadString(url);
                Console.Write(res);
            }
        }
    }
}
