using System.Windows;

namespace TradeClient
{
    /// <summary>
    /// The application: starts with CheckUpdateWindow (StartupUri) and holds the shared styles.
    /// </summary>
    public partial class App : Application
    {
    }
}
