/*
 * Runs DWRepGen's FTP steps against a live pyftpdlib server, which the FtpServer class fixture
 * starts once for the class and kills afterwards. The upload test calls FetchFTPInformation first,
 * because the URL, user and password it returns are what FTPUploadFile takes. The asserts then
 * read the uploaded file straight from the server's root folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// The FTP jobs against Debian's pyftpdlib, on the server, user and password of the sample FTP settings.
/// </summary>
[Collection("stand-ins")]
public class FTPTests : IClassFixture<FTPTests.FtpServer>
{
    public class FtpServer : IDisposable
    {
        /// <summary>
        /// CreateDirectory builds FtpRoot/reports/sales and returns the sales folder, so two Parent
        /// steps give FtpRoot, which becomes the served root.
        /// </summary>
        public readonly string Root = Directory.CreateDirectory(Path.Combine("FtpRoot", "reports", "sales")).Parent.Parent.FullName;
        private Process _Server;

        public FtpServer()
        {
            // -w grants the write access the upload needs, and -u and -P set the login the tests
            // expect.
            ProcessStartInfo psiServer = new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 2121 -w -d " + Root + " -u ftpuser -P ftppass");
            psiServer.UseShellExecute = false;
            psiServer.RedirectStandardError = true;
            _Server = Process.Start(psiServer);
            // Reading stderr asynchronously keeps the server's log output from filling the pipe
            // and stalling the server.
            _Server.BeginErrorReadLine();
            // Polls the port up to 50 times, 200 ms apart, so for about 10 s; if the port never
            // answers, the constructor still returns and the tests fail on their own.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 2121).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            _Server.Kill();
        }
    }

    private StandIns _StandIns;
    private FtpServer _Ftp;

    public FTPTests(StandIns objStandIns, FtpServer objFtp)
    {
        _StandIns = objStandIns;
        _Ftp = objFtp;
    }

    [Fact]
    public void FetchFTPInformationComposesServerDefaultPathAndComponentFolder()
    {
        DWRepGen.DWRepGen objRep = _StandIns.NewService();
        string sPath = "", sUser = "", sPassword = "";

        Assert.True(objRep.FetchFTPInformation(1, "SALES", ref sPath, ref sUser, ref sPassword));
        Assert.Equal(new[] { "ftp://127.0.0.1:2121/reports/sales/", "ftpuser", "ftppass" }, new[] { sPath, sUser, sPassword });
        // For OU 2 the expected path stops at reports/, with no component folder.
        Assert.True(objRep.FetchFTPInformation(2, "SALES", ref sPath, ref sUser, ref sPassword));
        Assert.Equal("ftp://127.0.0.1:2121/reports/", sPath);
    }

    [Fact]
    public void FTPUploadFilePutsTheFileThereAndRemovesTheLocalCopy()
    {
        DWRepGen.DWRepGen objRep = _StandIns.NewService();
        string sPath = "", sUser = "", sPassword = "";
        objRep.FetchFTPInformation(1, "SALES", ref sPath, ref sUser, ref sPassword);
        string sFile = Path.Combine(objRep.gi.ReportPath, "upload.txt");
        File.WriteAllText(sFile, "report");

        Assert.True(objRep.FTPUploadFile(sFile, sPath, sUser, sPassword));
        Assert.Equal("report", File.ReadAllText(Path.Combine(_Ftp.Root, "reports", "sales", "upload.txt")));
        Assert.False(File.Exists(sFile));

        File.WriteAllText(sFile, "refused");
        // A wrong password must make the upload return false, and the log must carry the server's
        // 530 (not logged in) reply.
        Assert.False(objRep.FTPUploadFile(sFile, sPath, sUser, "wrong"));
        Assert.Contains("530", StandIns.MonthlyLog());
    }
}
