/*
 * Dialog for applying to pick up goods held in a position. On load it fetches package specs, then
 * storage locations, then the trader's contacts, each request started from the previous one's
 * callback. Only after that does it fill the combo boxes. Positions come from the parent page when
 * it has a list; otherwise they are requested and arrive through HandlePositionOrderList. Choosing
 * a ware shows its name and available quantity, and Confirm validates against that quantity,
 * builds a WarePickup and submits it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TradeClient.UserInterface.CustomViews;
using TradeClient.Controllers;
using TradeClient.Utils;
using TradeClient.Model;
using DRAROVEX.CustomControl;
using TradeClient.DataCenter;
using TradeClient.UserInterface.CommonTrade;

namespace TradeClient.UserInterface.InOutManager
{
    /// <summary>
    /// TakeGoodsAppWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TakeGoodsAppWindow : CBHeaderWindow
    {
        /// <summary>
        /// Package specs from the first request; the list stays empty if the response is empty or
        /// carries an error.
        /// </summary>
        private List<NewWareToHouse> packageList = new List<NewWareToHouse>();
        private List<NewWareToHouse> houseList = new List<NewWareToHouse>();
        /// <summary>
        /// The trader's pickup contacts, shown in TakePersonCombox.
        /// </summary>
        private List<WarePickup> traderContractList = new List<WarePickup>();
        
        
        /// <summary>
        /// Local copy of the positions, used both to fill WareIdCombox and to look up the selected
        /// ware.
        /// </summary>
        private List<CPositionModel> positionList = new List<CPositionModel>();
        /// <summary>
        /// Set by CheckInput on successful validation and then sent by Confirm_Click.
        /// </summary>
        private WarePickup warePickup;
        /// <summary>
        /// Optional parent page that supplies positions and is refreshed after a successful
        /// application.
        /// </summary>
        private IPROrderPage superWindow;

        public TakeGoodsAppWindow()
        {
            InitializeComponent();
        }

        public TakeGoodsAppWindow(IPROrderPage superWindow)
        {
            InitializeComponent();
            this.superWindow = superWindow;   
        }

        /// <summary>
        /// Starts the three-request chain; the busy indicator stays on until the last one answers.
        /// </summary>
        void CBHeaderWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 取消                           
            this.Cancel.Click += (sender1, e1) => { this.Close(); };

            // *-> 获取规格
            SelectPackage();
        }

        #region 数据加载

        // * 获取规格
        private void SelectPackage()
        { 
            // *-> 设置提示语
            this.busyCtrl.IsBusy = true;
            this.busyCtrl.Text = "请稍后...";

            ChartCondition condition = new ChartCondition();
            condition.PageIndex = 0;
            condition.PageSize = 0;

            DBServiceControl controller = new DBServiceControl();
            // The response is parsed twice: first as ResultStatus to check ErrMsg, then as the
            // list itself.
            controller.resultSelectPackageHandler = delegate(string jsonString)
            {
                // Responses that are null, empty or the literal text "null" are not parsed, but
                // the chain still continues.
                if (jsonString != "null" && jsonString != null && !string.IsNullOrEmpty(jsonString))
                {
                    ResultStatus resultStatus = IPRUtil.JsonToObject<ResultStatus>(jsonString, new ResultStatus());
                    if (string.IsNullOrEmpty(resultStatus.ErrMsg))
                    {
                        List<NewWareToHouse> resultList = IPRUtil.JsonToObject<List<NewWareToHouse>>(jsonString, new List<NewWareToHouse>());
                        this.packageList = resultList;

                    }
                }

                // *-> 继续获取库位
                SelectHouse();
            };
            // The handler is assigned before the request is sent, so the callback is in place when
            // the reply comes.
            controller.AllHttpRequest(new Dictionary<string, object>() { { "condition", condition } }, (int)TradeType.SelectPackageService);            
        }
        // * 获取库位
        private void SelectHouse()
        {
            ChartCondition condition = new ChartCondition();
            condition.PageIndex = 0;
            condition.PageSize = 0;

            DBServiceControl controller = new DBServiceControl();
            controller.resultSelectHouseHandler = delegate(string jsonString)
            {
                if (jsonString != "null" && jsonString != null && !string.IsNullOrEmpty(jsonString))
                {
                    ResultStatus resultStatus = IPRUtil.JsonToObject<ResultStatus>(jsonString, new ResultStatus());
                    if (string.IsNullOrEmpty(resultStatus.ErrMsg))
                    {
                        List<NewWareToHouse> resultList = IPRUtil.JsonToObject<List<NewWareToHouse>>(jsonString, new List<NewWareToHouse>());
                        this.houseList = resultList;
                    }
                }

                // Runs whether or not the house list loaded, so a failed step never stalls the
                // dialog.
                SelectTraderContract();
            };
            controller.AllHttpRequest(new Dictionary<string, object>() { { "condition", condition } }, (int)TradeType.GetHouseList);            
        }

        private void SelectTraderContract()
        {

            DBServiceControl controller = new DBServiceControl();
            controller.resultSelectPackTraderContractHandler = delegate(string jsonString)
            {
                // *-> 隐藏
                this.busyCtrl.IsBusy = false;

                if (jsonString != "null" && jsonString != null && !string.IsNullOrEmpty(jsonString))
                {
                    ResultStatus resultStatus = IPRUtil.JsonToObject<ResultStatus>(jsonString, new ResultStatus());
                    if (string.IsNullOrEmpty(resultStatus.ErrMsg))
                    {
                        this.traderContractList = IPRUtil.JsonToObject<List<WarePickup>>(jsonString, new List<WarePickup>());
                    }
                } 

                // 初始化表单数据
                InitData();
            };
            // Contacts are queried by the current trader's ID.
            controller.AllHttpRequest(new Dictionary<string, object>() { {"issueOrPriorQuery", new ChartCondition(){ Deal_num = AppDataCenter.SharedInstance.TraderId}}}, (int)TradeType.SelectWarePickComContractService);  
                                                                            
        }

        #endregion

        #region  初始化界面

        /// <summary>
        /// Runs once, after all three lists arrive; each item displays as "Name(Id)" and carries
        /// the Id as its value, e.g. name A and ID 3 show "A(3)".
        /// </summary>
        private void InitData()
        {
            // 显示用户ID
            TraderIdLabel.Content = AppDataCenter.SharedInstance.TraderId.ToString();
            // The balance is read only from the first account entry.
            if (AppDataCenter.SharedInstance.AccountMoneyList != null && AppDataCenter.SharedInstance.AccountMoneyList[0] != null)
            { 
                // 显示可用资金
                AvailableMoneyLabel.Content = AppDataCenter.SharedInstance.AccountMoneyList[0].M_FundBalance;
            }

                // 显示规格数据
           if (this.packageList.Count > 0)
            {
                foreach (NewWareToHouse package in packageList)
                {
                    PackageCombox.Items.Add(
                        new CustomComboBoxItem(package.Name + "(" + package.Id + ")", package.Id));
                }
            }

            // 显示库位
            if (this.houseList.Count > 0)
            { 
                foreach (NewWareToHouse newHouse in this.houseList)
                {
                    TakeGoodsStoreCombox.Items.Add(
                        new CustomComboBoxItem(newHouse.Hname + "(" + newHouse.Houseid + ")", newHouse.Houseid));
                }
            }

            // 显示联系人
            if (this.traderContractList.Count > 0)
            { 
                foreach (WarePickup warePickup in this.traderContractList)
                {
                    TakePersonCombox.Items.Add(
                        new CustomComboBoxItem(warePickup.Username + "(" + warePickup.Id + ")", warePickup.Id));
                }
            }

            // 显示持仓
            if (this.superWindow != null && this.superWindow.positionList != null)
            {
                // Positions are appended to the local list, not replacing it.
                positionList.AddRange(this.superWindow.positionList );
                if (this.positionList.Count > 0)
                {
                    foreach (CPositionModel positionModel in this.positionList)
                    {
                        this.WareIdCombox.Items.Add(
                            new CustomComboBoxItem(positionModel.M_cWareID, positionModel.M_cWareID));
                    }
                }
            }
            else
            {
                // *-> 加载持仓列表
                CoreOrderControl.GetInstance.SelectPositionOrderByTraderId(this, AppDataCenter.SharedInstance.TraderId);
            }


            // 持仓下拉列表选择事件
            this.WareIdCombox.SelectionChanged += delegate(object sender1, SelectionChangedEventArgs e1)
            {
                
                // Looks up the chosen ware in positionList; the first matching code fills the name
                // and available-quantity labels, which CheckInput later reads.
                string wareID = IPRUtil.GetComboBoxSelectItemStringValue(this.WareIdCombox); ;


                foreach (CPositionModel pm in this.positionList)
                {
                    if (pm.M_cWareID == wareID)
                    {
                        this.WareNameLabel.Content = pm.M_cWareName;
                        this.AvailableNumLabel.Content = pm.M_nAvailNum.ToString();

                        return;
                    }
                }
            };
        }

        /// <summary>
        /// 加载持仓列表
        /// </summary>
        /// <param name="positionList"></param>
        internal void HandlePositionOrderList(List<CPositionModel> positionList)
        {
            // Positions may arrive from a request callback, so the list and combo box are updated
            // on the UI thread.
            IPRUtil.DoActionInUIThread(delegate()
            {
                // Appends, then lists every position in the combo box.
                this.positionList.AddRange(positionList);
                if (this.positionList.Count > 0)
                {
                    foreach (CPositionModel positionModel in this.positionList)
                    {
                        this.WareIdCombox.Items.Add(
                            new CustomComboBoxItem(positionModel.M_cWareID, positionModel.M_cWareID));
                    }
                }
            });
            
        }

        #endregion

        // 确认按钮
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // CheckInput also builds warePickup, so it must succeed before the request is sent.
            if (CheckInput())
            {
                // *-> 请求参数接口
                DBServiceControl controller = new DBServiceControl();
                controller.resultWarePickupAppHandler = delegate(string jsonString)
                {                   
                    ResultStatus resultData = IPRUtil.JsonToObject<ResultStatus>(jsonString, new ResultStatus());
                    // On failure nothing happens and the dialog stays open for another try.
                    if (IPRUtil.IsResultStatusSuccess<ResultStatus>(resultData))
                    {
                        // *-> 刷新
                        if (this.superWindow != null)
                        {
                            // Refreshes the parent page's pickup list before the success alert and
                            // closing the dialog.
                            this.superWindow.SelectTakeGoods();
                        }
                        IPRApp.SharedInstance.ShowAlert(resultData.SuccMsg);     
                        this.Close();
                    }                    
                };
                controller.AllHttpRequest(new Dictionary<string, object>() { { "WarePickup", this.warePickup } }, (int)TradeType.WarePickupApplyAcceptService);	  
            }
        }

        // 输入检测
        private bool CheckInput()
        { 
            // Fields are checked in form order, and the first failure shows its alert and stops
            // the check.
            string wareID = IPRUtil.GetComboBoxSelectItemStringValue(this.WareIdCombox);
            if (string.IsNullOrEmpty(wareID))
            {
                IPRApp.SharedInstance.ShowAlert("请选择代码");
                return false;
            }
            int packId = IPRUtil.GetComboBoxSelectItemIntValue(this.PackageCombox);
            // Any ID of zero or below counts as no choice; the same rule holds for the house and
            // contact IDs.
            if (packId <= 0)
            {
                IPRApp.SharedInstance.ShowAlert("请选择规格ID");
                return false;
            }
            int houseId = IPRUtil.GetComboBoxSelectItemIntValue(this.TakeGoodsStoreCombox);
            if (houseId <= 0)
            {
                IPRApp.SharedInstance.ShowAlert("请选择库位ID");
                return false;
            }
            string quantity = this.TakeNumText.Text.Trim();
            if (!IPRUtil.IsNumber(quantity))
            {
                IPRApp.SharedInstance.ShowAlert("提货数量必须为数字");
                return false;
            }

            // The available quantity comes from the label set by the ware selection; if it cannot
            // be parsed as an integer, no pickup is possible.
            string maxPNum = this.AvailableNumLabel.Content.ToString();
            int maxPosition = 0;
            try
            {
                maxPosition = int.Parse(maxPNum);
            }
            catch
            {
                IPRApp.SharedInstance.ShowAlert("暂无可提货量");
                return false;
            }

            // The limit is inclusive; e.g. with 50 available, 50 passes and 60 is rejected.
            if (int.Parse(quantity) > maxPosition)
            { 
                IPRApp.SharedInstance.ShowAlert("提货数量不能大于可提货量");
                return false;
            }

            int traderID = IPRUtil.GetComboBoxSelectItemIntValue(this.TakePersonCombox);
            if (traderID <= 0)
            {
                IPRApp.SharedInstance.ShowAlert("请选择联系人ID");
                return false;
            }
            string password = this.PasswordText.Password.Trim();
            if (string.IsNullOrEmpty(password))
            {
                IPRApp.SharedInstance.ShowAlert("交易密码不能为空");
                return false;
            }
            // The entered password is compared with the trade password held in AppDataCenter.
            if (password != AppDataCenter.SharedInstance.PassWord)
            {
                IPRApp.SharedInstance.ShowAlert("交易密码输入不正确");
                return false;
            }

            // The request object is built only after every check passes.
            this.warePickup = new WarePickup();
            this.warePickup.Ware_id = wareID;
            this.warePickup.Pack_id = packId;
            this.warePickup.Houseid = houseId;
            this.warePickup.Quantity = int.Parse(quantity);
            // A null IsChecked counts as unchecked and gives method 0; the agency option gives 1.
            this.warePickup.Method = this.AgencyRadio.IsChecked == true ? 1 : 0;
            this.warePickup.Traderid = AppDataCenter.SharedInstance.TraderId;
            this.warePickup.Contactid = traderID;

            return true;
        }
    }
}
