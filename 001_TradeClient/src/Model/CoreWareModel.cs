// 品种信息定制化到模型文件
using System;
using TradeClient.DataCenter;
using TradeClient.Utils;

using System.Windows.Media;
using TradeClient.UserInterface.CustomViews;
using TradeClient.NetWork.IPRCommunication;
namespace TradeClient.Model
{
    // 品种信息为什么要定制化？
    // 因为测试需要两个客户端推送统一品种，为了使品种对象能正确添加到各自对应的Page，必须新增一个类用于区分客户端
    public partial class CoreWareModel : NotifyProperty
    {
        private string wareName = "";
        private WareQuotModel _wareQuot;
        private QC_INIT_WARE_ANSW.Ware _wareInfo;

        private string m_cWare;
        private string m_nPrePrice;
        private string m_nOpenPrice;
        private string m_nHighPrice;
        private string m_nLowPrice;
        private string m_nNewPrice;
        private string m_nTurnove;
        private long m_nContQty;
        private string m_nMoney;
        private string m_nIncrease;
        private string m_nUpGad;
        private uint[] m_nBidPrice;
        private uint[] m_nBidQty;
        private uint[] m_nOfferPrice;
        private uint[] m_nOfferQty;
        private string m_nDate_Display;
        private string m_nTime_Display;
        private float m_nAmplitude;
        private long m_nCirculationShare;
        private string m_nBuyQuantity;
        private string m_nSaleQuantity;
        private string m_nVolumeRatio;
        private string m_nMinOrderPriceString;
        internal decimal m_nMinOrderPrice;
        private double m_nPrePrice_Double;
        private double m_nOpenPrice_Double;
        private double m_nHighPrice_Double;
        private double m_nLowPrice_Double;
        private double m_nNewPrice_Double;
        private double m_nUpGad_Double;
        private double m_nIncrease_Double;
        private double m_nAvgPrice_Double;
        private double m_nTurnove_Double;
        private string m_nContQty_Display;
        private double m_nMoney_Double;
        private double m_nBidPrice1_Double;
        private double m_nOfferPrice1_Double;
        public string m_nCommittee;
        private int m_nInner;
        private int m_nOuter;
        private int m_nDiffEntrust;
        private int m_nCurrent;
        private Brush textColor = Brushes.White;

        // 品种数据模型相关的各种属性设置
        #region

            public string M_cWare
            {
                get { return m_cWare; }
                set { m_cWare = value; OnChangedProperties("M_cWare"); }
            }

            public string M_nWareName
            {
                get
                {
                    return wareName;
                }
                set
                {
                    wareName = value;
                    // The combined name(code) text is read from the name, so it is refreshed too.
                    OnChangedProperties("M_nWareName");
                    OnChangedProperties("M_cWareAndName");
                }
            }

            public string M_cWareAndName
            {
                get 
                {
                    // The name is shown only once a code exists, formatted as name(code), and
                    // otherwise as empty text. The M_nWareName setter raises its notification.
                    if (!string.IsNullOrEmpty(M_cWare))
                    {
                        return M_nWareName + "(" + M_cWare + ")";
                    }
                    else
                    {
                        return "";
                    }
                }
            }

            public string M_nPrePrice
            {
                   get 
                   {
                       return m_nPrePrice; 
                   }
                   set 
                   {
                       // The setter runs in three steps. It first keeps the result of
                       // IPRUtil.CheckPriceValidity as the display text. It then derives the
                       // numeric copy: null, empty or "-" text gives 0, and any text that
                       // double.Parse rejects also gives 0 through the catch. Only then does it
                       // notify the text. A value of 0 in M_nPrePrice_Double can therefore mean a
                       // real zero or no usable price. For example, "12.50" yields 12.5, while
                       // "--" throws inside the try and yields 0.
                       m_nPrePrice = IPRUtil.CheckPriceValidity(value); 
                        try
                        {
                            if (!String.IsNullOrEmpty(m_nPrePrice) && m_nPrePrice != "-")
                            {
                                // double.Parse reads the text with the current culture, so a
                                // decimal separator that the culture does not accept throws here
                                // and is turned into 0 by the catch.
                                M_nPrePrice_Double = double.Parse(m_nPrePrice);
                            }
                            else
                            {
                                M_nPrePrice_Double = 0;
                            }
                        }
                        catch
                        {
                            // This is reached for any text that is not a number, such as "--" or
                            // "1.2.3", so a bad quote value never stops the update; it only shows
                            // as 0 in the numeric copy.
                            M_nPrePrice_Double = 0;
                        }
                        // The numeric copy has already been assigned and notified through its own
                        // setter, so a listener reacting to this text notification finds the
                        // matching number in place.
                        OnChangedProperties("M_nPrePrice");
                   }
            }

            public double M_nPrePrice_Double 
            { 
                get
                {
                    return m_nPrePrice_Double;
                }
                set
                {
                    // Writing this property directly changes only the number; the text in
                    // M_nPrePrice keeps its old value. The two therefore stay in step only when
                    // the string setter is used.
                    m_nPrePrice_Double = value;
                     OnChangedProperties("M_nPrePrice_Double");
                }
            }
        
            public string M_nOpenPrice
            {
                get 
                {
                    return m_nOpenPrice;
                }
                set
                {
                    // This follows the same text-then-number order as the previous-close setter.
                    // The checked text is kept, and its numeric copy falls back to 0 for empty,
                    // "-" or unparseable input.
                    m_nOpenPrice = IPRUtil.CheckPriceValidity(value);
                    try
                    {
                        if (!String.IsNullOrEmpty(m_nOpenPrice) && m_nOpenPrice != "-")
                        {
                            M_nOpenPrice_Double = double.Parse(m_nOpenPrice);
                        }
                        else
                        {
                            M_nOpenPrice_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nOpenPrice_Double = 0;
                    }
                    OnChangedProperties("M_nOpenPrice");
                }
            }

            public double M_nOpenPrice_Double
            {
                get
                {
                    return m_nOpenPrice_Double;
                }
                set
                {
                    m_nOpenPrice_Double = value;
                    OnChangedProperties("M_nOpenPrice_Double");
                }
            }

            public Brush M_nOpenPriceTextColor
            {
                // This starts as LightGray. SetCoreWarePropertys replaces it by comparing the raw
                // open price with the raw previous close.
                get { return m_nOpenPriceTextColor; }
                set
                {
                    m_nOpenPriceTextColor = value;
                     OnChangedProperties("M_nOpenPriceTextColor");
                }
            }

            public string M_nHighPrice
            {
                get 
                {
                    return m_nHighPrice;
                }
                set
                {
                    // The high price is converted the same way. SetCoreWarePropertys uses its raw,
                    // undivided value for the amplitude and for its own colour, not this text.
                    m_nHighPrice = IPRUtil.CheckPriceValidity(value);
                    try
                    {
                        if (!String.IsNullOrEmpty(m_nHighPrice) && m_nHighPrice != "-")
                        {
                            M_nHighPrice_Double = double.Parse(m_nHighPrice);
                        }
                        else
                        {
                            M_nHighPrice_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nHighPrice_Double = 0;
                    }
                    OnChangedProperties("M_nHighPrice");
                }
            }

            public double M_nHighPrice_Double
            {
                get
                {
                    // The value is 0 whenever the high price text was empty, "-" or not a number.
                    return m_nHighPrice_Double;
                }
                set
                {
                    m_nHighPrice_Double = value;
                    OnChangedProperties("M_nHighPrice_Double");
                }
            }

            public Brush M_nHighPriceTextColor
            {
                // The colour is compared against the previous close: above it is red, below it is
                // green, and equal is LightGray.
                get { return m_nHighPriceTextColor; }
                set
                {
                    m_nHighPriceTextColor = value;
                     OnChangedProperties("M_nHighPriceTextColor");
                }
            }

            public string M_nLowPrice
            {
                get 
                {
                    return m_nLowPrice;
                }
                set
                {
                    // The low price text is checked and converted like the high price. Its raw
                    // value is the one subtracted from the high when the amplitude is computed.
                    m_nLowPrice = IPRUtil.CheckPriceValidity(value);
                    try
                    {
                        if (!String.IsNullOrEmpty(m_nLowPrice) && m_nLowPrice != "-")
                        {
                            M_nLowPrice_Double = double.Parse(m_nLowPrice);
                        }
                        else
                        {
                            M_nLowPrice_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nLowPrice_Double = 0;
                    }
                    OnChangedProperties("M_nLowPrice");
                }
            }

            public double M_nLowPrice_Double
            {
                get
                {
                    return m_nLowPrice_Double;
                }
                set
                {
                    m_nLowPrice_Double = value;
                    OnChangedProperties("M_nLowPrice_Double");
                }
            }

            public Brush M_nLowPriceTextColor
            {
                get { return m_nLowPriceTextColor; }
                set
                {
                    // The brush is replaced on each quote update with a newly created brush from
                    // SetPropertyTextColor.
                    m_nLowPriceTextColor = value;
                     OnChangedProperties("M_nLowPriceTextColor");
                }
            }

            public string M_nNewPrice
            {
                get
                {
                    return m_nNewPrice;
                }
                set
                {
                    // The latest price is stored as checked text and mirrored as a number. An
                    // unparseable value leaves the number at 0 rather than at its previous value.
                    m_nNewPrice = IPRUtil.CheckPriceValidity(value);
                    try
                    {
                        if (!String.IsNullOrEmpty(m_nNewPrice) && m_nNewPrice != "-")
                        {
                            M_nNewPrice_Double = double.Parse(m_nNewPrice);
                        }
                        else
                        {
                            M_nNewPrice_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nNewPrice_Double = 0;
                    }
                    OnChangedProperties("M_nNewPrice");
                }
            }

            public double M_nNewPrice_Double
            {
                get
                {
                    return m_nNewPrice_Double;
                }
                set
                {
                    m_nNewPrice_Double = value;
                    OnChangedProperties("M_nNewPrice_Double");
                }
            }
        
            public Brush M_nNewPriceTextColor
            {
                get { return m_nNewPriceTextColor; }
                set
                {
                    // The colour of the latest price is measured against the previous close, the
                    // same reference used for the open, high and low.
                    m_nNewPriceTextColor = value;
                    OnChangedProperties("M_nNewPriceTextColor");
                }
            }

            public string M_nUpGad
            {
                get 
                {
                    return m_nUpGad;
                }
                set
                {
                   // The change value reaches this setter already formatted by
                   // IPRUtil.GetShowPriceString. It is formatted without the
                   // IPRConfig.WARE_PRICE_HAND argument that the prices pass.
                   m_nUpGad = IPRUtil.CheckPriceValidity(value);
                   try
                   {
                       if (!String.IsNullOrEmpty(m_nUpGad) && m_nUpGad != "-")
                       {
                           // The number derived here is the one whose sign matters on display.
                           // SetCoreWarePropertys, however, colours this value from the raw quote
                           // field and not from this number.
                           M_nUpGad_Double = double.Parse(m_nUpGad);
                       }
                       else
                       {
                           M_nUpGad_Double = 0;
                       }
                   }
                   catch
                   {
                       M_nUpGad_Double = 0;
                   }
                   OnChangedProperties("M_nUpGad");
                }
            }

            public double M_nUpGad_Double
            {
                get
                {
                    return m_nUpGad_Double;
                }
                set
                {
                    m_nUpGad_Double = value;
                    OnChangedProperties("M_nUpGad_Double");
                }
            }

            public Brush M_nUpGadTextColor
            {
                get { return m_nUpGadTextColor; }
                set
                {
                    // The colour is set by comparing the raw change with 0, so any negative change
                    // shows green and any positive change shows red.
                    m_nUpGadTextColor = value;
                    OnChangedProperties("M_nUpGadTextColor");
                }
            }

            public string M_nIncrease
            {
                get 
                {
                    return m_nIncrease;
                }
                set
                {
                    // The percentage-change text is mirrored as a number. CompareWithIncrease
                    // sorts instruments by that number.
                    m_nIncrease = IPRUtil.CheckPriceValidity(value);
                    try
                    {
                        if (!String.IsNullOrEmpty(m_nIncrease) && m_nIncrease != "-")
                        {
                            M_nIncrease_Double = double.Parse(m_nIncrease);
                        }
                        else
                        {
                            M_nIncrease_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nIncrease_Double = 0;
                    }
                    OnChangedProperties("M_nIncrease");
                }
            }
        
            public double M_nIncrease_Double
            {
                get
                {
                    return m_nIncrease_Double;
                }
                set
                {
                    // Assigning this number directly also changes where the instrument falls in a
                    // CompareWithIncrease sort, even though the text stays the same.
                    m_nIncrease_Double = value;
                    OnChangedProperties("M_nIncrease_Double");
                }
            }

            public Brush M_nIncreaseTextColor
            {
                get { return m_nIncreaseTextColor; }
                set
                {
                    // The colour is set by comparing the raw percentage change with 0, not with
                    // the previous close.
                    m_nIncreaseTextColor = value;
                    OnChangedProperties("M_nIncreaseTextColor");
                }
            }
       
            public string M_nAvgPrice
            {
                get 
                {
                    return m_nAvgPrice;
                }
                set 
                {
                    // The average price starts as "--", and its numeric copy starts at 0, until
                    // the first quote assigns a value.
                    m_nAvgPrice = IPRUtil.CheckPriceValidity(value);
                    try
                    {
                        if (!String.IsNullOrEmpty(m_nAvgPrice) && m_nAvgPrice != "-")
                        {
                            M_nAvgPrice_Double = double.Parse(m_nAvgPrice);
                        }
                        else
                        {
                            M_nAvgPrice_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nAvgPrice_Double = 0;
                    }
                    OnChangedProperties("M_nAvgPrice");
                }
            }
        
            public double M_nAvgPrice_Double
            {
                get
                {
                    return m_nAvgPrice_Double;
                }
                set
                {
                    m_nAvgPrice_Double = value;
                    OnChangedProperties("M_nAvgPrice_Double");
                }
            }

            public Brush M_nAvgPriceTextColor
            {
                get { return m_nAvgPriceTextColor; }
                set
                {
                    // This colour is compared against the previous close, like the other price
                    // colours.
                    m_nAvgPriceTextColor = value;
                     OnChangedProperties("M_nAvgPriceTextColor");
                }
            }

            public Brush M_nBidPrice1TextColor
            {
                get { return m_nBidPrice1TextColor; }
                set
                {
                    // This is the level-one bid colour in the quote palette: green below the
                    // previous close, red above it, LightGray when equal.
                    m_nBidPrice1TextColor = value;
                     OnChangedProperties("M_nBidPrice1TextColor");
                }
            }

            public Brush M_nBidPrice1_1TextColor
            {
                get { return m_nBidPrice1_1TextColor; }
                set
                {
                    // The _1 variant of each bid and offer colour comes from
                    // SetOrderPropertyTextColor. That palette uses a darker green and black for
                    // equal, so the same price can appear in two different styles.
                    m_nBidPrice1_1TextColor = value;
                    OnChangedProperties("M_nBidPrice1_1TextColor");
                }
            }

            public Brush M_nBidPrice2TextColor
            {
                get { return m_nBidPrice2TextColor; }
                set
                {
                    // Only the first three bid levels have colours. Levels four and five are shown
                    // as text only.
                    m_nBidPrice2TextColor = value;
                     OnChangedProperties("M_nBidPrice2TextColor");
                }
            }

            public Brush M_nBidPrice2_1TextColor
            {
                get { return m_nBidPrice2_1TextColor; }
                set
                {
                    m_nBidPrice2_1TextColor = value;
                    OnChangedProperties("M_nBidPrice2_1TextColor");
                }
            }

            public Brush M_nBidPrice3TextColor
            {
                get { return m_nBidPrice3TextColor; }
                set
                {
                    m_nBidPrice3TextColor = value;
                     OnChangedProperties("M_nBidPrice3TextColor");
                }
            }

            public Brush M_nBidPrice3_1TextColor
            {
                get { return m_nBidPrice3_1TextColor; }
                set
                {
                    m_nBidPrice3_1TextColor = value;
                    OnChangedProperties("M_nBidPrice3_1TextColor");
                }
            }

            public Brush M_nOfferPrice1TextColor
            {
                get { return m_nOfferPrice1TextColor; }
                set
                {
                    // Offer colours mirror the bid colours. Each is computed from the matching raw
                    // offer level against the previous close.
                    m_nOfferPrice1TextColor = value;
                     OnChangedProperties("M_nOfferPrice1TextColor");
                }
            }

            public Brush M_nOfferPrice1_1TextColor
            {
                get { return m_nOfferPrice1_1TextColor; }
                set
                {
                    // This is the order-palette twin of the level-one offer colour.
                    m_nOfferPrice1_1TextColor = value;
                     OnChangedProperties("M_nOfferPrice1_1TextColor");
                }
            }

            public Brush M_nOfferPrice2TextColor
            {
                get { return m_nOfferPrice2TextColor; }
                set
                {
                    m_nOfferPrice2TextColor = value;
                     OnChangedProperties("M_nOfferPrice2TextColor");
                }
            }

            public Brush M_nOfferPrice2_1TextColor
            {
                get { return m_nOfferPrice2_1TextColor; }
                set
                {
                    m_nOfferPrice2_1TextColor = value;
                     OnChangedProperties("M_nOfferPrice2_1TextColor");
                }
            }

            public Brush M_nOfferPrice3TextColor
            {
                get { return m_nOfferPrice3TextColor; }
                set
                {
                    m_nOfferPrice3TextColor = value;
                     OnChangedProperties("M_nOfferPrice3TextColor");
                }
            }

            public Brush M_nOfferPrice3_1TextColor
            {
                get { return m_nOfferPrice3_1TextColor; }
                set
                {
                    m_nOfferPrice3_1TextColor = value;
                    OnChangedProperties("M_nOfferPrice3_1TextColor");
                }
            }

            public Brush M_nCommitteeTextColor
            {
                get { return m_nCommitteeTextColor; }
                set
                {
                    // This brush keeps its LightGray default because SetCoreWarePropertys does not
                    // assign it.
                    m_nCommitteeTextColor = value;
                     OnChangedProperties("M_nCommitteeTextColor");
                }
            }

            public Brush M_nDiffEntrustTextColor
            {
                get { return m_nDiffEntrustTextColor; }
                set
                {
                    // SetCoreWarePropertys does not assign this brush either, so it keeps its
                    // initial LightGray.
                    m_nDiffEntrustTextColor = value;
                    OnChangedProperties("M_nDiffEntrustTextColor");
                }
            }

            public string M_nTurnove
             {
                get 
                {
                    // Only the exact text "-" is returned bare. Every other stored value gets a
                    // "%" suffix. A null value gives "%", because string concatenation treats null
                    // as empty.
                    if (m_nTurnove == "-")
                    {
                        return m_nTurnove;
                    }
                    return m_nTurnove + "%";
                }
                set 
                {
                    // The stored text has no "%" of its own, since the getter adds it. Any "%"
                    // included in the assigned text would therefore appear twice.
                    m_nTurnove = IPRUtil.CheckPriceValidity(value);
                    try
                    {
                        if (!String.IsNullOrEmpty(m_nTurnove) && m_nTurnove != "-")
                        {
                            // The numeric copy is rounded to two decimals, while the text keeps
                            // whatever precision it arrived with. For example, "3.456" is stored
                            // as text and gives 3.46 here.
                            M_nTurnove_Double = Math.Round(double.Parse(m_nTurnove), 2);
                        }
                        else
                        {
                            M_nTurnove_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nTurnove_Double = 0;
                    }
                    OnChangedProperties("M_nTurnove");
                 }
            }
       
            public double M_nTurnove_Double
            {
                get
                {
                    return m_nTurnove_Double;
                }
                set
                {
                    m_nTurnove_Double = value;
                    OnChangedProperties("M_nTurnove_Double");
                }
            }

            public long M_nContQty
            {
                get { return m_nContQty ; }
                set { 
                    // This receives the quote volume already halved by SetCoreWarePropertys, so an
                    // incoming 2000 is stored as 1000.
                    m_nContQty = value;
                     OnChangedProperties("M_nContQty"); ;
                }
            }

            public string M_nContQty_Display
            {
                get { return m_nContQty_Display ; }
                set
                {
                    // The display text is set only from outside this class; the update method in
                    // this class does not fill it.
                    m_nContQty_Display = value;
                    OnChangedProperties("M_nContQty_Display");
                }
            }

            public string M_nMoney
            {
                get { return m_nMoney; }
                set 
                { m_nMoney = IPRUtil.CheckPriceValidity(value);
                    try
                    {
                        if (!String.IsNullOrEmpty(m_nMoney) && m_nMoney != "-")
                        {
                            // An unparseable amount falls back to 0 in the numeric copy, as the
                            // prices do.
                            M_nMoney_Double = double.Parse(m_nMoney);
                        }
                        else
                        {
                            M_nMoney_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nMoney_Double = 0;
                    }
                    OnChangedProperties("M_nMoney");
                }
            }

            public double M_nMoney_Double
            {
                get
                {
                    return m_nMoney_Double;
                }
                set
                {
                    m_nMoney_Double = value;
                    OnChangedProperties("M_nMoney_Double");
                }
            }

            private uint[] M_nBidPrice
            {
                get 
                {
                    return m_nBidPrice; 
                }
                set 
                {
                    //买盘一档
                    m_nBidPrice = value;
                    // M_nBuyPrice has no setter of its own, so it is notified here whenever a new
                    // bid array arrives.
                    OnChangedProperties("M_nBuyPrice");

                    try
                    {
                        //买盘一档
                        if (!String.IsNullOrEmpty(m_nBidPrice[0].ToString()) && m_nBidPrice[0].ToString() != "-")
                        {
                            M_nBidPrice1_Double = double.Parse(m_nBidPrice[0].ToString());
                        }
                        else
                        {
                            M_nBidPrice1_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nBidPrice1_Double = 0;
                    }
                    // All five level texts are notified even though their values are computed on
                    // every read. Without these calls, a listener would keep the old level prices
                    // after a new array is assigned.
                    OnChangedProperties("M_nBidPrice1");

                    OnChangedProperties("M_nBidPrice2");

                    OnChangedProperties("M_nBidPrice3");

                    OnChangedProperties("M_nBidPrice4");

                    OnChangedProperties("M_nBidPrice5");
                }
            }

            public decimal M_nBuyPrice
            {
                get
                {
                    if (m_nBidPrice != null)
                    {
                        // Casting to decimal before dividing keeps the fraction. The result is the
                        // raw level-one bid scaled by IPRConfig.WARE_PRICE_HAND, and it is 0 when
                        // no array is stored yet.
                        return (decimal)m_nBidPrice[0] / IPRConfig.WARE_PRICE_HAND;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }

            public string M_nBidPrice1 
            { 
                get 
                {
                    string priceString = null;
                    // The text is recomputed from the stored array on every read. With no array,
                    // null is passed to IPRUtil.CheckPriceValidity, so the result for an empty
                    // book depends on that helper.
                    if (M_nBidPrice != null)
                    {
                            priceString = IPRUtil.GetShowPriceString(M_nBidPrice[0].ToString());
                    }
                    return IPRUtil.CheckPriceValidity(priceString); 
                }
                // Assigned values are discarded. The level text changes only when a whole new bid
                // array is assigned.
                set
                {
                }
            }

            public double M_nBidPrice1_Double
            {
                get
                {
                    return m_nBidPrice1_Double;
                }
                set
                {
                    m_nBidPrice1_Double = value;
                    OnChangedProperties("M_nBidPrice1_Double");
                }
            }

            public string M_nBidPrice2
            {
                get 
                { 
                    string priceString = null;
                    if (M_nBidPrice != null)
                    {
                        // Levels two to five read fixed indexes 1 to 4, so a non-null array
                        // shorter than five entries throws on read instead of returning the
                        // null-array result.
                        priceString = IPRUtil.GetShowPriceString(M_nBidPrice[1].ToString());
                    }
                    return IPRUtil.CheckPriceValidity(priceString); 
                }
                set
                {
                }
            }

            public string M_nBidPrice3
            {
                get
                {
                    string priceString = null;
                    if (M_nBidPrice != null)
                    {
                        priceString = IPRUtil.GetShowPriceString(M_nBidPrice[2].ToString());
                    }
                    return IPRUtil.CheckPriceValidity(priceString); ;
                }
                set
                {
                }
            }

            public string M_nBidPrice4
            {
                get
                {
                    string priceString = null;
                    if (M_nBidPrice != null)
                    {
                        priceString = IPRUtil.GetShowPriceString(M_nBidPrice[3].ToString());
                    }
                    return IPRUtil.CheckPriceValidity(priceString); ;
                }
                set
                {
                }
            }

            public string M_nBidPrice5
            {
                get
                {
                    string priceString = null;
                    if (M_nBidPrice != null)
                    {
                        priceString = IPRUtil.GetShowPriceString(M_nBidPrice[4].ToString());
                    }
                    return IPRUtil.CheckPriceValidity(priceString); 
                }
                set
                {
                }
            }

            private uint[] M_nBidQty
            {
                get { return m_nBidQty; }
                set 
                {
                    // The quantity levels below are computed from this field, so it is stored
                    // before the six notifications are raised.
                    m_nBidQty = value;
                    OnChangedProperties("M_nBidQty");

                    OnChangedProperties("M_nBidQty1");

                    OnChangedProperties("M_nBidQty2");

                    OnChangedProperties("M_nBidQty3");

                    OnChangedProperties("M_nBidQty4");

                    OnChangedProperties("M_nBidQty5");
                }
            }

            public uint M_nBidQty1
            {
                get 
                {
                    // With no array stored, each quantity level reads as 0 instead of throwing.
                    if (m_nBidQty != null)
                    {
                      return  m_nBidQty[0];
                    }
                    return 0;
                }

                set 
                {
                    // The assigned value is written into the stored array in place, with no
                    // notification. With no array stored, this throws NullReferenceException.
                    m_nBidQty[0] = value;
                }
            }

            public uint M_nBidQty2
            {
                get
                {
                    if (m_nBidQty != null)
                    {
                        return m_nBidQty[1];
                    }
                    return 0;
                }

                set
                {
                    // The same in-place write applies to level two; a listener sees the new value
                    // only after a later notification for M_nBidQty2.
                    m_nBidQty[1] = value;
                }
            }

            public uint M_nBidQty3
            {
                get
                {
                    if (m_nBidQty != null)
                    {
                        return m_nBidQty[2];
                    }
                    return 0;
                }

                set
                {
                    m_nBidQty[2] = value;
                }
            }

            public uint M_nBidQty4
            {
                get
                {
                    if (m_nBidQty != null)
                    {
                        return m_nBidQty[3];
                    }
                    return 0;
                }

                set
                {
                    m_nBidQty[3] = value;
                }
            }

            public uint M_nBidQty5
            {
                get
                {
                    if (m_nBidQty != null)
                    {
                        return m_nBidQty[4];
                    }
                    return 0;
                }

                set
                {
                    m_nBidQty[4] = value;
                }
            }

            private uint[] M_nOfferPrice
            {
                get { return m_nOfferPrice; }
                set 
                {
                    //卖盘一档
                    m_nOfferPrice = value;
                    // M_nSalePrice is computed from this array and has no setter, so this is its
                    // only notification.
                    OnChangedProperties("M_nSalePrice");

                    try
                    {
                        //卖盘一档
                        if (!String.IsNullOrEmpty(m_nOfferPrice[0].ToString()) && m_nOfferPrice[0].ToString() != "-")
                        {
                            M_nOfferPrice1_Double = double.Parse(m_nOfferPrice[0].ToString());
                        }
                        else
                        {
                            M_nOfferPrice1_Double = 0;
                        }
                    }
                    catch
                    {
                        M_nOfferPrice1_Double = 0;
                    }
                    OnChangedProperties("M_nOfferPrice1");

                    OnChangedProperties("M_nOfferPrice2");

                    OnChangedProperties("M_nOfferPrice3");

                    OnChangedProperties("M_nOfferPrice4");

                    OnChangedProperties("M_nOfferPrice5");
                }
            }

            public decimal M_nSalePrice
            {
                get
                 {
                     if (m_nOfferPrice != null)
                     {
                         // The raw level-one offer is divided as a decimal by
                         // IPRConfig.WARE_PRICE_HAND. The result is 0 before any offer array has
                         // been assigned.
                         return (decimal)m_nOfferPrice[0] / IPRConfig.WARE_PRICE_HAND;
                     }
                     else
                     {
                         return 0;
                     }

                 }
            }

            public string M_nOfferPrice1 
            { 
                    get 
                    {
                        string priceString = null;
                        // This reads the backing field directly rather than the private property;
                        // both return the same array.
                        if (m_nOfferPrice != null)
                        {
                                priceString = IPRUtil.GetShowPriceString(m_nOfferPrice[0].ToString());
                        }
                        return IPRUtil.CheckPriceValidity(priceString); 
                    }
                    // Like the bid level setters, this accepts and discards the value.
                    set
                    {
                    }
            }
            
         
            public double M_nOfferPrice1_Double
            {
                get
                {
                    return m_nOfferPrice1_Double;
                }
                set
                {
                    m_nOfferPrice1_Double = value;
                    OnChangedProperties("M_nOfferPrice1_Double");
                }
            }
        
            public string M_nOfferPrice2
            {
                get 
                {
                    string priceString = null;
                    if (m_nOfferPrice != null)
                    {
                        // Levels two to five use indexes 1 to 4 of the same array, so the array
                        // needs at least five entries.
                        priceString = IPRUtil.GetShowPriceString(m_nOfferPrice[1].ToString());
                    }
                    return IPRUtil.CheckPriceValidity(priceString); 
                }
                set
                {
                }
            }

            public string M_nOfferPrice3
            {
                get 
                {
                    string priceString = null;
                    if (m_nOfferPrice != null)
                    {
                        priceString = IPRUtil.GetShowPriceString(m_nOfferPrice[2].ToString());
                    }
                    return IPRUtil.CheckPriceValidity(priceString); 
                }
                set
                {
                }
            }

            public string M_nOfferPrice4
            {
                get 
                {
                    string priceString = null;
                    if (m_nOfferPrice != null)
                    {
                        priceString = IPRUtil.GetShowPriceString(m_nOfferPrice[3].ToString());
                    }
                    return IPRUtil.CheckPriceValidity(priceString); 
                }
                set
                {
                }
            }

            public string M_nOfferPrice5
            {
                get 
                {
                    string priceString = null;
                    if (m_nOfferPrice != null)
                    {
                        priceString = IPRUtil.GetShowPriceString(m_nOfferPrice[4].ToString());
                    }
                    return IPRUtil.CheckPriceValidity(priceString); 
                }
                set
                {
                }
            }

            private uint[] M_nOfferQty
            {
                get { return m_nOfferQty; }
                set 
                {
                    // The offer quantity levels read this field, so it is stored before they are
                    // notified.
                    m_nOfferQty = value;
                    OnChangedProperties("M_nOfferQty");

                    OnChangedProperties("M_nOfferQty1");

                    OnChangedProperties("M_nOfferQty2");

                    OnChangedProperties("M_nOfferQty3");

                    OnChangedProperties("M_nOfferQty4");

                    OnChangedProperties("M_nOfferQty5");
                }
            }

            public uint M_nOfferQty1
            {
                get
                {
                    // No array yields 0 for every offer quantity level.
                    if (m_nOfferQty != null)
                    {
                        return m_nOfferQty[0];
                    }
                    return 0;
                }

                set
                {
                    // The write goes straight into the stored offer array with no notification,
                    // and it throws while no array is stored.
                    m_nOfferQty[0] = value;
                }
            }

            public uint M_nOfferQty2
            {
                get
                {
                    if (m_nOfferQty != null)
                    {
                        return m_nOfferQty[1];
                    }
                    return 0;
                }

                set
                {
                    m_nOfferQty[1] = value;
                }
            }

            public uint M_nOfferQty3
            {
                get
                {
                    if (m_nOfferQty != null)
                    {
                        return m_nOfferQty[2];
                    }
                    return 0;
                }

                set
                {
                    m_nOfferQty[2] = value;
                }
            }

            public uint M_nOfferQty4
            {
                get
                {
                    if (m_nOfferQty != null)
                    {
                        return m_nOfferQty[3];
                    }
                    return 0;
                }

                set
                {
                    m_nOfferQty[3] = value;
                }
            }

            public uint M_nOfferQty5
            {
                get
                {
                    if (m_nOfferQty != null)
                    {
                        return m_nOfferQty[4];
                    }
                    return 0;
                }

                set
                {
                    m_nOfferQty[4] = value;
                }
            }

            public string M_nMinOrderPrice
            {
                get { return m_nMinOrderPriceString; }
                set
                {
                    // This text is derived from the internal decimal m_nMinOrderPrice during each
                    // quote update. Assigning it from outside does not change that decimal.
                    m_nMinOrderPriceString = value;
                    OnChangedProperties("M_nMinOrderPrice");
                }
            }

            /// <summary>
            /// The raw date has no notification. SetCoreWarePropertys sets it just before deriving
            /// M_nDate_Display from it.
            /// </summary>
            public uint M_nDate{ get; set; }

            public string M_nDate_Display
            {
                get { return m_nDate_Display; }
                set
                {
                    // The display text is filled from the raw date by
                    // IPRUtil.StringTimeYYYYMMDDFromUint.
                    m_nDate_Display = value;
                    OnChangedProperties("M_nDate_Display");
                }
            }

            /// <summary>
            /// The raw time has no notification, like the date. Its display text is derived from it
            /// right after it is set.
            /// </summary>
            public uint M_nTime { get; set; }

            public string M_nTime_Display
            {
                get { return m_nTime_Display; }
                set
                {
                    m_nTime_Display = value;
                    OnChangedProperties("M_nTime_Display");
                }
            }

            public string M_nVolumeRatio
            {
                get { return m_nVolumeRatio; }
                set
                {
                    // The volume ratio is checked like a price but is not given a numeric copy.
                    m_nVolumeRatio = IPRUtil.CheckPriceValidity(value); 
                    OnChangedProperties("M_nVolumeRatio");
                }
            }

            public string M_nCommittee
            {
                // A "%" is always appended, with no "-" exception as there is for turnover. A null
                // field therefore reads as "%".
                get { return m_nCommittee + "%"; }
                set
                {
                    // The stored text is expected without "%", because the getter adds it.
                    m_nCommittee = value;
                    OnChangedProperties("M_nCommittee");
                }
            }

            public int M_nInner
            {
                get { return m_nInner; }
                set
                {
                    // The inner volume arrives halved from the raw quote value, with integer
                    // division, so a raw 7 becomes 3.
                    m_nInner = value;
                    OnChangedProperties("M_nInner");
                }
            }

            public int M_nOuter
            {
                get { return m_nOuter; }
                set
                {
                    m_nOuter = value;
                    OnChangedProperties("M_nOuter");
                }
            }

            public int M_nDiffEntrust
            {
                get { return m_nDiffEntrust; }
                set
                {
                    m_nDiffEntrust = value;
                    OnChangedProperties("M_nDiffEntrust");
                }
            }

            public int M_nCurrent
            {
                get { return m_nCurrent; }
                set
                {
                    m_nCurrent = value;
                    // The display form is computed from this value, so it is notified together
                    // with the value itself.
                    OnChangedProperties("M_nCurrent");
                    OnChangedProperties("M_nCurrent_Display");
                }
            }

            public string M_nCurrent_Display
            {
                get
                {
                    // A positive multiple of 100 is shown divided by 100, so 500 shows "5". Any
                    // other value is shown unchanged, so 250 shows "250", 0 shows "0", and -200
                    // shows "-200".
                    if (M_nCurrent > 0 && M_nCurrent % 100 == 0)
                    {
                        return (M_nCurrent / 100).ToString();
                    }
                    else
                    {
                        return M_nCurrent.ToString();
                    }
                }
            }

            public uint M_nQty
            {
                get
                {
                    // This reads the fifth offer quantity with no null check, so it throws
                    // NullReferenceException before any offer quantity array is stored.
                    return m_nOfferQty[4];
                }
                set
                {
                    // The value is written into the fifth offer level, and the notification names
                    // that level rather than M_nQty.
                    m_nOfferQty[4] = value;
                    OnChangedProperties("M_nOfferQty5");
                }
            }

            public float M_nAmplitude
            {
                get { return m_nAmplitude; }
                set
                {
                    // The amplitude is computed in SetCoreWarePropertys as a percentage of the
                    // previous close and stored here unrounded.
                    m_nAmplitude = value;
                    OnChangedProperties("M_nAmplitude");
                }
            }

            /// <summary>
            /// The field starts as "--", so the average price text shows that until the first
            /// quote. Its numeric copy stays 0 until then.
            /// </summary>
            private string m_nAvgPrice = "--";

            public long M_nCirculationShare
            {
                get { return m_nCirculationShare; }
                set
                {
                    // The circulating share count is copied from the quote as is, with no
                    // formatting.
                    m_nCirculationShare =value;
                    OnChangedProperties("M_nCirculationShare");
                }
            }

            /// <summary>
            /// This starts as "--". SetCoreWarePropertys later fills it from the quote's flow
            /// market value.
            /// </summary>
            private string m_nMarketCapitalization = "--";

            private string m_nTotalShare = "--";

            public string M_nTotalShare
            {
                get { return m_nTotalShare; }
                set
                {
                    // The text from IPRUtil.GetShowDecimalString is stored unchecked.
                    m_nTotalShare = value;
                    OnChangedProperties("M_nTotalShare");
                }
            }

            public string M_nMarketCapitalization
            {
                get { return m_nMarketCapitalization; }
                set
                {
                    m_nMarketCapitalization = value;
                    OnChangedProperties("M_nMarketCapitalization");
                }
            }


            /// <summary>
            /// 总市值
            /// </summary>
            public string M_nTotalMarketCap
            {
                get { return m_nTotalMarketCap; }
                set
                {
                    // The total market value is checked and mirrored as a number, in the same way
                    // as the prices, with 0 for text that is empty, "-" or unparseable.
                    m_nTotalMarketCap = IPRUtil.CheckPriceValidity(value);
                    try
                    {
                        if (!String.IsNullOrEmpty(m_nTotalMarketCap) && m_nTotalMarketCap != "-")
                        {
                            M_nTotalMarketCap_Double = double.Parse(m_nTotalMarketCap);
                        }
                        else
                        {
                            M_nTotalMarketCap_Double = 0;
                        }
                    }
                    catch
                    {
                        // An unparseable value such as the initial "--" style leaves the numeric
                        // copy at 0.
                        M_nTotalMarketCap_Double = 0;
                    }
                    OnChangedProperties("M_nTotalMarketCap");
                }
            }
        
            /// <summary>
            /// 总市值 - double
            /// </summary>
            public double M_nTotalMarketCap_Double
            {
                get
                {
                    return m_nTotalMarketCap_Double;
                }
                set
                {
                    m_nTotalMarketCap_Double = value;
                    OnChangedProperties("M_nTotalMarketCap_Double");
                }
            }

            public Brush TextColor
            {
                get { return textColor; }
                set {
                    // Set from the sign of the raw change on each update. This brush is separate
                    // from the per-field colours and uses its own shades.
                    textColor = value;
                    OnChangedProperties("TextColor");
                }
            }

            public string M_nUpLimitPrice
            {
                get
                {
                    return m_nUpLimitPrice;
                }
                set
                {
                    // The limit prices come from the instrument info stored by SetWareInitInfo,
                    // not from the quote.
                    m_nUpLimitPrice = value;
                    OnChangedProperties("M_nUpLimitPrice");
                }
            }

            public string M_nDwLimitPrice
            {
                get
                {
                    return m_nDwLimitPrice;
                }
                set
                {
                    m_nDwLimitPrice = value;
                    OnChangedProperties("M_nDwLimitPrice");
                }
            }

            public string M_nBuyQuantity
            {
                get { return m_nBuyQuantity; }
                set 
                {
                    // Buy and sell quantities are checked like prices but get no numeric copy.
                    m_nBuyQuantity = IPRUtil.CheckPriceValidity(value);
                    OnChangedProperties("M_nBuyQuantity");
                }
            }

            public string M_nSaleQuantity
            {
                get
                {
                    return m_nSaleQuantity;
                }
                set 
                {
                    m_nSaleQuantity = IPRUtil.CheckPriceValidity(value);
                    OnChangedProperties("M_nSaleQuantity");
                }
            }

            public string M_nRiseCount
            {
                get { return m_nRiseCount; }
                set
                {
                    // The rise, flat and fall counts are kept as text and start as "0".
                    m_nRiseCount = value;
                    OnChangedProperties("M_nRiseCount");
                }
            }

            public string M_nFaltCount
            {
                get { return m_nFaltCount; }
                set
                {
                    m_nFaltCount = value;
                    OnChangedProperties("M_nFaltCount");
                }
            }

            public string M_nFallCount
            {
                get { return m_nFallCount; }
                set
                {
                    m_nFallCount = value;
                    OnChangedProperties("M_nFallCount");
                }
            }
      #endregion

            /// <summary>
            /// 获取品种成员信息
            /// </summary>
            internal void SetWareInitInfo(QC_INIT_WARE_ANSW.Ware wareInfo)
            {
                // This only stores the reference; nothing is notified. SetCoreWarePropertys reads
                // the minimum order price and both limit prices from it on each quote update.
                _wareInfo = wareInfo;
            }

            //客户端访问行情接口后 获取下来的品种行情更新方法
            public void SetCoreWarePropertys(WareQuotModel wareQuot)
            {
                // The quote is stored before the null check, so passing null clears the stored
                // quote while leaving every displayed value unchanged.
                _wareQuot = wareQuot;

                // nPrice holds the previous close, and every price colour below is measured
                // against it.
                long nPrice = 0; // 当前价格与0比较颜色的问题
                if (_wareQuot != null)
                {
                    // The code is assigned first. The name lookup further down uses M_cWare, and
                    // M_cWareAndName shows only once the code is set.
                    M_cWare = _wareQuot.m_cWare;
                    // The price fields are passed IPRConfig.WARE_PRICE_HAND as an extra argument
                    // to IPRUtil.GetShowPriceString. The change and percentage-change fields below
                    // are called without it.
                    M_nPrePrice = IPRUtil.GetShowPriceString(_wareQuot.m_nPrePrice.ToString(), IPRConfig.WARE_PRICE_HAND);
                    M_nOpenPrice = IPRUtil.GetShowPriceString(_wareQuot.m_nOpenPrice.ToString(), IPRConfig.WARE_PRICE_HAND);
                    M_nHighPrice = IPRUtil.GetShowPriceString(_wareQuot.m_nHighPrice.ToString(), IPRConfig.WARE_PRICE_HAND);
                    M_nLowPrice = IPRUtil.GetShowPriceString(_wareQuot.m_nLowPrice.ToString(), IPRConfig.WARE_PRICE_HAND);
                    // The colour reference is the raw previous close, in the same units as the raw
                    // prices it is compared with. Scaling therefore does not affect which colour
                    // is chosen.
                    nPrice = _wareQuot.m_nPrePrice;

                    // For example, with a raw previous close of 1000, an open of 1010 is red, 990
                    // is green, and 1000 is LightGray.
                    M_nOpenPriceTextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nOpenPrice);
                    M_nHighPriceTextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nHighPrice);
                    M_nLowPriceTextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nLowPrice);
                }
                // The fields below come from the quote, so a null quote leaves them as they were.
                if (_wareQuot == null)
                {
                    return;
                }
                // The name is looked up from the code through the shared AppDataCenter instance.
                // Its setter also refreshes M_cWareAndName, which by now sees the new code.
                M_nWareName = AppDataCenter.SharedInstance.GetWareNameByWareId(M_cWare);
                M_nUpGad = IPRUtil.GetShowPriceString(_wareQuot.m_nUpGad.ToString());
                M_nIncrease = IPRUtil.GetShowPriceString(_wareQuot.m_nIncrease.ToString());

                // For example, a change of -30 gives light green, a change of 45 gives firebrick,
                // and 0 gives LightGray.
                if (_wareQuot.m_nUpGad < 0)
                {
                    TextColor = new SolidColorBrush(ColorRes.LightGreen);
                }
                else if (_wareQuot.m_nUpGad > 0)
                {
                    TextColor = new SolidColorBrush(ColorRes.Firebrick3);
                }
                else 
                {
                    TextColor = Brushes.LightGray;
                }

                // 移出行情接口，封装在品种信息中
                m_nMinOrderPrice = (decimal)_wareInfo.m_nMinOrderPrice / IPRConfig.WARE_PRICE_HAND;
                M_nMinOrderPrice = IPRUtil.GetShowPriceString(m_nMinOrderPrice.ToString());

                // The latest price is compared with the same previous close as the open, high and
                // low.
                M_nNewPrice = IPRUtil.GetShowPriceString(_wareQuot.m_nNewPrice.ToString(), IPRConfig.WARE_PRICE_HAND);
                M_nNewPriceTextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nNewPrice); ;

                // 除以2，历史遗留问题（API取的总手数为买卖加起来的）
                M_nContQty = _wareQuot.m_nContQty / 2;

                // The turnover amount is halved before formatting, in the same way as the volume
                // above.
                M_nMoney = IPRUtil.GetShowPriceString((_wareQuot.m_nMoney / 2).ToString());

                // The percentage change is coloured against 0 rather than the previous close, so
                // any rise is red and any fall is green.
                M_nIncreaseTextColor = SetPropertyTextColor(0, _wareQuot.m_nIncrease);

                // Assigning the array through the private setter refreshes M_nBuyPrice, the
                // level-one number and all five level texts. The colour lines then index only
                // levels one to three of the same raw array.
                M_nBidPrice = _wareQuot.m_nBidPrice;
                M_nBidPrice1TextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nBidPrice[0]);
                M_nBidPrice2TextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nBidPrice[1]);
                M_nBidPrice3TextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nBidPrice[2]);

                // These second colours use the order palette, with a darker green and black for
                // prices equal to the previous close.
                M_nBidPrice1_1TextColor = SetOrderPropertyTextColor(nPrice, _wareQuot.m_nBidPrice[0]);
                M_nBidPrice2_1TextColor = SetOrderPropertyTextColor(nPrice, _wareQuot.m_nBidPrice[1]);
                M_nBidPrice3_1TextColor = SetOrderPropertyTextColor(nPrice, _wareQuot.m_nBidPrice[2]);

                // Assigning the quantity array raises notifications for all five quantity levels.
                M_nBidQty = _wareQuot.m_nBidQty;

                // The offer side follows the same order as the bid side: array, quote-palette
                // colours, order-palette colours, then quantities.
                M_nOfferPrice = _wareQuot.m_nOfferPrice;
                M_nOfferPrice1TextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nOfferPrice[0]);
                M_nOfferPrice2TextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nOfferPrice[1]);
                M_nOfferPrice3TextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nOfferPrice[2]);

                M_nOfferPrice1_1TextColor = SetOrderPropertyTextColor(nPrice, _wareQuot.m_nOfferPrice[0]);
                M_nOfferPrice2_1TextColor = SetOrderPropertyTextColor(nPrice, _wareQuot.m_nOfferPrice[1]);
                M_nOfferPrice3_1TextColor = SetOrderPropertyTextColor(nPrice, _wareQuot.m_nOfferPrice[2]);

                M_nOfferQty = _wareQuot.m_nOfferQty;

                // The change is coloured against 0, as the percentage change is.
                M_nUpGadTextColor = SetPropertyTextColor(0, _wareQuot.m_nUpGad);

                // Turnover passes 1000 as the extra argument where prices pass
                // IPRConfig.WARE_PRICE_HAND. The getter then appends "%".
                M_nTurnove = IPRUtil.GetShowPriceString(_wareQuot.m_nTurnove.ToString(), 1000);
                M_nDate = _wareQuot.m_nDate;
                // The raw date is stored before its display text is derived, and the time below
                // follows the same order.
                M_nDate_Display = IPRUtil.StringTimeYYYYMMDDFromUint(M_nDate);
                M_nTime = _wareQuot.m_nTime;
                // The uint time is cast to int for the helper that builds the display text.
                M_nTime_Display = IPRUtil.StringTimeHHMMSSFromInt((int)M_nTime);
                M_nVolumeRatio = _wareQuot.m_nVolumeRatio.ToString();

                // The committee value passes 10000 as the extra argument, and its getter adds "%".
                M_nCommittee = IPRUtil.GetShowPriceString(_wareQuot.m_nCommittee.ToString(), 10000);
                // Inner and outer volumes are halved with integer division, like the total volume.
                M_nInner = _wareQuot.m_nInner / 2;
                M_nOuter = _wareQuot.m_nOuter / 2;
                M_nDiffEntrust = _wareQuot.m_nDiffEntrust;
                M_nCurrent = _wareQuot.m_nCurrent;

                // The raw high-low range is taken as a percentage of the raw previous close. The
                // float cast prevents integer division: 70/1000 would give 0, while 70f/1000 gives
                // 0.07. For example, with a previous close of 1000, a high of 1050 and a low of
                // 980, the amplitude is 7. A previous close of 0 or less gives 0, which avoids
                // dividing by zero.
                M_nAmplitude = _wareQuot.m_nPrePrice > 0 ? ((float)(_wareQuot.m_nHighPrice - _wareQuot.m_nLowPrice) / _wareQuot.m_nPrePrice) * 100 : 0;
                M_nAvgPrice = IPRUtil.GetShowPriceString(_wareQuot.m_nAvgPrice.ToString());

                // The average price colour uses the previous close as its reference.
                M_nAvgPriceTextColor = SetPropertyTextColor(nPrice, _wareQuot.m_nAvgPrice);

                // Both limit prices are read from the stored instrument info on every quote
                // update, not only when that info is set.
                M_nUpLimitPrice = IPRUtil.GetShowPriceString(_wareInfo.m_nUpLimitPrice.ToString());
                M_nDwLimitPrice = IPRUtil.GetShowPriceString(_wareInfo.m_nDwLimitPrice.ToString());
                M_nCirculationShare = _wareQuot.m_nCirculationShare;
                // The total share count is formatted by IPRUtil.GetShowDecimalString, not the
                // price formatter.
                M_nTotalShare = IPRUtil.GetShowDecimalString(_wareQuot.m_nTotalShare); // 开市前总共股本
                // The flow market value is formatted as plain text, while the total market value
                // below also gets a numeric copy.
                M_nMarketCapitalization = IPRUtil.GetShowPriceString(_wareQuot.m_nFlowMarketValue.ToString());
                M_nTotalMarketCap = IPRUtil.GetShowPriceString(_wareQuot.m_nTotalMarketValue.ToString());

                M_nRiseCount = _wareQuot.m_nRiseCount.ToString();
                M_nFallCount = _wareQuot.m_nFallCount.ToString();
                // The flat count is computed by FlatCount from the total, fall and rise counts
                // taken from the same quote.
                M_nFaltCount = FlatCount(_wareQuot.m_nTotalStock1, _wareQuot.m_nFallCount, _wareQuot.m_nRiseCount).ToString();
                
             
            }

            /// <summary>
            /// The limit prices start as "--" and show that until the first quote update.
            /// </summary>
            private string m_nDwLimitPrice = "--";

            private string m_nUpLimitPrice = "--";

            /// <summary>
            /// The counts start as "0" text so they display a number before any quote arrives.
            /// </summary>
            private string m_nRiseCount = "0";

            private string m_nFaltCount = "0";

            private string m_nFallCount = "0";

            /// <summary>
            /// Every per-field brush starts as LightGray, the same colour that SetPropertyTextColor
            /// returns when a value equals the previous close.
            /// </summary>
            private Brush m_nOpenPriceTextColor = Brushes.LightGray;

            private Brush m_nHighPriceTextColor = Brushes.LightGray;

            private Brush m_nLowPriceTextColor = Brushes.LightGray;

            private Brush m_nNewPriceTextColor = Brushes.LightGray;

            private Brush m_nUpGadTextColor = Brushes.LightGray;

            private Brush m_nIncreaseTextColor = Brushes.LightGray;

            private Brush m_nAvgPriceTextColor = Brushes.LightGray;

            private Brush m_nBidPrice1TextColor = Brushes.LightGray;

            private Brush m_nBidPrice1_1TextColor = Brushes.LightGray;

            private Brush m_nBidPrice2TextColor = Brushes.LightGray;

            private Brush m_nBidPrice2_1TextColor = Brushes.LightGray;

            private Brush m_nBidPrice3TextColor = Brushes.LightGray;

            private Brush m_nBidPrice3_1TextColor = Brushes.LightGray;

            private Brush m_nOfferPrice1TextColor = Brushes.LightGray;

            private Brush m_nOfferPrice1_1TextColor = Brushes.LightGray;

            private Brush m_nOfferPrice2TextColor = Brushes.LightGray;

            private Brush m_nOfferPrice2_1TextColor = Brushes.LightGray;

            private Brush m_nOfferPrice3TextColor = Brushes.LightGray;

            private Brush m_nOfferPrice3_1TextColor = Brushes.LightGray;

            private Brush m_nCommitteeTextColor = Brushes.LightGray;

            private Brush m_nDiffEntrustTextColor = Brushes.LightGray;


            /// <summary>
            /// Each call creates a new brush for the green and red cases. For example, with a
            /// reference of 1000, a value of 999 gives green, 1001 gives red, and 1000 gives the
            /// shared LightGray brush.
            /// </summary>
            private Brush SetPropertyTextColor(long prePrice, long propertyValue)
            {
                Brush color;
                if (propertyValue < prePrice)
                {
                    color = new SolidColorBrush(Color.FromRgb(0, 231, 0));
                }
                else if (propertyValue > prePrice)
                {
                    color = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    color = Brushes.LightGray;
                }
                return color;
            }
            // 买卖的颜色稍微不太一样
            private Brush SetOrderPropertyTextColor(long prePrice, long propertyValue)
            {
                // Only the colours differ from SetPropertyTextColor: a darker green below the
                // reference, the same red above it, and black when equal.
                Brush color;
                if (propertyValue < prePrice)
                {
                    color = new SolidColorBrush(Color.FromArgb(255, 0, 129, 0));
                }
                else if (propertyValue > prePrice)
                {
                    color = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    color = Brushes.Black;
                }
                return color;
            }

        /// <summary>
            /// 总市值
            /// </summary>
            private string m_nTotalMarketCap = "--";

            /// <summary>
            /// 总市值 - double
            /// </summary>
            private double m_nTotalMarketCap_Double;

            /// <summary>
            /// 当前为指数品种
            /// </summary>
            internal bool IsIndexMarketWare;

            /// <summary>
            /// A new instance starts with null price and quantity arrays. The quantity levels then
            /// read 0, the price levels pass null to IPRUtil.CheckPriceValidity, and the text
            /// fields show their "--" or "0" defaults until SetCoreWarePropertys runs.
            /// </summary>
            public CoreWareModel()
            {
            }

            /// <summary>
            /// 根据涨跌幅排序
            /// </summary>
            internal static Comparison<CoreWareModel> CompareWithIncrease = (warex, warey) =>
            {
                // Instruments are sorted by percentage change, largest first, because the
                // comparison result is negated. The numeric copy of the increase is compared; it
                // is 0 where M_nIncrease is null or holds the "-" placeholder (no quote yet, or no
                // change).
                return -(warex.M_nIncrease_Double.CompareTo(warey.M_nIncrease_Double));
            };
    }
}
