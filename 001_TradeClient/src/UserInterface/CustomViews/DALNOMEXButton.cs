/*
 * A bordered WPF button face that draws a bold white title over a stretched icon image and
 * switches between two vertical gradient backgrounds by selection state. Title and IconImageSource
 * are plain members copied into the label and image only when the control's Loaded event fires, so
 * callers must set them before the control is loaded. Setting IsSelected swaps the Background
 * brush immediately. The control defines no click or mouse handling of its own.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media.Animation;

namespace TradeClient.UserInterface.CustomViews
{
    internal class DALNOMEXButton : Border
    {
        public string Title { get; set; }

        /// <summary>
        /// Vertical gradient from top (0,0) to bottom (0,1), used whenever IsSelected is false. It
        /// is a public field, so it can be replaced, but the constructor has already assigned the
        /// original to Background. A replacement shows only after the next IsSelected assignment.
        /// </summary>
        public Brush NomalBackgroudImgBrush = new LinearGradientBrush(
                                                                      new GradientStopCollection()
                                                                              {
                                                                                  new GradientStop(
                                                                                      (System.Windows.Media.Color)
                                                                                      ColorConverter.ConvertFromString(
                                                                                          "#343434"), 0),
                                                                                  new GradientStop(
                                                                                      (System.Windows.Media.Color)
                                                                                      ColorConverter.ConvertFromString(
                                                                                          "#272727"), 1)
                                                                              },
                                                                      new Point(0, 0), new Point(0, 1));

        /// <summary>
        /// Same top-to-bottom gradient layout, applied by UpdateSubElements while IsSelected is
        /// true.
        /// </summary>
        public Brush SelectedBackgroudImgBrush = new LinearGradientBrush(
                                                                         new GradientStopCollection()
                                                                                 {
                                                                                     new GradientStop(
                                                                                         (System.Windows.Media.Color)
                                                                                         ColorConverter.ConvertFromString
                                                                                             ("#FFFFCB3E"), 0),
                                                                                     new GradientStop(
                                                                                         (System.Windows.Media.Color)
                                                                                         ColorConverter.ConvertFromString
                                                                                             ("#FFD28226"), 1)
                                                                                 },
                                                                         new Point(0, 0), new Point(0, 1));

        /// <summary>
        /// Backing flag for IsSelected; it starts false, matching the normal brush the constructor
        /// assigns.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Read only inside the Loaded handler. Assigning it after the control has loaded does not
        /// change the displayed image until Loaded fires again.
        /// </summary>
        public ImageSource IconImageSource;
        internal Label titleLab = new Label();
        internal Image backgroundImage = new Image();
        internal Grid contentGrid = new Grid();

        public DALNOMEXButton()
        {
            Background = NomalBackgroudImgBrush;
            BorderBrush = Brushes.Black;
            Child = contentGrid;

            titleLab.FontSize = 12;
            titleLab.Foreground=new SolidColorBrush(Colors.White);
            // Converting the string "Bold" through the FontWeight type converter produces the same
            // value as FontWeights.Bold.
            titleLab.FontWeight = (FontWeight) TypeDescriptor.GetConverter(typeof (FontWeight)).ConvertFromString("Bold");
            titleLab.HorizontalContentAlignment = HorizontalAlignment.Center;
            // Places the title at the bottom of the grid cell, so it sits along the lower edge of
            // the icon that fills the same cell.
            titleLab.VerticalContentAlignment = VerticalAlignment.Bottom;
            contentGrid.Children.Add(titleLab);

            backgroundImage.Stretch = Stretch.Fill;
            backgroundImage.HorizontalAlignment = HorizontalAlignment.Stretch;
            backgroundImage.VerticalAlignment = VerticalAlignment.Stretch;
            // Added after the label, but the label's higher z-index keeps the title drawn above
            // the image.
            contentGrid.Children.Add(backgroundImage);
            Panel.SetZIndex(titleLab, 1);

            // Title and icon are applied on load rather than here, because object initializers and
            // XAML set properties only after the constructor has finished.
            Loaded += BullButton_Loaded;
            
        }

        /// <summary>
        /// Copies the current Title and IconImageSource into the child elements. Loaded can fire
        /// again when the control is re-added to a visual tree, and each time it picks up the
        /// values current at that moment.
        /// </summary>
        void BullButton_Loaded(object sender, RoutedEventArgs e)
        {
            titleLab.Content = Title;
            backgroundImage.Source = IconImageSource;
        }

        /// <summary>
        /// The setter repaints on every assignment, including one that repeats the current value.
        /// </summary>
        internal bool IsSelected
        {
            set
            {
                _isSelected = value;
                UpdateSubElements();
            }
            get { return _isSelected; }
        }

        /// <summary>
        /// Chooses between the two brush fields by the current flag.
        /// </summary>
        private void UpdateSubElements()
        {
            if (_isSelected)
            {
                Background = SelectedBackgroudImgBrush;
            }
            else
            {
                Background = NomalBackgroudImgBrush;
            }
        }
    }
}
