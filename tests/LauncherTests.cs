/*
 * Tests the launcher against one shared FtpServer fixture, giving each test a new local temp
 * folder and rebuilding the server's game folder to four files. The job tests run a full update
 * and check that the local copy matches the server byte for byte and that the label texts appear
 * in the expected order. The rule tests call CompareFiles and GetCurrentFilesInDirectory directly
 * on small hand-built trees.
 */
using GameLauncher;
using Microsoft.CSharp;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class LauncherTests : IClassFixture<FtpServer>, IDisposable
{
    private readonly FtpServer server;
    /// <summary>
    /// Each test instance gets its own folder, and Dispose deletes it after the test.
    /// </summary>
    private readonly string pcRoot = FtpServer.NewTempFolder();

    public LauncherTests(FtpServer server)
    {
        this.server = server;
        if (Directory.Exists(server.GameFolder))
        {
            // Rebuilt here so changes made by an earlier test, such as a resized readme or a
            // compiled exe, never carry over.
            Directory.Delete(server.GameFolder, true);
        }
        WriteGame(server.GameFolder);
        // The folder does not exist yet, so UpdateGameFiles takes the first-install path.
        ConnectionsParameters.gameFolderPath = Path.Combine(pcRoot, ConnectionsParameters.gameName);
    }

    public void Dispose()
    {
        Directory.Delete(pcRoot, true);
    }

    // ---------
    // - Jobs
    // ---------

    [Fact]
    public void FirstInstallDownloadsTheWholeGameWithARisingPercentage()
    {
        List<string> shown = RunUpdate();

        AssertSameFiles(server.GameFolder, ConnectionsParameters.gameFolderPath);
        // Four files are queued, so the label rises in steps of 25% before the final message.
        Assert.Equal(new[] { "Descargando juego: 25%", "Descargando juego: 50%", "Descargando juego: 75%", "Descargando juego: 100%", "Juego actualizado" }, shown);
    }

    [Fact]
    public void UpdateDownloadsNewAndChangedFilesOnly()
    {
        WriteGame(ConnectionsParameters.gameFolderPath);
        string unchanged = Path.Combine(ConnectionsParameters.gameFolderPath, "big.dat");
        // A fixed old date lets the check below detect whether the file was rewritten.
        File.SetLastWriteTime(unchanged, new DateTime(2000, 1, 1));
        Write(server.GameFolder, "readme.txt", 15);
        File.Delete(Path.Combine(ConnectionsParameters.gameFolderPath, "data", "maps", "map1.txt"));
        Write(ConnectionsParameters.gameFolderPath, "log.txt", 12); // files and folders the server lacks are paired with none
        Write(ConnectionsParameters.gameFolderPath, "config/settings.txt", 5);

        List<string> shown = RunUpdate();
        // Extra local files survive the update; they are removed only so the tree comparison can
        // match.
        File.Delete(Path.Combine(ConnectionsParameters.gameFolderPath, "log.txt"));
        Directory.Delete(Path.Combine(ConnectionsParameters.gameFolderPath, "config"), true);

        AssertSameFiles(server.GameFolder, ConnectionsParameters.gameFolderPath);
        Assert.Equal(new DateTime(2000, 1, 1), File.GetLastWriteTime(unchanged));
        // Only readme.txt (now 15 bytes instead of 10) and the deleted map1.txt are queued, giving
        // steps of 50%.
        Assert.Equal(new[] { "Actualizando juego: 50%", "Actualizando juego: 100%", "Juego actualizado" }, shown);
    }

    [Fact]
    public void StartInstallsTheGameAndJugarStartsIt()
    {
        // The compiled exe lands in the server folder, so the install downloads it too; when run,
        // it writes started.txt in its working directory.
        CompilerResults game = new CSharpCodeProvider().CompileAssemblyFromSource(
            new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(server.GameFolder, ConnectionsParameters.executableName + ".exe") },
            "class Game { static void Main() { System.IO.File.WriteAllText(\"started.txt\", \"\"); } }");
        Assert.Empty(game.Errors);
        Form1 form = null;
        // Runs the form on its own STA thread with a message loop, as Program.Main does, while
        // this thread polls.
        Thread ui = new Thread(() => { form = new Form1(); Application.Run(form); });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();

        WaitFor(() => form != null && form.playButton.Enabled);
        form.Invoke((MethodInvoker)form.playButton.PerformClick);

        Assert.True(ui.Join(10000), "the launcher did not close");
        WaitFor(() => File.Exists(Path.Combine(ConnectionsParameters.gameFolderPath, "started.txt")));
    }

    // -------------------------------
    // - Rules that the jobs rest on
    // -------------------------------

    [Fact]
    public void CompareFilesDropsFilesOfEqualSizeAndQueuesTheRest()
    {
        FilesManager manager = new FilesManager();
        // The server has top-level sizes 5, 7, 9 and two subfolders; the local copy has 5, 6 and
        // one subfolder. Folder names each file after its size, so names also match.
        D_Folder ftp = Folder(new long[] { 5, 7, 9 }, Folder(new long[] { 1 }), Folder(new long[] { 2, 3 }));
        D_Folder pc = Folder(new long[] { 5, 6 }, Folder(new long[] { 1 }));

        D_Folder result = manager.CompareFiles(ftp, pc);
        manager.CloseConnection();

        Assert.Equal(new long?[] { 7, 9 }, result.files.Select(f => f.size));
        Assert.Empty(result.folders[0].files);
        Assert.Equal(new long?[] { 2, 3 }, result.folders[1].files.Select(f => f.size));
        // Four files are queued: 7 and 9 at the top, none from the first subfolder, and 2 and 3
        // from the second, which has no local partner.
        Assert.Equal(4, manager.currentFilesCountInQueue);
    }

    [Fact]
    public void GetCurrentFilesInDirectoryOrdersFilesBySizeAndFoldersByName()
    {
        // Written out of size order, so the check shows ordering by size (a 10, c 20, b 30), not
        // by name.
        Write(pcRoot, "b.txt", 30);
        Write(pcRoot, "a.txt", 10);
        Write(pcRoot, "c.txt", 20);
        Write(pcRoot, "zeta/z.txt", 1);
        Write(pcRoot, "alpha/y.txt", 4);
        Write(pcRoot, "alpha/x.txt", 3);
        Write(pcRoot, "alpha/inner/deep.txt", 2);
        FilesManager manager = new FilesManager();

        D_Folder folder = manager.GetCurrentFilesInDirectory(pcRoot);
        manager.CloseConnection();

        Assert.Equal(new[] { "a.txt", "c.txt", "b.txt" }, folder.files.Select(f => f.name));
        Assert.Equal(new[] { "alpha", "zeta" }, folder.folders.Select(f => f.name));
        Assert.Equal(new[] { "x.txt", "y.txt" }, folder.folders[0].files.Select(f => f.name));
        Assert.Equal("deep.txt", folder.folders[0].folders.Single().files.Single().name);
    }

    // ----------
    // - Helpers
    // ----------

    private static List<string> RunUpdate()
    {
        using (Form1 form = new Form1())
        {
            IntPtr handle = form.Handle; // the window exists, as when it is shown, so Invoke works
            List<string> shown = new List<string>();
            form.percentageLabel.TextChanged += (sender, e) => shown.Add(form.percentageLabel.Text);
            // Called directly instead of through OnShown, so it runs synchronously and returns
            // once the update is done.
            form.UpdateGameFiles();
            return shown;
        }
    }

    private static void WriteGame(string folder)
    {
        Write(folder, "readme.txt", 10);
        Write(folder, "big.dat", 300);
        Write(folder, "data/level1.txt", 20);
        Write(folder, "data/maps/map1.txt", 40);
    }

    private static void Write(string folder, string name, int size)
    {
        string path = Path.Combine(folder, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Byte i is (i + size) cut to a byte, e.g. size 10 gives 10, 11 … 19, so files with the
        // same size have the same contents.
        File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i + size)).ToArray());
    }

    private static D_Folder Folder(long[] sizes, params D_Folder[] folders)
    {
        // Subfolders are left unnamed; each file is named "file" plus its size, e.g. 7 gives
        // "file7".
        return new D_Folder { files = sizes.Select(size => new D_File { name = "file" + size, size = size }).ToList(), folders = folders.ToList() };
    }

    private static void AssertSameFiles(string expected, string actual)
    {
        // Strips the root prefix and sorts, so the two trees are compared as lists of relative
        // paths before their bytes are compared.
        Func<string, string[]> files = folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => f.Substring(folder.Length)).OrderBy(f => f).ToArray();
        string[] expectedFiles = files(expected);
        Assert.Equal(expectedFiles, files(actual));
        foreach (string file in expectedFiles)
        {
            Assert.Equal(File.ReadAllBytes(expected + file), File.ReadAllBytes(actual + file));
        }
    }

    private static void WaitFor(Func<bool> condition)
    {
        // Polls every 100 ms for up to about 20 seconds; the final assert fails the test if the
        // condition never holds.
        for (int i = 0; i < 200 && !condition(); i++)
        {
            Thread.Sleep(100);
        }
        Assert.True(condition());
    }
}
