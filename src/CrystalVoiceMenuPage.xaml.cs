/*
 * A WPF page showing three microphone toggles: noise reduction, echo cancellation and voice focus,
 * each inside its own grid. The first Loaded event, or ResetPage(true), passes each grid with its
 * control ID to MeltazoUtil.ValidateControl and then copies current values into the toggles.
 * UpdateFeature refreshes only the feature that changed, and only once the page has been
 * initialized. A click writes the new value through the MeltazoControl and then sends an analytics
 * event.
 */
using System;
using System.Windows;
using System.Windows.Controls;



namespace Meltazo
{
    /// <summary>
    /// Interaction logic for CrystalVoiceMenuPage.xaml
    /// </summary>
    public partial class CrystalVoiceMenuPage : MeltazoPage
    {
        private MeltazoControl MalCtrl;
		private CTAudioLibrary AudioLibrary;

        private bool bUpdateUI = false;
        /// <summary>
        /// True until the controls have been initialized. Loaded and UpdateFeature both check it,
        /// and ResetPage(false) sets it back so the next Loaded event initializes the controls
        /// again.
        /// </summary>
        private bool bFirstLaunch = true;

        public CrystalVoiceMenuPage(MeltazoControl ACtrl, CTAudioLibrary AudioLib)
        {
            InitializeComponent();

            MalCtrl = ACtrl;
			AudioLibrary = AudioLib;
        }

        // When page is loaded, updated the page for every opening of the page
        // When page is unloaded, do nothing
        private void CrystalVoiceMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            // The First time, when the page isn't ready, it is not possible to initialize some controls
            if (bFirstLaunch)
            {
                // Cleared before initializing, so later Loaded events on the same page skip the
                // work.
                bFirstLaunch = false;
                InitializePage();
            }
        }

        private void CrystalVoiceMenuPg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Do nothing
        }

        public override void UnloadPage()
        {
            StopActivities();
        }

        public override void StopActivities()
        {

        }

        public override void ResetPage(bool AUpdateNow)
        {
            // True initializes the controls now. False defers the work to the next Loaded event by
            // raising bFirstLaunch.
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
            {
                bFirstLaunch = true;
            }
        }

        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            // Changes from any group other than microphone/line-in or device feature do not affect
            // this page.
            if (AGroupID != MeltazoGroupID.MicrophoneLineIn && AGroupID != MeltazoGroupID.DeviceFeature)
            {
                return;
            }

            // Before the first initialization, the next Loaded event reads every value anyway, so
            // the change is only logged.
            if (bFirstLaunch)
            {
                // No need
                Util.PrintDebug("MicLineInPage: Do not need to update");
            }
            else
            {
                bUpdateUI = true;

                switch (AID)
                {
                    // A source change re-validates and re-reads all three features. The noise
                    // reduction toggle is unchecked first, so if UpdateNoiseReduct then skips a
                    // disabled grid, the toggle does not keep the previous source's checked state.
                    case MeltazoControlID.MicVIPSourceSelect:
                        btnMicNoiseReduct.IsChecked = false;
                        InitializeNoiseReduct();
                        UpdateNoiseReduct();
                        InitializeAEC();
                        UpdateAEC();
                        InitializeVoiceFcs();
                        UpdateVoiceFcs();
                        break;
                    case MeltazoControlID.MicNoiseEnable:
                        UpdateNoiseReduct();
                        break;
                    case MeltazoControlID.MicVoiceFcsEnable:
                        UpdateVoiceFcs();
                        break;
                    case MeltazoControlID.MicEchoEnable:
                        UpdateAEC();
                        break;
                    // A level change needs no update on this page.
                    case MeltazoControlID.MicNoiseLevel:
                        break;
                }

                bUpdateUI = false;
            }

        }

        private void InitializePage()
        {
            InitializeControls();
            // Order matters: the update steps skip any grid whose IsEnabled is false, so the grids
            // go through ValidateControl first.
            UpdateControls();
        }

        private void InitializeControls()
        {
            bUpdateUI = true;

            InitializeNoiseReduct();
            InitializeAEC();
            InitializeVoiceFcs();

            bUpdateUI = false;
        }

        private void UpdateControls()
        {
            bUpdateUI = true;

            UpdateNoiseReduct();
            UpdateAEC();
            UpdateVoiceFcs();

            bUpdateUI = false;
        }

        // Noise Reduction
        private void InitializeNoiseReduct()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.MicNoiseEnable, gridMicNoiseReduct);
        }

        private void UpdateNoiseReduct()
        {
            // While the grid is disabled, the toggle keeps whatever state it already had.
            if (gridMicNoiseReduct.IsEnabled)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.MicNoiseEnable, btnMicNoiseReduct);
            }
        }

        private void btnMicNoiseReduct_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true turns an indeterminate (null)
            // state into false.
            bool bNoiseEnable = btnMicNoiseReduct.IsChecked == true;

            // The setting is applied first. The analytics call below is wrapped so that an
            // exception from it never undoes the setting or escapes the click handler.
            MalCtrl.SetParamBool(MeltazoControlID.MicNoiseEnable, bNoiseEnable);
            try
            {
                // The label is chosen from the new state, so one category/action pair records both
                // enabling and disabling.
                CTGA.SendEvent(CTGA.strGACatStateSelection, CTGA.strGAActNR, bNoiseEnable ? CTGA.strGALbEnabled : CTGA.strGALbDisabled, 0L);
            }
            catch (Exception)
            {
            }
        }


        // AEC
        private void InitializeAEC()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.MicEchoEnable, gridMicAEC);
        }

        private void UpdateAEC()
        {
            if (gridMicAEC.IsEnabled)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.MicEchoEnable, btnMicAEC);
            }
        }

        private void btnMicAEC_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as noise reduction: null counts as off, the value is set, and then the
            // event is sent.
            bool bAECEnable = btnMicAEC.IsChecked == true;

            MalCtrl.SetParamBool(MeltazoControlID.MicEchoEnable, bAECEnable);
            try
            {
                CTGA.SendEvent(CTGA.strGACatStateSelection, CTGA.strGAActAEC, bAECEnable ? CTGA.strGALbEnabled : CTGA.strGALbDisabled, 0L);
            }
            catch (Exception)
            {
            }
        }

        // Voice Focus
        private void InitializeVoiceFcs()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.MicVoiceFcsEnable, gridMicVoiceFcs);
        }

        private void UpdateVoiceFcs()
        {
            if (gridMicVoiceFcs.IsEnabled)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.MicVoiceFcsEnable, btnMicVoiceFcs);
            }
        }

        private void btnMicVoiceFcs_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern again, for voice focus: the value is set on the control before its
            // analytics event is sent.
            bool bVoiceFcsEnable = btnMicVoiceFcs.IsChecked == true;

            MalCtrl.SetParamBool(MeltazoControlID.MicVoiceFcsEnable, bVoiceFcsEnable);
            try
            {
                CTGA.SendEvent(CTGA.strGACatStateSelection, CTGA.strGAActFocus, bVoiceFcsEnable ? CTGA.strGALbEnabled : CTGA.strGALbDisabled, 0L);
            }
            catch (Exception)
            {
            }
        }

    }
}
