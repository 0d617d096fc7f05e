using System.Text.RegularExpressions;

namespace PELVONOR.Utils
{
    /// <summary>
    /// Checks of the phone and verification-code fields.
    /// </summary>
    public static class ValidatorHelper
    {
        /// <summary>A mainland China mobile number: 11 digits, starting with 13 to 19.</summary>
        public static bool IsMobilePhoneCN(string value)
        {
            return value != null && Regex.IsMatch(value, "^1[3-9][0-9]{9}$");
        }

        /// <summary>Digits only, at least one.</summary>
        public static bool IsNumeric(string value)
        {
            return value != null && Regex.IsMatch(value, "^[0-9]+$");
        }
    }
}
