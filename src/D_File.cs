using System;

public class D_File
{
    // Datos relacionados con la clase actual que serán almacenados:
    public DateTime lastModification;
    /// <summary>
    /// Compared between the server copy and the local copy to decide whether a file is queued.
    /// </summary>
    public long? size;
    public string name;
    public string urlOrPath;
}
