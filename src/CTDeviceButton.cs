/*
 * Extends Button with a selected flag and a logo image for its themed template. Each click becomes
 * a bubbling DeviceButtonClick routed event, which ancestors can handle without holding a
 * reference to the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltazo
{
    /// <summary>
    /// Button of the device page showing the device's logo; a click raises DeviceButtonClick.
    /// </summary>
    public class CTDeviceButton : Button
    {
        public static readonly DependencyProperty CurrentSelectedProperty =
            DependencyProperty.Register("CurrentSelected", typeof(bool), typeof(CTDeviceButton), new PropertyMetadata(false));
        public static readonly DependencyProperty DeviceLogoProperty =
            DependencyProperty.Register("DeviceLogo", typeof(ImageSource), typeof(CTDeviceButton));
        public static readonly RoutedEvent DeviceButtonClickEvent =
            EventManager.RegisterRoutedEvent("DeviceButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CTDeviceButton));

        static CTDeviceButton()
        {
            // Makes WPF look up this type's own style in the theme dictionary instead of reusing
            // Button's look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CTDeviceButton), new FrameworkPropertyMetadata(typeof(CTDeviceButton)));
        }

        public bool CurrentSelected
        {
            get { return (bool)GetValue(CurrentSelectedProperty); }
            set { SetValue(CurrentSelectedProperty, value); }
        }

        public ImageSource DeviceLogo
        {
            get { return (ImageSource)GetValue(DeviceLogoProperty); }
            set { SetValue(DeviceLogoProperty, value); }
        }

        public event RoutedEventHandler DeviceButtonClick
        {
            add { AddHandler(DeviceButtonClickEvent, value); }
            remove { RemoveHandler(DeviceButtonClickEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            // Raised after base.OnClick, so ordinary Click handlers and any Command run first; the
            // button itself is the event source.
            RaiseEvent(new RoutedEventArgs(DeviceButtonClickEvent, this));
        }
    }
}
