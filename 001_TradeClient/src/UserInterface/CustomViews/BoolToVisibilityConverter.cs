using System;
using System.Windows.Data;
using System.Windows;

namespace TradeClient.UserInterface.CustomViews
{
    /// <summary>
    /// Maps true to Visible and false to Hidden, so a false value still reserves layout space.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a bool; the direct cast accepts no other input.
            return (bool)value ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
