/*
 * Declares that the assembly's generic theme dictionary holds the default styles of its custom
 * controls. It also defines a Button subclass that carries a feature group ID, a profile avatar
 * and subtitle for its template, and two selection flags. Only SettingsSelected has a change
 * callback: when it flips, the plain CLR event SettingsSelectionChanged is invoked with the
 * button. A single handler can therefore serve several buttons and read FeaturesID or the new flag
 * from the sender. A change of CurrentSelected raises nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

// The default looks of the custom controls are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Meltazo
{
    /// <summary>
    /// Main-menu button of a feature group: its content with the current profile's avatar and
    /// name. MainWindow sets both selected states; a change of SettingsSelected is reported to
    /// SettingsSelectionChanged.
    /// </summary>
    public class CTProfileButton : Button
    {
        public static readonly DependencyProperty CurrentSelectedProperty =
            DependencyProperty.Register("CurrentSelected", typeof(bool), typeof(CTProfileButton), new PropertyMetadata(false));
        /// <summary>
        /// The callback fires only on a real change, so setting true on a button that is already
        /// selected notifies nobody.
        /// </summary>
        public static readonly DependencyProperty SettingsSelectedProperty =
            DependencyProperty.Register("SettingsSelected", typeof(bool), typeof(CTProfileButton), new PropertyMetadata(false, OnSettingsSelectedChanged));
        public static readonly DependencyProperty FeaturesIDProperty =
            DependencyProperty.Register("FeaturesID", typeof(MeltazoFeaturesID), typeof(CTProfileButton));
        public static readonly DependencyProperty ProfileAvatarProperty =
            DependencyProperty.Register("ProfileAvatar", typeof(ImageSource), typeof(CTProfileButton));
        /// <summary>
        /// Defaults to an empty string, so bindings see text rather than null until a page sets it.
        /// </summary>
        public static readonly DependencyProperty ProfileSubTitleProperty =
            DependencyProperty.Register("ProfileSubTitle", typeof(string), typeof(CTProfileButton), new PropertyMetadata(""));

        /// <summary>
        /// A plain event rather than a routed one: it does not bubble, and handlers must be
        /// attached to each button.
        /// </summary>
        public event CTProfileButtonSelectionChangedEventHandler SettingsSelectionChanged;

        static CTProfileButton()
        {
            // Points WPF at the CTProfileButton style in the theme dictionary that the assembly
            // attribute above declares.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CTProfileButton), new FrameworkPropertyMetadata(typeof(CTProfileButton)));
        }

        public bool CurrentSelected
        {
            get { return (bool)GetValue(CurrentSelectedProperty); }
            set { SetValue(CurrentSelectedProperty, value); }
        }

        public bool SettingsSelected
        {
            get { return (bool)GetValue(SettingsSelectedProperty); }
            set { SetValue(SettingsSelectedProperty, value); }
        }

        public MeltazoFeaturesID FeaturesID
        {
            get { return (MeltazoFeaturesID)GetValue(FeaturesIDProperty); }
            set { SetValue(FeaturesIDProperty, value); }
        }

        public ImageSource ProfileAvatar
        {
            get { return (ImageSource)GetValue(ProfileAvatarProperty); }
            set { SetValue(ProfileAvatarProperty, value); }
        }

        public string ProfileSubTitle
        {
            get { return (string)GetValue(ProfileSubTitleProperty); }
            set { SetValue(ProfileSubTitleProperty, value); }
        }

        private static void OnSettingsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CTProfileButton button = (CTProfileButton)d;
            // The null check keeps a button that has no handler from throwing.
            if (button.SettingsSelectionChanged != null)
                button.SettingsSelectionChanged(button);
        }
    }
}
