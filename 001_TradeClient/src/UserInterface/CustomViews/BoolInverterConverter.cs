/*
 * Value converter that returns the logical negation of a bool for one-way bindings; any non-bool
 * input gives null, and converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace TradeClient.UserInterface.CustomViews
{
    public class BoolInverterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                return !((bool)value);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
