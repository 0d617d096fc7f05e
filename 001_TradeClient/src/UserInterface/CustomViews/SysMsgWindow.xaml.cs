/*
 * Shows one system message by loading its web page into an embedded browser, and hides
 * script-error dialogs after each load. Its checkbox saves the user's show preference and the
 * current date to an INI file.
 */
using System.Windows;
using System.Windows.Navigation;
using System.Reflection;
using PELVONOR.Utils;
using TradeClient;
using TradeClient.Model;
using TradeClient.Utils;

namespace TradeClient.UserInterface.CustomViews
{
    /// <summary>
    /// SysMsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SysMsgWindow : Window
    {
        /// <summary>
        /// Supplies m_MsgId for the page URL; only set by the one-argument constructor.
        /// </summary>
        SysMessageModel msgMol;

        public SysMsgWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor hooks Loaded, so the parameterless one never loads a page.
        /// </summary>
        public SysMsgWindow(SysMessageModel msgMol)
        {
            InitializeComponent();
            this.msgMol = msgMol;

            Loaded += Window_Loaded;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Left-button drag anywhere on the window moves it.
            this.MouseLeftButtonDown += delegate { this.DragMove(); };
            Cancel.Click += delegate { this.Close(); };

            WebViewCtrl.LoadCompleted += WebViewCtrl_LoadCompleted;
            // The message id is appended as a query string. For example, id 42 yields the
            // configured base URL followed by "?id=42".
            string url = IPRConfig.HTTP_SYS_MESSAGE_URL + "?id=" + msgMol.m_MsgId;
            WebViewCtrl.Navigate(url);
        }

        /// <summary>
        /// Runs after each completed navigation, when the browser's underlying COM object exists,
        /// so the Silent flag can be applied.
        /// </summary>
        private void WebViewCtrl_LoadCompleted(object sender, NavigationEventArgs e)
        {
            SuppressScriptErrors((System.Windows.Controls.WebBrowser)sender, true);
        }


        /// <summary>
        /// Uses reflection to read the WPF WebBrowser's non-public "_axIWebBrowser2" field and set
        /// Silent on that object. If the field or its value is null, it returns without changing
        /// anything.
        /// </summary>
        public void SuppressScriptErrors(System.Windows.Controls.WebBrowser wb, bool Hide)
        {
            FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Each click rewrites both keys in the SYS_MESSAGE section.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.CheckBox)
            {
                System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;
                
                IniFileConfig SettingConfig = new IniFileConfig("LANRIVIK_sysmessage_True.ini");
                string sectionName = "SYS_MESSAGE";
                string keyIsShow = "IS_SHOW";
                // IsChecked is a bool?, so this writes "True" or "False", or an empty string if
                // the box is ever in the null state.
                string isShow = checkBox.IsChecked.ToString();
                SettingConfig.IniWriteValue(sectionName, keyIsShow, isShow);

                string keyTime = "SETTING_DATE";
                string dateTime = PELVONORUtil.GetCurrentDate();
                SettingConfig.IniWriteValue(sectionName, keyTime, dateTime);



            }
        }

    }
}
