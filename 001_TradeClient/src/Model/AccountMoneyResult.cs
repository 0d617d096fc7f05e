/*
 * Holds one account's summary figures as a plain property bag with no logic of its own. Apart from
 * the trader number (a long) and the index (an int), every figure is a string, including the
 * dates, times, user and currency fields. Values are therefore stored as text, and any arithmetic
 * on them needs parsing first. Nothing here checks or links the fields; each one holds whatever
 * its setter last received.
 */
namespace TradeClient.Model
{
    /// <summary>
    /// 账户汇总变量
    /// </summary>
    public class AccountMoneyResult
    {
        /// <summary>
        /// Trader number, kept as a long. It and M_nIndex are the only non-string members, so they
        /// can be compared or sorted numerically without parsing.
        /// </summary>
        public long M_nTrader
        {
            get;
            set;
        }

        /// <summary>
        /// The money fields from here down are strings, and the class does not say how they are
        /// scaled or formatted, so a caller that sums them must parse them itself.
        /// </summary>
        public string M_nBalance
        {
            get;
            set;
        }

        public string M_nCredit
        {
            get;
            set;
        }

        public string M_nInMoney
        {
            get;
            set;
        }

        public string M_nOutMoney
        {
            get;
            set;
        }

        public string M_nBailMoney
        {
            get;
            set;
        }

        public string M_nBrokerage
        {
            get;
            set;
        }

        public string M_nTempBrokerage
        {
            get;
            set;
        }

        public string M_nLastTradeDate
        {
            get;
            set;
        }

        public string M_nLastTradeTime
        {
            get;
            set;
        }

        public string M_cUser
        {
            get;
            set;
        }

        public string M_cName
        {
            get;
            set;
        }

        public string M_nCurrency
        {
            get;
            set;
        }

        public string M_nTempBail
        {
            get;
            set;
        }

        public string M_nBorrowBailMoney
        {
            get;
            set;
        }

        /// <summary>
        /// A plain int with no range check here; it stays 0, its default, until set.
        /// </summary>
        public int M_nIndex
        {
            get;
            set;
        }

        public string M_FundBalance
        {
            get;
            set;
        }

        public string M_nInterest
        {
            get;
            set;
        }

        public string M_nVirtualMoney
        {
            get;
            set;
        }

        public string M_AvailableFunds
        {
            get;
            set;
        }

        public string M_TotalAssets
        {
            get;
            set;
        }

        public string M_nProfitLoss
        {
            get;
            set;
        }

        public string M_nFloatProfitLoss
        {
            get;
            set;
        }

        public string M_nReplyBailMoney
        {
            get;
            set;
        }

        public string M_nReplyBrokerage
        {
            get;
            set;
        }

        public string M_nRemain
        {
            get;
            set;
        }

        public string M_nCanUseMoney
        {
            get;
            set;
        }

        public string M_nCanOutMoney
        {
            get;
            set;
        }

        public string M_nTotalMarket
        {
            get;
            set;
        }

        public string M_nRaiseGoods
        {
            get;
            set;
        }

        public string M_nRaiseFunds
        {
            get;
            set;
        }

        public string M_nBuyContMoney
        {
            get;
            set;
        }

        public string M_nSaleContMoney
        {
            get;
            set;
        }
    }
}
