using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TradeClient.UserInterface.CustomViews
{
    /// <summary>
    /// Dialog window without system chrome: its template (style keyed by this type in App.xaml)
    /// shows a header with the Title and a close button, the body, and, with ShowButtons, a
    /// confirm/cancel footer whose buttons raise ConfirmClick/CancelClick.
    /// </summary>
    public class CBHeaderWindow : Window
    {
        public static readonly RoutedEvent ConfirmClickEvent =
            EventManager.RegisterRoutedEvent("ConfirmClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CBHeaderWindow));

        public static readonly RoutedEvent CancelClickEvent =
            EventManager.RegisterRoutedEvent("CancelClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CBHeaderWindow));

        public static readonly DependencyProperty ShowButtonsProperty =
            DependencyProperty.Register("ShowButtons", typeof(bool), typeof(CBHeaderWindow), new PropertyMetadata(false));

        public CBHeaderWindow()
        {
            // Implicit styles match the exact type only, so the derived windows take the base style by key.
            this.SetResourceReference(StyleProperty, typeof(CBHeaderWindow));
        }

        public event RoutedEventHandler ConfirmClick
        {
            add { AddHandler(ConfirmClickEvent, value); }
            remove { RemoveHandler(ConfirmClickEvent, value); }
        }

        public event RoutedEventHandler CancelClick
        {
            add { AddHandler(CancelClickEvent, value); }
            remove { RemoveHandler(CancelClickEvent, value); }
        }

        /// <summary>
        /// Shows the confirm/cancel footer.
        /// </summary>
        public bool ShowButtons
        {
            get { return (bool)GetValue(ShowButtonsProperty); }
            set { SetValue(ShowButtonsProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UIElement header = GetTemplateChild("PART_Header") as UIElement;
            if (header != null)
            {
                header.MouseLeftButtonDown += (s, e) => { if (e.ButtonState == MouseButtonState.Pressed) DragMove(); };
            }
            Button close = GetTemplateChild("PART_Close") as Button;
            if (close != null)
            {
                close.Click += (s, e) => CBClose();
            }
            Button confirm = GetTemplateChild("PART_Confirm") as Button;
            if (confirm != null)
            {
                confirm.Click += (s, e) => RaiseEvent(new RoutedEventArgs(ConfirmClickEvent, this));
            }
            Button cancel = GetTemplateChild("PART_Cancel") as Button;
            if (cancel != null)
            {
                cancel.Click += (s, e) => RaiseEvent(new RoutedEventArgs(CancelClickEvent, this));
            }
        }

        /// <summary>
        /// Called by the header's close button.
        /// </summary>
        protected virtual void CBClose()
        {
            this.Close();
        }
    }
}
