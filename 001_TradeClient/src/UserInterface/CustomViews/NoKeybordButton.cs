/*
 * A button that marks every key press handled during the preview phase and logs it. The Enter
 * branch only adds a second log line, since Handled is already true before it runs.
 */
using System.Windows.Controls;
using System.Windows;
using PELVONOR;
using System.Windows.Input;

namespace TradeClient.UserInterface.CustomViews
{
    public class NoKeybordButton : Button
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {

            PELVONORLog.Info("NoKeybordButton....Keybord..Action!");
            e.Handled = true;

            if (e.Key == Key.Return)
            {
                PELVONORLog.Info("NoKeybordButton....Enter..Action!");
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
