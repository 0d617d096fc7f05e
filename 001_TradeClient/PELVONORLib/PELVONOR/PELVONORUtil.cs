using System;
using System.Text.RegularExpressions;

namespace PELVONOR.Utils
{
    /// <summary>
    /// Text checks of the input forms, and the date stamp the program keeps in its ini files.
    /// </summary>
    public static class PELVONORUtil
    {
        public static bool IsStringValueNull(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>Letters and digits only (passwords).</summary>
        public static bool IsNumOrAZ(string value)
        {
            return value != null && Regex.IsMatch(value, "^[0-9A-Za-z]+$");
        }

        public static bool IsEmailFormat(string value)
        {
            return value != null && Regex.IsMatch(value, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
        }

        /// <summary>Digits only; an empty text passes, so that optional fields stay optional.</summary>
        public static bool CheckPhoneNo(string value)
        {
            return value == null || Regex.IsMatch(value, "^[0-9]*$");
        }

        /// <summary>Today as yyyy-MM-dd: the writer and the reader of a saved date compare the same text.</summary>
        public static string GetCurrentDate()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }
    }
}
