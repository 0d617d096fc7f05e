/*
 * A DataGrid that commits any pending cell edit on every key press. If the commit throws, it
 * cancels the edit and shows the error text.
 */
using System.Windows.Controls;
using System.Windows.Input;
using PELVONOR;

namespace TradeClient.UserInterface.CustomViews
{
    public class ExDataGrid : DataGrid
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {

            // Enter is marked handled but still passes to the base handler below, and the commit
            // still happens.
            if (e.Key == Key.Return)
            {
                PELVONORLog.Info("ExDataGrid....Enter..Action!");
                e.Handled = true;
            }

            try
            {
                CommitEdit();

                base.OnPreviewKeyDown(e);
            }
            catch (System.Exception ex)
            {
                // Rolls back the failed edit before showing the outer message and, if present, the
                // inner exception's message.
                CancelEdit();
                string tipMsg = ex.Message;
                if (ex.InnerException != null)
                {
                    tipMsg += ("\n\n" + ex.InnerException.Message);
                }
                System.Windows.MessageBox.Show(tipMsg);
                base.OnPreviewKeyDown(e);
            }
        }
    }
}
