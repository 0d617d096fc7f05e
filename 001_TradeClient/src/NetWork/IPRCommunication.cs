using System.Runtime.InteropServices;

// The binary packets of the trade and quote servers. Every packet starts with HEAD; an answer is
// read from offset 0 of the whole packet, and the records of a list follow the fixed struct back
// to back. Little-endian, no padding, one byte per char; the field order is the order in which
// the request builders assign them and the handlers read them.
namespace TradeClient.NetWork.IPRCommunication
{
    /// <summary>Flag 0x7E, message type, total packet length including these 4 bytes.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HEAD
    {
        public byte m_nFlag;
        public byte m_nType;
        public ushort m_nLen;
    }

    /// <summary>0x04 heartbeat and 0x2D idle push: m_nTime is HHmmss shifted left by 8 bits.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_IDLE
    {
        public HEAD m_Head;
        public uint m_nTime;
    }

    /// <summary>0x66 server time of the quote server, read like TC_IDLE.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QC_IDLE
    {
        public HEAD m_Head;
        public uint m_nTime;
    }

    #region 交易核心 (trade server)

    /// <summary>0x01 trade login: the password is one AES block of the MD5-16 text.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct TC_LOGIN_REQ
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] m_nUser;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] m_cPassword;
        public byte m_nStype;
        public byte m_bFlag;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] m_cReserve;
    }

    /// <summary>m_nErr 0 is success, 12 asks the client to switch to another trade server.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_LOGIN_ANSW
    {
        public HEAD m_Head;
        public uint m_nErr;
        public long m_nTraderID;
    }

    /// <summary>0x08 order query and 0x09 contract query.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_CONTRACT_QUERY_REQ
    {
        public HEAD m_Head;
        public long m_nTraderID;
        public long m_nOldTraderID;
    }

    /// <summary>0x5C today's orders, m_nCount rows from row m_nOffset.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_ORDER_PAGE_QUERY_REQ
    {
        public HEAD m_Head;
        public long m_nTraderID;
        public uint m_nRes;
        public uint m_nOffset;
        public uint m_nCount;
    }

    /// <summary>0x5D today's deals, paged like TC_ORDER_PAGE_QUERY_REQ.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_CONTRACT_PAGE_QUERY_REQ
    {
        public HEAD m_Head;
        public long m_nTraderID;
        public uint m_nRes;
        public uint m_nOffset;
        public uint m_nCount;
    }

    /// <summary>Answer to 0x08: m_nCount COrder records follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_ORDER_QUERY_ANSW
    {
        public HEAD m_Head;
        public uint m_nCount;

        /// <summary>One order, as the entrust list shows it.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct COrder
        {
            public uint m_nDate;
            public uint m_nSerialNo;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] m_cWareID;
            public uint m_nPrice;
            public uint m_nLossPrice;
            public uint m_nProfitPrice;
            public uint m_nQuotity;
            public uint m_nContNum;
            public long m_nBailMoney;
            public long m_nBrokerage;
            public uint m_nTime;
            public char m_cBuyOrSal;
            public char m_cOpenOrFlat;
        }
    }

    /// <summary>Answer to 0x5C: COrder records of TC_ORDER_QUERY_ANSW follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_ORDER_PAGE_QUERY_ANSW
    {
        public HEAD m_Head;
        public uint m_nCount;
        public uint m_nTotal;
        public uint m_nOffset;
    }

    /// <summary>Answer to 0x09: m_nCount CContract records follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_CONTRACT_ANSW
    {
        public HEAD m_Head;
        public uint m_nCount;

        /// <summary>One deal (opened contract).</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CContract
        {
            public uint m_nDate;
            public uint m_nContNo;
            public uint m_nOrderDate;
            public uint m_nOrderNo;
            public long m_nTrader;
            public uint m_nBorrowFlag;
            public uint m_nContNum;
            public uint m_nFlatNum;
            public int m_nContPrice;
            public int m_nProfitPrice;
            public int m_nLossPrice;
            public long m_nBailMoney;
            public long m_nBrokerage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] m_cWareID;
            public char m_cBuyOrSal;
            public char m_cOpenOrFlat;
            public ushort m_nFlatCount;
            public uint m_nTime;
        }
    }

    /// <summary>Answer to 0x5D: CContract records of TC_CONTRACT_ANSW follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_CONTRACT_PAGE_ANSW
    {
        public HEAD m_Head;
        public uint m_nCount;
        public uint m_nTotal;
        public uint m_nOffset;
    }

    /// <summary>0x3B positions.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_POSITION_QUERY_REQ
    {
        public HEAD m_Head;
        public long m_nTraderID;
        public long m_nOldTraderID;
    }

    /// <summary>Answer to 0x3B: m_nCount CPosition records follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_POSITION_ANSW
    {
        public HEAD m_Head;
        public uint m_nCount;

        /// <summary>Holding of one ware; m_nAvailNum is what may still be sold or taken.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct CPosition
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] m_cWareID;
            public uint m_nAvailNum;
        }
    }

    /// <summary>0x10 funds of a trader.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct TC_TRADER_MONEY_REQ
    {
        public HEAD m_Head;
        public long m_nTraderID;
        public long m_nOldTraderID;
        public uint m_nDate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] m_cRes;
    }

    /// <summary>Answer to 0x10; money is in thousandths.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_TRADER_MONEY_ANSW
    {
        public HEAD m_Head;
        public long m_nTrader;
        public long m_nBalance;
        public long m_nCredit;
        public long m_nInMoney;
        public long m_nOutMoney;
        public long m_nBailMoney;
        public long m_nBrokerage;
        public uint m_nLastTradeDate;
        public uint m_nLastTradeTime;
        public long m_nVirtualMoney;
        public long m_nTempBrokerage;
        public long m_nBorrowBailMoney;
        public long m_nTempBail;
        public long m_nRemain;
        public long m_nInterest;
        public long m_nProfitLoss;
        public long m_nFloatProfitLoss;
        public long m_nReplyBailMoney;
        public long m_nReplyBrokerage;
        public long m_nCanUseMoney;
        public long m_nCanOutMoney;
        public long m_nTotalMarket;
        public long m_nRaiseGoods;
        public long m_nRaiseFunds;
        public long m_nBuyContMoney;
        public long m_nSaleContMoney;
    }

    /// <summary>0x07 order; a cancel is the same request with m_cBuyOrSal 'C'.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct TC_ORDER_REQ
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] m_cWare;
        public uint m_nDate;
        public char m_cOpenOrFlat;
        public char m_cBuyOrSal;
        public uint m_nPrice;
        public long m_nQuotity;
        public uint m_nSerialNo;
        public short m_nOrderType;
        public uint m_nTime;
        public uint m_nProfitPrice;
        public uint m_nLossPrice;
        public uint m_nFloatPrice;
        public long m_nTraderID;
        public long m_nOldTraderID;
    }

    /// <summary>Answer to 0x07: m_nOrderNo 0 means rejected, with the reason in m_nRet.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TC_ORDER_ANSW
    {
        public HEAD m_Head;
        public uint m_nOrderNo;
        public uint m_nRet;
    }

    /// <summary>0x3E how much of a ware the trader can buy and sell at a price.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct TC_TRADER_WARE_QUANTITY_QUERY_REQ
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] m_cWare;
        public long m_nTraderID;
        public long m_nOldTraderID;
        public int m_nPrice;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct TC_TRADER_WARE_QUANTITY_QUERY_ANSW
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] m_cWare;
        public uint m_nBuyQuantity;
        public uint m_nSaleQuantity;
    }

    /// <summary>0x30 simulated account registration.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct TC_SIMULATE_REGISTER_REQ
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] m_cReserve;
    }

    #endregion

    #region 管理 (order management and messages)

    /// <summary>0x34 cancelled orders; m_nType and m_nAttr select the kind of order list.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct OM_ORDER_QUERY_REQ
    {
        public HEAD m_Head;
        public long m_nID;
        public long m_nOldID;
        public byte m_nType;
        public byte m_nAttr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] m_cWareID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public char[] m_cReserve;
        public uint m_nOffset;
        public uint m_nCount;
    }

    /// <summary>Answer to 0x34: m_nCount COrder records follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct OM_CANCELLATION_QUERY_ANSW
    {
        public HEAD m_Head;
        public uint m_nCount;

        /// <summary>The same order record as TC_ORDER_QUERY_ANSW.COrder.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct COrder
        {
            public uint m_nDate;
            public uint m_nSerialNo;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] m_cWareID;
            public uint m_nPrice;
            public uint m_nLossPrice;
            public uint m_nProfitPrice;
            public uint m_nQuotity;
            public uint m_nContNum;
            public long m_nBailMoney;
            public long m_nBrokerage;
            public uint m_nTime;
            public char m_cBuyOrSal;
            public char m_cOpenOrFlat;
        }
    }

    /// <summary>0x16 online users.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct OM_ONLINE_REQ
    {
        public HEAD m_Head;
    }

    /// <summary>0x13 pushed message; its text follows the struct.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct OM_MESSAGE_REQ
    {
        public HEAD m_Head;
        public ushort m_nMsgType;
    }

    /// <summary>Answer to 0x30: the new account and its AES-encrypted password.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct OM_SIMULATE_REGISTER_ANSW
    {
        public HEAD m_Head;
        public uint m_nTrader;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] m_cUser;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] m_cPassword;
    }

    #endregion

    #region 行情核心 (quote server)

    /// <summary>0x01 quote login: the password goes as plain bytes.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct QC_LOGIN_REQ
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] m_nUser;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] m_cPassword;
        public byte m_nStype;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public char[] m_cReserve;
    }

    /// <summary>Answer to the quote login: m_nSectionCount TradingSection records follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QC_LOGIN_ANSW
    {
        public HEAD m_Head;
        public uint m_nErr;
        public int m_nBeginTime;
        public int m_nEndTime;
        public int m_nStepMin;
        public int m_nReserve;
        public int m_nSectionCount;

        /// <summary>m_nStartTime in seconds of the day (16:59:30 = 61170), m_nSectMin minutes long.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TradingSection
        {
            public int m_nStartTime;
            public int m_nSectMin;
            public int m_nSectType;
        }
    }

    /// <summary>0x0B market and ware tables of a date (0 = today).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QC_INIT_DATA_REQ
    {
        public HEAD m_Head;
        public uint m_nDate;
    }

    /// <summary>Market table: m_nMarketCount Market records follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QC_INIT_MARKET_ANSW
    {
        public HEAD m_Head;
        public uint m_nMarketCount;

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct Market
        {
            public int m_nMarket;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public char[] m_cName;
        }
    }

    /// <summary>0x0D ware table: m_nCount Ware records follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QC_INIT_WARE_ANSW
    {
        public HEAD m_Head;
        public uint m_nCount;

        /// <summary>One ware: market 0 is an index; prices in thousandths; a lot is m_nQuantityHand units.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct Ware
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] m_cWare;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public char[] m_cWareName;
            public short m_nMarket;
            public int m_nQuantityHand;
            public int m_nMinOrderUnit;
            public int m_nMaxOrderQty;
            public int m_nMinOrderPrice;
            public uint m_nUpLimitPrice;
            public uint m_nDwLimitPrice;
            public char m_cBrokerageFlag;
            public int m_nBrokerageValue;
        }
    }

    /// <summary>
    /// 0x0E quotes of m_nCount wares, 12 chars each in m_pData. Its length varies, so it is
    /// written by IPRUtil.StructToByteArray and not by Marshal.
    /// </summary>
    public struct QC_WARE_QUOT_REQ
    {
        public HEAD m_Head;
        public ushort m_nWareType;
        public ushort m_nCount;
        public char[] m_pData;

        public enum QC_QUOT_REQ_TYPE : ushort
        {
            WARE_SUBSCRIBE
        }
    }

    /// <summary>Answer and push of 0x0E: m_nCount WareQuot records follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QC_WARE_QUOT_ANSW
    {
        public HEAD m_Head;
        public uint m_nCount;

        /// <summary>Quote of one ware; the ware id sits at offset 8. Prices in thousandths.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct WareQuot
        {
            public uint m_nDate;
            public uint m_nTime;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] m_cWare;
            public uint m_nPrePrice;
            public uint m_nOpenPrice;
            public uint m_nHighPrice;
            public uint m_nLowPrice;
            public uint m_nNewPrice;
            public int m_nTurnove;
            public long m_nContQty;
            public long m_nMoney;
            public int m_nIncrease;
            public int m_nUpGad;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public uint[] m_nBidPrice;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public uint[] m_nBidQty;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public uint[] m_nOfferPrice;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public uint[] m_nOfferQty;
            public int m_nVolumeRatio;
            public int m_nCommittee;
            public int m_nInner;
            public int m_nOuter;
            public int m_nDiffEntrust;
            public int m_nCurrent;
            public long m_nCirculationShare;
            public long m_nTotalShare;
            public long m_nFlowMarketValue;
            public long m_nTotalMarketValue;
            public int m_nAvgPrice;
        }

        /// <summary>Quote of an index; the ware id sits at offset 8 as in WareQuot.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct WareIndexQuot
        {
            public uint m_nDate;
            public uint m_nTime;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] m_cWare;
            public uint m_nPrePrice;
            public uint m_nOpenPrice;
            public uint m_nHighPrice;
            public uint m_nLowPrice;
            public uint m_nNewPrice;
            public long m_nContQty;
            public long m_nMoney;
            public ushort m_nRiseCount;
            public ushort m_nFallCount;
            public uint m_nTotalStock1;
            public long m_nDiffEntrust;
        }
    }

    /// <summary>0x0F today's trend, 0x11 history bars; m_nPeriod in minutes (1500 day, 1600 week, 1700 month).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct QC_WARE_TREND_REQ
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] m_cWare;
        public short m_nPeriod;
        public short m_nCount;
        public uint m_nStart;
    }

    /// <summary>Answer to 0x0F and 0x11: m_nCount WareTrend records follow.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct QC_WARE_TREND_ANSW
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] m_cWare;
        public ushort m_nPeriod;
        public ushort m_nCount;

        /// <summary>One bar; m_nDate 0 marks an empty slot.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct WareTrend
        {
            public uint m_nDate;
            public uint m_nTime;
            public uint m_nHighPrice;
            public uint m_nLowPrice;
            public uint m_nOpenPrice;
            public uint m_nClosePrice;
            public long m_nQuantity;
            public long m_nMoney;
            public int m_nUpGad;
            public int m_nIncrease;
            public int m_nTurnove;
            public int m_nPrePrice;
            public long m_nTotalShare;
        }
    }

    /// <summary>0x40 ticks of a ware, m_nCount from tick m_nStart.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct QC_WARE_TICK_REQ
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] m_cWare;
        public short m_nDirector;
        public short m_nCount;
        public uint m_nStart;
    }

    /// <summary>Answer to 0x40: m_nCount WareTick records follow, of m_nTotal in all.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct QC_WARE_TICK_ANSW
    {
        public HEAD m_Head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] m_cWare;
        public uint m_nTotal;
        public uint m_nStart;
        public uint m_nCount;

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct WareTick
        {
            public uint m_nDate;
            public uint m_nTime;
            public uint m_nLastPrice;
            public uint m_nQuantity;
            public uint m_nCount;
        }
    }

    #endregion
}
