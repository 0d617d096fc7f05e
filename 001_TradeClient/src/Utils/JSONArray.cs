/*
 * Untyped JSON array, a List of object adding no members.
 */
using System;
using System.Collections.Generic;

namespace TradeClient.Utils
{
    public class JSONArray : List<Object>
    {
    }
}
