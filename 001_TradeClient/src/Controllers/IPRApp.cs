using System.Windows;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.NetWork;
using TradeClient.Utils;
using TradeClient.UserInterface;
using TradeClient.UserInterface.CustomViews;


namespace TradeClient.Controllers
{
    /// <summary>
    /// Process-wide singleton, created when the type is first used. The protected constructor
    /// leaves SharedInstance as the normal way to reach it.
    /// </summary>
    public partial class IPRApp
    {
        private static IPRApp _sharedInstance = new IPRApp();

        public Window OwnerWindow { get; set; }

		public IPRMainWindow MainWin { get; set; }

		public static IPRApp SharedInstance
		{
			get
			{
				return IPRApp._sharedInstance;
			}
		}
        protected IPRApp()
		{
			
		}

        /// <summary>
        /// Marshals to the UI thread and shows a modeless, topmost dialog, so the call returns
        /// before the user closes it. The dialog is also stored in the main window's
        /// retMessageDialog once the main window has been created.
        /// </summary>
        public void ShowAlert(string txt)
        {
			PELVONOR.UI.DRAROVEXHelper.RunOnUIThread(delegate
			{
			var popupDlg = new MessageDialog(txt);

			popupDlg.Owner = AppDataCenter.SharedInstance.MainWindow;
			popupDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			popupDlg.Topmost = true;
			popupDlg.Show();
	if (IPRMainWindow.IsCreatedInstance())
	{
		IPRMainWindow.SharedInstance.retMessageDialog = popupDlg;
	}
});
        }

        /// <summary>
        /// Same dialog as ShowAlert, but nothing is stored on IPRMainWindow.
        /// </summary>
        public void ShowAlertNoMainWindow(string txt)
        {
			PELVONOR.UI.DRAROVEXHelper.RunOnUIThread(delegate
			{
				var popupDlg = new MessageDialog(txt);

				popupDlg.Owner = AppDataCenter.SharedInstance.MainWindow;
				popupDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				popupDlg.Topmost = true;
				popupDlg.Show();
			});
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so this must run on the UI thread. IsConfirm
        /// is read only after that.
        /// </summary>
        public bool ShowConfirm(string content, string title)
        {
            var popMsgBox = new MessageBoxWindow(content, title);
            popMsgBox.Owner = this.OwnerWindow;
            popMsgBox.ShowDialog();
            return popMsgBox.IsConfirm;
        }

        internal void ShowPublicMesage(NetWork.IPRCommunication.OM_MESSAGE_REQ message, string messageText)
        {
            SysMessageModel data = new SysMessageModel();
            data.m_Summary = messageText;
            data.m_nMsgType = message.m_nMsgType;

            // A pushed message carries its text, not the id of a page: SystemMsgBox shows the text,
            // where SysMsgWindow would open the page of id 0. The box belongs to the main window,
            // and stands alone before the main window exists.
            if (IsSystemPublishHiddenToday())
            {
                return;
            }
            new TalreNor.Views.SystemMsgBox { Owner = AppDataCenter.SharedInstance.MainWindow }.ShowMsg(data);
        }

        /// <summary>
        /// Shows the modal dialog unless the notices are turned off for today
        /// (IsSystemPublishHiddenToday).
        /// </summary>
        internal void ShowSystemPublish(SysMessageModel msgData)
        {
		if(IsSystemPublishHiddenToday())
		{
		return;
		}

            SysMsgWindow msgWindow
                = new SysMsgWindow(msgData);
            msgWindow.Owner = this.OwnerWindow;
            msgWindow.ShowDialog();
        }
    }
}
