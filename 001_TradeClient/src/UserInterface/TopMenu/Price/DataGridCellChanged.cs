/*
 * Converter for price-list cells. Convert casts the bound value to string, so a non-string value
 * throws, and it returns true for every other input. ConvertBack always throws
 * NotSupportedException, so bindings must be one-way.
 */
using System.Windows.Data;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TradeClient.UserInterface.TopMenu.Price
{
    /// <summary>
    /// 报价列表 发生变化的单元格 Converter Selector
    /// </summary>
    class DataGridCellChanged:IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var change = (string)value;

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
