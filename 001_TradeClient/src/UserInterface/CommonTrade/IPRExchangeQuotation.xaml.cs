/*
 * A quotation panel that passes a clicked price or quantity label's value to the owning order
 * page, and outlines the hovered price or quantity label in red. Labels are told apart by their
 * Tag, "SelectedPrice" or "SelectedNum". Every mouse enter and leave first walks the whole logical
 * tree under rootGrid and clears the borders of all tagged labels, so only the label just entered
 * can keep a red border. Clicks have no effect until the owner sets superWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TradeClient.Utils;
using TradeClient.Controllers;
using TradeClient.Model;
using TradeClient.DataCenter;
using TradeClient.UserInterface.SelectFunction;


namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// IPRExchangeQuotation.xaml 的交互逻辑
    /// </summary>
    public partial class IPRExchangeQuotation : UserControl
    {
        /// <summary>
        /// Order page that receives the clicked price or quantity; while it is null, clicks change
        /// nothing.
        /// </summary>
        internal IPROrderPage superWindow;

        public IPRExchangeQuotation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 单击买卖价格，将价格赋值到价格输入框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is Label)
            {
                Label currentLabel = sender as Label;
                string value = currentLabel.Content.ToString();
                // The tag decides which field of superWindow receives the label's text.
                string tag = currentLabel.Tag.ToString();

                if (superWindow != null)
                {
                    if (tag == "SelectedPrice")
                    {
                        // Text that does not parse as a double (for example "--" or "") is
                        // swallowed, and CurrentSelectedPrice keeps its old value; "12.5" sets
                        // 12.5, parsed with the current culture.
                        try
                        {
                            double price = double.Parse(value);
                            superWindow.CurrentSelectedPrice = price;
                        }
                        catch
                        { }
                    }
                    else if (tag == "SelectedNum")
                    {
                        try
                        {
                            // int.Parse rejects text such as "10.0" or "1,000", so such quantities
                            // leave CurrentSelectedNum unchanged instead of being rounded.
                            int quantity = int.Parse(value);
                            superWindow.CurrentSelectedNum = quantity;
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// 设置标签边框样式，只是买卖价格、买卖数量的标签，有边框，其他均无边框
        /// </summary>
        /// <param name="root"></param>
        private void SetLabelBorderStyle(DependencyObject root)
        {
            // Recursive walk over the logical tree; a match by type name hits exact Label
            // instances only, not subclasses of Label.
            foreach (var item in LogicalTreeHelper.GetChildren(root))
            {
                if (item is DependencyObject)
                {
                    if (((DependencyObject)item).DependencyObjectType.Name == "Label")
                    {
                        Label currentLabel = (Label)item;
                        // Untagged labels get an empty tag and keep whatever border they have.
                        string currentTag = "";
                        if (currentLabel.Tag != null)
                        {
                            currentTag = currentLabel.Tag.ToString();
                        }

                        if (currentTag == "SelectedPrice" || currentTag == "SelectedNum")
                        {
                            //设置边框去掉
                            currentLabel.BorderBrush = null;
                            currentLabel.BorderThickness = new Thickness(0);
                        }
                    }
                    // Recursion goes into every dependency object, including labels, so nested
                    // tagged labels are cleared too.
                    SetLabelBorderStyle((DependencyObject)item);
                }
            }
        }

        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            //添加鼠标经过样式
            SetLabelBorderStyle(rootGrid);

            if (sender != null && sender is Label)
            {
                Label currentLabel = sender as Label;
                string tag = currentLabel.Tag.ToString();
                if (tag == "SelectedPrice" || tag == "SelectedNum")
                {
                    //设置边框
                    currentLabel.BorderBrush = Brushes.Red;
                    currentLabel.BorderThickness = new Thickness(1);
                }
            }
        }

        /// <summary>
        /// Leave clears all tagged borders, not only the sender's.
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            //去除鼠标经过样式
            SetLabelBorderStyle(rootGrid);
        }
    }
}
