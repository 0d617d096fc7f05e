/*
 * A borderless, non-focusable button. It takes the application's toolbar-button style as its base
 * when that resource can be found.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TradeClient.UserInterface.CustomViews
{
    public class SButton : Button
    {
        public SButton()
        {
            this.BorderBrush = null;
            this.BorderThickness = new Thickness(0);

            // Clicking it will not take keyboard focus away from another control, and no focus
            // rectangle is drawn.
            this.Focusable = false;
            this.FocusVisualStyle = null;
            // If the resource is missing or is not a Style, the control keeps its default button
            // style. A new Style with TargetType SButton is required, because the toolbar-button
            // style is not applied to this type automatically.
            object resource = Application.Current.TryFindResource(ToolBar.ButtonStyleKey);
            if (resource is Style)
            {
                this.Style = new Style()
                {
                    BasedOn = resource as Style,
                    TargetType = typeof(SButton),
                };
            }
            this.Loaded += SButton_Loaded;
        }

        void SButton_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// These overrides only call the base behaviour and add nothing.
        /// </summary>
        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
        }
    }
}
