// ---
// - PARÁMETROS IMPORTANTES
// ---

using System.IO;

public class ConnectionsParameters
{
    // ---
    // - Datos Conexión FTP
    // ---
    public static string ftpServer = "ftp.gamefiles.example";
    public static string ftpUser = "FTP_USER_PLACEHOLDER";
    public static string ftpPass = "FTP_PASSWORD_PLACEHOLDER";

    // ---
    // - Datos Juego
    // ---
    public static string gameName = "STIMULUSClient"; // Debe ser el mismo nombre que la carpeta del juego y, también, el mismo que aparece en el FTP
    public static string executableName = "STIMULUSClient"; // Debe ser el mismo nombre que el archivo ejecutable del juego
    /// <summary>
    /// Evaluated once, from the working directory, when this class is first used. Downloads land
    /// under this folder, so starting the launcher elsewhere changes the target.
    /// </summary>
    public static string gameFolderPath = Directory.GetCurrentDirectory() + "\\" + gameName;
}
