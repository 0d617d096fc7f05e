/*
 * Shows a web page in a WebBrowser control at the address given in Url. On load it turns on a busy
 * overlay and navigates. Once a load completes, it hides the overlay and switches the browser's
 * COM object to silent mode through reflection to suppress script error dialogs. Closing the
 * window opens a new login window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Reflection;
using TradeClient.UserInterface.CustomViews;
using TradeClient.Utils;
using TradeClient.Controllers;

namespace TradeClient.UserInterface
{
    public partial class NewRegisterWindow : Window
    {
        public NewRegisterWindow( )
        {
            InitializeComponent( );
            this.Loaded += Window_Loaded;
        }
        /// <summary>
        /// Must be set before the window loads, because Window_Loaded navigates to it.
        /// </summary>
        public string Url
        {
            get;
            set;
        }

        void Window_Loaded( object sender, RoutedEventArgs e )
        {
            // The handler is attached only on Loaded, so closing the window before it loads opens
            // no login window.
            this.Closing += ( s, e1 ) =>
            {
                PELVONOR.UI.DRAROVEXHelper.RunOnUIThread( ( ) =>
                {
                    new IPRLoginWindow( ).Show( );
                } );
            };

            busyCtrl.IsBusy = true;
            busyCtrl.Text = "正在加载...";
            WebViewCtrl.LoadCompleted += WebViewCtrl_LoadCompleted;
            WebViewCtrl.Navigate( Url );
        }
        void WebViewCtrl_LoadCompleted( object sender, NavigationEventArgs e )
        {
            this.SuppressScriptErrors( ( WebBrowser )sender, true );
            busyCtrl.IsBusy = false;
        }

        public void SuppressScriptErrors( WebBrowser wb, bool Hide )
        {
            // Reads the private _axIWebBrowser2 field of the WPF WebBrowser and sets the COM
            // object's Silent property. If the field is absent or not yet created, the method
            // returns without doing anything.
            FieldInfo fiComWebBrowser = typeof( WebBrowser ).GetField( "_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic );
            if (fiComWebBrowser == null)
                return;
            object objComWebBrowser = fiComWebBrowser.GetValue( wb );
            if (objComWebBrowser == null)
                return;
            objComWebBrowser.GetType( ).InvokeMember( "Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide } );
        }


    }
}
