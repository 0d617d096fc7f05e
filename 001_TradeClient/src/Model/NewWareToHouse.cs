namespace TradeClient.Model
{
    /// <summary>
    /// One item of the pickup lists: a package (Id, Name) or a warehouse (Houseid, Hname).
    /// </summary>
    public class NewWareToHouse
    {
        public int Id { get; set; }         // 规格ID
        public string Name { get; set; }    // 规格名称
        public int Houseid { get; set; }    // 库位ID
        public string Hname { get; set; }   // 库位名称
    }
}
