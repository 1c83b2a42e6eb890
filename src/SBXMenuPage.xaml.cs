/*
 * Runs an audio-effect settings page. It reads the effect parameters from a MeltazoControl into
 * sliders, checkboxes and radio buttons, and writes the user's changes back: master switch,
 * surround, crystalizer, bass with its frequency, dialog plus, and smart volume with its mode. A
 * refresh from the device runs Initialize* methods (visibility and slider ranges) and then Update*
 * methods (values and enabled states) with bUpdateUI raised, so the ValueChanged handlers do not
 * send those values back. A lazily created THXEffectWindow mirrors each effect's level and enable
 * state and pops up over the demo area while a matching control is hovered or focused. One shared
 * media player window, held in winCTMPlayer, plays either the demo video placed over gridTHXDemo
 * or hidden preview audio, and its callback keeps the play and stop buttons in step.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SBXMenuPage.xaml
    /// </summary>
    public partial class SBXMenuPage : MeltazoPage
    {
        /// <summary>
        /// Bare file names only; SBXMenuPg_Initialized resolves THXDemo against the application
        /// base directory and the three previews against its WmaFile subfolder.
        /// </summary>
        private const string THXDemo = "Demo.wmv";
        private const string GameDemo = "PreviewGame_FPS.wma";
        private const string MovieDemo = "PreviewMovie.wma";
        private const string MusicDemo = "PreviewMusic.wma";

        private MeltazoControl MalCtrl;

        /// <summary>
        /// Shared by PlayVideo and PlayAudio. Null means no player window is held and no callback
        /// is registered from this page. Each stop path sets it back to null, so the next play
        /// fetches the window again and re-registers.
        /// </summary>
        private CTMediaPlayerWindow winCTMPlayer = null;
        /// <summary>
        /// Backing field for the EffectWindow property; create it only through that property so
        /// owner, taskbar flag and size are set.
        /// </summary>
        private THXEffectWindow winTHXEffect = null;

        /// <summary>
        /// Starts as SBXMasterOnOff, but the constructor replaces it with the ID that matches the
        /// hardware. InitializeMasterOnOff, UpdateMasterOnOff and btnTHXPower_Click all use this
        /// field, so they address the same parameter.
        /// </summary>
        private MeltazoControlID masterOnOffContrlID = MeltazoControlID.SBXMasterOnOff;

        /// <summary>
        /// Set when the audio device is removed; the next PlayVideo or PlayAudio then opens its
        /// file again before Play and clears the flag.
        /// </summary>
        private bool bForceReopenUrl = false;

        /// <summary>
        /// While true, the slider ValueChanged handlers update text and the effect window but skip
        /// MalCtrl.Set*, so values just read from the device are not echoed back.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// True means InitializePage is still pending and runs on the next Loaded event.
        /// ResetPage(false) sets it again; ResetPage(true) and the first Loaded clear it.
        /// </summary>
        private bool bFirstLaunch = true;

        /// <summary>
        /// Maximum reported for THXBassValue. A value of 1 selects the fraction scale (device 0..1,
        /// slider in hundredths); any other value makes slider and device share one scale.
        /// </summary>
        private double flBassMax = 1;

        // Demo audio file path
        private string THXDemoFilename;
        /// <summary>
        /// Full paths built once in SBXMenuPg_Initialized and passed to PlayAudio by the preview
        /// checkbox handlers.
        /// </summary>
        private string GameDemoFileName;
        private string MovieDemoFileName;
        private string MusicDemoFileName;

        /// <summary>
        /// May be null; SetProfileForAudioDemo checks for that before use.
        /// </summary>
        private MeltazoAppSavedProfile MalAppProfileMgr = null;

        /// <summary>
        /// Held in a field so that Register and UnRegister on the player receive the same delegate
        /// instance.
        /// </summary>
        private MalCTMediaPlayerEventDelegate CTMediaPlayerCallback = null;
        private bool Playing = false;

        /// <summary>
        /// Takes the profile manager, the device control and the audio library; only the library's
        /// HardwareID is used, to pick the master switch ID.
        /// </summary>
        public SBXMenuPage(MeltazoAppSavedProfile AAppProfileMgr, MeltazoControl ACtrl, CTAudioLibrary AudioLib)
        {
            InitializeComponent();
            MalCtrl = ACtrl;
            MalAppProfileMgr = AAppProfileMgr;

            // Products expose the master switch under different IDs, so the ID is looked up from
            // the hardware before any page method reads or writes it.
            masterOnOffContrlID = ProductInfo.GetMasterOnOffControlID(AudioLib.HardwareID);
            Util.PrintDebug("masterOnOffContrlID = " + masterOnOffContrlID.ToString());


            //Setup callback
            CTMediaPlayerCallback = new MalCTMediaPlayerEventDelegate(OnCTMediaPlayerCallback);

            //Setup a default value
            double fval = 0;
            // The first EffectWindow access creates the effect window. This runs after
            // InitializeComponent, so gridTHXDemo already exists for the window's size. All five
            // effect levels start at 0 until the first Update* pass reads real values.
            EffectWindow.SetSurroundLevel(fval);
            EffectWindow.SetCrystalizerLevel(fval);
            EffectWindow.SetXbassLevel(fval);
            EffectWindow.SetSmartVolumeLevel(fval);
            EffectWindow.SetDialogPlusLevel(fval);

            //Controller-related Initiation
            if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) || (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                // HunterUSB and BlasterX use the V2 layout, so the MB5 grid is hidden and the V2
                // grid is shown.
                gridSBXMenuMainMB5.Visibility = System.Windows.Visibility.Hidden;
                gridSBXMenuMainV2.Visibility = System.Windows.Visibility.Visible;

                // UI Format alignment
                btnTHXPower = btnTHXPowerV2;
                // After these assignments the shared field names point at the V2 controls. Every
                // Update*, ValueChanged and ShowTHXEffect sender test then works on the visible
                // layout without separate code paths.
                csldrSurround = csldrSurroundV2;
                ckboxTHXSurround = ckboxTHXSurroundV2;
                txtTHXSurround = txtTHXSurroundV2;
                csldrCrystallizer = csldrCrystallizerV2;
                ckboxTHXCrystallizer = ckboxTHXCrystallizerV2;
                txtTHXCrystallizer = txtTHXCrystallizerV2;
                csldrBass = csldrBassV2;
                ckboxTHXBass = ckboxTHXBassV2;
                txtTHXBass = txtTHXBassV2;
                csldrSmartVolume = csldrSmartVolumeV2;
                ckboxTHXSmartVolume = ckboxTHXSmartVolumeV2;
                txtTHXSmartVolume = txtTHXSmartVolumeV2;
                rbtnTHXSVNormal = rbtnTHXSVNormalV2;
                rbtnTHXSVLoud = rbtnTHXSVLoudV2;
                rbtnTHXSVNight = rbtnTHXSVNightV2;
                csldrDialogPlus = csldrDialogPlusV2;
                ckboxTHXDialogPlus = ckboxTHXDialogPlusV2;
                txtTHXDialogPlus = txtTHXDialogPlusV2;
            }
            else
            {
                // All other products keep the MB5 layout, and the fields keep the controls bound
                // from XAML.
                gridSBXMenuMainMB5.Visibility = System.Windows.Visibility.Visible;
                gridSBXMenuMainV2.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// With AUpdateNow true it stops any demo playback and rebuilds the page at once, also
        /// marking first launch as done so Loaded won't rebuild it again. With false, the rebuild
        /// waits for the next Loaded event.
        /// </summary>
        public override void ResetPage(bool AUpdateNow)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                // Playback is stopped first because InitializePage re-reads every setting while
                // the player would otherwise keep running over the demo area.
                if (VideoIsPlaying())
                    PlayVideo(false);
                InitializePage();
            }
            else
                bFirstLaunch = true;
        }

        /// <summary>
        /// Refreshes only the controls tied to one changed parameter. Groups other than
        /// THXTruStudioPro and EffectsProfile are ignored. AUpdateNow is not read here.
        /// </summary>
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if ((AGroupID != MeltazoGroupID.THXTruStudioPro) && (AGroupID != MeltazoGroupID.EffectsProfile))
                return;

            // Raised for the whole switch so slider changes made by the Update* calls are not
            // written back to MalCtrl.
            bUpdateUI = true;

            switch (AID)
            {
                // Master On/Off
                case MeltazoControlID.THXMasterOnOff:
                case MeltazoControlID.SBXMasterOnOff:
                    // Validation runs before the toggle update so the master grid's visibility is
                    // current when its value is read.
                    InitializeMasterOnOff();
                    UpdateMasterOnOff();
                    break;
                case MeltazoControlID.THXSurroundEnable:
                case MeltazoControlID.THXSimpleSurroundEnable:
                case MeltazoControlID.THXSurroundActiveType:
                    // Enable changes only refresh checkbox, slider enablement and colours. The
                    // grid's visibility from the last InitializeSurround is kept.
                    UpdateSurroundEnable();
                    break;
                case MeltazoControlID.THXSurroundValue:
                case MeltazoControlID.THXSimpleSurroundValue:
                    // Passes the changed ID through. UpdateSurroundValue's switch has a case only
                    // for THXSurroundValue, so for THXSimpleSurroundValue it changes nothing.
                    UpdateSurroundValue(AID);
                    break;
                case MeltazoControlID.THXCrystalEnable:
                case MeltazoControlID.THXCrystalValue:
                    // Each remaining effect re-runs its Initialize method first. That re-validates
                    // the grid and reloads the slider range, and for bass re-reads flBassMax. Then
                    // the Update method fills in values.
                    InitializeCrystalizer();
                    UpdateCrystalizer();
                    break;
                case MeltazoControlID.THXBassEnable:
                case MeltazoControlID.THXBassValue:
                case MeltazoControlID.THXBassFreqValue:
                    InitializeBass();
                    UpdateBass();
                    break;
                case MeltazoControlID.THXDlgPlusEnable:
                case MeltazoControlID.THXDlgPlusValue:
                    InitializeDialogPlus();
                    UpdateDialogPlus();
                    break;
                case MeltazoControlID.THXSmrtVolEnable:
                case MeltazoControlID.THXSmrtVolValue:
                case MeltazoControlID.THXSmrtVolMode:
                    InitializeSmartVolume();
                    UpdateSmartVolume();
                    break;
            }

            // Cleared after the switch; every case returns normally, so the flag does not stay
            // raised.
            bUpdateUI = false;
        }

        #region Page Event

        private void SBXMenuPg_Initialized(object sender, EventArgs e)
        {
            // Paths are built from AppDomain.CurrentDomain.BaseDirectory, so the demo files must
            // sit beside the executable, with the previews in its WmaFile subfolder.
            THXDemoFilename = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, THXDemo);
            string ctpfolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WmaFile");
            GameDemoFileName = Path.Combine(ctpfolder, GameDemo);
            MovieDemoFileName = Path.Combine(ctpfolder, MovieDemo);
            MusicDemoFileName = Path.Combine(ctpfolder, MusicDemo);
        }

        private void SBXMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded after construction, or after ResetPage(false), builds the
            // page. Later navigations back to the page keep the current control state.
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }

            // Stop buttons start disabled on every load; the PlaybackStarted callback is what
            // enables them.
            btnTHXStop.IsEnabled = false;
            btnDemoStop.IsEnabled = false;
        }

        private void SBXMenuPg_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page stops the demo video so it does not keep playing over another page.
            if (VideoIsPlaying())
                PlayVideo(false);
        }

        #endregion Page Event

        #region Page Function

        /// <summary>
        /// Initialize must come before Update: each Update method tests the grid visibility that
        /// ValidateControl sets in the Initialize pass. The effect preview grid starts hidden.
        /// </summary>
        private void InitializePage()
        {
            InitializeControls();
            UpdateControls();
            gridTHXEffect.Visibility = Visibility.Hidden;
        }

        private void InitializeControls()
        {
            // Guarded because InitializeSlider may change slider values, and any ValueChanged
            // raised then must not be written back to the device.
            bUpdateUI = true;
            InitializeMasterOnOff();
            InitializeSurround();
            InitializeCrystalizer();
            InitializeBass();
            InitializeDialogPlus();
            InitializeSmartVolume();
            bUpdateUI = false;
        }

        private void UpdateControls()
        {
            bUpdateUI = true;
            UpdateMasterOnOff();
            UpdateSurround();
            UpdateCrystalizer();
            UpdateBass();
            UpdateDialogPlus();
            UpdateSmartVolume();
            bUpdateUI = false;
        }

        private void InitializeMasterOnOff()
        {
            // ValidateControl sets gridTHXMaster's visibility from the control ID; the Update
            // methods later read visibility like this to decide whether to touch a group.
            MeltazoUtil.ValidateControl(masterOnOffContrlID, gridTHXMaster);
        }

        private void InitializeSurround()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXSurroundEnable, gridTHXSurround);
            // When the full surround enable leaves the grid non-visible, the simple surround
            // enable is tried on the same grid, so either ID can make the group appear.
            if (gridTHXSurround.Visibility != System.Windows.Visibility.Visible)
                MeltazoUtil.ValidateControl(MeltazoControlID.THXSimpleSurroundEnable, gridTHXSurround);
            if (gridTHXSurround.Visibility == System.Windows.Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXSurroundValue, csldrSurround);
                // The effect window is told the slider's Minimum and Maximum so it can scale raw
                // slider values for this effect.
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectSurround, csldrSurround.Minimum, csldrSurround.Maximum);
            }
        }

        private void InitializeCrystalizer()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXCrystalEnable, gridTHXCrystalizer);
            if (gridTHXCrystalizer.Visibility == System.Windows.Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXCrystalValue, csldrCrystallizer);
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectCrystalizer, csldrCrystallizer.Minimum, csldrCrystallizer.Maximum);
            }
        }

        private void InitializeBass()
        {
            double p_dValue, p_dMin, p_dMax, p_dStepSize;
            uint p_uiParamType;

            MeltazoUtil.ValidateControl(MeltazoControlID.THXBassEnable, gridTHXBass);
            if (gridTHXBass.Visibility == System.Windows.Visibility.Visible)
            {
                // Only the maximum is kept. The value, minimum, step size and type from this query
                // are discarded.
                if (MalCtrl.GetParamInfoRange(MeltazoControlID.THXBassValue, out p_dValue, out p_dMin, out p_dMax, out p_dStepSize, out p_uiParamType))
                {
                    // p_dMax decides the bass scale. If the query fails, flBassMax keeps its
                    // last value, which starts at 1.
                    flBassMax = p_dMax;
                }

                // The level slider is set up before its range is handed to the effect window, so
                // the normalizer receives the slider's final Minimum and Maximum.
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXBassValue, csldrBass);
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectBass, csldrBass.Minimum, csldrBass.Maximum);
                // The frequency slider has no normalizer because the effect window never receives
                // frequency values.
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXBassFreqValue, sldrTHXBassFreq);
            }
        }

        private void InitializeDialogPlus()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXDlgPlusEnable, gridTHXDialogPlus);
            if (gridTHXDialogPlus.Visibility == System.Windows.Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXDlgPlusValue, csldrDialogPlus);
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectDialogPlus, csldrDialogPlus.Minimum, csldrDialogPlus.Maximum);
            }
        }

        private void InitializeSmartVolume()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.THXSmrtVolEnable, gridTHXSmartVolume);
            if (gridTHXSmartVolume.Visibility == System.Windows.Visibility.Visible)
            {
                MeltazoUtil.ValidateControl(MeltazoControlID.THXSmrtVolMode, gridTHXSVMode);
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXSmrtVolValue, csldrSmartVolume);
                EffectWindow.InitializeNormalizer(THXEffectControl.THXEffectMode.THXEffectSmartVolume, csldrSmartVolume.Minimum, csldrSmartVolume.Maximum);
            }
        }

        private void UpdateMasterOnOff()
        {
            // The toggle's checked state follows the master switch value read through
            // masterOnOffContrlID.
            MeltazoUtil.UpdateToggleButtonValue(masterOnOffContrlID, btnTHXPower);
        }

        private void UpdateSurround()
        {
            // Always refreshes through THXSurroundValue, whichever surround variant made the grid
            // visible.
            UpdateSurroundEnable();
            UpdateSurroundValue(MeltazoControlID.THXSurroundValue);
        }

        private void UpdateSurroundEnable()
        {
            if (this.gridTHXSurround.Visibility == System.Windows.Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXSurroundEnable, ckboxTHXSurround);
                // Slider, value text, label and background image all follow the checkbox. The
                // label copies the slider text's brush, so both switch between the enabled and
                // disabled brushes together.
                csldrSurround.IsEnabled = ckboxTHXSurround.IsChecked == true;
                csldrSurround.tblkValue.Foreground = ckboxTHXSurround.IsChecked == true ? MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                txtTHXSurround.Foreground = csldrSurround.tblkValue.Foreground;
                imgSurroundBkg.IsEnabled = ckboxTHXSurround.IsChecked == true;
            }
        }

        private void UpdateSurroundValue(MeltazoControlID AID)
        {
            double valueSurround;
            int csldrvalue;
            switch (AID)
            {
                case MeltazoControlID.THXSurroundValue:
                    {
                        if (MalCtrl.GetParamDouble(MeltazoControlID.THXSurroundValue, out valueSurround))
                        {
                            // The device stores a fraction and the slider shows hundredths: 0.35
                            // becomes 35, and the same 35 goes to the effect window.
                            csldrvalue = (int)Math.Round(valueSurround * 100);
                            // If the read fails, the slider shows 0 and the effect window keeps
                            // its previous surround level.
                            this.csldrSurround.Value = csldrvalue;
                            EffectWindow.SetSurroundLevel(csldrvalue);
                        }
                        else
                            this.csldrSurround.Value = 0;
                    }
                    break;
            }
        }

        private void UpdateCrystalizer()
        {
            // Nothing is refreshed when validation hid the group, so a hidden crystalizer keeps
            // whatever the controls last held.
            if (this.gridTHXCrystalizer.Visibility == System.Windows.Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXCrystalEnable, ckboxTHXCrystallizer);
                csldrCrystallizer.IsEnabled = ckboxTHXCrystallizer.IsChecked == true;
                csldrCrystallizer.tblkValue.Foreground = ckboxTHXCrystallizer.IsChecked == true ? MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                txtTHXCrystallizer.Foreground = csldrCrystallizer.tblkValue.Foreground;
                imgCrystalizerBkg.IsEnabled = ckboxTHXCrystallizer.IsChecked == true;

                double dcrystalizer;
                int csldrvalue;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXCrystalValue, out dcrystalizer))
                {
                    // Same hundredths scale as surround: 0.5 becomes 50.
                    csldrvalue = (int)Math.Round(dcrystalizer * 100);
                    this.csldrCrystallizer.Value = csldrvalue;
                    EffectWindow.SetCrystalizerLevel(csldrvalue);
                }
                else
                    this.csldrCrystallizer.Value = 0;
            }
        }

        private void UpdateBass()
        {

            // Follows the same visibility, enablement and colour pattern as surround, plus the
            // frequency slider and its label.
            if (this.gridTHXBass.Visibility == System.Windows.Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXBassEnable, ckboxTHXBass);
                csldrBass.IsEnabled = ckboxTHXBass.IsChecked == true;
                csldrBass.tblkValue.Foreground = ckboxTHXBass.IsChecked == true ? MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                txtTHXBass.Foreground = csldrBass.tblkValue.Foreground;
                imgBassBkg.IsEnabled = ckboxTHXBass.IsChecked == true;

                double dBass;
                int csldrvalue;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXBassValue, out dBass))
                {
                    // With flBassMax 1 a device value of 0.6 becomes 60 on the slider and the
                    // effect window. Otherwise the device value is used directly: 12.7 shows as 12
                    // on the slider, since the cast truncates, while the effect window gets 12.7.
                    if (flBassMax == 1)
                    {
                        csldrvalue = (int)Math.Round(dBass * 100);
                        this.csldrBass.Value = csldrvalue;
                        EffectWindow.SetXbassLevel(csldrvalue);
                    }
                    else
                    {
                        this.csldrBass.Value = (int)dBass;
                        EffectWindow.SetXbassLevel(dBass);
                    }
                }
                else
                    this.csldrBass.Value = 0;

                //Bass Frequency
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dBass))
                {
                    // The frequency slider is only written while visible. Its enabled state
                    // follows the bass checkbox; a failed read sets it to 0 and disables it.
                    if (sldrTHXBassFreq.Visibility == System.Windows.Visibility.Visible)
                    {
                        sldrTHXBassFreq.Value = dBass;
                        sldrTHXBassFreq.IsEnabled = ckboxTHXBass.IsChecked == true;
                    }
                }
                else
                {
                    if (sldrTHXBassFreq.Visibility == System.Windows.Visibility.Visible)
                    {
                        sldrTHXBassFreq.Value = 0;
                        sldrTHXBassFreq.IsEnabled = false;
                    }
                }

                //Freq Hz txtblock
                txtFreqSetting.Visibility = ckboxTHXBass.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
                // The frequency label mirrors the frequency slider's enabled state, so it greys
                // out whenever the slider does.
                txtFreqSetting.IsEnabled = sldrTHXBassFreq.IsEnabled;
            }
        }

        private void UpdateDialogPlus()
        {
            // Gated on the checkbox's visibility rather than gridTHXDialogPlus; otherwise the same
            // enable, colour and hundredths pattern as crystalizer.
            if (this.ckboxTHXDialogPlus.Visibility == System.Windows.Visibility.Visible)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXDlgPlusEnable, ckboxTHXDialogPlus);
                csldrDialogPlus.IsEnabled = ckboxTHXDialogPlus.IsChecked == true;
                csldrDialogPlus.tblkValue.Foreground = ckboxTHXDialogPlus.IsChecked == true ? MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                txtTHXDialogPlus.Foreground = csldrDialogPlus.tblkValue.Foreground;
                imgDlgPlusBkg.IsEnabled = ckboxTHXDialogPlus.IsChecked == true;

                double dDialogPlus;
                int csldrvalue;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXDlgPlusValue, out dDialogPlus))
                {
                    // 0.2 becomes 20 on the slider and in the effect window.
                    csldrvalue = (int)Math.Round(dDialogPlus * 100);
                    this.csldrDialogPlus.Value = csldrvalue;
                    EffectWindow.SetDialogPlusLevel(csldrvalue);
                }
                else
                    this.csldrDialogPlus.Value = 0;
            }
        }

        private void UpdateSmartVolume()
        {
            // Gated on the checkbox's IsEnabled rather than a grid's visibility.
            if (ckboxTHXSmartVolume.IsEnabled)
            {
                MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.THXSmrtVolEnable, ckboxTHXSmartVolume);

                double dSmartVolume;
                int csldrvalue;
                if (MalCtrl.GetParamDouble(MeltazoControlID.THXSmrtVolValue, out dSmartVolume))
                {
                    // Device fraction to slider hundredths, as for the other effects: 0.75 becomes
                    // 75.
                    csldrvalue = (int)Math.Round(dSmartVolume * 100);
                    this.csldrSmartVolume.Value = csldrvalue;
                    EffectWindow.SetSmartVolumeLevel(csldrvalue);
                }
                else
                    this.csldrSmartVolume.Value = 0;

                uint pMode;
                // The mode selects one radio button. A mode outside Loud, Night and Normal also
                // checks Normal, so one button always ends up checked after a successful read.
                if (MalCtrl.GetParamInt(MeltazoControlID.THXSmrtVolMode, out pMode))
                {
                    gridTHXSVMode.IsEnabled = true;
                    switch (pMode)
                    {
                        case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_LOUD:
                            this.rbtnTHXSVLoud.IsChecked = true;
                            break;
                        case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT:
                            this.rbtnTHXSVNight.IsChecked = true;
                            break;
                        case (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL:
                            this.rbtnTHXSVNormal.IsChecked = true;
                            break;
                        default:
                            this.rbtnTHXSVNormal.IsChecked = true;
                            break;
                    }
                    gridTHXSVMode.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
                    rbtnTHXSVNormal.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
                    rbtnTHXSVLoud.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
                    rbtnTHXSVNight.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
                    // The level slider is usable only when smart volume is on and the device mode
                    // is Normal; in Loud or Night it stays disabled, while the colours still
                    // follow only the checkbox.
                    csldrSmartVolume.IsEnabled = ckboxTHXSmartVolume.IsChecked == true && (pMode == (uint)THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL);
                    csldrSmartVolume.tblkValue.Foreground = ckboxTHXSmartVolume.IsChecked == true ? MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundBrush") : MeltazoUtil.GetResourceSolidColorBrush("TextBoxForegroundDisableBrush");
                    txtTHXSmartVolume.Foreground = csldrSmartVolume.tblkValue.Foreground;
                    imgSmrtVolBkg.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
                }
                else
                    gridTHXSVMode.IsEnabled = false;
            }
        }

        #endregion Page Function

        #region Video Control

        private void btnVideoPlayStop_Click(object sender, RoutedEventArgs e)
        {
            // Playing is passed negated, so the button starts playback when Playing is false and
            // stops it otherwise.
            PlayVideo(!Playing);
        }

        private void btnVideoPlayStop_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Playing)
            {
                imgVideoPlayStop.Visibility = Visibility.Visible;
                imgVideoPlayStop.Source = MeltazoUtil.GetResourceImageBrush("ImageBtnVideoPlay");
                imgVideoPlayStop.Width = 200;
                imgVideoPlayStop.Height = 100;
            }
            else
            {
                imgVideoPlayStop.Visibility = Visibility.Visible;
                imgVideoPlayStop.Source = MeltazoUtil.GetResourceImageBrush("ImageBtnVideoPlay");
                imgVideoPlayStop.Width = 200;
                imgVideoPlayStop.Height = 100;
            }
        }

        private void btnVideoPlayStop_MouseLeave(object sender, MouseEventArgs e)
        {
            // The play and stop overlay image is shown only while the pointer is over the button.
            imgVideoPlayStop.Visibility = Visibility.Hidden;
        }

        private void btnTHXPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo(true);
        }

        private void btnTHXStop_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo(false);
        }

        private void ckboxTHXPlayStop_Checked(object sender, RoutedEventArgs e)
        {
            PlayVideo(true);
        }

        private void ckboxTHXPlayStop_UnChecked(object sender, RoutedEventArgs e)
        {
            PlayVideo(false);
        }

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Restores the idle button state: both play buttons on, both stop buttons off.
            btnTHXPlay.IsEnabled = true;
            btnTHXStop.IsEnabled = false;
            btnDemoPlay.IsEnabled = true;
            btnDemoStop.IsEnabled = false;
        }

        /// <summary>
        /// APlay true fetches the shared player if none is held, opens the demo video, places it
        /// over gridTHXDemo and plays. APlay false stops the player, unregisters the callback and
        /// releases the reference. The stop buttons are enabled later, by the PlaybackStarted
        /// callback.
        /// </summary>
        private void PlayVideo(bool APlay)
        {
            if (APlay)
            {
                // Play buttons are disabled first; VideoIsPlaying reads btnDemoPlay, so from here
                // the page counts as playing. If fetching the player throws, the method returns
                // with them still disabled.
                btnTHXPlay.IsEnabled = false;
                btnDemoPlay.IsEnabled = false;

                // Only when no player is held: fetch the shared window, register the callback,
                // open the demo file and size it. A player that is already held skips this and
                // only plays below.
                if (winCTMPlayer == null)
                {
                    try
                    {
                        winCTMPlayer = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
                        if (winCTMPlayer != null)
                        {
                            winCTMPlayer.RegisterCTMediaPlayerCallback(CTMediaPlayerCallback);

                            winCTMPlayer.OpenURL(THXDemoFilename);
                            // The file was just opened, so any pending reopen from a device
                            // removal is already satisfied.
                            bForceReopenUrl = false;

                            // Grid origin in main-window coordinates, inset by one pixel on every
                            // side: a 400 by 300 grid at (10, 20) gives a 398 by 298 player at
                            // (11, 21).
                            Point pRelativePoint = gridTHXDemo.TranslatePoint(new Point(0d, 0d), Application.Current.MainWindow);
                            winCTMPlayer.SetPlayerRelativePoint(pRelativePoint.X + 1, pRelativePoint.Y + 1);
                            winCTMPlayer.SetPlayerSize(gridTHXDemo.ActualWidth - 2, gridTHXDemo.ActualHeight - 2);
                        }
                    }
                    catch
                    {
                        return;
                    }

                }

                // Exceptions from positioning, reopening or Play are swallowed; the buttons stay
                // disabled until a callback or a stop resets them.
                try
                {
                    if (winCTMPlayer != null)
                    {
                        winCTMPlayer.UpdatePosition();
                        // Set by HandleAudioSessionDeviceRemoved; the file is reopened so playback
                        // uses the current audio device.
                        if (bForceReopenUrl)
                        {
                            winCTMPlayer.OpenURL(THXDemoFilename);
                            bForceReopenUrl = false;
                        }

                        winCTMPlayer.Play();
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Even when no reference is held, the shared window is fetched so Stop can still
                // be sent to it.
                if (winCTMPlayer == null)
                {
                    try
                    {
                        winCTMPlayer = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
                    }
                    catch
                    {
                        return;
                    }
                }

                if (winCTMPlayer != null)
                {
                    // Unregistering before the reference is dropped keeps later player events from
                    // reaching this page.
                    winCTMPlayer.Stop();
                    winCTMPlayer.UnRegisterCTMediaPlayerCallback(CTMediaPlayerCallback);
                    winCTMPlayer = null;
                }

                // The stop buttons are left as they are; the PlaybackStopped callback disables
                // them.
                btnTHXPlay.IsEnabled = true;
                btnDemoPlay.IsEnabled = true;
            }
        }

        /// <summary>
        /// Receives player events for both the demo video and the preview audio, since both
        /// register the same delegate.
        /// </summary>
        private void OnCTMediaPlayerCallback(MalCTMediaPlayerEventType eventType)
        {
            switch (eventType)
            {
                case MalCTMediaPlayerEventType.PlaybackStarted:
                    {
                        // Stop becomes available only once the player reports that playback
                        // actually started.
                        btnTHXStop.IsEnabled = true;
                        btnDemoStop.IsEnabled = true;
                        break;
                    }
                case MalCTMediaPlayerEventType.PlaybackStopped:
                    {
                        btnTHXStop.IsEnabled = false;
                        btnTHXPlay.IsEnabled = true;
                        btnDemoStop.IsEnabled = false;
                        btnDemoPlay.IsEnabled = true;
                        break;
                    }
                case MalCTMediaPlayerEventType.PlaybackPaused:
                    {
                        // A pause re-enables play but leaves stop enabled, so the user can resume
                        // or stop.
                        btnTHXPlay.IsEnabled = true;
                        btnDemoPlay.IsEnabled = true;
                        break;
                    }
                case MalCTMediaPlayerEventType.PlaybackCompleted:
                    {
                        // Completion goes through the normal stop path, which unregisters the
                        // callback and releases the player. On V2 products it also clears all
                        // three preview checkboxes, so none stays checked after the audio ends.
                        PlayVideo(false);
                        btnTHXStop.IsEnabled = false;
                        btnDemoStop.IsEnabled = false;
                        if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) || (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
                        {
                            ckboxPreviewGame.IsChecked = false;
                            ckboxPreviewMovie.IsChecked = false ;
                            ckboxPreviewMusic.IsChecked = false;
                        }
                        break;
                    }
                case MalCTMediaPlayerEventType.PlaybackProgress:
                    {
                        // Not used for now
                        break;
                    }
                case MalCTMediaPlayerEventType.AudioSessionDeviceRemoved:
                    {
                        // Playback stops and the next play reopens its file.
                        HandleAudioSessionDeviceRemoved();
                        break;
                    }
            }
        }

        private void HandleAudioSessionDeviceRemoved()
        {
            if (VideoIsPlaying())
                PlayVideo(false);
            // Set even when nothing was playing, so the next play of either kind opens its file
            // again.
            bForceReopenUrl = true;
        }

        /// <summary>
        /// btnDemoPlay's enabled state is the playing flag: PlayVideo(true) disables it, and
        /// stopping or the callbacks enable it. PlayAudio never changes it, so preview audio does
        /// not count as playing here.
        /// </summary>
        private bool VideoIsPlaying()
        {
            if (btnDemoPlay.IsEnabled == false)
                return true;
            else
                return false;
        }

        #endregion Video Control

        #region  THXEffectWindow Related Functions

        private void CheckboxGotFocus(object sender, RoutedEventArgs e)
        {
            // Showing the effect window can move keyboard focus away, so the focused element is
            // saved and given focus again afterwards.
            IInputElement originFocus = Keyboard.FocusedElement;
            ShowTHXEffect(sender, true);
            if (originFocus != null && originFocus != Keyboard.FocusedElement) 
                originFocus.Focus();
        }

        private void CheckboxLostFocus(object sender, RoutedEventArgs e)
        {
            ShowTHXEffect(sender, false);
        }

        private void CheckboxMouseEnter(object sender, MouseEventArgs e)
        {
            Control ctrl = sender as Control;
            if (ctrl != null)
            {
                // MouseEnter can be raised while the pointer lies outside the control's bounds. A
                // position such as X = -3 or beyond ActualWidth returns without showing the effect
                // window.
                Point mousePosition = Mouse.GetPosition(ctrl);
                if (mousePosition.X < 0 || mousePosition.X > ctrl.ActualWidth || mousePosition.Y < 0 || mousePosition.Y > ctrl.ActualHeight)
                    return;
            }


            // The effect window takes keyboard focus when shown, so the focus is given back after.
            IInputElement originFocus = Keyboard.FocusedElement;
            ShowTHXEffect(sender, true);
            if (originFocus != null && originFocus != Keyboard.FocusedElement) 
                originFocus.Focus();
        }

        private void CheckboxMouseLeave(object sender, MouseEventArgs e)
        {
            // The hide path restores focus too, in case hiding the window moved it.
            IInputElement originFocus = Keyboard.FocusedElement;
            ShowTHXEffect(sender, false);
            if (originFocus != null && originFocus != Keyboard.FocusedElement) 
                originFocus.Focus();
        }

        /// <summary>
        /// Created on first access and then reused. It is owned by the main window, so it stays
        /// above it and closes with it, and it has no taskbar entry. Its size comes from
        /// gridTHXDemo's Width and Height, the XAML layout values rather than the rendered size.
        /// </summary>
        private THXEffectWindow EffectWindow
        {
            get
            {
                if (winTHXEffect == null)
                {
                    winTHXEffect = new THXEffectWindow();
                    winTHXEffect.ShowInTaskbar = false;
                    winTHXEffect.Owner = Application.Current.MainWindow;
                    winTHXEffect.SetWindowSize(gridTHXDemo.Width, gridTHXDemo.Height);
                }
                return winTHXEffect;
            }
        }

        private void ShowTHXEffect(object sender, bool bShow)
        {
            THXEffectControl.THXEffectMode mode;
            // The sender picks the effect to preview: any control of an effect group, such as
            // slider, checkbox, grid, background image or label, maps to that effect. The smart
            // volume group includes its mode radios and grid. An unmatched sender falls back to
            // surround.
            if (bShow)
            {
                // get effect mode
                if (sender == csldrSurround || sender == ckboxTHXSurround || sender == gridTHXSurround || sender == imgSurroundBkg || sender == txtTHXSurround)
                    mode = THXEffectControl.THXEffectMode.THXEffectSurround;
                else if (sender == csldrCrystallizer || sender == ckboxTHXCrystallizer || sender == gridTHXCrystalizer || sender == imgCrystalizerBkg || sender == txtTHXCrystallizer)
                    mode = THXEffectControl.THXEffectMode.THXEffectCrystalizer;
                else if (sender == csldrBass || sender == ckboxTHXBass || sender == gridTHXBass || sender == imgBassBkg || sender == txtTHXBass)
                    mode = THXEffectControl.THXEffectMode.THXEffectBass;
                else if (sender == csldrDialogPlus || sender == ckboxTHXDialogPlus || sender == gridTHXDialogPlus || sender == imgDlgPlusBkg || sender == txtTHXDialogPlus)
                    mode = THXEffectControl.THXEffectMode.THXEffectDialogPlus;
                else if (sender == csldrSmartVolume || sender == ckboxTHXSmartVolume || sender == gridTHXSmartVolume || sender == imgSmrtVolBkg || sender == txtTHXSmartVolume
                    || sender == rbtnTHXSVNormal || sender == rbtnTHXSVLoud || sender == rbtnTHXSVNight || sender == gridTHXSVMode || sender == imgTHXSVModeBkgnd)
                    mode = THXEffectControl.THXEffectMode.THXEffectSmartVolume;
                else
                    mode = THXEffectControl.THXEffectMode.THXEffectSurround;

                //update position
                Point pRelativePoint = gridTHXDemo.TranslatePoint(new Point(0d, 0d), Application.Current.MainWindow);
                // The grid origin relative to the main window plus the window's Left and Top gives
                // a screen position: (20, 40) in a window at (100, 50) places the effect window at
                // (120, 90).
                pRelativePoint.X = pRelativePoint.X + Application.Current.MainWindow.Left;
                pRelativePoint.Y = pRelativePoint.Y + Application.Current.MainWindow.Top;

                //show window
                EffectWindow.SetWindowPosition(pRelativePoint.X, pRelativePoint.Y);
                // The position is set before showing, so the window appears at the demo area
                // rather than at its previous spot.
                EffectWindow.ShowWithTHXEffect(mode);

                //animation
                System.Windows.Media.Animation.Storyboard show = (System.Windows.Media.Animation.Storyboard)this.FindResource("strybdShowTHXEffect");
                // FindResource throws if the storyboard key is missing, so both storyboard
                // resources must exist in this page's resources.
                show.Begin(this);
            }
            else
            {
                //animation
                System.Windows.Media.Animation.Storyboard hide = (System.Windows.Media.Animation.Storyboard)this.FindResource("strybdHideTHXEffect");
                // The page storyboard starts before the window's own hide animation.
                hide.Begin(this);

                //hide window
                EffectWindow.HideWithAnimation();
            }
        }

        #endregion  THXEffectWindow Related Functions

        #region  CheckBox / Radio / Slider / ValueChanged Event & THXEffect

        private void btnTHXPower_Click(object sender, RoutedEventArgs e)
        {
            // Click, unlike Checked, isn't raised when IsChecked is set from code, so the Update*
            // refreshes never send these values back and no bUpdateUI guard is needed.
            MalCtrl.SetParamBool(masterOnOffContrlID, btnTHXPower.IsChecked == true);
        }

        private void ckboxTHXSurround_Click(object sender, RoutedEventArgs e)
        {
            // Writes only the full surround enable ID, even when the group was made visible
            // through THXSimpleSurroundEnable.
            MalCtrl.SetParamBool(MeltazoControlID.THXSurroundEnable, ckboxTHXSurround.IsChecked == true);
        }

        private void ckboxTHXCrystallizer_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXCrystalEnable, ckboxTHXCrystallizer.IsChecked == true);
        }

        private void ckboxTHXBass_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXBassEnable, ckboxTHXBass.IsChecked == true);
        }

        private void ckboxTHXSmartVolume_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXSmrtVolEnable, ckboxTHXSmartVolume.IsChecked == true);
        }

        private void ckboxTHXDialogPlus_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamBool(MeltazoControlID.THXDlgPlusEnable, ckboxTHXDialogPlus.IsChecked == true);
        }

        // Surround
        private void ckboxTHXSurround_Checked(object sender, RoutedEventArgs e)
        {
            // Does nothing while winTHXEffect is null, before the constructor's EffectWindow calls
            // have created it. The other Checked handlers go through EffectWindow and would create
            // the window instead.
            if (winTHXEffect != null)
            {
                csldrSurround.IsEnabled = ckboxTHXSurround.IsChecked == true;
                imgSurroundBkg.IsEnabled = ckboxTHXSurround.IsChecked == true;
                EffectWindow.SetSurroundEnable(ckboxTHXSurround.IsChecked == true);
            }
        }

        // Crystalizer

        private void ckboxTHXCrystallizer_Checked(object sender, RoutedEventArgs e)
        {
            // Local enabled states and the effect window's enable flag follow the checkbox; the
            // device is written only from the Click handler.
            csldrCrystallizer.IsEnabled = ckboxTHXCrystallizer.IsChecked == true;
            imgCrystalizerBkg.IsEnabled = ckboxTHXCrystallizer.IsChecked == true;
            EffectWindow.SetCrystalizerEnable(ckboxTHXCrystallizer.IsChecked == true);
        }

        // XBass

        private void ckboxTHXBass_Checked(object sender, RoutedEventArgs e)
        {
            // Covers only the level slider and background image; the frequency slider's enabled
            // state is set in UpdateBass.
            csldrBass.IsEnabled = ckboxTHXBass.IsChecked == true;
            imgBassBkg.IsEnabled = ckboxTHXBass.IsChecked == true;
            EffectWindow.SetXbassEnable(ckboxTHXBass.IsChecked == true);
        }

        // Smart Volume

        private void ckboxTHXSmartVolume_Checked(object sender, RoutedEventArgs e)
        {
            gridTHXSVMode.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
            // The level slider is usable only when smart volume is on and Normal is the checked
            // mode, matching the rule in UpdateSmartVolume.
            csldrSmartVolume.IsEnabled = ckboxTHXSmartVolume.IsChecked == true && rbtnTHXSVNormal.IsChecked == true;
            imgSmrtVolBkg.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
            EffectWindow.SetSmartVolumeEnable(ckboxTHXSmartVolume.IsChecked == true);
            if (MeltazoUtil.IsInternalTest())
            {
                gridTHXSVMode.IsEnabled = ckboxTHXSmartVolume.IsChecked == true;
            }
        }

        // Dialog Plus

        private void ckboxTHXDialogPlus_Checked(object sender, RoutedEventArgs e)
        {
            csldrDialogPlus.IsEnabled = ckboxTHXDialogPlus.IsChecked == true;
            imgDlgPlusBkg.IsEnabled = ckboxTHXDialogPlus.IsChecked == true;
            // Same local-only update as the other Checked handlers; the device write happens in
            // ckboxTHXDialogPlus_Click.
            EffectWindow.SetDialogPlusEnable(ckboxTHXDialogPlus.IsChecked == true);
        }

        // Smart Volume Mode

        private void rbtnTHXSVMode_Click(object sender, RoutedEventArgs e)
        {
            // Reads the device mode first. If that read fails, the click changes nothing, not even
            // the slider's enabled state.
            uint pCurrMode;
            if (MalCtrl.GetParamInt(MeltazoControlID.THXSmrtVolMode, out pCurrMode))
            {
                THX_DynamX_SVM_MODE pMode;
                // Any button other than Loud or Night counts as Normal.
                if (rbtnTHXSVLoud.IsChecked == true)
                {
                    pMode = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_LOUD;
                }
                else if (rbtnTHXSVNight.IsChecked == true)
                {
                    pMode = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NIGHT;
                }
                else
                {
                    pMode = THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL;
                }

                csldrSmartVolume.IsEnabled = (pMode == THX_DynamX_SVM_MODE.THX_DynamX_SVM_MODE_NORMAL) && ckboxTHXSmartVolume.IsChecked == true;
                // Written only when the chosen mode differs from the device's, so clicking the
                // already active mode sends nothing.
                if ((uint)pMode != pCurrMode)
                {
                    MalCtrl.SetParamInt(MeltazoControlID.THXSmrtVolMode, (uint)pMode);
                }
            }
        }

        // Slider/ValueChanged

        private double ChangedValue = 0;
        /// <summary>
        /// ChangedValue is a scratch value shared by all level sliders; each handler recomputes it
        /// before use, so no value carries over between sliders.
        /// </summary>
        private void csldrSurround_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            csldrSurround.ValueText = csldrSurround.Value.ToString();
            // Slider hundredths back to the device fraction: 35 becomes 0.35. The effect window
            // still receives the raw 35.
            ChangedValue = (double)(csldrSurround.Value) / 100;
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.THXSurroundValue, ChangedValue);
            EffectWindow.SetSurroundLevel(csldrSurround.Value);
        }

        private void csldrCrystalizer_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            csldrCrystallizer.ValueText = csldrCrystallizer.Value.ToString();
            // 50 on the slider is sent as 0.5.
            ChangedValue = (double)(csldrCrystallizer.Value) / 100;
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.THXCrystalValue, ChangedValue);
            EffectWindow.SetCrystalizerLevel(csldrCrystallizer.Value);
        }

        private void csldrBass_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // flBassMax holds the maximum from GetParamInfoRange. When it is 1 the bass
            // parameter is a 0..1 fraction and the dial shows hundredths (0.35 gives 35). Any
            // other value means the dial value is sent to the device as is.
            if (flBassMax == 1)
            {
                csldrBass.ValueText = csldrBass.Value.ToString();
                ChangedValue = (double)(csldrBass.Value) / 100;
                if (!bUpdateUI)
                    MalCtrl.SetParamDouble(MeltazoControlID.THXBassValue, ChangedValue);
                EffectWindow.SetXbassLevel(csldrBass.Value);
            }
            else
            {
                csldrBass.ValueText = csldrBass.Value.ToString();
                if (!bUpdateUI)
                {
                    // On the shared scale the slider value goes to the device unchanged.
                    MalCtrl.SetParamDouble(MeltazoControlID.THXBassValue, csldrBass.Value);
                    EffectWindow.SetXbassLevel(csldrBass.Value);
                }
                else
                    EffectWindow.SetXbassLevel(csldrBass.Value / 100);
            }
        }

        private void sldrTHXXBassFreq_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The frequency slider is already a double, so its value is sent without scaling.
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.THXBassFreqValue, this.sldrTHXBassFreq.Value);
        }

        private void csldrDialogPlus_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            csldrDialogPlus.ValueText = csldrDialogPlus.Value.ToString();
            // 20 on the slider is sent as 0.2.
            ChangedValue = (double)(csldrDialogPlus.Value) / 100;
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.THXDlgPlusValue, ChangedValue);
            EffectWindow.SetDialogPlusLevel(csldrDialogPlus.Value);
        }

        private void csldrSmartVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            csldrSmartVolume.ValueText = csldrSmartVolume.Value.ToString();
            // 75 on the slider is sent as 0.75; the effect window gets 75.
            ChangedValue = (double)(csldrSmartVolume.Value) / 100;
            if (!bUpdateUI)
                MalCtrl.SetParamDouble(MeltazoControlID.THXSmrtVolValue, ChangedValue);
            EffectWindow.SetSmartVolumeLevel(csldrSmartVolume.Value);
        }

        // Video Frame

        private void gridTHXDemo_MouseEnter(object sender, MouseEventArgs e)
        {
            // While the pointer is over the demo area, the play and stop overlay replaces the
            // logo; MouseLeave swaps them back.
            imgVideoPlayStop.Visibility = Visibility.Visible;
            imgTHXLogo.Visibility = Visibility.Hidden;
        }

        private void gridTHXDemo_MouseLeave(object sender, MouseEventArgs e)
        {
            imgVideoPlayStop.Visibility = Visibility.Hidden;
            imgTHXLogo.Visibility = Visibility.Visible;
        }

        private void gridTHXDemo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the left button over the demo area always starts playback and never stops
            // it.
            PlayVideo(true);
        }

        private void txtBlock_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The brush follows the enabled state, so any TextBlock wired to this handler greys
            // out together with its control.
            if ((sender as TextBlock).IsEnabled)
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontDisableBrush");
            }
        }

        #endregion  CheckBox / Radio / Slider / ValueChanged Event & THXEffect

        #region Preview Control
        private void SetProfileForAudioDemo(uint AMainIndex)
        {
            if (MalAppProfileMgr != null)
            {
                MalAppProfileMgr.SetProfileByCategoryID(etProfileTypeID.PROFILETYPEID_Device, AMainIndex, 0x0);
            }
        }

        private void ckboxPreviewGame_Checked(object sender, RoutedEventArgs e)
        {
            // One handler serves both states by reading the sender's IsChecked: false stops this
            // preview, true starts it.
            if ((sender as CheckBox).IsChecked == false)
                PlayAudio(false, GameDemoFileName);
            else
            {
                // The other previews are unchecked before this one plays, so at most one preview
                // checkbox stays checked.
                if (ckboxPreviewMovie.IsChecked == true)
                {
                    ckboxPreviewMovie.IsChecked = false;
                }
                if (ckboxPreviewMusic.IsChecked == true)
                {
                    ckboxPreviewMusic.IsChecked = false;
                }
                PlayAudio(true, GameDemoFileName);
            }
        }

        private void ckboxPreviewMovie_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == false)
                PlayAudio(false, MovieDemoFileName);
            else
            {
                // Same exclusive pattern as the game preview, here for the movie file.
                if (ckboxPreviewGame.IsChecked == true)
                {
                    ckboxPreviewGame.IsChecked = false;
                }
                if (ckboxPreviewMusic.IsChecked == true)
                {
                    ckboxPreviewMusic.IsChecked = false;
                }
                PlayAudio(true, MovieDemoFileName);
            }
        }

        private void ckboxPreviewMusic_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == false)
                PlayAudio(false, MusicDemoFileName);
            else
            {
                // Same exclusive pattern, here for the music file.
                if (ckboxPreviewGame.IsChecked == true)
                {
                    ckboxPreviewGame.IsChecked = false;
                }
                if (ckboxPreviewMovie.IsChecked == true)
                {
                    ckboxPreviewMovie.IsChecked = false;
                }
                PlayAudio(true, MusicDemoFileName);
            }
        }

        /// <summary>
        /// Uses the same winCTMPlayer as PlayVideo. When no player is held it fetches one,
        /// registers the callback, opens the file, sets the size to 0 by 0 and hides the window, so
        /// only sound plays. When a player is already held, the path is opened only if
        /// bForceReopenUrl is set; otherwise Play resumes whatever the player has open.
        /// </summary>
        private void PlayAudio(bool APlay, String AudioFilePath)
        {
            if (APlay)
            {
                if (winCTMPlayer == null)
                {
                    try
                    {
                        winCTMPlayer = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
                        if (winCTMPlayer != null)
                        {
                            winCTMPlayer.RegisterCTMediaPlayerCallback(CTMediaPlayerCallback);

                            if (winCTMPlayer != null)
                            {
                                winCTMPlayer.OpenNewURL(AudioFilePath);
                                bForceReopenUrl = false;

                                // The window is shrunk to 0 by 0 and hidden because preview audio
                                // has no picture to show over the page.
                                winCTMPlayer.SetPlayerSize(0, 0);
                                winCTMPlayer.Hide();
                            }
                        }
                    }
                    catch
                    {
                        return;
                    }

                }

                // Errors from reopening or Play are swallowed, and no buttons change on this path.
                try
                {
                    if (bForceReopenUrl)
                    {
                        winCTMPlayer.OpenNewURL(AudioFilePath);
                        bForceReopenUrl = false;
                    }
                    winCTMPlayer.Play();
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    // As in PlayVideo, the shared window is fetched when none is held so Stop can
                    // still reach it.
                    if (winCTMPlayer == null)
                    {
                        winCTMPlayer = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
                    }
                }
                catch
                {
                    return;
                }

                if (winCTMPlayer != null)
                {
                    winCTMPlayer.Stop();
                    // Unregisters and releases the player; the next PlayAudio or PlayVideo fetches
                    // it again and registers afresh.
                    winCTMPlayer.UnRegisterCTMediaPlayerCallback(CTMediaPlayerCallback);
                    winCTMPlayer = null;
                }
            }
        }
        #endregion
    }
}
