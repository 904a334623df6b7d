using System;
using System.Collections.Generic;

public class D_Folder
{
    // Datos relacionados con la clase actual que serán almacenados:
    public DateTime lastModification;
    /// <summary>
    /// Always null in practice: local folders set it so, and FTP listings only give sizes to files.
    /// </summary>
    public long? size;
    public string name;
    public string urlOrPath;

	// Clases que serán almacenadas en esta clase y, recursivamente, dentro de cada una
    public List<D_File> files = new List<D_File>();
    public List<D_Folder> folders = new List<D_Folder>();
}
