/*
 * Plain containers for two responses: a K-line list holding status text and a list of DataItem
 * bars, and a market list holding status text and a list of strings.
 */
using System;
using System.Collections.Generic;

namespace TradeClient.Model
{
    /// <summary>
    /// One bar: open, high, close, low and volume are unsigned, price is signed, and time appears
    /// both as raw ctm and as formatted ctmfmt.
    /// </summary>
    public class DataItem
    {
        public uint open { get; set; }
        public uint high { get; set; }
        public uint close { get; set; }
        public uint low { get; set; }
        public double wave { get; set; }
        public uint volume { get; set; }
        public int price { get; set; }
        public double Turnove { get; set; }
        public int TotalShare { get; set; }
        public uint time { get; set; }
        public Int64 ctm { get; set; }
        public string ctmfmt { get; set; }
        public uint date { get; set; }
    }
    /// <summary>
    /// k线图列表
    /// </summary>
    public class warelist
    {
        public string rep { get; set; }

        public string status { get; set; }
        public List<DataItem> data { get; set; }
    }

    /// <summary>
    /// 市场列表
    /// </summary>
    public class marketlist
    {
        public string pclist { get; set; }
        public string status { get; set; }
        public List<string> data { get; set; }
    }
}
