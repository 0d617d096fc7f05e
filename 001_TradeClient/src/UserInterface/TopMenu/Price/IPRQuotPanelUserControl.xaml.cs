/*
 * Quote panel that hosts a tick grid and lets arrow clicks step the main window's current product
 * backward or forward through the market product list. The constructor places the grid in
 * tickPanl, and the size handler keeps it filling that panel. The arrow handler finds the current
 * product's position in the list and moves one step. It then hands the new product back to the
 * main window.
 */
using TradeClient.Controllers;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.UserInterface.CustomViews;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace TradeClient.UserInterface.TopMenu.Price
{
    /// <summary>
    /// IPRQuotPanelUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class IPRQuotPanelUserControl : UserControl
    {
        /// <summary>
        /// The reference is taken from the quote controller singleton once, when the control is
        /// created.
        /// </summary>
        private ObservableCollection<CoreWareModel> wareSourceList = CoreQuotControl.GetInstance.MarketWaresList;

        public TickGrid TicksListGrid = new TickGrid() { CanDoubleClick = true };

        public IPRQuotPanelUserControl()
        {
            InitializeComponent();
            // tickPanl exists only after InitializeComponent, so the grid is added afterwards.
            tickPanl.Children.Add(TicksListGrid);
        }

        private void tickPanl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (tickPanl.Equals(sender))
            {
                TicksListGrid.Width = e.NewSize.Width;
                TicksListGrid.Height = e.NewSize.Height;
            }
        }

        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is Path && wareSourceList != null && wareSourceList.Count > 0)
            {
                // The arrow Paths carry "Pre" or "Next" in Tag. Any other tag returns below and
                // leaves the product unchanged.
                string tag = (sender as Path).Tag.ToString();
                int index = wareSourceList.IndexOf(AppDataCenter.SharedInstance.MainWindow.CurrentWare);
                // Both arrows wrap: with 5 products, Pre from index 0 goes to 4 and Next from 4
                // goes to 0. If the current product is not listed, IndexOf gives -1: Next lands on
                // index 0 and Pre on the last one.
                if (tag == "Pre")
                {
                    --index;
                    if (index < 0)
                    {
                        index = wareSourceList.Count - 1;
                    }
                }
                else if (tag == "Next")
                {
                    ++index;
                    if (index == wareSourceList.Count)
                    {
                        index = 0;
                    }
                }
                else
                {
                    return;
                }

                CoreWareModel newWare = (wareSourceList.ElementAt(index));

                // The product is set first, then the time-span button is refreshed for that
                // product's code, so both refer to the same product.
                AppDataCenter.SharedInstance.MainWindow.CurrentWare = newWare;
                AppDataCenter.SharedInstance.MainWindow.GetAndSetSelectedTimeSpanButton(newWare.M_cWare);
            }
        }
    }
}
