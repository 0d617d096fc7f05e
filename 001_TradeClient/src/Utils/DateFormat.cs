/*
 * Each member carries its date/time pattern in a Description attribute, from date only up to
 * seconds.
 */
using System.ComponentModel;

namespace TradeClient.Utils
{
    public enum Dateformat
    {
        [Description("yyyy-MM-dd")]
        yyyyMMdd,
        [Description("yyyy-MM-dd-HH")]
        yyyyMMddHH,
        [Description("yyyy-MM-dd-HH:mm")]
        yyyyMMddHHmm,
        [Description("yyyy-MM-dd-HH:mm:ss")]
        yyyyMMddHHmmss
    }
}
