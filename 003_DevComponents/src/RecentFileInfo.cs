/*
 * Holds one recent-file entry: its name, full path, containing directory and a WPF Image for its
 * icon, all set by the constructor and settable later. The three strings are stored as given, so
 * nothing keeps them consistent, and the recent-file lists tell entries apart by FilePath alone.
 */
using System.Windows.Controls;
internal class RecentFileInfo
{
    private string filePath;
    private string fileName;
    private string fileDirectory;
    private System.Windows.Controls.Image icon;

    public string FilePath
    {
        get { return filePath; }
        set { filePath = value; }
    }

    public string FileName
    {
        get { return fileName; }
        set { fileName = value; }
    }

    public string FileDirectory
    {
        get { return fileDirectory; }
        set { fileDirectory = value; }
    }

    public System.Windows.Controls.Image Icon
    {
        get { return icon; }
        set { icon = value; }
    }

    public RecentFileInfo(string argFileName, string argFilePath, string argFileDirectory, System.Windows.Controls.Image argIcon)
    {
        this.fileName = argFileName;
        this.filePath = argFilePath;
        this.fileDirectory = argFileDirectory;
        this.icon = argIcon;
    }
}
