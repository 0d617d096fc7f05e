/*
 * Declares three position enums: whether an index is odd or even, where an item lies relative to a
 * selection, and where it lies within a stack.
 */
using TradeClient.Model;
using TradeClient.UserInterface.CustomViews;
using BellaTix;
using BellaTix.Com.PELVONOR.KLine;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TradeClient.UserInterface.CustomViews
{
    public enum IndexOddEven
    {
        Odd = 0,
        Even = 1
    }

    public enum SelectionLocation
    {
        Before = 0,
        Selected = 1,
        After = 2
    }

    public enum StackLocation
    {
        First = 0,
        Middle = 1,
        Last = 2,
        FirstAndLast = 3
    }
}
