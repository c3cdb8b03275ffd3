/// <summary>
/// Pairs a directory's display name with its path; both strings come from the constructor, are not
/// checked against each other, and stay settable.
/// </summary>
internal class RecentDirectory
{
    private string directoryName;
    private string directoryPath;

    public string DirectoryName { get => directoryName; set => directoryName = value; }
    public string DirectoryPath { get => directoryPath; set => directoryPath = value; }

    public RecentDirectory(string argDirectoryName, string argDirectoryPath)
    {
        this.directoryName = argDirectoryName;
        this.directoryPath = argDirectoryPath;
    }
}
