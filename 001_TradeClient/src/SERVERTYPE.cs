/*
 * Names two server kinds: TESTTYPE is 0 and TRUETYPE is 1.
 */
namespace TradeClient
{
    public enum SERVERTYPE
    {
        TESTTYPE = 0,
        TRUETYPE = 1
    }
}
