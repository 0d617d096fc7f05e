/*
 * Parses JSON text through LitJson with a factory so nodes are MyJsonData.
 */
using LitJson;

namespace TradeClient.Utils
{
    internal class MyJsonMapper : JsonMapper
    {
        public static MyJsonData ToObject(string json)
        {
            return (MyJsonData)ToWrapper(
                delegate { return new MyJsonData(); }, json);
        }
    }
}
