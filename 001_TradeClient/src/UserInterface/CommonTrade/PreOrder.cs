/*
 * A row model for an order waiting to be sent. Only IsSelected raises PropertyChanged, so a bound
 * selection box stays in step. The other properties are plain values, and each display property
 * builds its label when read, for example Status 1 gives "已发送" (sent).
 */
using System;
using System.ComponentModel;
using TradeClient.Utils;

namespace TradeClient.UserInterface.CommonTrade
{
    class PreOrder : INotifyPropertyChanged
    {
        private bool isSelected = false;
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                // The event fires on every set, even when the value is the same.
                this.isSelected = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        //id
        public long Id { get; set; }
        //交易员ID
        public Int64 M_nTraderID { get; set; }
        //商品ID
        public String M_cWareID { get; set; }
        //价格
        public Int32 M_nPrice { get; set; }
        /// <summary>
        /// The integer price is passed on as its decimal text, for example 12345 as "12345", and
        /// IPRUtil formats it for display.
        /// </summary>
        public String M_nPrice_Display
        {
            get { return IPRUtil.GetShowPriceString(M_nPrice.ToString()); }
        }
        //买卖方向
        public Char M_cBuyOrSal { get; set; }
        public String M_cBuyOrSal_Display
        {
            get
            {
                // 'B' shows buy, 'S' shows sell and 'C' shows cancel; any other code shows "-".
                if (M_cBuyOrSal == 'B') return "买";
                else if (M_cBuyOrSal == 'S') return "卖";
                else if (M_cBuyOrSal == 'C') return "撤";
                else return "-";
            }
        }
        //订单类型
        public Int16 M_nOrderType { get; set; }
        //订单数量
        public Int32 M_nQuotity { get; set; }
        //备注
        public String M_nRemark { get; set; }
        //状态
        public Int32 Status { get; set; }
        public String Status_Display
        {
            get
            {
                // 0 shows not sent, 1 shows sent, and any other number shows unknown.
                if (Status == 0) return "未发送";
                else if (Status == 1) return "已发送";
                else return "未知";
            }
        }
        //时间
        public String M_nDoOrderTime { get; set; }
    }
}
