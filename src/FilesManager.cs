/*
 * Mirrors the game folder from an FTP server onto the local disk. It builds two D_Folder trees,
 * one from the local disk and one from the server's game folder. CompareFiles then prunes the
 * server tree down to files that are new or differ in size locally, and counts them in
 * currentFilesCountInQueue. DownloadAndReplaceFilesFromNewFiles walks the pruned tree, writes each
 * file under gameFolderPath and reports progress from the two counters, so CompareFiles must run
 * first. The connection opened in the constructor stays open until CloseConnection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Unicode;

public class FilesManager
{
    /// <summary>
    /// Single connection shared by every listing and download of this instance.
    /// </summary>
    private Ftp client = new Ftp();

    /// <summary>
    /// Number of files CompareFiles and NewFolderFilesCounter marked for download; it is the
    /// divisor for the progress percentages.
    /// </summary>
    public int currentFilesCountInQueue;
    /// <summary>
    /// Files downloaded so far; the shown code only increments it.
    /// </summary>
    public int currentDownloadedFilesCount;

    // ----------------------
    // - Control de Archivos
    // ----------------------

    public FilesManager()
    {
        // Connect only creates the client, and Login sets the credentials and opens the session,
        // so this order is required.
        client.Connect(ConnectionsParameters.ftpServer);
        client.Login(ConnectionsParameters.ftpUser, ConnectionsParameters.ftpPass);
    }
    
    // ------------------
    // - Archivos en PC
    // ------------------
    public D_Folder GetCurrentFilesInDirectory(string path)
    {
        // The returned root has no name, date or path; only its file list and its recursive folder
        // list are filled.
        D_Folder currentDirectoryFolder = new D_Folder();
        DirectoryInfo dir = new DirectoryInfo(path);
        FileInfo[] currentFiles = dir.GetFiles("*.*");
        DirectoryInfo[] currentFolders = dir.GetDirectories();

       foreach(FileInfo file in currentFiles)
        {
            D_File currentFile = new D_File();
            currentFile.lastModification = file.LastWriteTime;
            currentFile.size = file.Length;
            currentFile.name = file.Name;
            currentFile.urlOrPath = file.FullName;

            currentDirectoryFolder.files.Add(currentFile);
        }

        // Files are ordered by size and folders by name at every level, the same order the FTP
        // tree uses.
        currentDirectoryFolder.files = currentDirectoryFolder.files.OrderBy(o => o.size).ToList();

        foreach (DirectoryInfo folder in currentFolders)
        {
            D_Folder currentFolder = new D_Folder();
            currentFolder.files = new List<D_File>();
            currentFolder.folders = new List<D_Folder>();
            currentFolder.lastModification = folder.LastWriteTime;
            currentFolder.size = null;
            currentFolder.name = folder.Name;
            currentFolder.urlOrPath = folder.FullName;

            currentDirectoryFolder.folders.Add(GetRecursiveFileListFromPath(folder, currentFolder));
        }
        currentDirectoryFolder.folders = currentDirectoryFolder.folders.OrderBy(o => o.name).ToList();

        return currentDirectoryFolder;
    }

    /// <summary>
    /// Subfolders are listed before files here, unlike at the top level, but both lists are sorted
    /// afterwards, so the result order matches. Folder size stays null because no size is read for
    /// local folders.
    /// </summary>
    private D_Folder GetRecursiveFileListFromPath(DirectoryInfo items, D_Folder parentFolder)
    {
        foreach (DirectoryInfo item in items.GetDirectories())
        {
            D_Folder currentFolder = new D_Folder();
            currentFolder.files = new List<D_File>();
            currentFolder.folders = new List<D_Folder>();
            currentFolder.lastModification = item.LastWriteTime;
            currentFolder.size = null;
            currentFolder.name = item.Name;
            currentFolder.urlOrPath = item.FullName;

            parentFolder.folders.Add(GetRecursiveFileListFromPath(item, currentFolder));
        }
        parentFolder.folders = parentFolder.folders.OrderBy(o => o.name).ToList();

        foreach (FileInfo file in items.GetFiles())
        {
            D_File currentFile = new D_File();
            currentFile.lastModification = file.LastWriteTime;
            currentFile.size = file.Length;
            currentFile.name = file.Name;
            currentFile.urlOrPath = file.FullName;

            parentFolder.files.Add(currentFile);
        }

        parentFolder.files = parentFolder.files.OrderBy(o => o.size).ToList();

        return parentFolder;
    }

    // -----------------
    // - Archivos en FTP
    // -----------------

    public D_Folder GetCurrentFilesInFtpDirectory()
    {
        // Makes legacy code-page encodings available to Encoding.GetEncoding for the process.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        D_Folder folder = new D_Folder();

        // Lists the server's current directory and uses only the folder named gameName, which
        // becomes the returned root with urlOrPath "/STIMULUSClient". If no such folder exists, an
        // empty D_Folder with a null name is returned.
        List<FtpItem> items = client.GetList();

        foreach (FtpItem item in items)
        {
            if (item.IsFolder)
            {
                if (item.Name == ConnectionsParameters.gameName)
                {
                    folder.name = item.Name;
                    folder.lastModification = item.ModifyDate;
                    // GetList leaves Size null for folders, so this is null.
                    folder.size = item.Size;
                    folder.urlOrPath = "/" + folder.name;

                    List<FtpItem> gameFolderItems = client.GetList("/" + item.Name);

                    folder = GetRecursiveFileListFromFtp(client, gameFolderItems, folder, "/" + folder.name);
                }
            }
        }

        return folder;
    }
    
    /// <summary>
    /// Builds the tree depth-first, with one fresh listing request per subfolder on the accumulated
    /// path, e.g. "/STIMULUSClient" + "/" + "data". The lists are re-sorted after each insert, so
    /// they end up ordered by name and by size like the local tree. Entries that are neither file
    /// nor folder are skipped.
    /// </summary>
    private D_Folder GetRecursiveFileListFromFtp(Ftp client, List<FtpItem> items, D_Folder parentFolder, string currentPath)
    {
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];

            if (item.IsFolder)
            {
                D_Folder folder = new D_Folder();
                folder.files = new List<D_File>();
                folder.folders = new List<D_Folder>();
                folder.lastModification = item.ModifyDate;
                folder.size = item.Size;
                folder.name = item.Name;
                folder.urlOrPath = currentPath + "/" + item.Name;

                parentFolder.folders.Add(GetRecursiveFileListFromFtp(client, client.GetList(currentPath + "/" + item.Name), folder, currentPath + "/" + item.Name));

                parentFolder.folders = parentFolder.folders.OrderBy(o => o.name).ToList();
            }

            if (item.IsFile)
            {
                D_File file = new D_File();
                file.lastModification = item.ModifyDate;
                file.size = item.Size;
                file.name = item.Name;
                file.urlOrPath = currentPath + "/" + item.Name;

                parentFolder.files.Add(file);
                parentFolder.files = parentFolder.files.OrderBy(o => o.size).ToList();
            }
        }

        return parentFolder;
    }

    /// <summary>
    /// Adds one to currentFilesCountInQueue for every file in the folder and in all its subfolders;
    /// a folder with 2 files and a subfolder of 3 adds 5.
    /// </summary>
    private void NewFolderFilesCounter(D_Folder d_Folder)
    {
        foreach (var file in d_Folder.files)
        {
            currentFilesCountInQueue++;
        }
        foreach (var item in d_Folder.folders)
        {
            NewFolderFilesCounter(item);
        }
    }

    // ----------------------
    // - Comparación Archivos
    // ----------------------
    public D_Folder CompareFiles(D_Folder ftpFiles, D_Folder pcFiles)
    {
        // Mutates both trees. Matching same-size files are removed from each, so the returned
        // ftpFiles tree keeps only the files to download. Folders are matched by exact name; a
        // server folder missing locally is kept whole and all its files are counted. Local-only
        // entries have no effect.
        for (int i = 0; i < ftpFiles.folders.Count; i++)
        {
            D_Folder pcFolder = pcFiles.folders.Find(o => o.name == ftpFiles.folders[i].name);
            D_Folder ftpFolder = ftpFiles.folders[i];

            if (pcFolder != null)
            {
                CompareFiles(ftpFolder, pcFolder);
            }
            else
            {
                NewFolderFilesCounter(ftpFolder);
            }
        }

        for (int i = 0; i < ftpFiles.files.Count; i++)
        {
            D_File pcFile = pcFiles.files.Find(o => o.name == ftpFiles.files[i].name);
            D_File ftpFile = ftpFiles.files[i];

            if (pcFile != null)
            {
                // Only size is compared; lastModification is not used.
                if (pcFile.size != ftpFile.size)
                {
                    currentFilesCountInQueue++;
                }
                else
                {
                    // Removing at i shifts later files down, so i -= 1 makes the loop revisit this
                    // index. With files [a,b,c] and a matching, b moves to index 0 and is checked
                    // next.
                    ftpFiles.files.RemoveAt(i);
                    pcFiles.files.Remove(pcFile);
                    i -= 1;
                }
            }
            else
            {
                //Archivo nuevo
                currentFilesCountInQueue++;
            }
        }

        return ftpFiles;
    }

    public void CloseConnection()
    {
        client.Close();
    }

    // ---------------------
    // - Descargar archivos
    // ---------------------
    public void DownloadAndReplaceFilesFromNewFiles(D_Folder trueGameFilesInFtp, bool isUpdate)
    {
        // Expects the tree returned by CompareFiles. The files of each folder are downloaded
        // before its subfolders are visited.
        foreach (D_File file in trueGameFilesInFtp.files)
        {
            string ftpPath = file.urlOrPath;
            var index = ConnectionsParameters.gameName.Length + 1;
            // Maps the server path to a local one: "/STIMULUSClient/data/a.bin" loses its first 15
            // characters (the length of gameName plus one) to give "/data/a.bin", and slashes
            // become backslashes. The result is appended to gameFolderPath after a separator.
            string pcPath = ConnectionsParameters.gameFolderPath + "\\" + file.urlOrPath.Substring(index).Replace("/", "\\").Replace("//", "\\").Replace("\\\\", "\\");

            // Cuts pcPath at the last occurrence of the file name, which leaves the containing
            // folder with its trailing separator.
            string folderPc = pcPath.Substring(0, pcPath.LastIndexOf(file.name));

            if (!Directory.Exists(folderPc))
            {
                Directory.CreateDirectory(folderPc);
            }

            if (File.Exists(pcPath))
            {
                // Deleting first matters because Download appends to an existing local file.
                File.Delete(pcPath);
            }

            client.Download(ftpPath, pcPath);

            currentDownloadedFilesCount++;

            if (isUpdate)
            {
                if (currentFilesCountInQueue > 0)
                {
                    // Integer percentage: 3 downloaded of 8 queued gives 300 / 8 = 37.
                    var percentage = (currentDownloadedFilesCount * 100) / currentFilesCountInQueue;

                    GameLauncher.Form1.instance.UpdatePercentageOfUpdatesValue(percentage);
                }
            }
            else
            {
                // The guard avoids division by zero. With an empty queue a full download reports
                // 100, while an update reports nothing.
                if (currentFilesCountInQueue > 0)
                {
                    var percentage = (currentDownloadedFilesCount * 100) / currentFilesCountInQueue;
                    GameLauncher.Form1.instance.UpdatePercentageOfDownloadValue(percentage);
                }
                else
                {
                    GameLauncher.Form1.instance.UpdatePercentageOfDownloadValue(100);
                }
            }
        }
        // The recursion shares the same counters, so the percentages cover the whole tree.
        foreach (D_Folder folder in trueGameFilesInFtp.folders)
        {
            DownloadAndReplaceFilesFromNewFiles(folder, isUpdate);
        }
    }
}
