using System;
using System.Windows;

namespace PELVONOR.UI
{
    /// <summary>
    /// Runs an action on the UI thread: at once when called there, else through the application's dispatcher, waiting for it.
    /// </summary>
    public static class DRAROVEXHelper
    {
        public static void RunOnUIThread(Action action)
        {
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : null;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
    }
}
