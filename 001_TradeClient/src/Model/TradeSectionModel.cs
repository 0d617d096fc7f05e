/*
 * Wraps one login-answer trading section in a class; the public field keeps the value given to the
 * constructor.
 */
namespace TradeClient.Model
{
    public class TradeSectionModel
    {
        public NetWork.IPRCommunication.QC_LOGIN_ANSW.TradingSection traderSection;
        public TradeSectionModel(NetWork.IPRCommunication.QC_LOGIN_ANSW.TradingSection traderSection)
        {
            this.traderSection = traderSection;
        }
    }
}
