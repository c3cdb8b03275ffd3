namespace GrapeCity.Wpf.SpreadSheet.Design.Dialogs
{
    /// <summary>
    /// A window that shows an IDialogControl as its content.
    /// </summary>
    internal interface IDialogHost
    {
        IDialogControl DialogControl { get; set; }
    }
}
