/*
 * Exposes a volume value and a mute flag as dependency properties and reports them to ancestors
 * through two bubbling routed events. A change of VolumeValue, from a binding or from code, raises
 * ValueChanged with the old and new values. tbtnMute_Click raises MuteClick with this control as
 * the source. IsMute has no callback, so changing it alone raises nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Master volume (0 to 1) with a mute button. ValueChanged follows VolumeValue; MuteClick is
    /// raised after a click on the mute button has set IsMute.
    /// </summary>
    public partial class CTVolumeSlider : UserControl
    {
        public static readonly DependencyProperty VolumeValueProperty =
            DependencyProperty.Register("VolumeValue", typeof(double), typeof(CTVolumeSlider), new PropertyMetadata(0.0, OnVolumeValueChanged));
        public static readonly DependencyProperty IsMuteProperty =
            DependencyProperty.Register("IsMute", typeof(bool), typeof(CTVolumeSlider), new PropertyMetadata(false));
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(CTVolumeSlider));
        public static readonly RoutedEvent MuteClickEvent =
            EventManager.RegisterRoutedEvent("MuteClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CTVolumeSlider));

        public CTVolumeSlider()
        {
            InitializeComponent();
        }

        public double VolumeValue
        {
            get { return (double)GetValue(VolumeValueProperty); }
            set { SetValue(VolumeValueProperty, value); }
        }

        public bool IsMute
        {
            get { return (bool)GetValue(IsMuteProperty); }
            set { SetValue(IsMuteProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public event RoutedEventHandler MuteClick
        {
            add { AddHandler(MuteClickEvent, value); }
            remove { RemoveHandler(MuteClickEvent, value); }
        }

        /// <summary>
        /// Fires only when the stored value differs, so setting the same volume again raises no
        /// event.
        /// </summary>
        private static void OnVolumeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CTVolumeSlider slider = (CTVolumeSlider)d;
            slider.RaiseEvent(new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, ValueChangedEvent));
        }

        private void tbtnMute_Click(object sender, RoutedEventArgs e)
        {
            // The source is the slider, not the inner button, so handlers above see one control
            // for both events.
            RaiseEvent(new RoutedEventArgs(MuteClickEvent, this));
        }
    }
}
