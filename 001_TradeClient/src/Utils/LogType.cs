/*
 * Declares five log kinds, VERBOSE through ERROR, with default values 0 to 4.
 */
namespace TradeClient.Utils
{
    public enum LogType { VERBOSE, DEBUG, INFO, WARN, ERROR };
}
