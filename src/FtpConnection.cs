/*
 * Wraps a FluentFTP client behind a small API. Connect builds the client, and Login sets the
 * credentials and opens the session. The GetList overloads turn listings into FtpItem records,
 * Download fetches one file and Close disconnects. Every call after Connect uses the single client
 * field.
 */
using FluentFTP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

public class Ftp
{
    /// <summary>
    /// Null until Connect is called; every other member depends on it.
    /// </summary>
    private FtpClient client;

    public Ftp()
    {
    }

    internal void Connect(string ftpServer)
    {
        client = new FtpClient(ftpServer);
    }

    internal void Login(string ftpUser, string ftpPass)
    {
        client.Credentials = new NetworkCredential(ftpUser, ftpPass);
        client.Connect();
    }

    /// <summary>
    /// Lists the server's current working directory. For each entry it makes further server calls:
    /// a size request for files and a modification-time request for every entry.
    /// </summary>
    internal List<FtpItem> GetList()
    {
        List<FtpItem> items = new List<FtpItem>();

        foreach (var item in client.GetListing())
        {
            string itemName = item.Name;
            bool isFolder = false;
            bool isFile = false;
            long? size = null;
            
            // Entries that are neither file nor directory keep both flags false and a null size.
            if (item.Type == FtpFileSystemObjectType.File)
            {
                size = client.GetFileSize(item.FullName);
                isFile = true;
            }

            if (item.Type == FtpFileSystemObjectType.Directory)
            {
                isFolder = true;
            }

            DateTime date = client.GetModifiedTime(item.FullName);

            items.Add(new FtpItem() { IsFolder = isFolder, IsFile = isFile, Name = itemName, ModifyDate = date, Size = size });

        }

        return items;
    }
    /// <summary>
    /// Same as the parameterless overload, but lists the given server path.
    /// </summary>
    internal List<FtpItem> GetList(string path)
    {
        List<FtpItem> items = new List<FtpItem>();

        foreach (var item in client.GetListing(path))
        {
            string itemName = item.Name;
            bool isFolder = false;
            bool isFile = false;
            long? size = null;

            if (item.Type == FtpFileSystemObjectType.File)
            {
                size = client.GetFileSize(item.FullName);
                isFile = true;
            }

            if (item.Type == FtpFileSystemObjectType.Directory)
            {
                isFolder = true;
            }

            DateTime date = client.GetModifiedTime(item.FullName);

            items.Add(new FtpItem() { IsFolder = isFolder, IsFile = isFile, Name = itemName, ModifyDate = date, Size = size });
        }

        return items;
    }

    internal void Close()
    {
        client.Disconnect();
    }

    internal void Download(string ftpPath, string pcPath)
    {
        // In FluentFTP's DownloadFile the local path comes first. Append adds to an existing local
        // file, and Retry verifies the transfer and retries on failure.
        client.DownloadFile(pcPath, ftpPath, FtpLocalExists.Append, FtpVerify.Retry, null);
    }
}

public class FtpItem
{
    public bool IsFolder { get; set; }
    public string Name { get; set; }
    public bool IsFile { get; set; }
    public DateTime ModifyDate { get; set; }
    public long? Size { get; set; }
}
