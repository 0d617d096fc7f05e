/*
 * Button that exposes two bool dependency properties, IsSelected and IsMouseEnter, for styles or
 * triggers to read. A click sets IsSelected and clears IsMouseEnter. Entering and leaving the
 * button set and clear IsMouseEnter.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace TradeClient.UserInterface.CustomViews
{
    public class TimeSpanButton : Button
    {
        /// <summary>
        /// IsSelected is only ever set to true in this class, so deselecting other buttons is left
        /// to their owner. Clearing IsMouseEnter removes the hover state after a click until the
        /// mouse enters again.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            IsSelected = true;
            IsMouseEnter = false;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            IsMouseEnter = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsMouseEnter = false;

        }

        /// <summary>
        /// Backed by IsSelectedProperty, which defaults to false, so styles can trigger on it and
        /// callers can reset it.
        /// </summary>
        public bool IsSelected
        {
            set { this.SetValue(IsSelectedProperty, value); }
            get { return (bool)this.GetValue(IsSelectedProperty); }
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TimeSpanButton),
                new PropertyMetadata(false));

        /// <summary>
        /// Tracks hover separately from IsMouseOver, so a click can clear it while the pointer is
        /// still over the button.
        /// </summary>
        public bool IsMouseEnter
        {
            set { this.SetValue(IsMouseEnterProperty, value); }
            get { return (bool)this.GetValue(IsMouseEnterProperty); }
        }

        public static readonly DependencyProperty IsMouseEnterProperty =
            DependencyProperty.Register("IsMouseEnter", typeof(bool), typeof(TimeSpanButton),
                new PropertyMetadata(false));



    }
}
