/*
 * Code-behind for one quote grid with a context menu. Menu clicks are forwarded to the handler the
 * owning page stores in OnContexMenuItemClick. Each selection change records the grid's selected
 * index in AppDataCenter and, unless the main window's lower section is down, sets its current
 * view index to 0.
 */
using System.Windows;
using System.Windows.Controls;
using TradeClient.DataCenter;

namespace TradeClient.UserInterface.TopMenu.Price
{
    /// <summary>
    /// WareQuotListControl.xaml 的交互逻辑
    /// </summary>
    public partial class WareQuotListControl : UserControl
    {
        public RoutedEventHandler OnContexMenuItemClick;
        public WareQuotListControl(int marketId = -1)
        {
            InitializeComponent();
           

        }

        private void ContexMenuItemClick(object sender, RoutedEventArgs e)
        {
            // If no handler is stored, menu clicks do nothing.
            if (OnContexMenuItemClick != null)
            {
                OnContexMenuItemClick(sender,e);
            }
        }

        private void WareQuotDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AppDataCenter.SharedInstance.CurrentQuotListSelectedIndex = ((DataGrid)sender).SelectedIndex;
            if (!AppDataCenter.SharedInstance.MainWindow.IsDownSectionDown)
            {
                IPRMainWindow.SharedInstance.CurrentViewIndex = 0;
            }
        }
    }
}
