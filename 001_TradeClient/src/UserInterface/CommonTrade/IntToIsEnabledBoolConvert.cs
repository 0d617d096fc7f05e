/*
 * One-way WPF value converter that returns true only when the bound int is 0. For example, 0 gives
 * true and 3 gives false.
 */
using System;
using System.Windows.Data;

namespace TradeClient.UserInterface.CommonTrade
{
    class IntToIsEnabledBoolConvert : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The value must be a boxed int, because the cast throws for any other type.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value == 0;
        }

        /// <summary>
        /// Throws, so this converter only works in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
