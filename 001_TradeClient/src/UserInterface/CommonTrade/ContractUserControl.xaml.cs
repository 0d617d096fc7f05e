/*
 * Code-behind for a user control that only loads its XAML-defined content in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using TradeClient.Utils;

namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// ContractUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class ContractUserControl : UserControl
    {
        public ContractUserControl()
        {
            InitializeComponent();
        }
    }

}
