/*
 * This window shows an order as text labels and turns the user's choice into one call of
 * onConfirmAction before it closes itself. Callers fill the string properties before showing the
 * window and subscribe to the event to learn the result.
 */
using System;
using System.Windows;
using TradeClient.UserInterface.CustomViews;

namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// Order confirmation: shows the order that IPROrderControl prepared and reports the choice
    /// through onConfirmAction (true: confirmed, false: cancelled).
    /// </summary>
    public partial class IPROrderConfirmWindow : CBHeaderWindow
    {
        /// <summary>
        /// The event is raised before Close, so a handler runs while the window is still open. With
        /// no subscriber, the choice is dropped and the window only closes.
        /// </summary>
        public event Action<bool> onConfirmAction;

        public IPROrderConfirmWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each getter casts Content to string, so it throws if Content was set to a non-string
        /// object.
        /// </summary>
        public string TraderIdString { get { return (string)TraderIdLabel.Content; } set { TraderIdLabel.Content = value; } }
        public string OrderWareIdString { get { return (string)OrderWareIdLabel.Content; } set { OrderWareIdLabel.Content = value; } }
        public string OrderWareNameString { get { return (string)OrderWareNameLabel.Content; } set { OrderWareNameLabel.Content = value; } }
        public string OrderDirString { get { return (string)OrderDirLabel.Content; } set { OrderDirLabel.Content = value; } }
        public string OrderTypeTitleString { get { return (string)OrderTypeTitleLabel.Content; } set { OrderTypeTitleLabel.Content = value; } }
        public string OrderTypeString { get { return (string)OrderTypeLabel.Content; } set { OrderTypeLabel.Content = value; } }
        public string OrderNumString { get { return (string)OrderNumLabel.Content; } set { OrderNumLabel.Content = value; } }
        public string BrokenString { get { return BrokenText.Text; } set { BrokenText.Text = value; } }

        /// <summary>
        /// Also called by the main window's Enter key, with null arguments.
        /// </summary>
        public void Button_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // sender and e are never read, so the Enter key's call with null arguments behaves the
            // same as a button click.
            if (onConfirmAction != null) onConfirmAction(true);
            this.Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel reports false through the same event, so one handler must tell the two
            // outcomes apart by the flag.
            if (onConfirmAction != null) onConfirmAction(false);
            this.Close();
        }
    }
}
