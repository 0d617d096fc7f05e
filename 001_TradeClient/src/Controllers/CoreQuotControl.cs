/*
 * Holds the quote lists shown in the main window and the user's favourite wares. SelectWaresQuot
 * stores the window, then either hands the request to the running WebSocketBase manager or
 * subscribes through the quote request manager. HandleSelectWaresQuot runs only while the data
 * center has no ware list yet. It parses the wares, splits them into market and index lists, feeds
 * the window's list views, and rebuilds the favourites from ids saved in an ini file. Adding or
 * removing a favourite checks that file, updates UserFavWaresList and the views, then writes the
 * whole list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Text;
using TradeClient.DataCenter;
using TradeClient.NetWork;
using TradeClient.Model;
using PELVONOR;

using System.Windows;

using TradeClient.UserInterface;
using System.Runtime.Serialization.Json;
using System.Collections.ObjectModel;
namespace TradeClient.Controllers
{
    public class CoreQuotControl
    {
        static CoreQuotControl _getInstance = null;

        private CoreQuotControl()
        {
        }

        public static CoreQuotControl GetInstance
        {
            get {
                if(_getInstance == null)
                {
                    _getInstance = new CoreQuotControl();
                }
                return _getInstance;
            }
        }

        /// <summary>
        /// Holds index wares first, each inserted at position 0, then the other wares in parse
        /// order. For example, a parsed list of A (index), B and C (index) ends up as C, A, B.
        /// </summary>
        public ObservableCollection<CoreWareModel> MarketWaresList = new ObservableCollection<CoreWareModel>();
        public ObservableCollection<CoreWareModel> UserFavWaresList = new ObservableCollection<CoreWareModel>();
        public ObservableCollection<CoreWareModel> IndexWaresList = new ObservableCollection<CoreWareModel>();


        /// <summary>
        /// Set by SelectWaresQuot. HandleSelectWaresQuot does nothing while it is null, and the
        /// favourite add and remove methods use it directly, so SelectWaresQuot must run before
        /// them.
        /// </summary>
        TradeClient.UserInterface.IPRMainWindow wareQuotWindow;
        public void SelectWaresQuot(List<string> listString, UserInterface.IPRMainWindow wareQuotWindow)
        {
            this.wareQuotWindow = wareQuotWindow;
            Console.Write("============s======================" +  NetWork.WebSocketBase.GetInstanceManager.isReconnect());
            // While that manager is running, it handles the request itself and listString is not
            // used.
            if (NetWork.WebSocketBase.GetInstanceManager.isRun()){
                NetWork.WebSocketBase.GetInstanceManager._SelectWaresQuot();
                return;
            }

            // The manager of the current login: a new login replaces it (SetIPRequestManagerNull).
            IPRRequstManager.SharedQuotRequestManager.QuotWareRecord(listString.ToArray(), NetWork.IPRCommunication.QC_WARE_QUOT_REQ.QC_QUOT_REQ_TYPE.WARE_SUBSCRIBE);
        }

        public void HandleSelectWaresQuot()
        {
            if (wareQuotWindow != null)
            {
                
                IList<CoreWareModel> wareList =AppDataCenter.SharedInstance.CoreWareList;

                // Once CoreWareList is non-null, this method changes nothing and updates no view.
                if (wareList == null)
                {

                    wareList = AppDataCenter.SharedInstance.ParserWareQuotInfo();
                    
                    MarketWaresList.Clear();
                    IndexWaresList.Clear();
                      
                    foreach (CoreWareModel wareModel in wareList)
                    {
                       
                        // A ware whose record has market 0 is marked as an index ware, added to
                        // IndexWaresList and moved to the front of MarketWaresList.
                        if (AppDataCenter.SharedInstance.GetWareByWareId(wareModel.M_cWare).m_nMarket == 0)
                        {
                            wareModel.IsIndexMarketWare = true;
                            IndexWaresList.Add(wareModel);
                            MarketWaresList.Insert(0, wareModel);
                        }
                        else
                        {
                            MarketWaresList.Add(wareModel);
                        }

                    }
                    //香港基金(指数)实时行情
                   

                    wareQuotWindow.WareQuotListView.HandleSelectWareQuotInfo(MarketWaresList);
                    wareQuotWindow.WareQuotRankListView.HandleSelectWareQuotInfo(MarketWaresList);

                    wareQuotWindow.WareQuotRankListView.RankWareRefresh();
                    wareQuotWindow.IndexQuotListView.HandleSelectWareQuotInfo(IndexWaresList);
                    IPRMainWindow.SharedInstance.DidFinishSelectWareQuotInfo();
                    //自选合约实时行情

                    string configResult = "";
                    // Favourites are stored as one SELECTED value: ware ids joined by
                    // IPRConfig.WARE_SEP.
                    Utils.IniFileConfig iniFile = new Utils.IniFileConfig("LANRIVIK_userfavs_True.ini");
                    configResult = iniFile.IniReadValue("LIST", "SELECTED");
                    iniFile.IniReadValue("LIST", "COUNT");

                    String[] wareids = configResult.Split(IPRConfig.WARE_SEP);
                    UserFavWaresList.Clear();

                    // Favourites are rebuilt in parse order, not saved order. A saved id with no
                    // matching ware is left out, and the next save drops it from the file.
                    foreach (CoreWareModel wareModel in wareList)
                    {


                        if(wareids.Contains(wareModel.M_cWare))
                        {
                            UserFavWaresList.Add(wareModel);
                        }
                    }

                    wareQuotWindow.UserFavWareQuotListView.HandleSelectWareQuotInfo(UserFavWaresList);
                    wareQuotWindow.WareQuotListView.HandlerUserFavWareQuotInfo(UserFavWaresList,false);
                    wareQuotWindow.WareQuotListView.HandlerTotalIndexQuotInfo(IndexWaresList);
                }
                

                
            }
        }

        internal void SelectCurrentWareQuantity(String wareId, Int32 price)
        {
            Utils.CCLog.Info("查询可用数量：" + wareId + " Price:" + price);
            NetWork.IPRRequstManager.SharedTraderRequestManager.SelectWareQuantity(wareId, price);
        }

        internal void HandleSelectCurrentWareQuantity(NetWork.IPRCommunication.TC_TRADER_WARE_QUANTITY_QUERY_ANSW answer)
        {
            String wareId = Utils.IPRUtil.StringFromCharArray(answer.m_cWare);

            // Quantities are stored as text, and only for a ware the data center knows. The order
            // page refreshes only in that case.
            CoreWareModel wareModel = AppDataCenter.SharedInstance.GetWareModelWithWareId(wareId);
            if (wareModel != null)
            {
              
                wareModel.M_nBuyQuantity = String.Format("{0}", answer.m_nBuyQuantity);
                wareModel.M_nSaleQuantity = String.Format("{0}", answer.m_nSaleQuantity);
                if (IPRMainWindow.IsCreatedInstance())
                {
                    IPRMainWindow.SharedInstance.OrderPage.UpdateQuantity();
                }
            }
        }

        /// <summary>
        /// Whether the ware is already a favourite is decided from the saved file, not from
        /// UserFavWaresList. A ware the data center doesn't know is not added, but the unchanged
        /// list is still written back.
        /// </summary>
        internal void AddUserFavWare(String wareId)
        {
            if (wareId != null && wareId.Length > 0)
            {
                //判断是否已经是自选合约
                string configResult = "";
                Utils.IniFileConfig iniFile = new Utils.IniFileConfig("LANRIVIK_userfavs_True.ini");
                configResult = iniFile.IniReadValue("LIST", "SELECTED");
                iniFile.IniReadValue("LIST", "COUNT");
                
                String[] wareids = configResult.Split(IPRConfig.WARE_SEP);

                bool isContains = wareids.Contains(wareId);

                if(isContains)
                {
                    return;
                }

                
                
                CoreWareModel wareModel = AppDataCenter.SharedInstance.GetWareModelWithWareId(wareId);
                if (wareModel != null)
                {
                    UserFavWaresList.Add(wareModel);
                    wareQuotWindow.UserFavWareQuotListView.HandleSelectWareQuotInfo(UserFavWaresList);
                    wareQuotWindow.WareQuotListView.HandlerUserFavWareQuotInfo(UserFavWaresList,true);
                }
                SaveCurrentListData();
            }
        }

        /// <summary>
        /// Mirror of AddUserFavWare: it returns early when the id is not in the saved list, and
        /// otherwise removes the ware and saves.
        /// </summary>
        internal void DelUserFavWare(String wareId)
        {

            if (wareId != null && wareId.Length > 0)
            {
                string configResult = "";
                Utils.IniFileConfig iniFile = new Utils.IniFileConfig("LANRIVIK_userfavs_True.ini");
                configResult = iniFile.IniReadValue("LIST", "SELECTED");
                iniFile.IniReadValue("LIST", "COUNT");

                String[] wareids = configResult.Split(IPRConfig.WARE_SEP);

                bool isContains = wareids.Contains(wareId);

                if(!isContains)
                {
                    return;
                }
                
                
                CoreWareModel wareModel = AppDataCenter.SharedInstance.GetWareModelWithWareId(wareId);
                if (wareModel != null)
                {
                    UserFavWaresList.Remove(wareModel);
                    wareQuotWindow.UserFavWareQuotListView.HandleSelectWareQuotInfo(UserFavWaresList);
                    wareQuotWindow.WareQuotListView.HandlerUserFavWareQuotInfo(UserFavWaresList,true);
                }
                SaveCurrentListData();
            }
        }

        /// <summary>
        /// Unlike add and remove, this check looks only at the list in memory. A null or empty id
        /// gives false.
        /// </summary>
        internal bool IsUserFavWare(String wareId)
        {

            if (wareId != null && wareId.Length > 0)
            {
                //遍历自选列表，判断是否是自选合约
                foreach (CoreWareModel wareModel in UserFavWaresList)
                {

                    if (wareModel.M_cWare.Equals(wareId))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Rewrites the whole list each time, with the separator between ids and none before the
        /// first. Wares A, B and C are saved as A, B and C joined by IPRConfig.WARE_SEP, with COUNT
        /// 3. An empty list saves an empty SELECTED value and COUNT 0.
        /// </summary>
        internal void SaveCurrentListData()
        {
            Utils.IniFileConfig iniFile = new Utils.IniFileConfig("LANRIVIK_userfavs_True.ini");
            StringBuilder tempString = new StringBuilder();

            for (int i=0;i< UserFavWaresList.Count;i++ )
            {
                if (i != 0)
                {
                    tempString.Append(IPRConfig.WARE_SEP);
                }

                CoreWareModel wareModle = UserFavWaresList[i];
                tempString.Append(wareModle.M_cWare);
            }


            iniFile.IniWriteValue("LIST", "SELECTED", tempString.ToString());
            iniFile.IniWriteValue("LIST", "COUNT", UserFavWaresList.Count().ToString());
        }


        #region 系统时间
        internal void SelectQSTime()
        {
            NetWork.IPRRequstManager.SharedQuotRequestManager.SendGetQSTime();
        }

        /// <summary>
        /// Goes through the main window held by the data center, not wareQuotWindow, so it does not
        /// depend on SelectWaresQuot having run.
        /// </summary>
        internal void UpdateCurrentQSTime()
        {
            
            AppDataCenter.SharedInstance.MainWindow.UpdateQSTime();
        }

        #endregion


      
    }
}
