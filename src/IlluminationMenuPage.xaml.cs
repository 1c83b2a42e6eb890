/*
 * Shows the product image and the LED illumination settings: a mode chosen by two radio buttons,
 * where 1 is auto and 2 is custom pulsate, plus intensity and pulsation sliders ranging from 0 to
 * 3. Every Loaded validates the controls through MeltazoUtil.ValidateControl, sets the slider
 * ranges and reads each value, and UpdateFeature refreshes one setting when an Advance group
 * control changes. When a read fails, the matching controls are disabled instead of changed. User
 * changes are written back with SetParamInt, except while bUpdateUI is raised during the page's
 * own refreshes.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;

namespace Meltazo
{
    public partial class IlluminationMenuPage : MeltazoPage
    {
        MeltazoControl MeltazoCtrl;
        string strHWID = "";
        /// <summary>
        /// Raised while the page writes values into its controls, so the change handlers skip
        /// sending them back.
        /// </summary>
        bool bUpdateUI = false;

        public IlluminationMenuPage(MeltazoControl malCtrl, CTSpeakers ctSpeakersTemp, MainWindow mainWinTemp, string strHardwareID)
        {
            InitializeComponent();
            MeltazoCtrl = malCtrl;
            strHWID = strHardwareID;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Unlike a read-once page, this one re-reads everything on each load.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            bUpdateUI = true;
            InitDeviceImage();
            InitLEDMode();
            InitLEDIntensity();
            InitLEDPulsation();
            bUpdateUI = false;
        }

        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if (AGroupID != MeltazoGroupID.Advance)
                return;

            bUpdateUI = true;
            switch (AID)
            {
                case MeltazoControlID.AdvLEDMode:
                    UpdateLEDMode();
                    break;
                case MeltazoControlID.AdvLEDIntensity:
                    UpdateLEDIntensity();
                    break;
                case MeltazoControlID.AdvLEDPulsation:
                    UpdateLEDPulsation();
                    break;
            }

            bUpdateUI = false;
        }

        void InitDeviceImage()
        {
            ImageSource imgSrc = ProductInfo.GetProductLogo(strHWID);
            if (imgSrc == null)
            {
                // Hidden, unlike Collapsed, keeps the image's layout space when the product has no
                // logo.
                imgDevice.Visibility = Visibility.Hidden;
                return;
            }

            imgDevice.Source = imgSrc;
            imgDevice.Visibility = Visibility.Visible;
        }

        void InitLEDMode()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.AdvLEDMode, gridIlluminationCtrls);
            UpdateLEDMode();
        }
        void InitLEDIntensity()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.AdvLEDIntensity, sldrIntensity);
            // The label follows whatever visibility ValidateControl gave the slider.
            lblIntensity.Visibility = sldrIntensity.Visibility;
            sldrIntensity.MinValue = 0;
            sldrIntensity.MaxValue = 3;
            sldrIntensity.StepSize = 1;
            UpdateLEDIntensity();
        }
        void InitLEDPulsation()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.AdvLEDPulsation, sldrPulsation);
            lblPulsation.Visibility = sldrPulsation.Visibility;
            sldrPulsation.MinValue = 0;
            sldrPulsation.MaxValue = 3;
            sldrPulsation.StepSize = 1;
            UpdateLEDPulsation();
        }

        void UpdateLEDMode()
        {
            uint mode;
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.AdvLEDMode, out mode))
            {
                rdbAutoPulsate.IsEnabled = true;
                rdbCustomPulsate.IsEnabled = true;
                // Any mode other than 1 or 2 leaves both buttons unchecked.
                rdbAutoPulsate.IsChecked = (mode == 1);
                rdbCustomPulsate.IsChecked = (mode == 2);
                // The custom pulsation controls are usable only while custom mode is checked.
                gridCustomPulsateCtrls.IsEnabled = rdbCustomPulsate.IsChecked == true;
            }
            else
            {
                // A failed read disables both buttons but leaves their checked state as it was.
                rdbAutoPulsate.IsEnabled = false;
                rdbCustomPulsate.IsEnabled = false;
            }
        }
        void UpdateLEDIntensity()
        {
            uint intensity;
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.AdvLEDIntensity, out intensity))
            {
                sldrIntensity.IsEnabled = true;
                lblIntensity.IsEnabled = true;
                sldrIntensity.Value = intensity;
            }
            else
            {
                sldrIntensity.IsEnabled = false;
                lblIntensity.IsEnabled = false;
            }
        }
        void UpdateLEDPulsation()
        {
            uint pulsation;
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.AdvLEDPulsation, out pulsation))
            {
                sldrPulsation.IsEnabled = true;
                lblPulsation.IsEnabled = true;
                sldrPulsation.Value = pulsation;
            }
            else
            {
                sldrPulsation.IsEnabled = false;
                lblPulsation.IsEnabled = false;
            }
        }

        void rbtnLEDMode_Clicked(object sender, RoutedEventArgs e)
        {
            // Done before the bUpdateUI check, so the custom controls track the buttons even
            // during the page's own refreshes.
            gridCustomPulsateCtrls.IsEnabled = rdbCustomPulsate.IsChecked == true;
            if (bUpdateUI)
                return;

            // Any state except auto checked is written as custom (2).
            uint mode = (rdbAutoPulsate.IsChecked == true) ? (uint)1 : (uint)2;
            MeltazoCtrl.SetParamInt(MeltazoControlID.AdvLEDMode, mode);
        }
        void sldrIntensity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;
            // The cast to uint drops any fractional part of the slider value.
            MeltazoCtrl.SetParamInt(MeltazoControlID.AdvLEDIntensity, (uint)sldrIntensity.Value);
        }
        void sldrPulsation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;
            MeltazoCtrl.SetParamInt(MeltazoControlID.AdvLEDPulsation, (uint)sldrPulsation.Value);
        }

        void txtBlock_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Swaps the label's foreground between the normal and disabled font brushes whenever
            // its enabled state changes, which is how the Update methods grey out labels.
            if ((sender as TextBlock).IsEnabled)
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontDisableBrush");
            }
        }
    }
}
