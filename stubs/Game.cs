// Stand-in for the real game's executable, served by stubs/ftp-server.sh: it only records
// that it was started by writing "started.txt" in its working folder.
using System;
using System.IO;

class Game
{
    static void Main()
    {
        File.WriteAllText("started.txt", "started " + DateTime.Now + Environment.NewLine);
    }
}
