using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Globalization;

namespace DRAROVEX.CustomControl
{
    /// <summary>
    /// TextBox that only accepts numeric values and provides two small buttons 
    /// to increase/decrease the value.
    /// </summary>
    public partial class TextBoxUpDown : UserControl
    {

        /// <summary>
        /// Reused by every format call; its NumberDecimalDigits is set to DecimalPlaces right
        /// before each "f" format, so a value like 12.5 with DecimalPlaces 2 renders as "12.50".
        /// </summary>
        private NumberFormatInfo m_NumberFormatInfo = new NumberFormatInfo();
        #region Construction

        private const int DefaultDecimalPlaces = 0;

        public event TextChangedEventHandler onTextChanged;

        /// <summary>
        /// InitializeComponent must run first because the later steps touch textBox;
        /// updateValueString then shows the default Value (0) formatted with the default
        /// DecimalPlaces.
        /// </summary>
        public TextBoxUpDown()
        {
            InitializeComponent();

            // InitializeCommands is static but runs on every construction, so each new control
            // recreates the shared commands and registers another class binding for Up and Down.
            InitializeCommands();

            // Clicking anywhere on the control gives it keyboard focus, so the Up and Down key
            // bindings reach it.
            MouseDown += OnMouseLeftButtonDown;
            textBox.TextChanged += textBox_TextChanged;
            updateValueString();
        }

        #endregion

        #region ValueStringProperty
        public string ValueString
        {
            get => (string)GetValue(ValueStringProperty);
            set => SetValue(ValueStringProperty, value);
        }

        public static readonly DependencyProperty ValueStringProperty =
            DependencyProperty.Register("ValueString", typeof(string),
            typeof(TextBoxUpDown), new FrameworkPropertyMetadata());
        #endregion


        #region Text
        public string Text
        {
            get { return textBox.Text; }
        }
        #endregion

        #region ValueProperty
        /// <summary>
        /// Gets or sets the current value - dependency property.
        /// </summary>
        public decimal Value
        {
            get => (decimal)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private const decimal DefaultValue = 0;

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal),
            typeof(TextBoxUpDown), new FrameworkPropertyMetadata(decimal.Zero,
                OnValueChanged, CoerceValue));

        /// <summary>
        /// Represents the handler for Value's PropertyChangedCallback.
        /// </summary>
        /// <param name="element">Element with changed property.</param>
        /// <param name="args">Incapsulates old and new value of the changed property.</param>
        private static void OnValueChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            // Raises automation, then the routed ValueChanged event, then refreshes the displayed
            // text, always with the coerced value.
            TextBoxUpDown owner = (TextBoxUpDown)element;
            decimal oldValue = (decimal)args.OldValue;
            decimal newValue = (decimal)args.NewValue;

            //Resuce the situation where automation is connected
            TextBoxUpDownAutomationPeer peer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(owner) as TextBoxUpDownAutomationPeer;
            if (peer != null)
                peer.RaiseValueChangedEvent(oldValue, newValue);

            RoutedPropertyChangedEventArgs<decimal> valueChangedArgs = new RoutedPropertyChangedEventArgs<decimal>(oldValue, newValue, ValueChangedEvent);
            owner.OnValueChanged(valueChangedArgs);
            owner.updateValueString();
        }

        /// <summary>
        /// We call this when <see cref="ValueProperty"/> is changed.
        /// </summary>
        /// <remarks>
        /// This method is the only way for derived classes to be notified on Value change.
        /// </remarks>
        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<decimal> args)
        {
            RaiseEvent(args);
        }

        /// <summary>
        /// Represents the handler for Value's CoerceValueCallback.
        /// </summary>
        /// <param name="element">Element with coerced property.</param>
        /// <param name="value">Value-to-be (after coercion) inside Value</param>
        private static object CoerceValue(DependencyObject element, object value)
        {
            decimal newValue = (decimal)value;
            TextBoxUpDown control = (TextBoxUpDown)element;

            // Clamps before rounding, so with Minimum 0, Maximum 10 and DecimalPlaces 0, an input
            // of 12.7 becomes 10 and -0.4 becomes 0.
            newValue = Math.Max(control.Minimum, Math.Min(control.Maximum, newValue));

            // Decimal.Round uses banker's rounding: with DecimalPlaces 0, 2.5 becomes 2 and 3.5
            // becomes 4.
            newValue = Decimal.Round(newValue, control.DecimalPlaces);

            return newValue;
        }
        #endregion

        #region MinimumProperty

        /// <summary>
        /// Get or sets the minimum value - dependency property.
        /// </summary>
        public decimal Minimum
        {
            get => (decimal)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(decimal),
            typeof(TextBoxUpDown), new FrameworkPropertyMetadata(DefaultMinValue,
                OnMinimumChanged, CoerceMinimum));

        private const decimal DefaultMinValue = 0;

        /// <summary>
        /// Represents the handler for Minimum's PropertyChangedCallback.
        /// </summary>
        /// <param name="element">Element with changed property.</param>
        /// <param name="args">Contains old and new value of changed property.</param>
        private static void OnMinimumChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            //it's not necessary to check whether new Minimum is greater than Maximum
            //because Minimum will be coeced to fit that condition
            element.CoerceValue(MaximumProperty);

            //coerce the value so that it could be withing the constraint 
            element.CoerceValue(ValueProperty);
        }

        /// <summary>
        /// Represents the handler for Minimum's CoerceValueCallback.
        /// </summary>
        /// <param name="element">Element with coerced property.</param>
        /// <param name="value">Value-to-be (after coercion) inside Minimum.</param>
        private static object CoerceMinimum(DependencyObject element, object value)
        {
            decimal newValue = (decimal)value;
            TextBoxUpDown control = (TextBoxUpDown)element;

            // Minimum is only rounded here and never compared with Maximum; Maximum's own coercion
            // raises it to at least Minimum.
            newValue = Decimal.Round(newValue, control.DecimalPlaces);

            return newValue;
        }
        #endregion

        #region MaximumProperty

        /// <summary>
        /// Gets or sets the maximum value - dependency property.
        /// </summary>
        public decimal Maximum
        {
            get => (decimal)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(decimal),
            typeof(TextBoxUpDown), new FrameworkPropertyMetadata(DefaultMaxValue,
                OnMaximumChanged, CoerceMaximum));

        private const decimal DefaultMaxValue = 9999900;

        /// <summary>
        /// Represents the handler for Maximum's PropertyChangedCallback.
        /// </summary>
        ///<param name="element">Element with changed property.</param>
        /// <param name="args">Contains old and new value of changed property.</param>
        private static void OnMaximumChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            //it's not necessary to check whether new value is smaller than old
            //because Maximum will be coerced to fit that condition

            //coerce the value so that it could be withing the constraint 
            element.CoerceValue(ValueProperty);
        }

        /// <summary>
        /// Represents the handler for Maximum's CoerceValueCallback.
        /// </summary>
        /// <param name="element">Element with coerced property.</param>
        /// <param name="value">Value-to-be (after coercion) inside Maximum.</param>
        private static object CoerceMaximum(DependencyObject element, object value)
        {
            TextBoxUpDown control = (TextBoxUpDown)element;

            // Raises Maximum to Minimum when lower, so Minimum 5 and Maximum 3 yields an effective
            // Maximum of 5.
            return Decimal.Round(Math.Max((decimal)value, control.Minimum), control.DecimalPlaces);
        }
        #endregion

        #region ChangeProperty

        //Dependency property
        public decimal Change
        {
            get => (decimal)GetValue(ChangeProperty);
            set => SetValue(ChangeProperty, value);
        }

        public static readonly DependencyProperty ChangeProperty =
            DependencyProperty.Register("Change", typeof(decimal),
            typeof(TextBoxUpDown), new FrameworkPropertyMetadata(decimal.One,
                OnChangeChanged, CoerceChange), ValidateChange);

        private const decimal DefaultChange = 1;


        /// <summary>
        /// Represents the handler for Change's ValidateValueCallback.
        /// </summary>
        /// <param name="value">New value of Change</param>
        /// <remarks>
        /// Change represents an increment so it must be greater than zero.
        /// </remarks>
        private static bool ValidateChange(object value)
        {
            // A zero or negative Change is rejected with an exception when set; it is not coerced.
            return (decimal)value > decimal.Zero;
        }

        /// <summary>
        /// Represents the handler for Change's PropertyChangedCallback.
        /// </summary>
        /// <param name="element">Element with changed property.</param>
        /// <param name="args">Contains old and new value of changed property.</param>
        private static void OnChangeChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            //no need to do anything
        }

        /// <summary>
        /// Represents the handler for Change's CoerceValueCallback.
        /// </summary>
        /// <param name="element">Element with coerced property.</param>
        /// <param name="value">Value-to-be (after coercion) inside Change.</param>
        private static object CoerceChange(DependencyObject element, object value)
        {
            decimal newValue = (decimal)value;
            TextBoxUpDown control = (TextBoxUpDown)element;

            //we want to avoid situation when DecimalPlaces is zero and Change is 0.5
            //therefore we round and then compare
            decimal roundedValue = Decimal.Round(newValue, control.DecimalPlaces);

            //if the rounded value is smaller than original then it was substituded with zero because DecimalPlaces is zero
            if (roundedValue < newValue)
            {
                //then use least positive value for current decimal places value
                roundedValue = smallestForDecimalPlaces(control.DecimalPlaces);
            }

            return roundedValue;
        }

        /// <summary>
        /// Returns the smallest positive value that could be assigned to Value property.
        /// </summary>
        /// <param name="decimalPlaces">DecimalPlaces value</param>
        /// <returns>The smallest decimal with a given number of decimal places.</returns>
        private static decimal smallestForDecimalPlaces(int decimalPlaces)
        {
            // Cannot happen through DecimalPlaces, whose validation already rejects negatives.
            if (decimalPlaces < 0)
                throw new ArgumentException("decimalPlaces");

            decimal result = decimal.One;
            // Divides by ten once per place: 0 gives 1, 2 gives 0.01, 3 gives 0.001.
            for (int i = 0; i < decimalPlaces; i++)
            {
                result /= 10;
            }
            return result;
        }
        #endregion

        #region DecimalPlacesProperty

        /// <summary>
        /// Gets or sets the number of decimal placed - dependency property.
        /// </summary>
        public int DecimalPlaces
        {
            get => (int)GetValue(DecimalPlacesProperty);
            set => SetValue(DecimalPlacesProperty, value);
        }

        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register("DecimalPlaces", typeof(int),
            typeof(TextBoxUpDown), new FrameworkPropertyMetadata(DefaultDecimalPlaces,
                OnDecimalPlacesChanged), ValidateDecimalPlaces);


        /// <summary>
        /// Represents the handler for DecimalPlaces' PropertyChangedCallback.
        /// </summary>
        /// <param name="element">Element with changed property.</param>
        /// <param name="args">Contains old and new value of changed property.</param>
        private static void OnDecimalPlacesChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            TextBoxUpDown control = (TextBoxUpDown)element;

            //because decimal places will be changed we have to coerce increment and boundaries
            control.CoerceValue(ChangeProperty);
            control.CoerceValue(MinimumProperty);
            control.CoerceValue(MaximumProperty);
            //updated constraints could lead to new Value
            control.CoerceValue(ValueProperty);

            control.updateValueString();
        }

        /// <summary>
        /// Represents the handler for DecimalPlaces' ValidateValueCallback.
        /// </summary>
        /// <param name="value">New value that should be assigned to DecimalPlaces.</param>
        /// <remarks>
        /// DecimalPlaces cannot be negative.
        /// </remarks>
        private static bool ValidateDecimalPlaces(object value)
        {
            return (int)value >= 0;
        }

        private void updateValueString()
        {
            m_NumberFormatInfo.NumberDecimalDigits = DecimalPlaces;
            // The "f" format with NumberDecimalDigits pads or trims to DecimalPlaces, so 3 with 2
            // places shows as "3.00".
            ValueString = Value.ToString("f", m_NumberFormatInfo);

            // Overwrites any text the user typed that was not yet parsed.
            textBox.Text = ValueString;
        }

        #endregion

        #region ValueChangedEvent

        /// <summary>
        /// Occurs when value property is changed - RoutedEvent.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(TextBoxUpDown));

        #endregion

        #region Commands 

        public static RoutedCommand IncreaseCommand
        {
            get { return m_IncreaseCommand; }
        }

        public static RoutedCommand DecreaseCommand
        {
            get { return m_DecreaseCommand; }
        }

        private static RoutedCommand m_IncreaseCommand;
        private static RoutedCommand m_DecreaseCommand;

        /// <summary>
        /// Initializes commands, binds command handlers and bind keyboard keys to commands.
        /// </summary>
        private static void InitializeCommands()
        {
            #region IncreaseCommand
            m_IncreaseCommand = new RoutedCommand("IncreaseCommand", typeof(TextBoxUpDown));

            // Register the command handler.
            CommandManager.RegisterClassCommandBinding(typeof(TextBoxUpDown), new CommandBinding(m_IncreaseCommand, OnIncreaseCommand));

            // Defines the keyboard shortcut for the increase command.
            CommandManager.RegisterClassInputBinding(typeof(TextBoxUpDown), new InputBinding(m_IncreaseCommand, new KeyGesture(Key.Up)));
            #endregion

            #region DecreaseCommand
            m_DecreaseCommand = new RoutedCommand("DecreaseCommand", typeof(TextBoxUpDown));

            // Register the command handler.
            CommandManager.RegisterClassCommandBinding(typeof(TextBoxUpDown), new CommandBinding(m_DecreaseCommand, OnDecreaseCommand));

            // Defines the keyboard shortcut for the decrease command.
            CommandManager.RegisterClassInputBinding(typeof(TextBoxUpDown), new InputBinding(m_DecreaseCommand, new KeyGesture(Key.Down)));
            #endregion
        }

        private static void OnIncreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            TextBoxUpDown control = sender as TextBoxUpDown;
            if (control != null)
                control.OnIncrease();
        }

        private static void OnDecreaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            TextBoxUpDown control = sender as TextBoxUpDown;
            if (control != null)
                control.OnDecrease();
        }
        #endregion

        #region ButtonsClickMethods
        /// <summary>
        /// Increments the current value.
        /// </summary>
        protected virtual void OnIncrease()
        {
            // The sum goes through CoerceValue, so stepping past Maximum stops at Maximum instead
            // of overflowing the range.
            Value = Value + Change;
        }

        /// <summary>
        /// Decrements the current value.
        /// </summary>
        protected virtual void OnDecrease()
        {
            Value = Value - Change;
        }
        #endregion

        #region Automation
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new TextBoxUpDownAutomationPeer(this);
        }
        #endregion

        #region Events
        public delegate void TextGotFocusEventHandler(object sender, RoutedEventArgs e);
        public event TextGotFocusEventHandler onGotFocus;

        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBoxUpDown control = (TextBoxUpDown)sender;
            // Only sets Handled when focusing succeeded or it was already handled.
            if (!control.IsKeyboardFocusWithin) e.Handled = control.Focus() || e.Handled;
        }
        #endregion

        #region TextBoxEvents

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (onTextChanged != null)
            {
                // 当事件发生的时候，调用事件实现['subscriber俩实现这两个方法]  
                // 相当于通知所有订阅的]相当于所有的邮购者进行订阅的报刊(调用的方法)已到达  
                onTextChanged(sender, e);
            }
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (onGotFocus != null)
            {
                onGotFocus(sender, e);
            }
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ParserValueStringChanges();
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
        }

        private void ParserValueStringChanges()
        {
            string text = textBox.Text;

            decimal parsed;
            // Parses with the same number format the text is shown in; text that fails to parse
            // leaves Value and the text box unchanged.
            if (decimal.TryParse(text, NumberStyles.Number, m_NumberFormatInfo, out parsed))
            {
                // The coerced Value is formatted below, so out-of-range input shows the clamped
                // number that Value holds.
                Value = parsed;

                m_NumberFormatInfo.NumberDecimalDigits = DecimalPlaces;
                ValueString = Value.ToString("f", m_NumberFormatInfo);
                textBox.Text = ValueString;
            }
        }
        #endregion

        #region ButtonEvents

        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            // Typed text is committed first so the step starts from what the user sees, not from
            // the last committed Value.
            ParserValueStringChanges();
            OnIncrease();
        }

        private void buttonDown_Click(object sender, RoutedEventArgs e)
        {
            ParserValueStringChanges();
            OnDecrease();
        }
        #endregion
    }
}
