namespace TradeClient.Model
{
    /// <summary>
    /// One notice of the system message list (request 0xb0); Id opens its detail page.
    /// </summary>
    public class NewSysMsg
    {
        public uint Id { get; set; }
        public string Theme { get; set; }        // 标题
        public string Theme_time { get; set; }   // 时间
        public string Remark { get; set; }       // 内容
    }
}
