/*
 * Builds a fixed folder tree in a random temporary folder, picks a free loopback port, and starts
 * a Python FTP server process there with the test login and write access. The constructor returns
 * only once the port accepts connections. Dispose kills the process and deletes the tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TELLAVIA.Tests
{
    /// <summary>
    /// Debian's pyftpdlib on a free loopback port, serving a temporary folder with write access.
    /// </summary>
    public class FtpServer : IDisposable
    {
        public const string User = "tester";
        public const string Password = "secret";
        public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly string Server;
        private readonly Process process;

        public FtpServer()
        {
            Directory.CreateDirectory(Path.Combine(Root, "list", "one"));
            Directory.CreateDirectory(Path.Combine(Root, "list", "two"));
            File.WriteAllText(Path.Combine(Root, "list", "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(Root, "list", "b.txt"), "beta");
            Directory.CreateDirectory(Path.Combine(Root, "dated"));
            File.WriteAllText(Path.Combine(Root, "dated", "new.txt"), "new");
            File.WriteAllText(Path.Combine(Root, "dated", "old file.txt"), "old");
            // The old write time makes the server list this file with a year in place of a clock
            // time.
            File.SetLastWriteTime(Path.Combine(Root, "dated", "old file.txt"), new DateTime(2020, 1, 1));

            // Binding to port 0 and stopping again yields a port number that was free a moment
            // ago, which the server then takes.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Server = "127.0.0.1:" + port;

            ProcessStartInfo start = new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -u " + User + " -P " + Password + " -d " + Root + " -w");
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            process = Process.Start(start);
            // Reading stderr asynchronously keeps its pipe drained so the server cannot stall on a
            // full buffer; the lines themselves are discarded.
            process.BeginErrorReadLine();
            // Up to 100 attempts 100 ms apart give the server about ten seconds to start
            // listening.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new Exception("pyftpdlib did not start on port " + port);
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            Directory.Delete(Root, true);
        }
    }
}
