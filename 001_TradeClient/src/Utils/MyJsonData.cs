using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.IO;
using LitJson;

namespace TradeClient.Utils
{
    internal class MyJsonData : JsonData
    {
        private static void WriteJson(IJsonWrapper obj, JsonWriter writer)
        {
            if (obj == null)
            {
                writer.Write("");
                return;
            }
            if (obj.IsString)
            {
                writer.Write(obj.GetString());
                return;
            }
            if (obj.IsBoolean)
            {
                writer.Write(obj.GetBoolean());
                return;
            }
            if (obj.IsDouble)
            {
                writer.Write(obj.GetDouble());
                return;
            }
            if (obj.IsInt)
            {
                writer.Write(obj.GetInt());
                return;
            }
            if (obj.IsLong)
            {
                writer.Write(obj.GetLong());
                return;
            }
            if (obj.IsArray)
            {
                writer.WriteArrayStart();
                foreach (JsonData item in (IList)obj)
                    WriteJson(item, writer);
                writer.WriteArrayEnd();
                return;
            }
            if (obj.IsObject)
            {
                writer.WriteObjectStart();
                foreach (DictionaryEntry entry in (IOrderedDictionary)obj)
                {
                    writer.WritePropertyName((string)entry.Key);
                    WriteJson((JsonData)entry.Value, writer);
                }
                writer.WriteObjectEnd();
                return;
            }
        }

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
