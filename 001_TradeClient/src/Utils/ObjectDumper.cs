/*
 * Builds one log line for any object by reflection: its type name, then its public instance
 * fields, then its public instance properties, as name=value pairs.
 */
using System;
using System.Linq;
using System.Reflection;

namespace TradeClient.Utils
{
    /// <summary>
    /// Log text of an object: its type name and its public fields and properties.
    /// </summary>
    public static class ObjectDumper
    {
        public static string DescriptionDebugObject(object value)
        {
            if (value == null)
            {
                return "null";
            }
            Type type = value.GetType();
            var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(f => f.Name + "=" + f.GetValue(value));
            // Indexers are left out, because reading them with no index arguments would throw.
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => p.Name + "=" + p.GetValue(value, null));
            // For example, fields X=1 and Y=2 on type P give "P {X=1, Y=2}".
            return type.Name + " {" + string.Join(", ", fields.Concat(properties)) + "}";
        }
    }
}
