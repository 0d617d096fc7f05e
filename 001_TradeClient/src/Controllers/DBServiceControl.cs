/*
 * Sends the client's HTTP requests and dispatches their JSON answers. AllHttpRequest first points
 * the shared ResponseDataControl's resultData at HandlerAllHttpRequest. It then picks a request
 * method by the type byte and reads that method's arguments from the dictionary by fixed keys.
 * HandlerAllHttpRequest switches on the type it receives and passes the JSON string to the
 * delegate field tied to that type; one type is parsed into an OnlineBuyInitWare first. Those
 * delegates are called directly, so the caller must assign the matching one before sending, or a
 * NullReferenceException follows.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Runtime.Serialization.Json;
using PELVONOR;
using TradeClient.UserInterface;
using TradeClient.Model;
using TradeClient.DataCenter;
using TradeClient.Utils;
using TradeClient.NetWork;

namespace TradeClient.Controllers
{
    public class DBServiceControl
    {
        /// <summary>Request types under the names the information windows use.</summary>
        public enum WebMsg
        {
            /// <summary>
            /// Has the same value as DBServiceControlSwitch.SelectShareInfo, so this member cast to
            /// byte can be passed straight to AllHttpRequest.
            /// </summary>
            MSG_MAS_SHAREINFO = DBServiceControlSwitch.SelectShareInfo
        }

        /// <summary>
        /// Shared response controller. Its resultData callback is reassigned on every
        /// AllHttpRequest call.
        /// </summary>
        ResponseDataControl responseControl = ResponseDataControl.SharedRequestManager;
        /// <summary>
        /// HandlerAllHttpRequest calls each handler field below for one type code. Which field
        /// serves which code is set only by that switch, not by the field names.
        /// </summary>
        public ResultOnlineBuyInitWareHandler ResultOnlineBuyInitWareHandler;
        public ResultJsonStringHandler ResultJsonStringHandler;
        public ResultJsonStringHandler ResultSelectInitWareListHandler;
        public ResultJsonStringHandler ResultModifyPWDHandler;
        public ResultJsonStringHandler ResultSelectShareInfoHandler;
        public ResultJsonStringHandler resultCheckVersion;
        public ResultJsonStringHandler resultSelectWareSale;
        
        public ResultJsonStringHandler resultAssginDataHandler;
        public ResultJsonStringHandler resultBallotDetailHandler;
       

        public ResultJsonStringHandler resultLogin;
        public ResultJsonStringHandler resultGetServiceHandler;
        public ResultJsonStringHandler resultWarePickupAppHandler;
        public ResultJsonStringHandler resultSelectPackTraderContractHandler;
        public ResultJsonStringHandler resultAddTraderContractHandler;
        public ResultJsonStringHandler resultSelectWarePickupHandler;

        public ResultJsonStringHandler resultSelectPackageHandler;
        public ResultJsonStringHandler resultSelectHouseHandler;

        public ResultJsonStringHandler ResultOnlineBuyCancelHandler;

        public ResultJsonStringHandler resultSelectUserChartSumHandler;
        public ResultJsonStringHandler resultSelectMsgHandler;
        
       

       /// <summary>
       /// args must hold the keys the chosen case reads, with values boxed as the exact cast types.
       /// A missing key throws KeyNotFoundException. For example, an int stored under traderId
       /// fails the Int64 unboxing with InvalidCastException.
       /// </summary>
       public  void AllHttpRequest(Dictionary<String, Object> args, byte type)
        {
         
           // Set before the request is issued, so the answer reaches HandlerAllHttpRequest
           // whenever it arrives.
           responseControl.resultData = HandlerAllHttpRequest;
           switch (type)
           {
               case DBServiceControlSwitch.Login:
                   // The type byte goes along with every request. HandlerAllHttpRequest picks the
                   // receiving delegate from the type it is given.
                   responseControl.Login((String)args["username"], (String)args["password"], 0,type);  
                   break;
               
               case DBServiceControlSwitch.ModifyTraderWindow:
                   responseControl.UpdateTraderPassword((Int64)args["traderId"], (String)args["nickname"], (String)args["pwd"],(String)args["oldpwd"],(int)args["Optype"] ,type);
                   break;

               case DBServiceControlSwitch.SelectShareInfo:
                   responseControl.AllHttpReqNoArgs(type);
                   break;

               case DBServiceControlSwitch.SelectIssueList:
                    responseControl.SelectIssueList((Int32)args["state"],type);
                   break;

               case DBServiceControlSwitch.AddTraderContact:
                   responseControl.AddPackTraderContact((WarePickup)args["WarePickup"],type);
                   break;

               case DBServiceControlSwitch.SelectWarePickup:
                   responseControl.SelectWarePickup((ChartCondition)args["condition"],type);
                   break;

               case DBServiceControlSwitch.WarePickupApp:
                   responseControl.WarePickupApp((WarePickup)args["WarePickup"], type);
                   break;

               case DBServiceControlSwitch.CheckSystemVersion:
                   responseControl.CheckSystemVersion((String)args["version"],(Int64)args["currentFirmId"], type);
                   break;

               case DBServiceControlSwitch.ShareWareToTrader:
                   responseControl.ShareWareToTrader((OnlineBuyInitWare)args["onlineBuyInitWare"], type);
                   break;

               // Sends the same request method and argument key as ShareWareToTrader. The answer
               // is told apart only by its type, which goes to ResultOnlineBuyCancelHandler.
               case DBServiceControlSwitch.OnlineBuyCancel_Request:
                   responseControl.ShareWareToTrader((OnlineBuyInitWare)args["onlineBuyInitWare"], type);
                   break;

               case DBServiceControlSwitch.SelectUserChartSum:
                   responseControl.SelectUserChartSum((ChartCondition)args["UserChart"], type);
                   break;

               case DBServiceControlSwitch.SelectIssueOrPriorApply://委托查询
                   responseControl.SelectIssueOrPriorApply((ChartCondition)args["issueOrPriorQuery"], type);
                   break;

               // Codes 98, 187 and OnlineBuyCancel send the same query as SelectIssueOrPriorApply
               // with the same argument key. They differ only in the handler that later receives
               // the answer.
               case 98:
                   responseControl.SelectIssueOrPriorApply((ChartCondition)args["issueOrPriorQuery"], type);
                   break;

               case 187:
                   responseControl.SelectIssueOrPriorApply((ChartCondition)args["issueOrPriorQuery"], type);
                   break;

               case DBServiceControlSwitch.OnlineBuyCancel://委托查询
                   responseControl.SelectIssueOrPriorApply((ChartCondition)args["issueOrPriorQuery"], type);
                   break;
               case DBServiceControlSwitch.SelectPackageList:
                   responseControl.SelectPackageList((ChartCondition)args["condition"], type);
                   break;
               case DBServiceControlSwitch.SelectHouseList:
                   responseControl.SelectHouseList((ChartCondition)args["condition"], type);
                   break;
               // GetUrlService, 97 and SelectMsg take no arguments, like SelectShareInfo, so args
               // is not read for them.
               case DBServiceControlSwitch.GetUrlService:
                    responseControl.AllHttpReqNoArgs(type);
                   break;
               case 97:
                   responseControl.AllHttpReqNoArgs(type);
                   break;
               case DBServiceControlSwitch.SelectMsg:
                   responseControl.AllHttpReqNoArgs(type);
                   break;
               // Any other type sends nothing, so no handler is called for this call.
               default:
                   break;
           }
           
        }


        public  void HandlerAllHttpRequest(String jsonString, byte type)
        {
            // Every answer is logged with its type and full JSON before it is dispatched.
            Utils.CCLog.Info("============== json =================== " + type + jsonString );


            switch (type)
            {
                // Type 0 has no handler. It shows the unsupported-type alert, marshalled onto the
                // UI thread.
                case 0:
                    String msg = "该交易类型不支持";
                    Utils.IPRUtil.DoActionInUIThread(delegate
                    {
                        IPRApp.SharedInstance.ShowAlert(msg);
                    });
                    break;

                case DBServiceControlSwitch.Login:
                    resultLogin(jsonString);
                    break;
               
                case DBServiceControlSwitch.ModifyTraderWindow:
                    ResultModifyPWDHandler(jsonString);
                    break;
                case DBServiceControlSwitch.SelectShareInfo:
                    ResultSelectShareInfoHandler(jsonString);
                    break;
                case DBServiceControlSwitch.CheckSystemVersion:
                    resultCheckVersion(jsonString);
                    break;
                case DBServiceControlSwitch.WarePickupApp:
                    resultWarePickupAppHandler(jsonString);
                    break;
                case DBServiceControlSwitch.SelectIssueList:
                    resultSelectWareSale(jsonString);
                    break;

                case DBServiceControlSwitch.ShareWareToTrader:
                    // The only answer parsed here instead of passed on as text. The JSON becomes
                    // an OnlineBuyInitWare, with a new instance given to JsonToObject.
                    OnlineBuyInitWare selectInit = IPRUtil.JsonToObject<OnlineBuyInitWare>(jsonString, new OnlineBuyInitWare());
                    this.ResultOnlineBuyInitWareHandler(selectInit);
                    break;

                case DBServiceControlSwitch.SelectUserChartSum:
                    resultSelectUserChartSumHandler(jsonString);
                    break;
                // Codes 98, 187 and 97 have no named constant here, so the numbers in this switch
                // and in AllHttpRequest must stay equal for answers to reach their handlers.
                case 98:
                    ResultSelectInitWareListHandler(jsonString);
                    break;

                case DBServiceControlSwitch.SelectIssueOrPriorApply:
                    resultAssginDataHandler(jsonString);
                    break;

                case DBServiceControlSwitch.OnlineBuyCancel:
                    resultBallotDetailHandler(jsonString);
                    break;

                case DBServiceControlSwitch.SelectPackageList:
                    resultSelectPackageHandler(jsonString);
                    break;
                case DBServiceControlSwitch.SelectHouseList:
                    resultSelectHouseHandler(jsonString);
                    break;
                case 187:
                    resultSelectPackTraderContractHandler(jsonString);
                    break;
                case DBServiceControlSwitch.AddTraderContact:
                    resultAddTraderContractHandler(jsonString);
                    break;
                case DBServiceControlSwitch.SelectWarePickup:
                    resultSelectWarePickupHandler(jsonString);
                    break;
                case DBServiceControlSwitch.OnlineBuyCancel_Request:
                    ResultOnlineBuyCancelHandler(jsonString);
                    break;
                case DBServiceControlSwitch.GetUrlService:
                    resultGetServiceHandler(jsonString);
                    break;
                case DBServiceControlSwitch.SelectMsg:
                    resultSelectMsgHandler(jsonString);
                    break;
                // Type 97 goes to the general ResultJsonStringHandler.
                case 97:
                    ResultJsonStringHandler(jsonString);
                    break;
                // Answers of any unlisted type are dropped after being logged.
                default:
                    break;
            }


        }

    }
}
