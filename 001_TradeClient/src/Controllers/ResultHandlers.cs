/*
 * Declares two callback signatures: one takes a JSON string, the other an OnlineBuyInitWare
 * object.
 */
using System.Net.Sockets;
using TradeClient.Utils;
using TradeClient.Model;
using TradeClient;

namespace TradeClient.Controllers
{
    public delegate void ResultJsonStringHandler(string jsonString);
    public delegate void ResultOnlineBuyInitWareHandler(OnlineBuyInitWare coreWare);
}
