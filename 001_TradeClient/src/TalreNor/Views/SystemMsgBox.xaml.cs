/*
 * Modal message window. Each ShowMsg overload fills the title, date and content text boxes, then
 * blocks in ShowDialog until the window closes. The close and confirm handlers both close the
 * window, and cancel does nothing. The check box handler writes its checked state and the current
 * date into an INI file under section SYS_MESSAGE.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TradeClient.UserInterface.CustomViews;
using TradeClient.Model;
using PELVONOR.Utils;
using TradeClient.Utils;

namespace TalreNor.Views
{
    public partial class SystemMsgBox : CBHeaderWindow
    {
        public SystemMsgBox()
        {
            InitializeComponent();
        }

        private void WinCloseBtnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
        }

        public void ShowMsg(string content)
        {
            // Text is shown only if it splits into exactly two colon-separated parts. For example,
            // "Notice:Done" gives title "Notice" and content "Done", while "a:b:c" or text with no
            // colon leaves both boxes unchanged.
            string[] parts = content.Split(':');
            if (parts.Count() == 2)
            {
                TitleTxtBox.Text = parts[0];
                ContentTxtBox.Text = parts[1];
            }
            this.ShowDialog();
        }

        public void ShowMsg(SysMessageModel msgMol)
        {
            TitleTxtBox.Text = msgMol.m_Title;
            DateTxtBox.Text = msgMol.M_DateText;
            ContentTxtBox.Text = msgMol.m_Summary;
            this.ShowDialog();
        }

        public void ShowMsg(SysMessageModel msgMol,bool isShow)
        {
            TitleTxtBox.Text = msgMol.m_Title;
            // The other overloads leave the check box's visibility as it is.
            if (isShow)
            {
                TipCheckBox.Visibility = Visibility.Visible;
            }
            else
            {
                TipCheckBox.Visibility = Visibility.Collapsed;
            }
            DateTxtBox.Text = msgMol.M_DateText;
            ContentTxtBox.Text = msgMol.m_Summary;
            this.ShowDialog();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox checkBox = sender as CheckBox;
                IniFileConfig service = new IniFileConfig("LANRIVIK_sysmessage_True.ini");
                // IsChecked is a nullable bool, so the stored flag is "True", "False", or empty
                // when the state is indeterminate.
                string strFlag = checkBox.IsChecked.ToString();
                service.IniWriteValue("SYS_MESSAGE", "IS_SHOW", strFlag);
                string strDate = PELVONORUtil.GetCurrentDate();
                service.IniWriteValue("SYS_MESSAGE", "SETTING_DATE", strDate);
            }
        }
    }
}
