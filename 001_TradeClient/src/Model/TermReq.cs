using System;

namespace TradeClient.Model
{
    /// <summary>
    /// 签约账户终止请求信息
    /// </summary>
    public class TermReq
    {
        /// <summary>
        /// 客户编码
        /// </summary>
        public long Trader { get; set; }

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

        /// <summary>
        /// 交易钱包密码
        /// </summary>
        public String Nickpwd { get; set; }
    }
}
