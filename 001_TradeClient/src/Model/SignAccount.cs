namespace TradeClient.Model
{
    /// <summary>
    /// 签约账户查询返回模型
    /// </summary>
    public class SignAccount
    {
        #region 属性
        /// <summary>
        ///  出金卡昵称 
        /// </summary>
        public string Nickname { get; set; }
        /// <summary>
        ///  出金卡账户户名 
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        ///   客户唯一编号
        /// </summary>
        public long Trader { get; set; }
        /// <summary>
        ///   出金卡银行代码 
        /// </summary>
        public string Bank_code { get; set; }
        /// <summary>
        ///   证件类型
        /// </summary>
        public int No_type { get; set; }
        /// <summary>
        ///   证件号
        /// </summary>
        public string No_id { get; set; }
        /// <summary>
        ///   银行账户号 
        /// </summary>
        public string Account_no { get; set; }
        /// <summary>
        ///   银行账户名 
        /// </summary>
        public string Account_name { get; set; }
        /// <summary>
        ///  银行账户类型
        /// </summary>
        public int Account_type { get; set; }
        /// <summary>
        ///  开户行名
        /// </summary>
        public string Account_open { get; set; }
        /// <summary>
        ///  签约时间
        /// </summary>
        public string Sign_time { get; set; }
        /// <summary>
        /// 发起申请时间
        /// </summary>
        public string Apply_for_time { get; set; }
        /// <summary>
        ///  申请描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        ///  签约状态
        /// </summary>
        public int Sign_state { get; set; }
        /// <summary>
        ///  驳回原因描述
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        ///  签约ip
        /// </summary>
        public string Ip { get; set; }
        /// <summary>
        ///  签约平台
        /// </summary>
        public int Sign_from { get; set; }
        /// <summary>
        /// 签约类型
        /// </summary>
        public int Sign_type { get; set; }

        #endregion
    }
}
