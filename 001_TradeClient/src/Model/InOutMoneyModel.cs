namespace TradeClient.Model
{
    /// <summary>
    /// 出入金记录: one row of the deposit and withdrawal history (reply 145, "InoutHistory").
    /// </summary>
    public class InOutMoneyModel
    {
        public string Serial { get; set; }          // 流水号
        public string In_or_out { get; set; }       // 存款 / 取款
        public string Apply_time { get; set; }      // 申请时间
        public string Amount { get; set; }          // 金额
        public long Trader { get; set; }            // 交易员
        public string Bank_name { get; set; }       // 账户名
        public string Account_no { get; set; }      // 账号
        public int Status { get; set; }             // 状态
        public string Description { get; set; }     // 审核信息
        public string Err_code { get; set; }
        public string Err_reason { get; set; }
    }
}
