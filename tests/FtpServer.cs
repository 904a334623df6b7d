using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

// The real FTP server (Debian's pyftpdlib) on 127.0.0.1 port 21, with the user and password of
// ConnectionsParameters, serving a temporary folder that holds the game folder; the launcher is
// pointed at it through its setting ConnectionsParameters.ftpServer.
public class FtpServer : IDisposable
{
    public readonly string GameFolder;
    private readonly string root = NewTempFolder();
    private readonly Process process;

    public FtpServer()
    {
        GameFolder = Path.Combine(root, ConnectionsParameters.gameName);
        process = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 21 -u " + ConnectionsParameters.ftpUser + " -P " + ConnectionsParameters.ftpPass + " -d " + root) { UseShellExecute = false });
        for (int i = 0; ; i++)
        {
            try { new TcpClient("127.0.0.1", 21).Close(); break; }
            catch (SocketException) when (i < 100) { Thread.Sleep(100); }
        }
        if (process.WaitForExit(300))
        {
            throw new InvalidOperationException("pyftpdlib could not listen on port 21: is another FTP server running?");
        }
        ConnectionsParameters.ftpServer = "localhost";
    }

    public static string NewTempFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(path);
        return path;
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        Directory.Delete(root, true);
    }
}
