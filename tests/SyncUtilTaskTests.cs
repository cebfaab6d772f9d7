/*
 * Runs SyncServer and SyncUtilTask under mono on a free local port. Checks that the tool prints
 * exactly the body the server wrote for the first sync.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SOLTAZO.Tests
{
    public class SyncUtilTaskTests
    {
        private static Process StartMono(string exe, string argument)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + argument);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        [Fact]
        public void PrintsTheBodyTheServerSent()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so
            // the server process can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string prefix = "http://127.0.0.1:" + port + "/soltazo/";

            Process server = StartMono("SyncServer.exe", prefix);
            try
            {
                // Reading this first line waits until the server is listening, so the sync request
                // is not sent too early.
                Assert.Equal("Listening on " + prefix, server.StandardOutput.ReadLine());

                Process sync = StartMono("SyncUtilTask.exe", prefix + "SyncNow");
                // Output is read to the end before waiting, so a full output pipe cannot block the
                // child process.
                string printed = sync.StandardOutput.ReadToEnd();
                Assert.True(sync.WaitForExit(30000));
                Assert.Equal(0, sync.ExitCode);

                string sent = server.StandardOutput.ReadLine();
                Assert.StartsWith("Sync 1 started at ", sent);
                Assert.Equal(sent, printed);
            }
            finally
            {
                // The server loops until stopped, so it is killed even when an assertion fails.
                server.Kill();
            }
        }
    }
}
