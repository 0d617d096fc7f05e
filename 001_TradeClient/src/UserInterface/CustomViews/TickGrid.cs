/*
 * Draws a list of ware ticks as rows of time, price and quantity in a three-column grid, rebuilt
 * from scratch on each ShowTickList call. Rows are placed by top margin, not by grid rows. A
 * one-pixel separator goes in whenever a tick's leading time digits change, and each one pushes
 * the rows below it down one pixel. A shared border child covers the whole grid and shows a
 * one-pixel hover outline when CanDoubleClick is set.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using TradeClient.Model;
using TradeClient.DataCenter;
using TradeClient.Utils;
using TradeClient.NetWork.IPRCommunication;
using TradeClient;
using System.Windows;
using System.Windows.Media;

namespace TradeClient.UserInterface.CustomViews
{
    public class TickGrid : Grid
    {
        /// <summary>
        /// Static, so changing it affects every TickGrid, including its row spacing and
        /// CanShowCount.
        /// </summary>
        public static int RowHight = 23;

        public bool CanDoubleClick { get; set; }
        /// <summary>
        /// Kept across redraws and re-added first after each clear, so it stays beneath the labels.
        /// </summary>
        internal Border border = new Border();

        public TickGrid()
        {
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Star) });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Star) });
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Star) });

            border.BorderThickness = new Thickness(0);
            border.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4F4F4F"));
            this.Children.Add(border);
            // At this point there are three columns and no row definitions, so the border spans
            // columns 0–2 and one row.
            Grid.SetColumnSpan(border, Math.Max(1, this.ColumnDefinitions.Count));
            Grid.SetRowSpan(border, Math.Max(1, this.RowDefinitions.Count));
            this.SnapsToDevicePixels = true;
            this.Background = Brushes.Transparent;



            // Hover only draws the outline when CanDoubleClick is true; otherwise the border stays
            // at zero thickness.
            this.MouseEnter += delegate
            {
                if (CanDoubleClick)
                {
                    border.BorderThickness = new Thickness(1);
                }
            };
            this.MouseLeave += delegate
            {
                if (CanDoubleClick)
                {
                    border.BorderThickness = new Thickness(0);
                }
            };

            // Keeps the border's explicit size equal to the grid's current size.
            this.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
            {
                border.Width = e.NewSize.Width;
                border.Height = e.NewSize.Height;
            };
        }

        /// <summary>
        /// Divides the actual height by RowHight + 1, so 240 pixels gives 240 / 24 = 10 rows.
        /// Before layout, ActualHeight is 0 and the result is 0.
        /// </summary>
        public int CanShowCount { get { return (int)(this.ActualHeight / (RowHight + 1)); } }


        public void ShowTickList(string wareId, QC_WARE_TICK_ANSW.WareTick[] ticks)
        {

            // Clearing removes the border too, so it is added back first. A null ticks array
            // leaves only the border.
            this.Children.Clear();
            this.Children.Add(border);

            if (ticks != null)
            {

                // Looked up once per call for the previous close used to colour every price.
                CoreWareModel wareMol = AppDataCenter.SharedInstance.GetWareModelWithWareId(wareId);


                UInt32 lasttime = 0;
                int addlines = 0;
                for (int i = 0; i < ticks.Count(); i++)
                {
                    bool addsepline = false;
                    QC_WARE_TICK_ANSW.WareTick tick = ticks[i];
                    // The first tick never gets a separator, because lasttime is still 0.
                    if (lasttime != 0)
                    {
                        // Times are zero-padded to at least six digits and compared by their first
                        // two and next two digits. For example, 93059 ("093059") followed by 93100
                        // ("093100") differs in "30" versus "31", so a separator is added.
                        string now = string.Format("{0:D6}", tick.m_nTime);
                        string last = string.Format("{0:D6}", lasttime);
                        if (now.Substring(0, 2) != last.Substring(0, 2))
                        {
                            addsepline = true;
                        }
                        else if (now.Substring(2, 2) != last.Substring(2, 2))
                        {
                            addsepline = true;
                        }
                    }
                    if (addsepline)
                    {
                        Separator splitline = new Separator()
                                            {
                                                Height = 1,
                                                VerticalAlignment = VerticalAlignment.Top,
                                                Background = new SolidColorBrush(Color.FromRgb(0x4d,0,0)),
                                                SnapsToDevicePixels = true
                                            };
                        this.Children.Add(splitline);
                        Grid.SetColumnSpan(splitline, Math.Max(1, this.ColumnDefinitions.Count));
                        // The separator sits at the row's top plus the earlier separators. Then
                        // addlines grows, so this row and later rows shift down one pixel. For
                        // example, with one separator at i=2, it sits at 46 and the row at 47.
                        splitline.Margin = new Thickness(0, i * RowHight + addlines, 0, 0);
                        addlines++;
                    }
                    lasttime = tick.m_nTime;

                    Label time = new Label()
                    {
                        Height = RowHight,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Foreground = Brushes.White,
                        Background = Brushes.Transparent,
                        SnapsToDevicePixels = true,
                        Content = IPRUtil.TimeToHHMMSSssFromUInt32(tick.m_nTime),
                    };
                    this.Children.Add(time);
                    Grid.SetColumn(time, 0);
                    // Every label in a row uses the same margin, so time, price and quantity line
                    // up across the three columns.
                    time.Margin = new Thickness(0, i * RowHight + addlines, 0, 0);


                    Label price = new Label()
                    {
                        Height = RowHight,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Top,
                        SnapsToDevicePixels = true,
                        Background = Brushes.Transparent,
                        Content = tick.m_nLastPrice.ToString().GetShowPriceString(),
                    };
                    // The previous close is its shown two-decimal text scaled by 1000 and rounded,
                    // e.g. 12.35 gives 12350, and the tick price is rounded to the same two
                    // decimals it is shown with. Prices above it are red, below it green, and
                    // equal ones white.
                    long prePrice = (long)Math.Round(IPRUtil.SafeGetDouble(wareMol.M_nPrePrice) * 1000);
                    // For example, a tick price of 12346 rounds to 12350 and equals a previous
                    // close of 12.35, so it is shown white.
                    if ((tick.m_nLastPrice + 5) / 10 * 10 > prePrice)
                    {
                        price.Foreground = Brushes.Red;
                    }
                    else if ((tick.m_nLastPrice + 5) / 10 * 10 < prePrice)
                    {
                        price.Foreground = IPRMainWindow.SharedInstance.greenBrush;
                    }
                    else
                    {
                        price.Foreground = Brushes.White;
                    }
                    this.Children.Add(price);
                    Grid.SetColumn(price, 1);
                    price.Margin = new Thickness(0, i * RowHight + addlines, 0, 0);


                    Label volumn = new Label()
                    {
                        Height = RowHight,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Top,
                        Foreground = Brushes.Gold,
                        Background = Brushes.Transparent,
                        SnapsToDevicePixels = true,
                        Content = tick.m_nQuantity/2,
                    };
                    this.Children.Add(volumn);
                    Grid.SetColumn(volumn, 2);
                    volumn.Margin = new Thickness(0, i * RowHight + addlines, 0, 0);



                }
            }
        }
    }
}
