/// <summary>
/// The designer's shared services. SpreadContext holds the values the views hand each other (the
/// spread service, the recent-file bindings, the main window); ServiceContainer holds the
/// services registered by interface, which CommandContext hands out again.
/// </summary>
internal class AppServices
{
    private static AppServices services;

    private readonly ServiceStore spreadContext = new ServiceStore();
    private readonly ServiceStore serviceContainer = new ServiceStore();

    public static AppServices Services
    {
        get
        {
            if (services == null)
            {
                services = new AppServices();
            }
            return services;
        }
    }

    public ServiceStore SpreadContext => spreadContext;

    public ServiceStore ServiceContainer => serviceContainer;

    public ServiceStore CommandContext => serviceContainer;
}
