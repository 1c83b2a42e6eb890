/*
 * Holds a dial's whole-number range, value and display text as dependency properties. It raises a
 * bubbling ValueChanged<int> routed event whenever Value changes. ValueText has no link to Value
 * in this class: the page formats the number and writes it back, which lets it show units or
 * scaled figures. Minimum and Maximum carry no callback and do not coerce Value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Effect level dial: a whole-number Value between Minimum and Maximum, and the text its page
    /// writes to ValueText shown in tblkValue.
    /// </summary>
    public partial class CircularSliderControl : UserControl
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(int), typeof(CircularSliderControl), new PropertyMetadata(0));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(int), typeof(CircularSliderControl), new PropertyMetadata(100));
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(CircularSliderControl), new PropertyMetadata(0, OnValueChanged));
        /// <summary>
        /// The default "0" matches the default Value of 0, so the dial reads correctly before the
        /// page first writes any text.
        /// </summary>
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register("ValueText", typeof(string), typeof(CircularSliderControl), new PropertyMetadata("0"));
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(CircularSliderControl));

        public CircularSliderControl()
        {
            InitializeComponent();
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string ValueText
        {
            get { return (string)GetValue(ValueTextProperty); }
            set { SetValue(ValueTextProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<int> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Runs only on a real change. For a move from 40 to 45, handlers get OldValue 40 and
        /// NewValue 45 and can then update ValueText.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CircularSliderControl slider = (CircularSliderControl)d;
            slider.RaiseEvent(new RoutedPropertyChangedEventArgs<int>((int)e.OldValue, (int)e.NewValue, ValueChangedEvent));
        }
    }
}
