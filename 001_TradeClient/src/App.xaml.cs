using System.Globalization;
using System.Threading;
using System.Windows;

namespace TradeClient
{
    /// <summary>
    /// The application: starts with CheckUpdateWindow (StartupUri) and holds the shared styles.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Runs with the short date pattern yyyy-MM-dd, the text the pages' DatePickers are set with
        /// and read back as.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            culture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
            Thread.CurrentThread.CurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            base.OnStartup(e);
        }
    }
}
