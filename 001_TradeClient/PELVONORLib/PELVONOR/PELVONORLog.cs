using System;

namespace PELVONOR
{
    /// <summary>
    /// The program's log lines, written to the console with their level, as TradeClient.Utils.CCLog does.
    /// </summary>
    public static class PELVONORLog
    {
        public static void Info(string msg)
        {
            Console.WriteLine("Info ======>" + msg);
        }

        public static void Warn(string msg)
        {
            Console.WriteLine("Warn ======>" + msg);
        }

        public static void Error(string msg)
        {
            Console.WriteLine("Error ======>" + msg);
        }
    }
}
