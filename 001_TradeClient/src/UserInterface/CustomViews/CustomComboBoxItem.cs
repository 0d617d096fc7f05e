/*
 * A display item for combo boxes that pairs a label string with an arbitrary value and carries
 * several order-quantity numbers. ToString returns the stored text, so a ComboBox without a
 * template or DisplayMemberPath shows Text.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TradeClient.Utils;

namespace TradeClient.UserInterface.CustomViews
{
    /// <summary>
    /// Combox使用的item类
    /// </summary>
    public class CustomComboBoxItem
    {
        private string _text;
   
        private object _value;

        /// <summary>
        /// 构造适用于XAML的ComboBox
        /// </summary>
        public CustomComboBoxItem()
        { }

        /// <summary>
        /// 构造适用于XAML的ComboBox
        /// </summary>
        /// <param name="text">item文本</param>
        /// <param name="value">item值</param>
        public CustomComboBoxItem(string text, object value)
        {
            this.Text = text;
            this.Value = value;
        }

        /// <summary>
        /// Text属性,用于存放item显示的字符串
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Value属性,用于存放item所保存的数据
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// 重写ToString方法，返回Text字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the backing field directly, so an item built with the parameterless
            // constructor and never given Text yields null here.
            return _text;
        }

        //用于显示最大可下单数
        public long Zcsde { get; set; }
        public long Hdsde { get; set; }

        public object nKey { get; set; }

        //沽出交易量
        public long Hdjcjyl { get; set; }
        //沽出交易量
        public long Zcjcjyl { get; set; }

        public long Out_max_amount { get; set; }
        /// <summary>
        /// Read-only and recomputed on every read: it converts Out_max_amount to a string and
        /// passes it with 1000 to IPRUtil.GetShowPriceString. The class raises no change
        /// notifications, so a binding to it will not refresh by itself when Out_max_amount
        /// changes.
        /// </summary>
        public string Out_max_amount_Display { get { return IPRUtil.GetShowPriceString(Out_max_amount.ToString(), 1000); } }
    }
}
