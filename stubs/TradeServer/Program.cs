// Stand-in (stubs/TradeServer): one program in place of the trade client's servers, for runs on this
// machine only (127.0.0.1): the HTTP gateway and its pages, the quote websocket, the trade server and
// the quote server, all answering from the state that data.json (beside the program, or the path
// given as the first argument) starts.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace TradeServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Store.Load(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data.json"));
            Data data = Store.Data;
            QuoteService quote = new QuoteService();
            WebService web = new WebService();
            // The indexes (market 0) move with the wares an order moved.
            TradeService trade = new TradeService { QuotesMoved = moved => { moved.AddRange(data.Wares.Where(w => w.Market == 0 && moved.Count > 0).ToList()); quote.Push(moved); web.Push(moved); } };
            quote.Start(data.QuotePort);
            trade.Start(data.TradePort);
            web.Start(data.HttpPort, data.WebSocketPort);
            Console.WriteLine("Stand-in trade server on 127.0.0.1: HTTP {0} (/app/tcrun), websocket {1}, trade {2}, quote {3}",
                data.HttpPort, data.WebSocketPort, data.TradePort, data.QuotePort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
