using System;
using System.Windows;
using System.Windows.Controls;

namespace PIG.Views
{
    /// <summary>
    /// Interaction logic for NumericTextboxControl.xaml
    /// </summary>
    public partial class NumericTextboxControl : UserControl
    {
        /// <summary>
        /// Value is the value displayed in the textbox as well as the up/down buttons
        /// </summary>
        public static readonly DependencyProperty CurrentNumberProperty = DependencyProperty.Register(
            "CurrentNumber", typeof(double), typeof(NumericTextboxControl), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Prevent a value larger than the max from being entered
        /// </summary>
        public static readonly DependencyProperty MaximumNumberProperty = DependencyProperty.Register(
           "MaximumNumber", typeof(double), typeof(NumericTextboxControl), new PropertyMetadata(Double.MaxValue));

        /// <summary>
        /// Prevent a value smaller than the min from being entered
        /// </summary>
        public static readonly DependencyProperty MinimumNumberProperty = DependencyProperty.Register(
           "MinimumNumber", typeof(double), typeof(NumericTextboxControl), new PropertyMetadata(-Double.MaxValue));

        /// <summary>
        /// Display-only text beside the box. It is not part of the TextBox text, so it never
        /// reaches the parse.
        /// </summary>
        public static readonly DependencyProperty SuffixProperty = DependencyProperty.Register(
           "Suffix", typeof(string), typeof(NumericTextboxControl), new PropertyMetadata(""));

        #region Properties

        /// <summary>
        /// Binds two-way by default, so a parent's bound source follows button and text changes.
        /// </summary>
        public double CurrentNumber
        {
            get { return (double)GetValue(CurrentNumberProperty); }
            set { SetValue(CurrentNumberProperty, value); }
        }

        /// <summary>
        /// The ±Double.MaxValue defaults leave the control effectively unbounded unless limits are
        /// set.
        /// </summary>
        public double MaximumNumber
        {
            get { return (double)GetValue(MaximumNumberProperty); }
            set { SetValue(MaximumNumberProperty, value); }
        }

        public double MinimumNumber
        {
            get { return (double)GetValue(MinimumNumberProperty); }
            set { SetValue(MinimumNumberProperty, value); }
        }

        public string Suffix
        {
            get { return (string)GetValue(SuffixProperty); }
            set { SetValue(SuffixProperty, value); }
        }

        #endregion

        public NumericTextboxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        ///  Handle clicking the up arrow button
        /// </summary>
        void OnIncrease(object sender, RoutedEventArgs e)
        {
            // Steps by 1, and a step that would pass the maximum stops at it.
            if (CurrentNumber < MaximumNumber)
            {
                SetValue(CurrentNumberProperty, Math.Min(CurrentNumber + 1, MaximumNumber));
            }
        }

        /// <summary>
        ///  Handle clicking the down arrow button
        /// </summary>
        void OnDecrease(object sender, RoutedEventArgs e)
        {
            if (CurrentNumber > MinimumNumber)
            {
                SetValue(CurrentNumberProperty, Math.Max(CurrentNumber - 1, MinimumNumber));
            }
        }

        /// <summary>
        ///  Handle the user entering a value into the textbox. If the value is valid, accept it, otherwise revert back to the previous value
        /// </summary>
        void OnTextLoseFocus(object sender, RoutedEventArgs e)
        {
            var input = sender as TextBox;
            if (input != null)
            {
                double inputVal;
                // Both limits are inclusive. Empty or non-numeric text fails the parse and
                // reverts. "NaN" parses but fails both comparisons, so it reverts too.
                if (Double.TryParse(input.Text, out inputVal) && inputVal <= MaximumNumber && inputVal >= MinimumNumber)
                {
                    // The TextBox binding uses UpdateSourceTrigger=Explicit, so typed text never
                    // reaches CurrentNumber by itself. This handler is the only path from typed
                    // text to the value.
                    SetValue(CurrentNumberProperty, inputVal);
                }
                else
                {
                    var currentValue = CurrentNumber;
                    // Force the Textbox to refresh with the current known good number.
                    // This hack was done because Binding isn't handling 'reverting' if it is bound to its own property value.
                    // NaN is never a kept value, so both sets are changes, even from zero.
                    SetValue(CurrentNumberProperty, double.NaN);
                    SetValue(CurrentNumberProperty, currentValue);
                }
            }
        }
    }
}
