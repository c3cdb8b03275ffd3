/// <summary>
/// The designer's main window, filed in AppServices' SpreadContext so code without a visual parent
/// (DocumentManager, the backstage pages) can reach it.
/// </summary>
internal class ApplicationInstance
{
    public ApplicationInstance(Fluent.RibbonWindow mainWindow)
    {
        MainWindow = mainWindow;
    }

    public Fluent.RibbonWindow MainWindow { get; }
}
