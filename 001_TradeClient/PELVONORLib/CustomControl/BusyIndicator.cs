/*
 * Shows a busy overlay over a control's parent panel while IsBusy is true. The first time IsBusy
 * turns true, BusyIndicator creates a BusyAdorner and adds it to the adorner layer. After that it
 * only switches the adorner's visibility. The adorner hosts a single BusyChrome, whose DataContext
 * is the adorned panel and whose Message follows the indicator's Text. A cancel raised on the
 * adorner through FireCancel is passed on through the indicator's own Cancel event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DRAROVEX.CustomControl
{
    /// <summary>
    /// The adorner reports exactly one visual child, the chrome. Hit testing is turned on so the
    /// overlay receives mouse input over the adorned element.
    /// </summary>
    public class BusyAdorner : Adorner
    {
        private BusyChrome chrome;

        protected override int VisualChildrenCount { get { return 1; } }

        public BusyAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.IsHitTestVisible = true;
            chrome = new BusyChrome();
            chrome.DataContext = adornedElement;
            this.AddVisualChild(chrome);
        }

        public event EventHandler Cancel;

        /// <summary>
        /// Raises Cancel with this adorner as sender. BusyIndicator subscribes to it in ShowAdorner
        /// and raises its own Cancel in turn.
        /// </summary>
        public void FireCancel()
        {
            if (Cancel != null)
            {
                Cancel(this, EventArgs.Empty );
            }
        }

        public void SetMessage(string msg)
        {
            this.chrome.Message = msg;
        }

        protected override Visual GetVisualChild(int index)
        {
            return chrome;
        }

        /// <summary>
        /// Gives the chrome the whole arrange size, so the overlay covers the full area of the
        /// adorned element.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
			if(chrome!=null)
            chrome.Arrange(new Rect(arrangeBounds));
          return arrangeBounds;
        }
    }


    public class BusyIndicator : Control
    {
        private BusyAdorner adorner;

        public BusyIndicator()
        {
            this.Loaded += new RoutedEventHandler(BusyIndicator_Loaded);
        }

        void BusyIndicator_Loaded(object sender, RoutedEventArgs e)
        {
            var elem = this.Parent;

        }

        /// <summary>
        /// Creates the adorner once and reuses it afterwards. If no adorner layer is found, nothing
        /// is shown and adorner stays null, so the next change of IsBusy to true tries again.
        /// </summary>
        private void ShowAdorner()
        {
            if (adorner != null)
            {
                adorner.Visibility = Visibility.Visible;
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                Panel panel = this.Parent as Panel;
                // The adorner is placed on the parent Panel, not on this control, so the overlay
                // covers the whole panel.
                adorner = new BusyAdorner(panel);
                adorner.SetMessage(Text);
                // The sender passed on is the adorner, not this indicator.
                adorner.Cancel += (sender, e) => {
                    if (this.Cancel != null)
                    {
                        this.Cancel(sender, e);
                    }
                };
                layer.Add(adorner);

            }
        }

        /// <summary>
        /// Hides the adorner instead of removing it, so the next ShowAdorner only has to make it
        /// visible again. Does nothing if the adorner was never shown.
        /// </summary>
        private void HideAdorner()
        {
            if (adorner != null)
            {
                adorner.Visibility = Visibility.Hidden;
            }
        }

        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy",
            typeof(bool),
            typeof(BusyIndicator),
            new UIPropertyMetadata(false, new PropertyChangedCallback(OnIsBusyPropertyChangedCallback)));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting IsBusy to its current
        /// value neither shows nor hides anything.
        /// </summary>
        public static void OnIsBusyPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BusyIndicator indicator = d as BusyIndicator;
            bool isBusy = (bool)(e.NewValue);
            if (isBusy)
            {
                indicator.ShowAdorner();
            }
            else
            {
                indicator.HideAdorner();
            }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(BusyIndicator),
            new UIPropertyMetadata("", new PropertyChangedCallback(OnTextPropertyChangedCallback)));

        /// <summary>
        /// Text reaches the overlay only once the adorner exists. Values set earlier are handed to
        /// the adorner when ShowAdorner creates it.
        /// </summary>
        public static void OnTextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BusyIndicator indicator = d as BusyIndicator;
            string text = e.NewValue as string;
            if (indicator.adorner != null)
            {
                indicator.adorner.SetMessage(text);
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }


        public event EventHandler Cancel;
    }
}
