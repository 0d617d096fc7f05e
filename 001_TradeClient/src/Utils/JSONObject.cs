/*
 * Untyped JSON object, a string-keyed Dictionary of object adding no members.
 */
using System;
using System.Collections.Generic;

namespace TradeClient.Utils
{
    public class JSONObject : Dictionary<string, Object>
    {
    }
}
