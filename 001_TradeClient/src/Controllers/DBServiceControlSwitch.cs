namespace TradeClient.Controllers
{
    /// <summary>
    /// Message types of the HTTP gateway, the Type byte of IPRHttpStruct.HEAD; a reply carries the
    /// type of its request. The literals 97, 98 and 187 in DBServiceControl, the CusType codes and
    /// the literal types the pages frame themselves (26, 27, 30, 43, 75, 132, 137, 145, 146, 165)
    /// share this range, so every code differs from them. 240 and up are codes that no caller fixes.
    /// </summary>
    public static class DBServiceControlSwitch
    {
        public const byte Login = 2;
        public const byte ModifyTraderWindow = 0x20;
        public const byte ShareWareToTrader = 53;
        public const byte SelectIssueList = 68;
        public const byte CheckSystemVersion = 90;
        public const byte SelectIssueOrPriorApply = 114;
        public const byte OnlineBuyCancel = 116;
        public const byte SelectMsg = 0xb0;
        public const byte AddTraderContact = 188;
        public const byte SelectWarePickup = 189;
        public const byte OnlineBuyCancel_Request = 204;
        public const byte GetUrlService = 223;
        public const byte SelectShareInfo = 240;
        public const byte WarePickupApp = 241;
        public const byte SelectUserChartSum = 242;
        public const byte SelectPackageList = 243;
        public const byte SelectHouseList = 244;
    }

    /// <summary>The goods pick-up requests under the names the pick-up window uses.</summary>
    public enum TradeType
    {
        SelectPackageService = DBServiceControlSwitch.SelectPackageList,
        GetHouseList = DBServiceControlSwitch.SelectHouseList,
        SelectWarePickComContractService = 187,
        WarePickupApplyAcceptService = DBServiceControlSwitch.WarePickupApp
    }

    public enum CTPCMD
    {
        CMD_SelectUserChartSum = DBServiceControlSwitch.SelectUserChartSum
    }
}

namespace TradeClient
{
    /// <summary>TS_SERVER is the server list of IPRUtil.SetServiceConfig; LOGIN_SERVER the HTTP login.</summary>
    public enum SERVERCONFIGTYPE
    {
        TS_SERVER = 1,
        LOGIN_SERVER = Controllers.DBServiceControlSwitch.Login
    }

    /// <summary>Type of an entry of the server list (message 223).</summary>
    public enum ServerType
    {
        TRADE = 1,
        QUOTE = 2
    }
}

namespace TradeClient.Interface
{
    /// <summary>
    /// Message types of the account and money requests that the controllers frame with
    /// IPRUtil.BuildBodyAndAddPrefixWithDataAndType. 132, 145 and 165 are the types the pages
    /// read back or send with the same body; the others are codes that no caller fixes.
    /// </summary>
    public enum CusType
    {
        Accounquy_Req = 132,
        Applymon = 145,
        GetMyRrrrr = 165,
        Selectgg = 245,
        Sigon_in = 246,
        Sigon_lg_out = 247,
        GetInOutScale = 248,
        GetInOutWareScale = 249,
        Rate = 250,
        Banklist = 251,
        SendPhoneVerifyCode = 252,
        VerifyPhoneCode = 253
    }
}
