namespace TradeClient.Model
{
    /// <summary>
    /// Result of ending a bank signing; holds the server's success or error text.
    /// </summary>
    public class SigningTerminationResult
    {
        /// <summary>
        /// 成功消息
        /// </summary>
        public string SuccMsg { get; set; }

        /// <summary>
        /// 返回消息提示
        /// </summary>
        public string ErrMsg { get; set; }

    }
}
