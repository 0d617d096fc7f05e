using System;
using System.Linq;

using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;


namespace DRAROVEX.CustomControl
{
    /// <summary>
	/// Exposes <see cref="TextBoxUpDown"/> type to UI Automation.
    /// </summary>
	public class TextBoxUpDownAutomationPeer : FrameworkElementAutomationPeer, IRangeValueProvider
    {
        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxUpDownAutomationPeer"/> class
        /// </summary>
        /// <param name="control">Element associated with this automation peer.</param>
        public TextBoxUpDownAutomationPeer(TextBoxUpDown control) : base(control)
        {
        }
        #endregion

        #region Methods used by Automation
        /// <summary>
        /// Gets name of the class
        /// </summary>
        /// <returns>"TextBoxUpDown"</returns>
        protected override string GetClassNameCore()
        {
            return "TextBoxUpDown";
        }

        /// <summary>
        /// Gets type of the control
        /// </summary>
        /// <returns>System.Windows.Automation.Peers.AutomationControlType.Spinner</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Spinner;
        }

        /// <summary>
        /// Requests the specified control pattern from this peer.
        /// </summary>
        /// <param name="patternInterface">Automation pattern.</param>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.RangeValue)
                return this;

            return base.GetPattern(patternInterface);
        }
        #endregion

        #region Methods called by TextBoxUpDown
        ///<param name="oldValue">Old value on the Value property.</param>
        ///<param name="newValue">New value on the Value property.</param>
        internal void RaiseValueChangedEvent(decimal oldValue, decimal newValue)
        {
            // Automation values are double, so very large or very precise decimals lose precision
            // in the event.
            RaisePropertyChangedEvent(RangeValuePatternIdentifiers.ValueProperty, (double)oldValue, (double)newValue);
        }
        #endregion

        #region IRangeValueProvider Members
        bool System.Windows.Automation.Provider.IRangeValueProvider.IsReadOnly
        {
            // The range is editable through automation only while the control is enabled.
            get { return !IsEnabled(); }
        }

        double System.Windows.Automation.Provider.IRangeValueProvider.LargeChange
        {
            // Large and small change both report the same Change step.
            get { return (double)MyOwner.Change; }
        }

        double System.Windows.Automation.Provider.IRangeValueProvider.Maximum
        {
            get { return (double)MyOwner.Maximum; }
        }

        double System.Windows.Automation.Provider.IRangeValueProvider.Minimum
        {
            get { return (double)MyOwner.Minimum; }
        }

        void System.Windows.Automation.Provider.IRangeValueProvider.SetValue(double value)
        {
            if (!IsEnabled())
                throw new ElementNotEnabledException();

            // Converting a double to decimal throws OverflowException for NaN, infinity or
            // magnitudes beyond decimal range.
            decimal newValue = (decimal)value;

            // Out-of-range values are rejected here rather than being clamped by the control's
            // coercion.
            if (newValue < MyOwner.Minimum || newValue > MyOwner.Maximum)
                throw new ArgumentOutOfRangeException("value");

            MyOwner.Value = newValue;
        }

        double System.Windows.Automation.Provider.IRangeValueProvider.SmallChange
        {
            get { return (double)MyOwner.Change; }
        }

        double System.Windows.Automation.Provider.IRangeValueProvider.Value
        {
            get { return (double)MyOwner.Value; }
        }
        #endregion

        #region Properties
        ///<returns>TextBoxUpDown owner</returns>
        private TextBoxUpDown MyOwner
        {
            get { return (TextBoxUpDown)Owner; }
        }
        #endregion
    }
}
