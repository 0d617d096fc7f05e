/*
 * Serializes a LitJson value tree to JSON text. A recursive writer dispatches on each node's type,
 * walking arrays as lists and objects as ordered dictionaries, so keys keep insertion order.
 * ToJson runs this once over the instance and keeps the text.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.IO;
using LitJson;

namespace TradeClient.Utils
{
    internal class MyJsonData : JsonData
    {
        /// <summary>
        /// Checks the type flags in a fixed order and writes only the first match; a node matching
        /// none of them writes nothing.
        /// </summary>
        private static void WriteJson(IJsonWrapper value, JsonWriter writer)
        {
            if (value == null)
            {
                // A null child is written through the string overload, not as JSON null.
                writer.Write("");
                return;
            }
            if (value.IsString)
            {
                writer.Write(value.GetString());
                return;
            }
            if (value.IsBoolean)
            {
                writer.Write(value.GetBoolean());
                return;
            }
            if (value.IsDouble)
            {
                writer.Write(value.GetDouble());
                return;
            }
            if (value.IsInt)
            {
                writer.Write(value.GetInt());
                return;
            }
            if (value.IsLong)
            {
                writer.Write(value.GetLong());
                return;
            }
            if (value.IsArray)
            {
                writer.WriteArrayStart();
                foreach (JsonData item in (IList)value)
                    WriteJson(item, writer);
                writer.WriteArrayEnd();
                return;
            }
            if (value.IsObject)
            {
                writer.WriteObjectStart();
                foreach (DictionaryEntry entry in (IOrderedDictionary)value)
                {
                    writer.WritePropertyName((string)entry.Key);
                    WriteJson((JsonData)entry.Value, writer);
                }
                writer.WriteObjectEnd();
                return;
            }
        }

        /// <summary>
        /// Cache for ToJson, filled on the first call and returned unchanged afterwards, so it
        /// reflects the contents at that moment.
        /// </summary>
        string json;
        public string ToJson()
        {
            if (json != null)
            {
                return json;
            }

            StringWriter sw = new StringWriter();
            WriteJson(this, new JsonWriter(sw) { Validate = false });
            json = sw.ToString();
            return json;
        }
    }
}
