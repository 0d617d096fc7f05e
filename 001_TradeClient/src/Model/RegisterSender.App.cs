namespace TradeClient.Model
{
    /// <summary>
    /// The WPF member of RegisterSender, apart from its checks and its JSON.
    /// </summary>
    internal partial class RegisterSender
    {
        /// <summary>
        /// 设置开户验证码来源
        /// </summary>
        public System.Windows.Media.ImageSource VerfiyCodeSource { get; set; }
    }
}
