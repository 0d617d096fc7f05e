/*
 * Prints log messages to the console with a level prefix. Error and Warn change the console text
 * color before writing, and that color stays on all later console output until Info resets it.
 */
using System;

namespace TradeClient.Utils
{
    public class CCLog
    {
        public static void Log(string msg)
        {
            Console.WriteLine(msg);
        }

        public static void Error(string msg)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Log("Error ======>" + msg);
        }

        public static void Info(string msg)
        {
            Console.ResetColor();
            Log("Info ======>" + msg);
        }
        
        public static void Warn(string msg)
        {
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Log("Warn ======>" + msg);
        }
    }
}
