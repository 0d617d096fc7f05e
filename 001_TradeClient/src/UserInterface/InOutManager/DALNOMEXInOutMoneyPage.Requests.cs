using System;
using LitJson;
using TradeClient.Model;
using TradeClient.Utils;

namespace TradeClient.UserInterface.InOutManager
{
    /// <summary>
    /// The bodies of the page's money requests, built from the values its controls hold.
    /// </summary>
    public partial class DALNOMEXInOutMoneyPage
    {
        /// <summary>
        /// 出金申请, sent with type 137 to HTTP_OUT_MONEY_URL. The amount goes in thousandths,
        /// rounded as the deposit's is, so 2.01 becomes 2010. The account name and number come
        /// from the stored user info, the bank and pay type from the selected values of the combos.
        /// </summary>
        internal static JsonData OutMoneyRequest(string amount, long trader, string nickPassword, UserInfo userInfo, object bank, object payType)
        {
            JsonData jdRequestData = new JsonData();
            jdRequestData["In_or_out"] = 1;    //先查看可否出金，再决定
            jdRequestData["Amount"] = Convert.ToInt64(Double.Parse(amount) * 1000);
            jdRequestData["Trader"] = trader;
            jdRequestData["Apply_from"] = 0;
            jdRequestData["Nickpwd"] = PELVONORCipher.INBAES.EncryptToBase64String(EncryptUtils.ToMD5Encrypt16(nickPassword));
            jdRequestData["Account_name"] = userInfo.Account_name;
            jdRequestData["Account_no"] = userInfo.Bank_no;
            jdRequestData["Bank_name"] = bank.ToString();
            jdRequestData["Pay_type"] = int.Parse(payType.ToString());

            #region 增加终端标识
            jdRequestData["Terminal"] = "PC";
            #endregion
            return jdRequestData;
        }
    }
}
