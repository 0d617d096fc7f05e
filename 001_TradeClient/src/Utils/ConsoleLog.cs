/*
 * Prints tagged console lines, one method per level. Each writes a leading space, the level name,
 * the tag and the message, separated by single spaces, so W("Net", "late") prints " WARN Net
 * late". Unlike CCLog, it never changes the console color.
 */
using System;

namespace TradeClient.Utils
{
    public class ConsoleLog
    {
        public static void V(string tag, string msg)
        {
            Console.WriteLine(" {0} {1} {2}", "VERBOSE", tag, msg);
        }
        public static void D(string tag, string msg)
        {
            Console.WriteLine(" {0} {1} {2}", "DEBUG", tag, msg);
        }

        public static void I(string tag, string msg)
        {
            Console.WriteLine(" {0} {1} {2}", "INFO", tag, msg);
        }

        public static void W(string tag, string msg)
        {
            Console.WriteLine(" {0} {1} {2}", "WARN", tag, msg);
        }

        public static void E(string tag, string msg)
        {
            Console.WriteLine(" {0} {1} {2}", "ERROR", tag, msg);
        }
    }
}
