/*
 * Declares a callback that takes a JSON string plus a one-byte type value.
 */
using System.Net.Sockets;
using System.Security.Cryptography;

namespace TradeClient.NetWork
{
    public delegate void ResultDataHandler(string jsonString, byte type);
}
