/*
 * Event data carrying one file name, set by the constructor and readable or replaceable afterward.
 */
using System;

internal class FileOpenedEventArgs : EventArgs
{
    private string fileName;

    public string FileName
    {
        get { return fileName; }
        set { fileName = value; }
    }
    public FileOpenedEventArgs(string strBookName)
    {
        this.fileName = strBookName;
    }
}
