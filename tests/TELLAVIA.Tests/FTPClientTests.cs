/*
 * Exercises FTPClient in two ways: against a real FTP server from the FtpServer fixture for
 * listing, download, upload, folder checks and folder creation, and against an in-process fake
 * server that resets its data connection partway through a listing. The fixture tests share one
 * server and folder tree, so anything a test creates stays visible to the others. Names are sorted
 * before comparing because the server decides the listing order.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace TELLAVIA.Tests
{
    /// <summary>
    /// xUnit builds one FtpServer for the whole class and disposes it after the last test.
    /// </summary>
    public class FTPClientTests : IClassFixture<FtpServer>
    {
        private readonly FtpServer ftp;

        public FTPClientTests(FtpServer ftp)
        {
            this.ftp = ftp;
        }

        [Fact]
        public void ListingGivesTheFoldersAndFilesOrStatusCodeMinusOneForAWrongPassword()
        {
            // The fixture's /list/ folder holds two subfolders and two text files, so the listing
            // must split them into Folders and Files with status 0.
            FTPFileFolderList list = FTPClient.GetFilesAndFolders(ftp.Server, "/list/", FtpServer.User, FtpServer.Password);
            Assert.Equal(0, list.StatusCode);
            Assert.Equal(new[] { "one", "two" }, list.Folders.OrderBy(s => s));
            Assert.Equal(new[] { "a.txt", "b.txt" }, list.Files.OrderBy(s => s));
            Assert.Equal(new[] { "one", "two" }, FTPClient.GetDirectories(ftp.Server, "/list/", FtpServer.User, FtpServer.Password).OrderBy(s => s));
            Assert.Equal(new[] { "a.txt", "b.txt" }, FTPClient.GetFiles(ftp.Server, "/list/", FtpServer.User, FtpServer.Password).OrderBy(s => s));

            // A rejected login must come back as status -1 rather than as an exception.
            Assert.Equal(-1, FTPClient.GetFilesAndFolders(ftp.Server, "/list/", FtpServer.User, "wrong").StatusCode);
        }

        [Fact]
        public void AFileYearsOldIsListedByItsName()
        {
            // This file has a space in its name and an old write time, and Unix-style listings
            // show a year instead of a clock time for such entries, so the whole name must still
            // be parsed.
            Assert.Equal(new[] { "new.txt", "old file.txt" }, FTPClient.GetFiles(ftp.Server, "/dated/", FtpServer.User, FtpServer.Password).OrderBy(s => s));
        }

        [Fact]
        public void DownloadFileWritesTheRemoteBytesOrReturnsFalseForAMissingFile()
        {
            string destination = Path.GetTempFileName();
            // Reading the temporary file back proves the remote bytes reached the destination
            // path.
            Assert.True(FTPClient.DownloadFile(ftp.Server, "/list/a.txt", FtpServer.User, FtpServer.Password, destination));
            Assert.Equal("alpha", File.ReadAllText(destination));
            Assert.False(FTPClient.DownloadFile(ftp.Server, "/list/missing.txt", FtpServer.User, FtpServer.Password, destination));
            File.Delete(destination);
        }

        [Fact]
        public void UploadFileStoresTheFileOrReturnsFalseForAMissingFolder()
        {
            string local = Path.GetTempFileName();
            File.WriteAllText(local, "uploaded");
            Assert.True(FTPClient.UploadFile(ftp.Server, "/up.txt", FtpServer.User, FtpServer.Password, local));
            // The upload is checked on disk through the fixture's Root, which the server serves as
            // /.
            Assert.Equal("uploaded", File.ReadAllText(Path.Combine(ftp.Root, "up.txt")));
            Assert.False(FTPClient.UploadFile(ftp.Server, "/missing/up.txt", FtpServer.User, FtpServer.Password, local));
            File.Delete(local);
        }

        [Fact]
        public void DoesDirectoryExistTellsAFolderFromAMissingOne()
        {
            Assert.True(FTPClient.DoesDirectoryExist(ftp.Server, "/list/", FtpServer.User, FtpServer.Password));
            Assert.False(FTPClient.DoesDirectoryExist(ftp.Server, "/missing/", FtpServer.User, FtpServer.Password));
        }

        [Fact]
        public void CreateDirectoryMakesTheFolderOnceAndThenReturnsFalse()
        {
            Assert.True(FTPClient.CreateDirectory(ftp.Server, "/", FtpServer.User, FtpServer.Password, "made"));
            Assert.True(Directory.Exists(Path.Combine(ftp.Root, "made")));
            Assert.True(FTPClient.DoesDirectoryExist(ftp.Server, "/made/", FtpServer.User, FtpServer.Password));
            // The second call fails because made now exists; the folder is left behind, so this
            // test passes only once per fixture.
            Assert.False(FTPClient.CreateDirectory(ftp.Server, "/", FtpServer.User, FtpServer.Password, "made"));
        }

        [Fact]
        public void AListingWhoseDataConnectionIsResetEndsWithStatusCodeMinusOne()
        {
            // A server that sends part of a listing and then resets the data connection.
            TcpListener control = new TcpListener(IPAddress.Loopback, 0);
            control.Start();
            Thread server = new Thread(() =>
            {
                using (TcpClient client = control.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                    // The data listener starts only when PASV arrives and is accepted on LIST.
                    TcpListener data = new TcpListener(IPAddress.Loopback, 0);
                    writer.WriteLine("220 ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string verb = line.Split(' ')[0];
                        if (verb == "USER") writer.WriteLine("331 password please");
                        else if (verb == "PASS") writer.WriteLine("230 logged in");
                        else if (verb == "PWD") writer.WriteLine("257 \"/\"");
                        else if (verb == "PASV")
                        {
                            data.Start();
                            int port = ((IPEndPoint)data.LocalEndpoint).Port;
                            // Passive replies give the port as a high byte then a low byte: port
                            // 50000 becomes 195,80 since 195 * 256 + 80 = 50000.
                            writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + port / 256 + "," + port % 256 + ")");
                        }
                        else if (verb == "LIST")
                        {
                            writer.WriteLine("150 listing");
                            Socket socket = data.AcceptSocket();
                            // Sends one complete listing line followed by the start of a second,
                            // unfinished one.
                            socket.Send(Encoding.ASCII.GetBytes("-rw-r--r-- 1 u g 1 Jan 01 10:00 a.txt\r\n-rw"));
                            // Lingering with a zero timeout makes Close reset the connection
                            // instead of ending it normally, which is the failure this test
                            // covers.
                            socket.LingerState = new LingerOption(true, 0);
                            socket.Close();
                        }
                        else writer.WriteLine("200 ok");
                    }
                }
            });
            // The loop runs until the client closes the control connection, so a background thread
            // keeps it from holding the test process open.
            server.IsBackground = true;
            server.Start();

            // Running the listing on a task lets the test give up after ten seconds rather than
            // hang if the client never notices the reset.
            Task<FTPFileFolderList> listing = Task.Run(() => FTPClient.GetFilesAndFolders("127.0.0.1:" + ((IPEndPoint)control.LocalEndpoint).Port, "/", "u", "p"));
            Assert.True(listing.Wait(10000), "the listing did not return");
            Assert.Equal(-1, listing.Result.StatusCode);
            control.Stop();
        }
    }
}
