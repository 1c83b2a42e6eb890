/*
 * Lists the supported audio devices in a combo box, switches the audio adapter when the user picks
 * one, and shows a Windows master volume dial with a mute box. Setup runs once per load: either
 * the first Loaded event or ResetPage(true) calls InitializePage. That hides the demo and volume
 * controls, rebuilds the device list and reads the master volume. The shared bUpdateUI flag is
 * raised while code sets control values, so the selection, slider and mute handlers skip their
 * writes. The public strHWID picks the logo and demo visibility shown for the current device.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Meltazo
{
    public partial class ProductMenuPage : MeltazoPage
    {
        //------------------------------------------------------------
        //
        // Private Class Variables
        //
        //------------------------------------------------------------

        private CTAudioLibrary AudioLibrary;
        private MeltazoControl MalCtrl;


        //------------------------------------------------------------
        //
        // Private Instance Variables
        //
        //------------------------------------------------------------

        private bool bUpdateUI    = false;
        /// <summary>
        /// Stays true until the page has been initialized, and ProductPg_Loaded initializes only
        /// while it is true; ResetPage(false) sets it back so that the next Loaded event rebuilds
        /// the page.
        /// </summary>
        private bool bFirstLaunch = true;
        /// <summary>
        /// Becomes true at the end of the first InitializeControls and is never cleared in this
        /// class.
        /// </summary>
        public bool bUIInitiated  = false;
        private MainWindow mainWin = null;

        /// <summary>
        /// Passed to ProductInfo when the current device is found in the list, to choose the logo
        /// and whether the demo button shows.
        /// </summary>
        public string strHWID;

        //------------------------------------------------------------
        //
        // Constructors
        //
        //------------------------------------------------------------

        /////////////////////////////////////
        // PURPOSE: Initialize class
        // INPUT  : AudioLib - Audio library
        // RETURN : None
        /////////////////////////////////////
        public ProductMenuPage(CTAudioLibrary AudioLib, MeltazoControl ACtrl, MainWindow AMainWin)
        {
            InitializeComponent();
            AudioLibrary = AudioLib;
            MalCtrl = ACtrl;
            mainWin = AMainWin;
        }

        /// <summary>
        /// True initializes now and clears bFirstLaunch, so the following Loaded event does not
        /// repeat the work; false defers initialization to the next Loaded event.
        /// </summary>
        public override void ResetPage(bool AUpdateNow)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
                bFirstLaunch = true;
        }

        /// <summary>
        /// Rebuilds only the device list; the volume controls and their visibility are left as they
        /// are.
        /// </summary>
        public override void ResetDeviceInfo()
        {
            InitializeDeviceList();
        }

        //------------------------------------------------------------
        //
        // Private Instance Methods
        //
        //------------------------------------------------------------

        
        /////////////////////////////////////
        // PURPOSE: Initialize module elements to default or current values
        // INPUT  : None
        // RETURN : None
        ////////////////////////////////////
        private void InitializePage()
        {
            InitializeControls();
            UpdateControls();
        }

        /////////////////////////////////////
        // PURPOSE: Init all control states
        // INPUT  : None
        // RETURN : None
        /////////////////////////////////////
        private void InitializeControls()
        {
            // Raised so that setting the selection and volume values below does not switch the
            // adapter or write the Windows volume back.
            bUpdateUI = true;
            // The demo controls reappear only when InitializeDeviceList matches the current
            // device, and the volume grid only when the volume read succeeds.
            btnDemo.Visibility        = System.Windows.Visibility.Hidden;
            txtDemo.Visibility        = System.Windows.Visibility.Hidden;
            gridVolume.Visibility     = System.Windows.Visibility.Hidden;

            // Populate ComboBox of ProductMenu
            InitializeDeviceList();

            // Get master volume
            UpdateBXMasterVolumeControls(true);

            bUpdateUI = false;
            bUIInitiated = true;
        }

        /////////////////////////////////////
        // PURPOSE: Update all controls to their current value
        // INPUT  : None
        // RETURN : None
        /////////////////////////////////////
        private void UpdateControls()
        {
        }

        #region Event Handlers
        private void ProductPg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
        }
        #endregion

        #region HW Devices Controls Methods
        /////////////////////////////////////
        // PURPOSE: Selection Changed
        // INPUT  : 
        // RETURN : None
        /////////////////////////////////////
        private void cmbDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections made by code during a list rebuild land here and must not call
            // CSCTSetAudioAdapter.
            if (bUpdateUI)
                return;

            if (cmbDeviceList.SelectedIndex >= 0)
            {
                // An exception from switching the adapter rebuilds the list, so that it shows the
                // device in use again.
                try
                {
                    ComboBoxItem item = (ComboBoxItem)cmbDeviceList.SelectedItem;
                    if (item != null)
                    {
                        // The adapter is chosen by the item's display text, not by the
                        // StDeviceInfo kept in Tag; the main window then re-initializes the
                        // device.
                        MeltazoLegacy.CSCTSetAudioAdapter(item.Content.ToString() , App.AppID);
                        if (mainWin != null)
                        {
                            mainWin.TryInitializeDevice(ProductInfo.SupportDualEndpoint(), false);
                        }
                    }
                }
                catch
                {
                    InitializeDeviceList();
                }
            }
        }

        /////////////////////////////////////
        // PURPOSE: Initialize Device List in the combo box
        // INPUT  : None
        // RETURN : None
        /////////////////////////////////////
        private void InitializeDeviceList()
        {
            // The flag is saved rather than cleared at the end, because InitializeControls calls
            // this with bUpdateUI already true. It must still be true when
            // UpdateBXMasterVolumeControls then sets the slider.
            Util.PrintDebug("xxxxx InitializeDeviceList()");

            txtblkErrorMessage.Visibility = System.Windows.Visibility.Hidden;
            imgDevice.Visibility = System.Windows.Visibility.Hidden;

            bool bUpdateUIOld = bUpdateUI;
            bUpdateUI = true;
            Cursor cursorOld = Mouse.OverrideCursor;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            // Clearing and refilling the items can raise SelectionChanged; the raised flag makes
            // that handler return at once.
            cmbDeviceList.Items.Clear();

            List<StDeviceInfo> DeviceList = new List<StDeviceInfo>();
            // A false return from the list query goes to the final else branch: the combo box is
            // disabled and the error message shown.
            if (MeltazoUtil.GetSupportedDeviceList(DeviceList, true))
            {
                StDeviceInfo device=MeltazoUtil.GetCurrentDevice();
                int nIndex = -1;
                for (int i = 0; i < DeviceList.Count; i++)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = DeviceList[i].DisplayName;
                    item.Tag = DeviceList[i];
                    item.Foreground = MeltazoUtil.GetStandardPresetTextColor();
                    cmbDeviceList.Items.Add(item);

                    // Matching is by DeviceID against the current device. If several entries
                    // match, the last one is selected, and each match sets the logo and demo state
                    // again.
                    if (device.DeviceID == DeviceList[i].DeviceID)
                    {
                        nIndex = i;

                        ImageSource img = ProductInfo.GetProductLogo(strHWID);
                        if (img == null)
                        {
                            imgDevice.Visibility = System.Windows.Visibility.Hidden;
                        }
                        else 
                        {
                            txtblkErrorMessage.Visibility = System.Windows.Visibility.Hidden;
                            imgDevice.Source = img;
                            imgDevice.Visibility = System.Windows.Visibility.Visible;    
                        }

                        bool bShowDemo = ProductInfo.ShowBlasterXDemo(strHWID);
                        if (bShowDemo)
                        {
                            btnDemo.Visibility = System.Windows.Visibility.Visible;
                            txtDemo.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            btnDemo.Visibility = System.Windows.Visibility.Hidden;
                            txtDemo.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }

                // When the current device is not in the list, nIndex stays -1, nothing is selected
                // and the logo stays hidden.
                if (nIndex >= 0)
                {
                    cmbDeviceList.SelectedIndex = nIndex;
                }
                else
                {
                    imgDevice.Visibility = System.Windows.Visibility.Hidden;
                }
                // A successful query that returns no devices is treated like a failure: the combo
                // box is disabled and the error message shown.
                if (cmbDeviceList.Items.Count == 0)
                {
                    cmbDeviceList.IsEnabled = false;
                    txtblkErrorMessage.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    cmbDeviceList.IsEnabled = true;
                    txtblkErrorMessage.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                cmbDeviceList.IsEnabled = false;
                imgDevice.Visibility = System.Windows.Visibility.Hidden;
                txtblkErrorMessage.Visibility = System.Windows.Visibility.Visible;
            }

            // The override that was in force before the rebuild is restored.
            Mouse.OverrideCursor = cursorOld;
            bUpdateUI = bUpdateUIOld;
        }

        /// <summary>
        /// Swaps the text brush between the two resource brushes when the TextBlock's enabled state
        /// changes.
        /// </summary>
        private void txtBlock_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as TextBlock).IsEnabled)
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontDisableBrush");
            }
        }
         
        
        #endregion


        #region Volume Control

        private void csldrVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // The label is refreshed before the flag check, so it also follows values set by code
            // such as HandleAudLibVolumeCallback.
            csldrVolume.ValueText = csldrVolume.Value.ToString();

            if (bUpdateUI)
                return;

            if (sender is CircularSliderControl)
            {
            // The integer dial value is scaled to the 0–1 range; for example, 75 becomes 0.75.
            AudioLibrary.SetWindowsPlaybackVolume(((CircularSliderControl)sender).Value / 100.0);
        }
        }

        private void ckboxMute_Click(object sender, RoutedEventArgs e)
        {
            if (bUpdateUI)
                return;

            if (sender is System.Windows.Controls.Primitives.ToggleButton)
            {
            // Comparing with true maps an unset (null) IsChecked to unmuted.
            AudioLibrary.SetWindowsPlaybackMute(((System.Windows.Controls.Primitives.ToggleButton)sender).IsChecked == true);
        }
        }

        /// <summary>
        /// True reads the current Windows volume into the controls. False collapses the grid,
        /// except in internal test mode where its visibility is left unchanged.
        /// </summary>
        public void UpdateBXMasterVolumeControls(bool AEnable)
        {
            if (AEnable)
            {
                double dVol = AudioLibrary.GetWindowsPlaybackVolume();
                // -1.0 is the value GetWindowsPlaybackVolume returns when the read fails.
                if (dVol == -1.0)
                {
                    // fail to get windows volume, hide the Windows volume control for now
                    gridVolume.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    // The 0–1 volume is rounded to the nearest whole percent; for example, 0.456
                    // gives 45.6 + 0.5 = 46.1, which truncates to 46.
                    gridVolume.Visibility = System.Windows.Visibility.Visible;
                    // set the value to volume control
                    csldrVolume.Value = (int)(dVol * 100.0 + 0.5);

                    // set the value to mute control
                    ckboxMute.IsChecked = AudioLibrary.GetWindowsPlaybackMute();
                }
            }
            else
            {
                // Collapsed, unlike the Hidden used on failure, so the grid takes no layout space.
                if ( ! MeltazoUtil.IsInternalTest() )
                    gridVolume.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Pushes a volume change reported by the audio library into the controls. The flag stops
        /// the slider and mute handlers from writing the same values back; rounding works as in
        /// UpdateBXMasterVolumeControls.
        /// </summary>
        public void HandleAudLibVolumeCallback(double AVolume, bool AMute)
        {
            bUpdateUI = true;
            // set the value to volume control
            csldrVolume.Value = (int)(AVolume * 100.0 + 0.5);
            // set the value to Mute
            ckboxMute.IsChecked = AMute;
            // Cleared to false rather than restored to its earlier value, so a callback that
            // arrives during another update ends that suppression early.
            bUpdateUI = false;
        }

        #endregion

        private void btnPlayDemo_Click(object sender, RoutedEventArgs e) 
        {
            // Opens the demo application dialog; the button is visible only when ShowBlasterXDemo
            // allows it for strHWID.
            MeltazoUtil.RunDemoAppDialog();
        }
    }

}
