/*
 * Maps an int to Visibility: 0 gives Visible and any other value gives Collapsed. A null or
 * non-int value fails the unboxing cast and throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TradeClient.UserInterface.InOutManager
{
    internal class IntToVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
