using TradeClient.DataCenter;
using TradeClient.Utils;
using CPosition = TradeClient.NetWork.IPRCommunication.TC_POSITION_ANSW.CPosition;

namespace TradeClient.Model
{
    /// <summary>
    /// 持仓: one ware the trader holds; UpdateQuotInfo attaches the ware's latest price, "-" while it has no quote.
    /// </summary>
    public class CPositionModel
    {
        public CPositionModel(CPosition position)
        {
            M_cWareID = IPRUtil.StringFromCharArray(position.m_cWareID);
            M_cWareName = AppDataCenter.SharedInstance.GetWareNameByWareId(M_cWareID);
            M_nAvailNum = position.m_nAvailNum;
        }

        public string M_cWareID { get; set; }       // 品种代码
        public string M_cWareName { get; set; }
        public uint M_nAvailNum { get; set; }        // 可用数量
        public string M_nNewPrice { get; set; }      // 最新价

        internal void UpdateQuotInfo(CoreWareModel ware)
        {
            M_nNewPrice = ware != null ? ware.M_nNewPrice : IPRConfig.QUOT_PRICE_ZERO;
        }
    }
}
