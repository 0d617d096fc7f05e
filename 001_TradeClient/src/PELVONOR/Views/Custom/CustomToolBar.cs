/*
 * Defines toolbars for a chart view. CustomToolBar makes the bar transparent and, once it is
 * loaded, hides the template's overflow area and removes the main panel's margin. DrawUtilToolBar
 * fills itself with icon buttons; when one is clicked, its position in Items goes to the shared
 * KLineCtrl's DrawAction. TimeSpanToolBar fills itself with period buttons. A click marks that
 * button as selected, stores its index in a static field shared by every instance, and passes the
 * period value at that index to TimeSpanSelectedDelegate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TradeClient.DataCenter;

namespace PELVONOR.Views.Custom
{
    public class CustomToolBar : ToolBar
    {
        public CustomToolBar()
        {
            this.Background = new SolidColorBrush(Colors.Transparent);
            base.Loaded += new RoutedEventHandler(this.CustomToolBar_Loaded);
        }

        /// <summary>
        /// Runs on Loaded because named template parts can only be found after the template has
        /// been applied. If the template lacks either named part, that part is left alone.
        /// </summary>
        private void CustomToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar bar = sender as ToolBar;
            FrameworkElement overflowGrid = bar.Template.FindName("OverflowGrid", bar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
            FrameworkElement mainPanelBorder = bar.Template.FindName("MainPanelBorder", bar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                mainPanelBorder.Margin = new Thickness(0.0);
            }
        }
    }


    public class DrawUtilToolBar : CustomToolBar
    {
        public delegate void DrawUtilToolBarHandler(int idx);

        public DrawUtilToolBarHandler DrawUtilToolBarDelegate;

        const int BtnCnt = 14;

        const string kOpera = "opera";
        const string kDraw = "draw";

        /// <summary>
        /// Maps each button position to an icon file number through images[i] + 1. For example,
        /// button 8 has images[8] = 11 and so loads /Images/quota_12.png. Only the first BtnCnt
        /// entries are read.
        /// </summary>
        int[] images = { 0, 1, 2, 3, 4, 5, 6, 7, 11, 12, 13, 17, 18, 19, 20 };
        string[] tips = { "缩进", "十字准线", "网格线", "删除", "放大", "缩小", "趋势线", "通道线", "横线", "纵线", "黄金分割线", "标签", "阴阳烛", "美国线" };
        public DrawUtilToolBar()
            : base()
        {
            setupButtons();
        }

        private void setupButtons()
        {
            for (int i = 0; i < BtnCnt; ++i)
            {
                ToolBarButton btn = new ToolBarButton();
		string path = string.Format("/Images/quota_{0}.png", images[i] + 1);
                btn.Background = PELVONOR.Utils.PELVONORImgUtil.LoadImgBrushWithPath(path);
                btn.ToolTip = tips[i];
                // Only buttons 0 to 3 can be checked, so SelectedIndexAt skips all the others.
                if (i <= 3) btn.canCheck = true;
                btn.Click += new RoutedEventHandler(ButtonClick);
                this.Items.Add(btn);
            }
        }

        /// <summary>
        /// Changes only the buttons whose group matches and that can be checked. A null group
        /// changes nothing.
        /// </summary>
        private void SelectedIndexAt(int index, string group)
        {
            for (int i = 0; i < this.Items.Count; ++i)
            {
                ToolBarButton btn = this.Items[i] as ToolBarButton;
                if (group != null && btn.group.Equals(group))
                {
                    if (!btn.canCheck) continue;
                    if (i == index)
                    {
                        btn.BorderThickness = new Thickness(1);
                    }
                    else
                    {
                        btn.BorderThickness = new Thickness(1);
                    }
                }
            }
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is ToolBarButton)
            {
                ToolBarButton btn = sender as ToolBarButton;
                // The button's position in Items is the action number passed to DrawAction, so the
                // order in which setupButtons adds the buttons decides which action each one
                // triggers.
                int index = this.Items.IndexOf(btn);
                string group = btn.group;
                SelectedIndexAt(index, group);
                if (AppDataCenter.SharedInstance.KLineCtrl != null)
                {
                    AppDataCenter.SharedInstance.KLineCtrl.DrawAction(index);
                    
                }
                // Marks the click as handled so it does not bubble further up the element tree.
                e.Handled = true;
            }
        }

        public class ToolBarButton : Button
        {

            public bool canCheck { get; set; }

            public bool isChecked { get; set; }

            public string group { get; set; }

            /// <summary>
            /// ApplyTemplate builds the template from ToolsBarStyle at once, before the button is
            /// added to the bar.
            /// </summary>
            public ToolBarButton()
            {
                this.BorderBrush = new SolidColorBrush(Colors.Transparent);
                this.Style = this.FindResource("ToolsBarStyle") as Style;
                this.ApplyTemplate();
                this.Width = 24;
                this.Height = 24;
                
            }
        }
    }


    public class TimeSpanToolBar : CustomToolBar
    {
        /// <summary>
        /// This field is static, so every TimeSpanToolBar shares it. It starts at 1 (M5) until a
        /// button is clicked.
        /// </summary>
        public static int selectedIndex = 1;
        /// <summary>
        /// Indexed in step with titles and tips. The value at the selected index is what the bar
        /// reports, cast to short.
        /// </summary>
        private static int[] timeSpans = { 1, 5, 15, 30, 60, 120, 240, 1500, 1600, 1700 };
        private Color _darkGreenColor = (Color)ColorConverter.ConvertFromString("#FF7B9643");
        private Color _darkGray = (Color)ColorConverter.ConvertFromString("#FF898A8A");


        private string[] titles = { "M1", "M5", "M15", "M30", "H1", "H2", "H4", "D1", "W1", "MN" };
        private string[] tips = { "1分钟线", "5分钟线", "15分钟线", "30分钟线", "1小时线", "2小时线", "4小时线", "日线", "周线", "月线" };
        private const int DefaultTimeSpanIndex = 0;

        public TimeSpanToolBar()
            : base()
        {
            this.addTimeButtons();
        }

        public delegate void ToolBarSelectedTimeSpanHandler(int span);

        public ToolBarSelectedTimeSpanHandler TimeSpanSelectedDelegate;

        private void addTimeButtons()
        {
            int cnt = timeSpans.Count();
            for (int i = 0; i < cnt; ++i)
            {
                Button btn = new Button();
                btn.Content = titles[i];
                btn.ToolTip = tips[i];
                btn.Foreground = new SolidColorBrush(_darkGray);
                btn.Click += new RoutedEventHandler(this.ButtonClick);
                btn.Height = 24;
                btn.Style = this.FindResource("DayBarButton") as Style;
                btn.ApplyTemplate();
                this.Items.Add(btn);
            }
        }

        /// <summary>
        /// Disables the selected button so it cannot be clicked again, and paints its text white.
        /// Every other button is enabled again, with gray text and a transparent background. The
        /// index is then stored in the shared static field.
        /// </summary>
        public void SelectedIndexAt(int index)
        {
            for (int i = 0; i < this.Items.Count; ++i)
            {
                Button btn = this.Items[i] as Button;
                if (i == index)
                {
                    btn.IsEnabled = false;
                    btn.Foreground = new SolidColorBrush(Colors.White);
                }
                else
                {
                    btn.IsEnabled = true;
                    btn.Foreground = new SolidColorBrush(_darkGray);
                    btn.Background = new SolidColorBrush(Colors.Transparent);
                }
            }
            selectedIndex = index;
        }

        #region class function

        /// <summary>
        /// Always uses entry 0, which is 1 (M1), whatever selectedIndex holds.
        /// </summary>
        public static short GetDefaultTimeSpan()
        {
            return (short)timeSpans[DefaultTimeSpanIndex];
        }

        public static short GetSelectTimeSpan()
        {
            return (short)timeSpans[selectedIndex];
        }

        #endregion

        /// <summary>
        /// For example, clicking the third button gives index 2. That button becomes selected, and
        /// timeSpans[2] = 15 is passed to the delegate if one is set.
        /// </summary>
        public void ButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                int index = this.Items.IndexOf(btn);
                this.SelectedIndexAt(index);
                if (TimeSpanSelectedDelegate != null) TimeSpanSelectedDelegate(GetSelectTimeSpan());
            }
        }
    }
}
