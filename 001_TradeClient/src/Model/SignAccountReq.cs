namespace TradeClient.Model
{
    /// <summary>
    /// 签约账户查询请求
    /// </summary>
    public class SignAccountReq
    {
        /// <summary>
        /// The trader id defaults to 0 when none is passed.
        /// </summary>
        public SignAccountReq(long tid = 0)
        {
            this.Trader = tid;
        }
        /// <summary>
        /// 客户唯一编码
        /// </summary>
        public long Trader { get; set; }
    }
}
