/*
 * Holds the range and the current level of an LED slider as dependency properties. Every change of
 * Value becomes a bubbling ValueChanged routed event that carries the old and new level as
 * doubles. Only Value has a change callback, so setting MinValue, MaxValue or StepSize raises
 * nothing. This class does not clamp or round Value to those properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// LED level slider: Value moves from MinValue to MaxValue in steps of StepSize.
    /// </summary>
    public partial class CTIlluminationSlider : UserControl
    {
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(CTIlluminationSlider), new PropertyMetadata(0));
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(CTIlluminationSlider), new PropertyMetadata(10));
        public static readonly DependencyProperty StepSizeProperty =
            DependencyProperty.Register("StepSize", typeof(int), typeof(CTIlluminationSlider), new PropertyMetadata(1));
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(uint), typeof(CTIlluminationSlider), new PropertyMetadata(0u, OnValueChanged));
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(CTIlluminationSlider));

        public CTIlluminationSlider()
        {
            InitializeComponent();
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int StepSize
        {
            get { return (int)GetValue(StepSizeProperty); }
            set { SetValue(StepSizeProperty, value); }
        }

        public uint Value
        {
            get { return (uint)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// WPF calls this only when the stored value really changes, so assigning the same level
        /// twice raises one event.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CTIlluminationSlider slider = (CTIlluminationSlider)d;
            // The uint values widen to double to fit the handler type. For example, going from 3
            // to 4 reports OldValue 3.0 and NewValue 4.0.
            slider.RaiseEvent(new RoutedPropertyChangedEventArgs<double>((uint)e.OldValue, (uint)e.NewValue, ValueChangedEvent));
        }
    }
}
