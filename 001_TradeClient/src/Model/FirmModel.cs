namespace TradeClient.Model
{
    /// <summary>
    /// 会员: a member firm of the register form (request 146).
    /// </summary>
    public class FirmModel
    {
        public string Username { get; set; }
        public int Firmid { get; set; }
    }
}
