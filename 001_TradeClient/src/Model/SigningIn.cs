using System;

namespace TradeClient.Model
{
    /// <summary>
    /// 签约账户信息模型
    /// </summary>
    public class SigningIn
    {
        /// <summary>
        /// 客户编码
        /// </summary>
        public long Trader { get; set; }


        /// <summary>
        /// 银行代码
        /// </summary>
        public String Bank_code { get; set; }

        /// <summary>
        /// 证件类型
        /// </summary>
        public int No_type { get; set; }

        /// <summary>
        /// 证件号
        /// </summary>
        public String No_id { get; set; }

        /// <summary>
        /// 银行账户号
        /// </summary>
        public String Account_no { get; set; }

        /// <summary>
        /// 银行账户名
        /// </summary>
        public String Account_name { get; set; }

        /// <summary>
        /// 银行账户类型
        /// </summary>
        public int Account_type { get; set; }

        /// <summary>
        /// 开户行名称
        /// </summary>
        public String Account_open { get; set; }

        /// <summary>
        /// 申请描述
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        /// 签约类型
        /// </summary>
        public uint Sign_type { get; set; }

        /// <summary>
        /// 签约状态
        /// </summary>
        public uint Sign_state { get; set; }

        /// <summary>
        /// 驳回原因描述
        /// </summary>
        public String Reason { get; set; }
    }
}
