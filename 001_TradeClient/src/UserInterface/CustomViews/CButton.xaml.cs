/*
 * A WPF user control that acts as a button with a caption and per-state visuals. Clicks from inner
 * elements are turned into one bubbling routed Click event raised by the control itself. The
 * caption goes into the inner contentButton, both through the CLR setter and through the Title
 * change callback, so bindings and markup update it too. Image path properties are checked against
 * application resources whenever they change, and they fall back to a default path when the check
 * fails or the value is null. Caption colours, background brushes and border settings are plain
 * dependency properties that bindings can read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TradeClient.UserInterface.CustomViews
{
    /// <summary>
    /// CButton.xaml 的交互逻辑
    /// </summary>
    public partial class CButton : UserControl
    {
        #region Event

        /// <summary>
        /// Bubble routing means ancestors of the control also receive Click, so a parent can handle
        /// clicks from many CButtons with a single handler.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(CButton));

        /// <summary>
        /// Static initializers run in textual order, so this field must stay above the image
        /// property registrations that use it as their default value; moved below them, those
        /// defaults would be null.
        /// </summary>
        private static string DEFAULT_IMG_PATH = "/Images/1px.png";

        public CButton()
        {
            // InitializeComponent creates the named inner elements such as contentButton, so it
            // must run before any code touches them.
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ChangeButtonLoaded);
        }

        /// <summary>
        /// The add and remove accessors go through AddHandler and RemoveHandler, so handlers
        /// attached in XAML or in code join the routed-event system and follow its bubbling.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        private void SubElementClick(object sender, RoutedEventArgs e)
        {
            // RaiseEvent sets the new event's source to this control, so listeners see the CButton
            // as the source and not the inner element that was clicked.
            this.RaiseEvent(new RoutedEventArgs(ClickEvent));
        }

        private void ChangeButtonLoaded(object sender, EventArgs e)
        {

        }

        #endregion

        #region Title Properties

        /// <summary>
        /// The default of an empty string does not trigger TitleChanged, because change callbacks
        /// run only when a value actually changes, so the inner button's content is left as the
        /// markup sets it until Title is assigned.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
          DependencyProperty.Register("Title", typeof(string), typeof(CButton),
              new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(TitleChanged)));

        /// <summary>
        /// The four caption brushes default to black and share one callback. With
        /// BindsTwoWayByDefault, a binding on any of them is two-way unless a mode is given.
        /// </summary>
        public static readonly DependencyProperty NormalTitleColorProperty =
          DependencyProperty.Register("NormalTitleColor", typeof(Brush), typeof(CButton),
              new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(TitleColorChanged)));

        public static readonly DependencyProperty HoverTitleColorProperty =
          DependencyProperty.Register("HoverTitleColor", typeof(Brush), typeof(CButton),
              new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(TitleColorChanged)));

        public static readonly DependencyProperty PressedTitleColorProperty =
          DependencyProperty.Register("PressedTitleColor", typeof(Brush), typeof(CButton),
              new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(TitleColorChanged)));

        public static readonly DependencyProperty DisabledTitleColorProperty =
          DependencyProperty.Register("DisabledTitleColor", typeof(Brush), typeof(CButton),
              new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(TitleColorChanged)));

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                // Writing the content directly and calling UpdateLayout makes the new caption
                // measured at once when the property is set from code. The SetValue below then
                // fires TitleChanged, which writes the same content again if the value differs.
                contentButton.Content = value;
                contentButton.UpdateLayout();

                // SetValue stores the value in the dependency property system, which is where
                // GetValue and any bindings on Title read it.
                SetValue(TitleProperty, value);
            }
        }

        public Brush NormalTitleColor
        {
            get
            {
                return (Brush)GetValue(NormalTitleColorProperty);
            }
            set
            {
                SetValue(NormalTitleColorProperty, value);
            }
        }

        public Brush HoverTitleColor
        {
            get
            {
                return (Brush)GetValue(HoverTitleColorProperty);
            }
            set
            {
                SetValue(HoverTitleColorProperty, value);
            }
        }

        public Brush PressedTitleColor
        {
            get
            {
                return (Brush)GetValue(PressedTitleColorProperty);
            }
            set
            {
                SetValue(PressedTitleColorProperty, value);
            }
        }

        public Brush DisabledTitleColor
        {
            get
            {
                return (Brush)GetValue(DisabledTitleColorProperty);
            }
            set
            {
                SetValue(DisabledTitleColorProperty, value);
            }
        }

        private static void TitleColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public double HeightFontSize
        {
            get
            {
                // Derived on each read from the current FontSize, for example 12 gives 17. As a
                // plain CLR property it raises no change notification when FontSize changes.
                return this.FontSize + 5;
            }
        }

        /// <summary>
        /// XAML sets the property without the CLR setter, so the caption reaches the inner button here.
        /// </summary>
        private static void TitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((CButton)sender).contentButton.Content = e.NewValue;
        }

        #endregion

        #region ImageSource Properties

        /// <summary>
        /// The default must be a double literal, because a dependency property default has to match
        /// the registered type exactly and an int 30 would fail at registration.
        /// </summary>
        public static readonly DependencyProperty ImageSizeProperty =
          DependencyProperty.Register("ImageSize", typeof(double), typeof(CButton),
              new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Stretch.None by default keeps images at their natural size unless a caller chooses
        /// another stretch mode.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
          DependencyProperty.Register("Stretch", typeof(Stretch), typeof(CButton),
              new FrameworkPropertyMetadata(Stretch.None, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Each of the four state image paths starts at the default path and runs through
        /// ImageSourceChanged. That callback does not fire for the default itself, only for values
        /// set later.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.Register("NormalImage", typeof(string), typeof(CButton),
              new FrameworkPropertyMetadata(DEFAULT_IMG_PATH, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));

        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register("HoverImage", typeof(string), typeof(CButton),
              new FrameworkPropertyMetadata(DEFAULT_IMG_PATH, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));

        public static readonly DependencyProperty PressedImageProperty =
          DependencyProperty.Register("PressedImage", typeof(string), typeof(CButton),
              new FrameworkPropertyMetadata(DEFAULT_IMG_PATH, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));

        public static readonly DependencyProperty DisabledImageProperty =
          DependencyProperty.Register("DisabledImage", typeof(string), typeof(CButton),
              new FrameworkPropertyMetadata(DEFAULT_IMG_PATH, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));

        /// <summary>
        /// get or set image size
        /// </summary>
        public double ImageSize
        {
            get
            {
                return (double)GetValue(ImageSizeProperty);
            }
            set
            {
                SetValue(ImageSizeProperty, value);
            }
        }
        /// <summary>
        /// get or set image stretch
        /// </summary>
        public Stretch Stretch
        {
            get
            {
                return (Stretch)GetValue(StretchProperty);
            }
            set
            {
                SetValue(StretchProperty, value);
            }
        }
        /// <summary>
        /// get or set normal image
        /// </summary>
        public string NormalImage
        {
            get
            {
                return (string)GetValue(NormalImageProperty);
            }
            set
            {
                SetValue(NormalImageProperty, value);
            }
        }
        /// <summary>
        /// get or set hover image
        /// </summary>
        public string HoverImage
        {
            get
            {
                return (string)GetValue(HoverImageProperty);
            }
            set
            {
                SetValue(HoverImageProperty, value);
            }
        }
        /// <summary>
        /// get or set pressed image
        /// </summary>
        public string PressedImage
        {
            get
            {
                return (string)GetValue(PressedImageProperty);
            }
            set
            {
                SetValue(PressedImageProperty, value);
            }
        }
        /// <summary>
        /// get or set disabled image
        /// </summary>
        public string DisabledImage
        {
            get
            {
                return (string)GetValue(DisabledImageProperty);
            }
            set
            {
                SetValue(DisabledImageProperty, value);
            }
        }

        /// <summary>
        /// Validates a new image path by trying to open it as an application resource. When the
        /// value is null, or when the lookup throws, the property's current value is replaced with
        /// the default path. SetCurrentValue changes the effective value without removing a binding
        /// or local value, so a bound source can still supply a new path later. If the default
        /// itself failed the check, setting it again would not change the value, so no further
        /// callback would fire.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null path skips the resource lookup and goes straight to the fallback below.
            if (e.NewValue != null)
            {
                try
                {
                    Application.GetResourceStream(new Uri("pack://application:,,," + (string)e.NewValue));
                }
                catch (Exception) //image path error. use default image
                {
                    // Any exception from the lookup of the given path, such as a malformed URI or
                    // a missing resource, sets the property to the default image path.
                    sender.SetCurrentValue(e.Property, DEFAULT_IMG_PATH);
                }
            }
            else //image path is null. use default image
            {
                // Null falls back the same way as a path that fails the lookup, so the effective
                // value after this callback is a string.
                sender.SetCurrentValue(e.Property, DEFAULT_IMG_PATH);
            }
        }

        #endregion

        #region Background Properties

        /// <summary>
        /// Visible by default. This uses the Visibility type, so it accepts Visible, Hidden or
        /// Collapsed, not a bool.
        /// </summary>
        public static readonly DependencyProperty BorderVisibilityProperty =
          DependencyProperty.Register("BorderVisibility", typeof(Visibility), typeof(CButton),
              new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The border brush, thickness and corner radius default to light gray, 1 unit on every
        /// side and a radius of 3 on every corner. All three share BackgroundChanged with the state
        /// background brushes.
        /// </summary>
        public static readonly DependencyProperty BackgroundBorderBrushProperty =
          DependencyProperty.Register("BackgroundBorderBrush", typeof(Brush), typeof(CButton),
              new FrameworkPropertyMetadata(Brushes.LightGray, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(BackgroundChanged)));

        public static readonly DependencyProperty BackgroundBorderThicknessProperty =
          DependencyProperty.Register("BackgroundBorderThickness", typeof(Thickness), typeof(CButton),
              new FrameworkPropertyMetadata(new Thickness(1.0), FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(BackgroundChanged)));

        public static readonly DependencyProperty BackgroundBorderCornerRadiusProperty =
          DependencyProperty.Register("BackgroundBorderCornerRadius", typeof(CornerRadius), typeof(CButton),
              new FrameworkPropertyMetadata(new CornerRadius(3.0), FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(BackgroundChanged)));

        /// <summary>
        /// Normal and hover backgrounds both default to light blue, so hovering shows no background
        /// change unless HoverBackground is set.
        /// </summary>
        public static readonly DependencyProperty NormalBackgroundProperty =
          DependencyProperty.Register("NormalBackground", typeof(Brush), typeof(CButton),
              new FrameworkPropertyMetadata(Brushes.LightBlue, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(BackgroundChanged)));

        public static readonly DependencyProperty HoverBackgroundProperty =
          DependencyProperty.Register("HoverBackground", typeof(Brush), typeof(CButton),
              new FrameworkPropertyMetadata(Brushes.LightBlue, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(BackgroundChanged)));

        /// <summary>
        /// Pressed defaults to light green and disabled to light gray, which gives those two states
        /// distinct backgrounds without any configuration.
        /// </summary>
        public static readonly DependencyProperty PressedBackgroundProperty =
          DependencyProperty.Register("PressedBackground", typeof(Brush), typeof(CButton),
              new FrameworkPropertyMetadata(Brushes.LightGreen, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(BackgroundChanged)));

        public static readonly DependencyProperty DisabledBackgroundProperty =
          DependencyProperty.Register("DisabledBackground", typeof(Brush), typeof(CButton),
              new FrameworkPropertyMetadata(Brushes.LightGray, FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(BackgroundChanged)));

        public Visibility BorderVisibility
        {
            get
            {
                return (Visibility)GetValue(BorderVisibilityProperty);
            }
            set
            {
                SetValue(BorderVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Like the other brush, thickness and radius properties in this region, this is a plain
        /// wrapper over GetValue and SetValue, so bindings and styles that bypass the CLR setter
        /// still take effect.
        /// </summary>
        public Brush BackgroundBorderBrush
        {
            get
            {
                return (Brush)GetValue(BackgroundBorderBrushProperty);
            }
            set
            {
                SetValue(BackgroundBorderBrushProperty, value);
            }
        }

        public Thickness BackgroundBorderThickness
        {
            get
            {
                return (Thickness)GetValue(BackgroundBorderThicknessProperty);
            }
            set
            {
                SetValue(BackgroundBorderThicknessProperty, value);
            }
        }

        public CornerRadius BackgroundBorderCornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(BackgroundBorderCornerRadiusProperty);
            }
            set
            {
                SetValue(BackgroundBorderCornerRadiusProperty, value);
            }
        }

        public Brush NormalBackground
        {
            get
            {
                return (Brush)GetValue(NormalBackgroundProperty);
            }
            set
            {
                SetValue(NormalBackgroundProperty, value);
            }
        }
        public Brush HoverBackground
        {
            get
            {
                return (Brush)GetValue(HoverBackgroundProperty);
            }
            set
            {
                SetValue(HoverBackgroundProperty, value);
            }
        }
        public Brush PressedBackground
        {
            get
            {
                return (Brush)GetValue(PressedBackgroundProperty);
            }
            set
            {
                SetValue(PressedBackgroundProperty, value);
            }
        }

        /// <summary>
        /// With BindsTwoWayByDefault on its registration, a binding to DisabledBackground is
        /// two-way unless the binding states another mode.
        /// </summary>
        public Brush DisabledBackground
        {
            get
            {
                return (Brush)GetValue(DisabledBackgroundProperty);
            }
            set
            {
                SetValue(DisabledBackgroundProperty, value);
            }
        }

        private static void BackgroundChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion
    }
}
