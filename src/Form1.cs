/*
 * Runs the launcher's update once the window appears. A worker thread asks FilesManager for the
 * server's file tree and for the local tree, which is an empty D_Folder when the game folder does
 * not exist. FilesManager compares the two and downloads the difference, then the connection is
 * closed. Each step that touches controls goes through Invoke, so it runs on the UI thread. Jugar
 * stays disabled until the update returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GameLauncher
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Set by every constructor call, so it always refers to the most recently created form.
        /// </summary>
        public static Form1 instance;

        public Form1()
        {
            instance = this;
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Started after the base OnShown, when the window handle exists; Invoke needs that
            // handle when it is called from this worker thread.
            Task.Run(() => UpdateGameFiles());
        }

        // ------------------------------------------------------------
        // - Descarga el juego completo o sólo los archivos que cambiaron
        // ------------------------------------------------------------
        internal void UpdateGameFiles()
        {
            FilesManager filesManager = new FilesManager();
            D_Folder ftpFiles = filesManager.GetCurrentFilesInFtpDirectory();

            // Sin carpeta local todo es nuevo: se compara con una carpeta vacía para contar la cola
            bool isUpdate = Directory.Exists(ConnectionsParameters.gameFolderPath);
            D_Folder pcFiles = isUpdate ? filesManager.GetCurrentFilesInDirectory(ConnectionsParameters.gameFolderPath) : new D_Folder();

            filesManager.DownloadAndReplaceFilesFromNewFiles(filesManager.CompareFiles(ftpFiles, pcFiles), isUpdate);
            // Closed before the UI is told, so Jugar is enabled only after every transfer has
            // ended.
            filesManager.CloseConnection();

            Invoke((MethodInvoker)(() =>
            {
                percentageLabel.Text = "Juego actualizado";
                playButton.Enabled = true;
            }));
        }

        public void UpdatePercentageOfDownloadValue(int percentage)
        {
            ShowPercentage("Descargando juego: ", percentage);
        }

        public void UpdatePercentageOfUpdatesValue(int percentage)
        {
            ShowPercentage("Actualizando juego: ", percentage);
        }

        private void ShowPercentage(string text, int percentage)
        {
            // Invoke blocks the caller until the UI thread has run the delegate; the bar keeps its
            // default 0 to 100 range, so percentage must stay inside it.
            Invoke((MethodInvoker)(() =>
            {
                progressBar.Value = percentage;
                percentageLabel.Text = text + percentage + "%";
            }));
        }

        private void playButton_Click(object sender, EventArgs e)
        {
            // The working directory is the game folder, so files the game opens by relative path
            // resolve there.
            Process.Start(new ProcessStartInfo(Path.Combine(ConnectionsParameters.gameFolderPath, ConnectionsParameters.executableName + ".exe"))
            {
                WorkingDirectory = ConnectionsParameters.gameFolderPath
            });
            // Closing the form that Application.Run is showing ends its message loop, which ends
            // the launcher.
            Close();
        }
    }
}
