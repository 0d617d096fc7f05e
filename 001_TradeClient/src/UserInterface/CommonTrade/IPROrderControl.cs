/*
 * Drives an order-entry panel with five modes. Entrust buy and entrust sale use a typed price,
 * market buy and market sale take their price from the quote, and pre-orders are saved locally.
 * Each mode has its own grid, ware combo boxes, price and quantity spinners. _currentType picks
 * which grid is visible and which controls the other methods read. A ware chosen in any combo box
 * flows through WareIdSelectionChanged to MakeSelectWare, which mirrors it into all ten combo
 * boxes and resets the price limits and quantity bounds for that ware. A submit runs CheckInput to
 * fill the shared prepareOrder request, then either opens an IPROrderConfirmWindow whose
 * confirmation sends the order through CoreOrderControl, or, for pre-orders, writes it into a
 * per-trader XML file.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.IO;
using System.ComponentModel;
using TradeClient.NetWork.IPRCommunication;
using TradeClient.DataCenter;
using TradeClient.Controllers;
using TradeClient.Utils;
using TradeClient.Model;
using DRAROVEX.CustomControl;
using PELVONOR;


namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// IPROrderControl.xaml 的交互逻辑
    /// 买入报单
    /// </summary>
    public partial class IPROrderControl: UserControl,INotifyPropertyChanged
    {
        //属性修改通知
        public event PropertyChangedEventHandler PropertyChanged;

        //触发事件的方法  
        public void OnChangedProperties(string propertyName)
        {
            // Raises PropertyChanged with the given name only when a handler is attached; with
            // none attached the call does nothing.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Setting the mode re-runs UpdateOrderTypeUI so the matching grid shows at once. It raises
        /// no PropertyChanged and does not reload the ware, price limits or quantity bounds;
        /// UpdateBindingDataSource does that.
        /// </summary>
        public DoOrderType CurrentType
        {
            get
            {
                return this._currentType;
            }
            set
            {
                this._currentType = value;
                this.UpdateOrderTypeUI();
            }
        }


        private CoreWareModel _currentWare;
        /// <summary>
        /// The ware being ordered. The setter raises PropertyChanged("CurrentWare") on every
        /// assignment, even when the same model or null is assigned again. Most methods here return
        /// early or skip their work while it is null.
        /// </summary>
        public CoreWareModel CurrentWare
        {
            get
            {
                return _currentWare;
            }

            set
            {
                _currentWare = value; this.OnChangedProperties("CurrentWare");
            }
        }

        /// <summary>
        /// The confirm window currently open. CreateConfirmWindowFromOrder replaces it and
        /// CloseConfirmWindow sets it to null.
        /// </summary>
        public IPROrderConfirmWindow ConfirmWindow { get; set; }

        //报单结构体
        TC_ORDER_REQ prepareOrder = new TC_ORDER_REQ()
        {
            m_Head = new HEAD
            {
                m_nFlag = 0,
                m_nType = 0,
                m_nLen = 0
            },

            m_nTraderID = 0,
            m_nDate = 0,
            m_nSerialNo = 0,

            m_nPrice = 0,
            m_nProfitPrice = 0,
            m_nLossPrice = 0,
            m_nFloatPrice = 0,

            m_nQuotity = 0
        };

        /// <summary>
        /// The mode starts as entrust buy, so the first Loaded shows the entrust buy grid.
        /// prepareOrder above is shared by every mode: CheckInput fills it, the pre-order handlers
        /// overwrite its price, direction and quantity, and both the confirm window and the XML
        /// writer read it.
        /// </summary>
        private DoOrderType _currentType = DoOrderType.EntrustBuy;
        /// <summary>
        /// Cached from the ware definition by SetOrderNumLimit each time a ware is applied.
        /// m_nMinOrderUnit and m_nMaxOrderQty become the quantity spinners' step and bounds.
        /// </summary>
        private int m_nMaxOrderQty;
        private int m_nMinOrderUnit;
        private int m_nMinOrderPrice;
        /// <summary>
        /// MakeSelectWare clears this while it changes the selection of all ten combo boxes. The
        /// SelectionChanged events raised by those changes then do not call MakeSelectWare and the
        /// main window again. It is set back to true when MakeSelectWare finishes.
        /// </summary>
        bool isExeWareIdSelectionChanged = true;

        public IPROrderControl()
        {
            InitializeComponent();
            // Each edit of the entrust buy price recalculates how many units the available funds
            // cover.
            entrust_buy_warePrice.onTextChanged += (sender, e) =>
            {
                UpdateEntrustQuantity();
            };
            // Loaded can fire again when the control is re-added to the visual tree.
            // UpdateBindingDataSource is built to be repeated: it fills only empty combo boxes and
            // detaches handlers before attaching them.
            this.Loaded += (sender, e) =>
            {
                UpdateBindingDataSource();
            };
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        internal void UpdateBindingDataSource()
        {
            // Shows the grid for the current mode first, so visibility matches before the ware and
            // limits are loaded.
            UpdateOrderTypeUI();
            //填充数据源
            entrust_buy_wareIdComboBox.SelectionChanged -= WareIdSelectionChanged;
            // The handler is detached from every combo box before items and default selections are
            // set, so filling them raises no WareIdSelectionChanged calls. The -= also keeps
            // repeated calls from attaching the handler twice.
            entrust_buy_wareNameComboBox.SelectionChanged -= WareIdSelectionChanged;
            entrust_sale_wareIdComboBox.SelectionChanged -= WareIdSelectionChanged;
            entrust_sale_wareNameComboBox.SelectionChanged -= WareIdSelectionChanged;
            market_buy_wareIdComboBox.SelectionChanged -= WareIdSelectionChanged;
            market_buy_wareNameComboBox.SelectionChanged -= WareIdSelectionChanged;
            market_sale_wareIdComboBox.SelectionChanged -= WareIdSelectionChanged;
            market_sale_wareNameComboBox.SelectionChanged -= WareIdSelectionChanged;
            preorder_wareIdComboBox.SelectionChanged -= WareIdSelectionChanged;
            preorder_wareNameComboBox.SelectionChanged -= WareIdSelectionChanged;

            // A combo box gets the market ware list, minus index wares, only if it has no items
            // yet. A combo box that was already filled keeps its items and its selection.
            if (!entrust_buy_wareIdComboBox.HasItems)
            {
                entrust_buy_wareIdComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a=>!a.IsIndexMarketWare);
            }
            if (!entrust_buy_wareNameComboBox.HasItems)
            {
                entrust_buy_wareNameComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a => !a.IsIndexMarketWare);
            }
            if (!entrust_sale_wareIdComboBox.HasItems)
            {
                entrust_sale_wareIdComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a => !a.IsIndexMarketWare);
            }
            if (!entrust_sale_wareNameComboBox.HasItems)
            {
                entrust_sale_wareNameComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a => !a.IsIndexMarketWare);
            }
            if (!market_buy_wareIdComboBox.HasItems)
            {
                market_buy_wareIdComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a => !a.IsIndexMarketWare);
            }
            if (!market_buy_wareNameComboBox.HasItems)
            {
                market_buy_wareNameComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a => !a.IsIndexMarketWare);
            }
            if (!market_sale_wareIdComboBox.HasItems)
            {
                market_sale_wareIdComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a => !a.IsIndexMarketWare);
            }
            if (!market_sale_wareNameComboBox.HasItems)
            {
                market_sale_wareNameComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a => !a.IsIndexMarketWare);
            }
            if (!preorder_wareIdComboBox.HasItems)
            {
                preorder_wareIdComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a => !a.IsIndexMarketWare);
            }
            if (!preorder_wareNameComboBox.HasItems)
            {
                preorder_wareNameComboBox.ItemsSource = CoreQuotControl.GetInstance.MarketWaresList.Where(a => !a.IsIndexMarketWare);
            }

            // Selects the first item in each combo box that has items but no selection. With an
            // empty ware list nothing is selected, and CurrentWare below stays null.
            ChangeComboBoxSelectedIndex(entrust_buy_wareIdComboBox);
            ChangeComboBoxSelectedIndex(entrust_buy_wareNameComboBox);
            ChangeComboBoxSelectedIndex(entrust_sale_wareIdComboBox);
            ChangeComboBoxSelectedIndex(entrust_sale_wareNameComboBox);
            ChangeComboBoxSelectedIndex(market_buy_wareIdComboBox);
            ChangeComboBoxSelectedIndex(market_buy_wareNameComboBox);
            ChangeComboBoxSelectedIndex(market_sale_wareIdComboBox);
            ChangeComboBoxSelectedIndex(market_sale_wareNameComboBox);
            ChangeComboBoxSelectedIndex(preorder_wareIdComboBox);
            ChangeComboBoxSelectedIndex(preorder_wareNameComboBox);

            // Reattached only after the defaults are in place, so later user selections reach the
            // handler.
            entrust_buy_wareIdComboBox.SelectionChanged += WareIdSelectionChanged;
            entrust_buy_wareNameComboBox.SelectionChanged += WareIdSelectionChanged;
            entrust_sale_wareIdComboBox.SelectionChanged += WareIdSelectionChanged;
            entrust_sale_wareNameComboBox.SelectionChanged += WareIdSelectionChanged;
            market_buy_wareIdComboBox.SelectionChanged += WareIdSelectionChanged;
            market_buy_wareNameComboBox.SelectionChanged += WareIdSelectionChanged;
            market_sale_wareIdComboBox.SelectionChanged += WareIdSelectionChanged;
            market_sale_wareNameComboBox.SelectionChanged += WareIdSelectionChanged;
            preorder_wareIdComboBox.SelectionChanged += WareIdSelectionChanged;
            preorder_wareNameComboBox.SelectionChanged += WareIdSelectionChanged;

            //初始化当前选择品种
            switch (this._currentType)
            {
                // CurrentWare is taken from the current mode's id combo box; the name combo boxes
                // are not read here.
                case DoOrderType.EntrustBuy:
                    CurrentWare = entrust_buy_wareIdComboBox.SelectedItem as CoreWareModel;
                    break;
                case DoOrderType.EntrustSale:
                    CurrentWare = entrust_sale_wareIdComboBox.SelectedItem as CoreWareModel;
                    break;
                case DoOrderType.MarketBuy:
                    CurrentWare = market_buy_wareIdComboBox.SelectedItem as CoreWareModel;
                    break;
                case DoOrderType.MarketSale:
                    CurrentWare = market_sale_wareIdComboBox.SelectedItem as CoreWareModel;
                    break;
                case DoOrderType.PreOrder:
                    CurrentWare = preorder_wareIdComboBox.SelectionBoxItem as CoreWareModel;
                    break;
            }
            // Both calls read CurrentWare, so they must follow its assignment; each does nothing
            // while it is null.
            SetPriceLimit();
            SetOrderNumLimit();
        }

        /// <summary>
        /// 更新下单类型
        /// </summary>
        internal void UpdateOrderTypeUI()
        {
            // Exactly one of the five grids is visible for a known mode; any other value leaves
            // visibility unchanged.
            switch (this._currentType)
            {
                case DoOrderType.EntrustBuy:
                    entrust_buy_grid.Visibility = Visibility.Visible;
                    entrust_sale_grid.Visibility = Visibility.Collapsed;
                    market_buy_grid.Visibility = Visibility.Collapsed;
                    market_sale_grid.Visibility = Visibility.Collapsed;
                    preorder_grid.Visibility = Visibility.Collapsed;
                    break;
                case DoOrderType.EntrustSale:
                    entrust_buy_grid.Visibility = Visibility.Collapsed;
                    entrust_sale_grid.Visibility = Visibility.Visible;
                    market_buy_grid.Visibility = Visibility.Collapsed;
                    market_sale_grid.Visibility = Visibility.Collapsed;
                    preorder_grid.Visibility = Visibility.Collapsed;
                    break;
                case DoOrderType.MarketBuy:
                    entrust_buy_grid.Visibility = Visibility.Collapsed;
                    entrust_sale_grid.Visibility = Visibility.Collapsed;
                    market_buy_grid.Visibility = Visibility.Visible;
                    market_sale_grid.Visibility = Visibility.Collapsed;
                    preorder_grid.Visibility = Visibility.Collapsed;
                    break;
                case DoOrderType.MarketSale:
                    entrust_buy_grid.Visibility = Visibility.Collapsed;
                    entrust_sale_grid.Visibility = Visibility.Collapsed;
                    market_buy_grid.Visibility = Visibility.Collapsed;
                    market_sale_grid.Visibility = Visibility.Visible;
                    preorder_grid.Visibility = Visibility.Collapsed;
                    break;
                case DoOrderType.PreOrder:
                    entrust_buy_grid.Visibility = Visibility.Collapsed;
                    entrust_sale_grid.Visibility = Visibility.Collapsed;
                    market_buy_grid.Visibility = Visibility.Collapsed;
                    market_sale_grid.Visibility = Visibility.Collapsed;
                    preorder_grid.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// 更新可用资金以及品种可用手数
        /// </summary>
        internal void UpdateEntrustQuantity()
        {
            // With no CurrentWare nothing is updated, and the labels keep their previous text.
            if (CurrentWare != null)
            {
                decimal availableMoney = new Decimal();
                string availableMoneyString = "0";
                // Available money is the first account entry's text. If AccountMoneyList is null
                // the text stays "0". Text that does not parse as a decimal counts as zero for the
                // division, but the original text is still shown.
                if(AppDataCenter.SharedInstance.AccountMoneyList!=null)
                {
                    availableMoneyString = AppDataCenter.SharedInstance.AccountMoneyList.First().M_nCanUseMoney;
                }
                if (!Decimal.TryParse(availableMoneyString, out availableMoney))
                {
                    availableMoney = new Decimal();
                }

                // Quantities come from the model AppDataCenter holds for this ware id, not from
                // CurrentWare itself. A missing model shows "0".
                CoreWareModel ware = AppDataCenter.SharedInstance.GetWareModelWithWareId(CurrentWare.M_cWare);
                //更新可用资金
                switch (this.CurrentType)
                {
                    case DoOrderType.EntrustBuy:
                        {
                            decimal inPutPrice = entrust_buy_warePrice.Value;
                            // Buyable quantity is funds divided by the typed price, truncated
                            // toward zero by the long cast. For example, 1000 in funds at price 30
                            // gives 33.33 and shows 33. A zero price shows 0 instead of dividing
                            // by zero.
                            decimal maxNum = inPutPrice == Decimal.Zero ? Decimal.Zero : availableMoney / inPutPrice;
                            entrust_buy_available_buy_num.Text = ((long)maxNum).ToString();
                            entrust_buy_available_bunds.Text = availableMoneyString;

                            // The pre-order buy label is filled with the same figure.
                            preorder_buy_available_buy_num.Text = ((long)maxNum).ToString();

                            break;
                        }
                    case DoOrderType.EntrustSale:
                        {
                            // Sale modes show the sale quantity string held on the ware model
                            // rather than a figure computed here.
                            entrust_sale_available_sale_num.Text = ware == null ? "0" : ware.M_nSaleQuantity;

                            preorder_sale_available_buy_num.Text = ware == null ? "0" : ware.M_nSaleQuantity;
                            break;
                        }
                    case DoOrderType.MarketBuy:
                        {
                            // Market buy has no typed price, so it shows the buy quantity stored
                            // on the ware model instead of dividing funds by a price.
                            market_buy_available_buy_num.Text = ware == null ? "0" : ware.M_nBuyQuantity;
                            market_buy_available_bunds.Text = availableMoneyString;

                            break;
                        }
                    case DoOrderType.MarketSale:
                        {
                            market_sale_available_buy_num.Text = ware == null ? "0" : ware.M_nSaleQuantity;

                            break;
                        }
                    case DoOrderType.PreOrder:
                        {
                            decimal inPutPrice = entrust_buy_warePrice.Value;
                            decimal maxNum = inPutPrice == Decimal.Zero ? Decimal.Zero : availableMoney / inPutPrice;
                            preorder_buy_available_buy_num.Text = ((long)maxNum).ToString();

                            preorder_sale_available_buy_num.Text = ware == null ? "0" : ware.M_nSaleQuantity;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// 更新当前选择的品种
        /// </summary>
        internal void UpdateCurrentWare()
        {
            // Takes CurrentWare from the active mode's id combo box. For every mode but pre-order,
            // it then asks CoreQuotControl for the quantity for that ware at a price.
            switch (this._currentType)
            {
                case DoOrderType.EntrustBuy:
                    CurrentWare = entrust_buy_wareIdComboBox.SelectedItem as CoreWareModel;
                    if (CurrentWare != null)
                    {
                        // The typed price goes through IPRUtil.GetPriceFormValue and is cast to
                        // int before the quantity query.
                        int buyPrice = (int)IPRUtil.GetPriceFormValue(entrust_buy_warePrice.ValueString);
                        CoreQuotControl.GetInstance.SelectCurrentWareQuantity(CurrentWare.M_cWare, buyPrice);
                    }
                    break;
                case DoOrderType.EntrustSale:
                    CurrentWare = entrust_sale_wareIdComboBox.SelectedItem as CoreWareModel;

                    if (CurrentWare != null)
                    {
                        int salePrice = (int)IPRUtil.GetPriceFormValue(entrust_sale_warePrice.ValueString);
                        CoreQuotControl.GetInstance.SelectCurrentWareQuantity(CurrentWare.M_cWare, salePrice);
                    }
                    break;
                case DoOrderType.MarketBuy:
                    CurrentWare = market_buy_wareIdComboBox.SelectedItem as CoreWareModel;

                    if (CurrentWare != null)
                    {
                        // The market buy quantity query uses the first offer price, the price
                        // CheckInput gives a market buy.
                        int buyPrice = (int)IPRUtil.GetPriceFormValue(CurrentWare.M_nOfferPrice1);
                        CoreQuotControl.GetInstance.SelectCurrentWareQuantity(CurrentWare.M_cWare, buyPrice);
                    }
                    break;
                case DoOrderType.MarketSale:
                    CurrentWare = market_sale_wareIdComboBox.SelectedItem as CoreWareModel;

                    if (CurrentWare != null)
                    {
                        int salePrice = (int)IPRUtil.GetPriceFormValue(CurrentWare.M_nOfferPrice1);
                        CoreQuotControl.GetInstance.SelectCurrentWareQuantity(CurrentWare.M_cWare, salePrice);
                    }
                    break;
                case DoOrderType.PreOrder:
                    // Pre-orders only update CurrentWare; no quantity query is sent.
                    CurrentWare = preorder_wareIdComboBox.SelectedItem as CoreWareModel;
                    break;
                default:
                    // Any other mode clears CurrentWare.
                    CurrentWare = null;
                    break;
            }
        }

        /// <summary>
        /// 邮币卡选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WareIdSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections are ignored while AppDataCenter's trader id is zero, so nothing is
            // updated before it is set.
            if (AppDataCenter.SharedInstance.TraderId != 0)
            {
                // UpdateCurrentWare runs first and sets CurrentWare from the active mode's id
                // combo box. The block below then replaces it with the sender's selection, which
                // may come from a name box or another mode's box.
                UpdateCurrentWare();

                // During MakeSelectWare the flag is false, so selection changes raised by that
                // method skip this block and do not recurse. UpdateCurrentWare and SetDoOrderArgs
                // still run for each of them.
                if (sender != null && sender is ComboBox && isExeWareIdSelectionChanged)
                {
                    CurrentWare = (sender as ComboBox).SelectedItem as CoreWareModel;
                    //选中比较品种
                    if (CurrentWare != null)
                    {
                        // Mirrors the choice into every combo box and reloads limits. It then sets
                        // the main window's IsDownSectionDown and calls
                        // GetAndSetSelectedTimeSpanButton with this ware id.
                        this.MakeSelectWare(CurrentWare.M_cWare);
                        AppDataCenter.SharedInstance.MainWindow.IsDownSectionDown = true;
                        AppDataCenter.SharedInstance.MainWindow.GetAndSetSelectedTimeSpanButton(CurrentWare.M_cWare);
                    }
                }
              
                // Refreshes the funds and quantity labels of all modes after every handled
                // selection. If CurrentWare is null, the ware quantities show "0".
                this.SetDoOrderArgs();
            }
        }

        /// <summary>
        /// 计算价格
        /// </summary>
        internal void SetDoOrderArgs()
        {
            //可用资金
            decimal availableMoney = new Decimal();
            // Same funds rule as UpdateEntrustQuantity: a null list shows "0", and unparsable text
            // counts as zero but is still displayed.
            string availableMoneyString = "0";
            if (AppDataCenter.SharedInstance.AccountMoneyList != null)
            {
                availableMoneyString = AppDataCenter.SharedInstance.AccountMoneyList.First().M_nCanUseMoney;
            }
            if (!Decimal.TryParse(availableMoneyString, out availableMoney))
            {
                availableMoney = new Decimal();
            }

            //更新可用资金
            entrust_buy_available_bunds.Text = availableMoneyString;
            // Unlike UpdateEntrustQuantity, this fills the labels of every mode at once, so hidden
            // grids are already current when the mode changes.
            market_buy_available_bunds.Text = availableMoneyString;

            //更新可用手数
            CoreWareModel ware = null;
            if (CurrentWare != null)
            {
                ware = AppDataCenter.SharedInstance.GetWareModelWithWareId(CurrentWare.M_cWare);
            }

            decimal inputPrice = entrust_buy_warePrice.Value;
            // Buyable count is funds over the entrust buy price, truncated. For example, funds 500
            // at price 12 gives 41.67 and shows 41. A zero price shows 0.
            entrust_buy_available_buy_num.Text = ((long)(inputPrice == Decimal.Zero ? Decimal.Zero : availableMoney / inputPrice)).ToString();
            // A null ware and a null quantity string both display "0".
            market_buy_available_buy_num.Text = ware == null ? "0" : ware.M_nBuyQuantity == null?"0":ware.M_nBuyQuantity;
            preorder_buy_available_buy_num.Text = ((long)(inputPrice == Decimal.Zero ? Decimal.Zero : availableMoney / inputPrice)).ToString();

            entrust_sale_available_sale_num.Text = ware == null ? "0" : ware.M_nSaleQuantity == null ? "0" : ware.M_nSaleQuantity;
            market_sale_available_buy_num.Text = ware == null ? "0" : ware.M_nSaleQuantity == null ? "0" : ware.M_nSaleQuantity;
            preorder_sale_available_buy_num.Text = ware == null ? "0" : ware.M_nSaleQuantity == null ? "0" : ware.M_nSaleQuantity;
        }

        /// <summary>
        /// 选中我的品种
        /// </summary>
        /// <param name="wareId"></param>
        internal void MakeSelectWare(string wareId)
        {
            // A null id does nothing and leaves the flag untouched.
            if (wareId != null)
            {
                // Cleared before the selections change, because each SelectedItem assignment
                // raises SelectionChanged on that combo box and reaches WareIdSelectionChanged.
                isExeWareIdSelectionChanged = false;
                SelectItemsControlWithItemWareId(entrust_buy_wareIdComboBox, wareId);
                SelectItemsControlWithItemWareId(entrust_buy_wareNameComboBox, wareId);
                SelectItemsControlWithItemWareId(entrust_sale_wareIdComboBox, wareId);
                SelectItemsControlWithItemWareId(entrust_sale_wareNameComboBox, wareId);
                SelectItemsControlWithItemWareId(market_buy_wareIdComboBox, wareId);
                SelectItemsControlWithItemWareId(market_buy_wareNameComboBox, wareId);
                SelectItemsControlWithItemWareId(market_sale_wareIdComboBox, wareId);
                SelectItemsControlWithItemWareId(market_sale_wareNameComboBox, wareId);
                SelectItemsControlWithItemWareId(preorder_wareIdComboBox, wareId);
                SelectItemsControlWithItemWareId(preorder_wareNameComboBox, wareId);

                // CurrentWare may have been updated by the nested handler calls above. Limits and
                // quantity bounds are reset only when it is non-null.
                if (CurrentWare != null)
                {
                    SetPriceLimit();
                    SetOrderNumLimit();
                }
                // Restored last, so later user selections run the full handler again.
                isExeWareIdSelectionChanged = true;
            }
        }

        /// <summary>
        /// 改变SelectedIndex
        /// </summary>
        /// <param name="cmb"></param>
        private void ChangeComboBoxSelectedIndex(ComboBox cmb)
        {
            // Only fills an empty selection; an existing choice is kept across repeated loads.
            if (cmb.Items.Count > 0 && cmb.SelectedIndex == -1)
            {
                cmb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 设置下单价格限制
        /// </summary>
        internal void SetPriceLimit()
        {
            // Seeds the current mode's price spinner from the quotation panel and sets its bounds
            // from the ware's limit prices. Market modes are not handled here, and nothing happens
            // while CurrentWare is null.
            if (CurrentWare != null)
            {
                // The starting price is read from the label text of the main window's quotation
                // view, not from the ware model.
                IPRExchangeQuotation quotationView = AppDataCenter.SharedInstance.MainWindow.OrderPage.quotCtrl;

                double buyPrice = 0;
                switch (_currentType)
                {
                    case DoOrderType.EntrustBuy:
                        {
                            try
                            {
                                // Entrust buy starts from the first sale price label. Dashes are
                                // removed before parsing, so a label of only dashes becomes empty
                                // and gives 0. Any parse error also gives 0. A zero price makes
                                // SetPriceWithCurrentWareLimit fall back to the lower limit.
                                if (quotationView.Sale_First_Price_Label.Content != null)
                                {
                                    string content = quotationView.Sale_First_Price_Label.Content.ToString().Replace("-", "");
                                    buyPrice = string.IsNullOrEmpty(content) ? 0 : Double.Parse(content);
                                }
                            }
                            catch
                            {
                                buyPrice = 0;
                            }
                            SetPriceWithCurrentWareLimit(entrust_buy_warePrice, CurrentWare, (decimal)buyPrice);
                        }
                        break;
                    case DoOrderType.EntrustSale:
                        {
                            try
                            {
                                // Entrust sale starts from the first buy price label under the
                                // same rules. With 0, the spinner falls back to the upper limit.
                                if (quotationView.Buy_First_Price_Label.Content != null)
                                {
                                    string content = quotationView.Buy_First_Price_Label.Content.ToString().Replace("-", "");
                                    buyPrice = string.IsNullOrEmpty(content) ? 0 : Double.Parse(content);
                                }
                            }
                            catch
                            {
                                buyPrice = 0;
                            }
                            SetPriceWithCurrentWareLimit(entrust_sale_warePrice, CurrentWare, (decimal)buyPrice,false);
                        }
                        break;
                    case DoOrderType.PreOrder:
                        {
                            // Pre-orders seed only the spinner of the checked direction; with
                            // neither radio checked nothing is set.
                            if (preorderBuyRadio.IsChecked==true)
                            {
                                //买一
                                try
                                {
                                    // Here the label text is parsed without removing dashes. A
                                    // null content or any text that does not parse lands in the
                                    // catch and gives 0, so the spinner starts at the lower limit.
                                    buyPrice = Double.Parse(quotationView.Sale_First_Price_Label.Content.ToString());
                                }
                                catch
                                {
                                    buyPrice = 0;
                                }
                                SetPriceWithCurrentWareLimit(preorder_buy_warePrice, CurrentWare, (decimal)buyPrice);
                            }
                            else if(preorderSaleRadio.IsChecked==true)
                            {
                                //卖一
                                try
                                {
                                    // A sale pre-order starts from the first buy price label. A
                                    // failure gives 0, so the spinner starts at the upper limit.
                                    buyPrice = Double.Parse(quotationView.Buy_First_Price_Label.Content.ToString());
                                }
                                catch
                                {
                                    buyPrice = 0;
                                }
                                SetPriceWithCurrentWareLimit(preorder_sale_warePrice, CurrentWare, (decimal)buyPrice, false);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 更加设置当前买卖数量的最大最小值
        /// </summary>
        void SetOrderNumLimit()
        {
            // Without a ware, the spinners keep their previous bounds and values.
            if (this.CurrentWare == null)
            {
                return;
            }

            // The ware definition's minimum order unit and maximum quantity drive every quantity
            // spinner below.
            QC_INIT_WARE_ANSW.Ware ware = AppDataCenter.SharedInstance.GetWareByWareId(this.CurrentWare.M_cWare);
            m_nMinOrderUnit = ware.m_nMinOrderUnit;
            m_nMaxOrderQty = ware.m_nMaxOrderQty;
            m_nMinOrderPrice = ware.m_nMinOrderPrice;

            //设置数量可输范围
            entrust_buy_textBoxOrderNum.Value = m_nMinOrderUnit;
            // Each spinner is reset to one minimum unit, steps by that unit, and gets it as
            // Minimum with the maximum quantity as Maximum. For example, unit 5 and maximum 1000
            // give Value 5, Change 5, Minimum 5 and Maximum 1000. Any quantity typed before is
            // overwritten.
            entrust_buy_textBoxOrderNum.Change = m_nMinOrderUnit;
            entrust_buy_textBoxOrderNum.Maximum = m_nMaxOrderQty;
            entrust_buy_textBoxOrderNum.Minimum = m_nMinOrderUnit;

            entrust_sale_textBoxOrderNum.Value = m_nMinOrderUnit;
            entrust_sale_textBoxOrderNum.Change = m_nMinOrderUnit;
            entrust_sale_textBoxOrderNum.Maximum = m_nMaxOrderQty;
            entrust_sale_textBoxOrderNum.Minimum = m_nMinOrderUnit;

            market_buy_textBoxOrderNum.Value = m_nMinOrderUnit;
            market_buy_textBoxOrderNum.Change = m_nMinOrderUnit;
            market_buy_textBoxOrderNum.Maximum = m_nMaxOrderQty;
            market_buy_textBoxOrderNum.Minimum = m_nMinOrderUnit;

            market_sale_textBoxOrderNum.Value = m_nMinOrderUnit;
            market_sale_textBoxOrderNum.Change = m_nMinOrderUnit;
            market_sale_textBoxOrderNum.Maximum = m_nMaxOrderQty;
            market_sale_textBoxOrderNum.Minimum = m_nMinOrderUnit;

            preorder_buy_textBoxOrderNum.Value = m_nMinOrderUnit;
            preorder_buy_textBoxOrderNum.Change = m_nMinOrderUnit;
            preorder_buy_textBoxOrderNum.Maximum = m_nMaxOrderQty;
            preorder_buy_textBoxOrderNum.Minimum = m_nMinOrderUnit;

            preorder_sale_textBoxOrderNum.Value = m_nMinOrderUnit;
            preorder_sale_textBoxOrderNum.Change = m_nMinOrderUnit;
            preorder_sale_textBoxOrderNum.Maximum = m_nMaxOrderQty;
            preorder_sale_textBoxOrderNum.Minimum = m_nMinOrderUnit;

            // Handlers are removed before being added because this runs on every applied ware.
            // Without the -=, each call would add another textBox_GotFocus subscription.
            entrust_buy_textBoxOrderNum.onGotFocus -= textBox_GotFocus;
            entrust_buy_textBoxOrderNum.onGotFocus += textBox_GotFocus;
            entrust_sale_textBoxOrderNum.onGotFocus -= textBox_GotFocus;
            entrust_sale_textBoxOrderNum.onGotFocus += textBox_GotFocus;
            market_buy_textBoxOrderNum.onGotFocus -= textBox_GotFocus;
            market_buy_textBoxOrderNum.onGotFocus += textBox_GotFocus;
            market_sale_textBoxOrderNum.onGotFocus -= textBox_GotFocus;
            market_sale_textBoxOrderNum.onGotFocus += textBox_GotFocus;
            preorder_buy_textBoxOrderNum.onGotFocus -= textBox_GotFocus;
            preorder_buy_textBoxOrderNum.onGotFocus += textBox_GotFocus;
            preorder_sale_textBoxOrderNum.onGotFocus -= textBox_GotFocus;
            preorder_sale_textBoxOrderNum.onGotFocus += textBox_GotFocus;

            // The price spinners get the same handler; the market modes have no price spinner.
            entrust_buy_warePrice.onGotFocus -= textBox_GotFocus;
            entrust_buy_warePrice.onGotFocus += textBox_GotFocus;
            entrust_sale_warePrice.onGotFocus -= textBox_GotFocus;
            entrust_sale_warePrice.onGotFocus += textBox_GotFocus;
            preorder_buy_warePrice.onGotFocus -= textBox_GotFocus;
            preorder_buy_warePrice.onGotFocus += textBox_GotFocus;
            preorder_sale_warePrice.onGotFocus -= textBox_GotFocus;
            preorder_sale_warePrice.onGotFocus += textBox_GotFocus;
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing any entry spinner logs and sets the main window's CurrentViewIndex to 2,
            // the same value each submit handler sets.
            PELVONORLog.Info("Do Order TextBox_GotFocus...........");
            IPRMainWindow.SharedInstance.CurrentViewIndex = 2;
        }

        /// <summary>
        /// 根据wareId选中对应的combotBox
        /// </summary>
        /// <param name="itemsControl"></param>
        /// <param name="wareId"></param>
        private void SelectItemsControlWithItemWareId(Selector itemsControl, string wareId)
        {
            // Walks the items as CoreWareModel and selects the first whose M_cWare equals wareId,
            // then stops. With no match, the selection is left as it was. wareId must not be null;
            // MakeSelectWare checks this before calling.
            foreach (CoreWareModel comboBoxItem in itemsControl.Items)
            {
                if (comboBoxItem == null || wareId.Equals(comboBoxItem.M_cWare))
                {
                    itemsControl.SelectedItem = comboBoxItem;
                    break;
                }
            }
        }

        /// <summary>
        /// 设置价格上限
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="ware"></param>
        /// <param name="isBuy"></param>
        internal void SetPriceWithCurrentWareLimit(TextBoxUpDown textBox, CoreWareModel ware, decimal price, bool isBuy = true)
        {
            // Limit prices are stored as strings and parsed with decimal.Parse, which throws on
            // text that is not a number.
            decimal Up_Price = decimal.Parse(ware.M_nUpLimitPrice);
            decimal Down_Price = decimal.Parse(ware.M_nDwLimitPrice);

            // Bounds are set first, then the step from m_nMinOrderPrice when it is positive. A
            // zero or negative value keeps the spinner's previous step.
            textBox.Minimum = Down_Price;
            textBox.Maximum = Up_Price;
            if (ware.m_nMinOrderPrice > decimal.Zero)
            {
                textBox.Change = ware.m_nMinOrderPrice;
            }

            // A nonzero price is used as given. With zero, a buy starts at the lower limit and a
            // sale at the upper one: limits 9.00 to 11.00 give 9.00 for a buy and 11.00 for a
            // sale.
            if (price != Decimal.Zero)
            {
                textBox.Value = price;
                return;
            }
            else if(isBuy)
            {
                textBox.Value = Down_Price;
            }
            else
            {
                textBox.Value = Up_Price;
            }
        }

        /// <summary>
        /// 设置当前选择的价格
        /// </summary>
        /// <param name="price"></param>
        internal void SetCurrentSelectPrice(double price)
        {
            // Puts a price picked elsewhere into the current mode's price spinner. Market modes
            // have no price spinner and ignore it.
            switch (this._currentType)
            {
                case DoOrderType.EntrustBuy:
                    entrust_buy_warePrice.Value = (decimal)price;
                    break;
                case DoOrderType.EntrustSale:
                    entrust_sale_warePrice.Value = (decimal)price;
                    break;
                case DoOrderType.PreOrder:
                    if (preorderBuyRadio.IsChecked == true)
                    {
                        preorder_buy_warePrice.Value = (decimal)price;
                    }
                    else if (preorderSaleRadio.IsChecked == true)
                    {
                        preorder_sale_warePrice.Value = (decimal)price;
                    }
                    break;
            }
        }

        /// <summary>
        /// 设置当前选择的数量
        /// </summary>
        /// <param name="num"></param>
        internal void SetCurrentSelectNum(int num)
        {
            // Puts a quantity picked elsewhere into the current mode's quantity spinner. For
            // pre-orders, only the checked direction's spinner is set.
            switch (this._currentType)
            {
                case DoOrderType.EntrustBuy:
                    entrust_buy_textBoxOrderNum.Value = num;
                    break;
                case DoOrderType.EntrustSale:
                    entrust_sale_textBoxOrderNum.Value = num;
                    break;
                case DoOrderType.MarketBuy:
                    market_buy_textBoxOrderNum.Value = num;
                    break;
                case DoOrderType.MarketSale:
                    market_sale_textBoxOrderNum.Value = num;
                    break;
                case DoOrderType.PreOrder:
                    if (preorderBuyRadio.IsChecked == true)
                    {
                        preorder_buy_textBoxOrderNum.Value = num;
                    }
                    else if (preorderSaleRadio.IsChecked == true)
                    {
                        preorder_sale_textBoxOrderNum.Value = num;
                    }
                    break;
            }
        }

        #region 下单

        /// <summary>
        /// 输入基本检查
        /// </summary>
        /// <returns></returns>
        bool CheckInput()
        {
            // Only the ware is checked. A missing ware or empty id shows an alert and returns
            // false; every other path returns true.
            if (CurrentWare == null || string.IsNullOrEmpty(CurrentWare.M_cWare))
            {
                IPRApp.SharedInstance.ShowAlert("当前还没选择邮币卡,请首先选择要下单的邮币卡！");
                return false;
            }

            // Price and quantity are the raw texts of the mode's controls. For pre-orders both
            // stay null, because the pre-order handlers set price, direction and quantity
            // themselves after this call.
            string price = null;
            string quantity = null;
            switch (this._currentType)
            {
                case DoOrderType.EntrustBuy:
                    price = entrust_buy_warePrice.Text;
                    quantity = entrust_buy_textBoxOrderNum.Text;
                    break;
                case DoOrderType.EntrustSale:
                    price = entrust_sale_warePrice.Text;
                    quantity = entrust_sale_textBoxOrderNum.Text;
                    break;
                case DoOrderType.MarketBuy:
                    // Market buy is priced at the ware's first offer price and market sale at its
                    // first bid price, both as strings from the ware model.
                    price = CurrentWare.M_nOfferPrice1;
                    quantity = market_buy_textBoxOrderNum.Text;
                    break;
                case DoOrderType.MarketSale:
                    price = CurrentWare.M_nBidPrice1;
                    quantity = market_sale_textBoxOrderNum.Text;
                    break;
            }
            // Writes trader id, ware, price and quantity for the current mode into the shared
            // prepareOrder. CreateConfirmWindowFromOrder and the pre-order writer read it
            // afterwards, so this must run first.
            SetOrderValues(ref prepareOrder, this._currentType, AppDataCenter.SharedInstance.TraderId, CurrentWare.M_cWare, price, quantity);
            return true;
        }

        private void EntrustBuyButtonClick(object sender, RoutedEventArgs e)
        {
            // Sets the main window's view index to 2 before validation. e is null when
            // UserControl_KeyDown calls this handler as a shortcut.
            IPRMainWindow.SharedInstance.CurrentViewIndex = 2;
            if (e != null)
            {
                e.Handled = false;
            }

            // The confirm window is built from prepareOrder, so it is created only after
            // CheckInput has filled it.
            if (CheckInput())
            {
                CreateConfirmWindowFromOrder();
                // The handler goes onto a window just created by CreateConfirmWindowFromOrder, so
                // handlers from earlier clicks are not attached to it. It sends the copy of the
                // request that the window shows, with the lot of that request's ware, whatever
                // later fills prepareOrder or changes the current ware.
                TC_ORDER_REQ order = prepareOrder;
                this.ConfirmWindow.onConfirmAction += (isConfirm) =>
                {
                    if (isConfirm)
                    {
                        //股票的成交数量要乘以指定的数量
                        QC_INIT_WARE_ANSW.Ware ware = AppDataCenter.SharedInstance.GetWareByWareId(IPRUtil.StringFromCharArray(order.m_cWare));
                        // Quantity is entered in lots and sent in units: with 3 entered and
                        // m_nQuantityHand 100, the request carries 300. The conversion happens
                        // only on confirmation, after the confirm window has shown the lot count.
                        // The copy is taken on every click, so repeated submissions do not
                        // compound.
                        order.m_nQuotity = order.m_nQuotity * ware.m_nQuantityHand;
                        CoreOrderControl.GetInstance.DoOrder(order, false);
                    }
                };
                // The window is shown non-modal and topmost. The order is sent only from the
                // onConfirmAction handler when isConfirm is true; a false result sends nothing.
                ConfirmWindow.Topmost = true;
                ConfirmWindow.Show();
            }
        }

        private void EntrustSaleButtonClick(object sender, RoutedEventArgs e)
        {
            IPRMainWindow.SharedInstance.CurrentViewIndex = 2;
            if (e != null)
            {
                e.Handled = false;
            }

            if (CheckInput())
            {
                CreateConfirmWindowFromOrder();
                // Same flow as the entrust buy handler: the request taken here is the one
                // converted to units and sent on confirmation.
                TC_ORDER_REQ order = prepareOrder;
                this.ConfirmWindow.onConfirmAction += (isConfirm) =>
                {
                    if (isConfirm)
                    {
                        //股票的成交数量要乘以指定的数量
                        QC_INIT_WARE_ANSW.Ware ware = AppDataCenter.SharedInstance.GetWareByWareId(IPRUtil.StringFromCharArray(order.m_cWare));
                        // Entered lots times m_nQuantityHand: with 2 lots and 10 units per lot,
                        // the request carries 20.
                        order.m_nQuotity = order.m_nQuotity * ware.m_nQuantityHand;
                        CoreOrderControl.GetInstance.DoOrder(order, false);
                    }
                };
                ConfirmWindow.Topmost = true;
                ConfirmWindow.Show();
            }
        }

        private void MarketBuyButtonClick(object sender, RoutedEventArgs e)
        {
            IPRMainWindow.SharedInstance.CurrentViewIndex = 2;
            if (e != null)
            {
                e.Handled = false;
            }

            if (CheckInput())
            {
                CreateConfirmWindowFromOrder();
                // Market buy follows the same confirm flow; CheckInput set its price from the
                // first offer price.
                TC_ORDER_REQ order = prepareOrder;
                this.ConfirmWindow.onConfirmAction += (isConfirm) =>
                {
                    if (isConfirm)
                    {
                        //股票的成交数量要乘以指定的数量
                        QC_INIT_WARE_ANSW.Ware ware = AppDataCenter.SharedInstance.GetWareByWareId(IPRUtil.StringFromCharArray(order.m_cWare));
                        order.m_nQuotity = order.m_nQuotity * ware.m_nQuantityHand;
                        CoreOrderControl.GetInstance.DoOrder(order, false);
                    }
                };
                ConfirmWindow.Topmost = true;
                ConfirmWindow.Show();
            }
        }

        private void MarketSaleButtonClick(object sender, RoutedEventArgs e)
        {
            IPRMainWindow.SharedInstance.CurrentViewIndex = 2;
            if (e != null)
            {
                e.Handled = false;
            }
            if (CheckInput())
            {
                CreateConfirmWindowFromOrder();
                // Market sale follows the same confirm flow, with the first bid price set by
                // CheckInput.
                TC_ORDER_REQ order = prepareOrder;
                this.ConfirmWindow.onConfirmAction += (isConfirm) =>
                {
                    if (isConfirm)
                    {
                        //股票的成交数量要乘以指定的数量
                        QC_INIT_WARE_ANSW.Ware ware = AppDataCenter.SharedInstance.GetWareByWareId(IPRUtil.StringFromCharArray(order.m_cWare));
                        order.m_nQuotity = order.m_nQuotity * ware.m_nQuantityHand;
                        CoreOrderControl.GetInstance.DoOrder(order, false);
                    }
                };
                ConfirmWindow.Topmost = true;
                ConfirmWindow.Show();
            }
        }

        private void PreOrderBuyButtonClick(object sender, RoutedEventArgs e)
        {
            IPRMainWindow.SharedInstance.CurrentViewIndex = 2;
            if (e != null)
            {
                e.Handled = false;
            }

            if (CheckInput())
            {
                // Overwrites the price, direction and lot quantity that CheckInput left in
                // prepareOrder with the buy pre-order spinners' values and 'B'.
                prepareOrder.m_nPrice = IPRUtil.GetPriceFormValue(preorder_buy_warePrice.ValueString);
                prepareOrder.m_cBuyOrSal = 'B';
                prepareOrder.m_nQuotity = IPRUtil.GetAmountFormValue(preorder_buy_textBoxOrderNum.ValueString);
                // Pre-orders skip the confirm window. The request is written to the local XML
                // file; on success an alert is shown and the order page reloads the file.
                if (CreateAndWriteXml())
                {
                    IPRApp.SharedInstance.ShowAlert("保存预埋单成功");
                    AppDataCenter.SharedInstance.MainWindow.OrderPage.LoadXml();
                }
            }
        }

        private void PreOrderSaleButtonClick(object sender, RoutedEventArgs e)
        {
            IPRMainWindow.SharedInstance.CurrentViewIndex = 2;
            if (e != null)
            {
                e.Handled = false;
            }

            if (CheckInput())
            {
                // Same as the buy pre-order, using the sale spinners and direction 'S'.
                prepareOrder.m_nPrice = IPRUtil.GetPriceFormValue(preorder_sale_warePrice.ValueString);
                prepareOrder.m_cBuyOrSal = 'S';
                prepareOrder.m_nQuotity = IPRUtil.GetAmountFormValue(preorder_sale_textBoxOrderNum.ValueString);
                if (CreateAndWriteXml())
                {
                    IPRApp.SharedInstance.ShowAlert("保存预埋单成功");
                    AppDataCenter.SharedInstance.MainWindow.OrderPage.LoadXml();
                }
            }
        }

        bool CreateAndWriteXml()
        {
            // One folder per trader id: the configured prefix followed by the id. The file path
            // appends the configured ending to that folder. Returns true only after the document
            // has been saved.
            string floder = IPRConfig.PRE_ORDER_LOCAL_FLODER + AppDataCenter.SharedInstance.TraderId;

            string path = floder + IPRConfig.PRE_ORDER_LOCAL_PATH_END;
            bool isSuccess = false;
            // Any exception from creating the folder, loading or saving is caught, shown in a
            // message box, and reported as false, so the caller shows no success alert.
            try
            {
                if (!Directory.Exists(floder))
                {
                    Directory.CreateDirectory(floder);
                }
                XmlDocument doc = new XmlDocument();
                // With XmlResolver set to null, the document resolves no external resources while
                // loading.
                doc.XmlResolver = null;

                //是否存在该文件
                if (!File.Exists(path))
                {
                    // A new file gets an XML declaration and an orders root holding this single
                    // order.
                    XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                    doc.InsertBefore(xmldecl, doc.DocumentElement);
                    XmlElement root = doc.CreateElement("orders");
                    doc.AppendChild(root);

                    XmlElement el = doc.CreateElement("order");

                    XmlAttribute xa = doc.CreateAttribute("id");
                    // The id is the local time to the second followed by the milliseconds padded
                    // to five digits; 42 ms appends "00042".
                    xa.InnerText = DateTime.Now.ToString("yyyyMMddHHmmss") + DateTime.Now.Millisecond.ToString("00000"); ;
                    el.Attributes.Append(xa);

                    // Adds the child fields and converts prepareOrder's quantity from lots to
                    // units in place, so it must run once per save.
                    SetOrderChildElement(doc, el);

                    root.AppendChild(el);

                    doc.Save(path);

                    isSuccess = true;
                }
                else
                {
                    doc.Load(path);
                    // An existing file is loaded and its top-level orders element reused; if there
                    // is none, one is created and appended.
                    XmlElement root = (XmlElement)doc.SelectSingleNode("orders");
                    if (root == null)
                    {
                        root = doc.CreateElement("orders");
                        doc.AppendChild(root);
                    }

                    XmlElement el = doc.CreateElement("order");

                    XmlAttribute xa = doc.CreateAttribute("id");
                    xa.InnerText = DateTime.Now.ToString("yyyyMMddHHmmss") + DateTime.Now.Millisecond.ToString("00000"); ;
                    el.Attributes.Append(xa);

                    SetOrderChildElement(doc, el);

                    // Prepended, so the newest order comes first in an existing file. The first
                    // order of a new file is appended to the empty root.
                    root.PrependChild(el);

                    doc.Save(path);

                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                isSuccess = false;
            }

            return isSuccess;
        }

        void SetOrderChildElement(XmlDocument doc, XmlElement parent)
        {
            XmlElement el_traderid = doc.CreateElement("traderid");
            // Trader id, price, direction and order type come from prepareOrder, but the ware id
            // comes from CurrentWare.
            el_traderid.InnerText = prepareOrder.m_nTraderID.ToString();
            XmlElement el_wareid = doc.CreateElement("wareid");
            el_wareid.InnerText = CurrentWare.M_cWare;
            XmlElement el_price = doc.CreateElement("price");
            el_price.InnerText = prepareOrder.m_nPrice.ToString();
            XmlElement el_buyOrSal = doc.CreateElement("buyOrSal");
            el_buyOrSal.InnerText = prepareOrder.m_cBuyOrSal.ToString();
            XmlElement el_orderType = doc.CreateElement("orderType");
            el_orderType.InnerText = prepareOrder.m_nOrderType.ToString();
            XmlElement el_quotity = doc.CreateElement("quotity");
            QC_INIT_WARE_ANSW.Ware ware = AppDataCenter.SharedInstance.GetWareByWareId(this.CurrentWare.M_cWare);
            // The lot count is multiplied by m_nQuantityHand inside prepareOrder itself before
            // writing. For example, 4 lots at 50 units per lot are stored as 200, and prepareOrder
            // holds 200 afterwards.
            prepareOrder.m_nQuotity = prepareOrder.m_nQuotity * ware.m_nQuantityHand;
            el_quotity.InnerText = prepareOrder.m_nQuotity.ToString();
            XmlElement el_status = doc.CreateElement("status");
            // Each saved order starts with status "0", an empty remark, and the time of day as
            // HH:mm:ss with no date.
            el_status.InnerText = "0";
            XmlElement el_remark = doc.CreateElement("remark");
            el_remark.InnerText = "";
            XmlElement el_currenttime = doc.CreateElement("currenttime");
            el_currenttime.InnerText = DateTime.Now.ToString("HH:mm:ss");

            // Child elements are appended in a fixed order: trader id, ware id, price, direction,
            // order type, quantity, status, remark, time.
            parent.AppendChild(el_traderid);
            parent.AppendChild(el_wareid);
            parent.AppendChild(el_price);
            parent.AppendChild(el_buyOrSal);
            parent.AppendChild(el_orderType);
            parent.AppendChild(el_quotity);
            parent.AppendChild(el_status);
            parent.AppendChild(el_remark);
            parent.AppendChild(el_currenttime);
        }

        /// <summary>
        /// 关闭下单窗口
        /// </summary>
        internal void CloseConfirmWindow()
        {
            // Does nothing when no window is open. Otherwise it closes the window and drops the
            // reference, so a later call does not close it again.
            if (ConfirmWindow != null)
            {
                ConfirmWindow.Close();
                ConfirmWindow = null;
            }
        }

        /// <summary>
        /// 更加下单内容生成确认窗口
        /// </summary>
        private void CreateConfirmWindowFromOrder()
        {
            // Any previous confirm window is closed first, so ConfirmWindow holds at most one
            // window.
            CloseConfirmWindow();
            ConfirmWindow = new IPROrderConfirmWindow();

            //买卖方向
            switch (prepareOrder.m_cBuyOrSal)
            {
                // The direction label comes from the request's direction character. 'C', 'B' and
                // 'S' have labels; any other value shows an invalid-type text.
                case 'C':
                    ConfirmWindow.OrderDirString = "撤单";
                    break;
                case 'B':
                    ConfirmWindow.OrderDirString = "买入";
                    break;
                case 'S':
                    ConfirmWindow.OrderDirString = "卖出";
                    break;
                default:
                    ConfirmWindow.OrderDirString = "非法类型";
                    break;
            }

            //手续费
            QC_INIT_WARE_ANSW.Ware ware = AppDataCenter.SharedInstance.GetWareByWareId(this.CurrentWare.M_cWare);
            // The brokerage value is divided by 1000 in both branches. Flag 'A' shows it as a
            // fixed charge per trade (2500 shows 2.50); any other flag shows it as a percentage
            // (2500 shows 2.50%).
            if (ware.m_cBrokerageFlag == 'A')
            {
                float broken = ware.m_nBrokerageValue * 1f / 1000f;
                ConfirmWindow.BrokenString = string.Format("每笔成交将收取 {0:0.00} 手续费", broken);
            }
            else
            {
                float broken = ware.m_nBrokerageValue * 1f / 1000f;
                ConfirmWindow.BrokenString = string.Format("将按比例 {0:0.00}% 收取手续费", broken);
            }

            //邮币卡代码
            ConfirmWindow.OrderWareIdString = IPRUtil.StringFromCharArray(prepareOrder.m_cWare);

            //邮币卡名称
            ConfirmWindow.OrderWareNameString = CurrentWare.M_nWareName;


            //交易账号
            ConfirmWindow.TraderIdString = AppDataCenter.SharedInstance.UserName;

            //标题
            switch (CurrentType)
            {
                // Entrust modes show a price title and the request price formatted by
                // GetShowPriceString. Market modes set only the market-order text and leave the
                // title as the window has it.
                case DoOrderType.EntrustBuy:
                case DoOrderType.EntrustSale:
                    ConfirmWindow.OrderTypeTitleString = "下单价格：";
                    ConfirmWindow.OrderTypeString = IPRUtil.GetShowPriceString(prepareOrder.m_nPrice.ToString());
                    break;
                case DoOrderType.MarketBuy:
                case DoOrderType.MarketSale:
                    ConfirmWindow.OrderTypeString = "市价单";
                    break;
            }

            // The quantity shown is still in lots; conversion to units happens only when the order
            // is confirmed.
            ConfirmWindow.OrderNumString = prepareOrder.m_nQuotity + "";
            // The window is owned by the main window.
            ConfirmWindow.Owner = IPRMainWindow.SharedInstance;
        }
        #endregion

        #region 键盘事件监听
        /// <summary>
        /// Each call moves one step through the current mode's entry: price box, then quantity box,
        /// then submit. Each box gets focus with its whole text selected. The key pressed is not
        /// examined.
        /// </summary>
        public void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (_currentType)
            {
                case DoOrderType.EntrustBuy:
                    if (!entrust_buy_warePrice.textBox.IsFocused && !entrust_buy_textBoxOrderNum.textBox.IsFocused)
                    {
                        entrust_buy_warePrice.textBox.Focus();
                        entrust_buy_warePrice.textBox.Select(0, entrust_buy_warePrice.textBox.Text.Length);
                    }
                    else if (!entrust_buy_textBoxOrderNum.textBox.IsFocused)
                    {
                        entrust_buy_textBoxOrderNum.textBox.Focus();
                        entrust_buy_textBoxOrderNum.textBox.Select(0, entrust_buy_textBoxOrderNum.textBox.Text.Length);
                    }
                    else
                    {
                        // When the quantity box already has focus, the order is submitted through
                        // the click handler with null arguments. Focus then returns to the ware id
                        // combo box for the next order.
                        EntrustBuyButton.Focus();
                        this.EntrustBuyButtonClick(null, null);
                        entrust_buy_wareIdComboBox.Focus();
                    }
                    break;
                case DoOrderType.EntrustSale:
                    if (!entrust_sale_warePrice.textBox.IsFocused && !entrust_sale_textBoxOrderNum.textBox.IsFocused)
                    {
                        entrust_sale_warePrice.textBox.Focus();
                        entrust_sale_warePrice.textBox.Select(0, entrust_sale_warePrice.textBox.Text.Length);
                    }
                    else if (!entrust_sale_textBoxOrderNum.textBox.IsFocused)
                    {
                        entrust_sale_textBoxOrderNum.textBox.Focus();
                        entrust_sale_textBoxOrderNum.textBox.Select(0, entrust_sale_textBoxOrderNum.textBox.Text.Length);
                    }
                    else
                    {
                        EntrustSaleButton.Focus();
                        this.EntrustSaleButtonClick(null, null);
                        entrust_sale_wareIdComboBox.Focus();
                    }
                    break;
                case DoOrderType.MarketBuy:
                    // Market modes have no price box, so the cycle is quantity box, then submit.
                    if (!market_buy_textBoxOrderNum.textBox.IsFocused)
                    {
                        market_buy_textBoxOrderNum.textBox.Focus();
                        market_buy_textBoxOrderNum.textBox.Select(0, market_buy_textBoxOrderNum.textBox.Text.Length);
                    }
                    else
                    {
                        MarketBuyButton.Focus();
                        this.MarketBuyButtonClick(null, null);
                        market_buy_wareIdComboBox.Focus();
                    }
                    break;
                case DoOrderType.MarketSale:
                    if (!market_sale_textBoxOrderNum.textBox.IsFocused)
                    {
                        market_sale_textBoxOrderNum.textBox.Focus();
                        market_sale_textBoxOrderNum.textBox.Select(0, market_sale_textBoxOrderNum.textBox.Text.Length);
                    }
                    else
                    {
                        MarketSaleButton.Focus();
                        this.MarketSaleButtonClick(null, null);
                        market_sale_wareIdComboBox.Focus();
                    }
                    break;
                case DoOrderType.PreOrder:
                    // Pre-orders use the checked direction's controls; with neither radio checked
                    // nothing happens.
                    if (preorderBuyRadio.IsChecked==true)
                    {
                        if (!preorder_buy_warePrice.textBox.IsFocused && !preorder_buy_textBoxOrderNum.textBox.IsFocused)
                        {
                            preorder_buy_warePrice.textBox.Focus();
                            preorder_buy_warePrice.textBox.Select(0, preorder_buy_warePrice.textBox.Text.Length);
                        }
                        else if (!preorder_buy_textBoxOrderNum.textBox.IsFocused)
                        {
                            preorder_buy_textBoxOrderNum.textBox.Focus();
                            preorder_buy_textBoxOrderNum.textBox.Select(0, preorder_buy_textBoxOrderNum.textBox.Text.Length);
                        }
                        else
                        {
                            PreOrderBuyButton.Focus();
                            this.PreOrderBuyButtonClick(null, null);
                            preorder_wareIdComboBox.Focus();
                        }
                    }
                    else if (preorderSaleRadio.IsChecked==true)
                    {
                        if (!preorder_sale_warePrice.textBox.IsFocused && !preorder_sale_textBoxOrderNum.textBox.IsFocused)
                        {
                            preorder_sale_warePrice.textBox.Focus();
                            preorder_sale_warePrice.textBox.Select(0, preorder_sale_warePrice.textBox.Text.Length);
                        }
                        else if (!preorder_sale_textBoxOrderNum.textBox.IsFocused)
                        {
                            preorder_sale_textBoxOrderNum.textBox.Focus();
                            preorder_sale_textBoxOrderNum.textBox.Select(0, preorder_sale_textBoxOrderNum.textBox.Text.Length);
                        }
                        else
                        {
                            PreOrderSaleButton.Focus();
                            this.PreOrderSaleButtonClick(null, null);
                            preorder_wareIdComboBox.Focus();
                        }
                    }
                    break;
            }
        }
        #endregion

        internal void UpdateAvailableMoney()
        {
            // Refreshes the funds and quantity labels for the current mode, then re-reads
            // CurrentWare and re-queries its quantity.
            UpdateEntrustQuantity();
            UpdateCurrentWare();
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Buy colours the pre-order ware labels red and shows the buy grid; sale colours them
            // blue and shows the sale grid. Price and quantity are not reseeded here.
            if (sender is RadioButton)
            {
                if (preorderBuyRadio.IsChecked == true)
                {
                    //红色
                    preorder_wareIdLabel.Foreground = Brushes.Red;
                    preorder_wareNameLabel.Foreground = Brushes.Red;
                    preorder_buy_grid.Visibility = Visibility.Visible;
                    preorder_sale_grid.Visibility = Visibility.Collapsed;
                }
                else if (preorderSaleRadio.IsChecked == true)
                {
                    //蓝色
                    preorder_wareIdLabel.Foreground = Brushes.Blue;
                    preorder_wareNameLabel.Foreground = Brushes.Blue;
                    preorder_buy_grid.Visibility = Visibility.Collapsed;
                    preorder_sale_grid.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
