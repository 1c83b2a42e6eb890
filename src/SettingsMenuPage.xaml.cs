/*
 * Container page with four sub-tabs whose pages are shown in SettingsFrame. The tab buttons call
 * SelectSettingsTabPage, which gets the page from GetSettingsPage; that method creates each child
 * page on first use and caches it in SettingsPageList, indexed by SettingsMenuTabIndex. Feature
 * updates for four groups are forwarded to every child page created so far, and a SpkConfig update
 * also enables or disables the calibrator tab. The product ID decides at construction which tabs
 * are visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SettingsMenuPage.xaml
    /// </summary>
    public partial class SettingsMenuPage : MeltazoPage
    {
        /// <summary>
        /// The values double as indexes into SettingsPageList, whose length is the number of names,
        /// so a new member also needs a case in GetSettingsPage.
        /// </summary>
        enum SettingsMenuTabIndex : int
        {
            SpkHpSettings = 0,
            Calibrator,
            Mixer,
            Illumination,
        }

        /// <summary>
        /// 999 is not a defined member of this enum, so it never equals a requested tab and the
        /// first SelectSettingsTabPage call always navigates.
        /// </summary>
        private SettingsMenuTabIndex CurrentSettingsTabIndex = (SettingsMenuTabIndex)999;
        private MeltazoControl MeltazoCtrl;
        private CTSpeakers ctSpeakers;
        private MainWindow mainWin;
        private CTAudioLibrary AudioLibrary;
        /// <summary>
        /// Only read when the illumination page is first created, so it has to be set before that
        /// tab is first opened; later changes do not reach the cached page.
        /// </summary>
        public string strHWID;
        public Page[] SettingsPageList;
        Page CurrentTabPage;

        public SettingsMenuPage(MeltazoControl malCtrl, CTSpeakers ctSpeakersTemp, MainWindow mainWinTemp, CTAudioLibrary TempAudioLibrary)
        {
            InitializeComponent();
            MeltazoCtrl = malCtrl;
            ctSpeakers = ctSpeakersTemp;
            mainWin = mainWinTemp;
            AudioLibrary = TempAudioLibrary;

            btnSubTabSpkHp.Content = btnSubTabSpkHp.Content.ToString().ToUpper();
            btnSubTabCalibrator.Content = btnSubTabCalibrator.Content.ToString().ToUpper();
            btnSubTabMixer.Content = btnSubTabMixer.Content.ToString().ToUpper();
            btnSubTabIllumination.Content = btnSubTabIllumination.Content.ToString().ToUpper();

            // HunterUSB shows the mixer and illumination tabs and hides the calibrator; BlasterX
            // shows the mixer, lets ValidateControl for AdvLEDMode decide the illumination tab,
            // and hides the calibrator; other products keep the XAML defaults.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                btnSubTabMixer.Visibility = Visibility.Visible;
                btnSubTabIllumination.Visibility = Visibility.Visible;
                btnSubTabCalibrator.Visibility = Visibility.Collapsed;
            }
            else if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
            {
                btnSubTabMixer.Visibility = Visibility.Visible;
                MeltazoUtil.ValidateControl(MeltazoControlID.AdvLEDMode, btnSubTabIllumination);
                btnSubTabCalibrator.Visibility = Visibility.Collapsed;
            }

            // The array has to exist before the first SelectSettingsTabPage call, because
            // GetSettingsPage indexes into it.
            SettingsPageList = new Page[ Enum.GetNames( typeof( SettingsMenuTabIndex ) ).Length ];

            SelectSettingsTabPage(SettingsMenuTabIndex.SpkHpSettings);
            // The speaker tab is already current at this point, so a Checked event raised here
            // returns early in SelectSettingsTabPage.
            btnSubTabSpkHp.IsChecked = true;
        }

        private void SettingsMenuPg_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // If another tab is current, this switches back through btnSubTabSpkHp_Checked; if the
            // button is already checked, no Checked event fires.
            btnSubTabSpkHp.IsChecked = true;
        }

        #region Event Handler
        // When the feature is updated
        public override void UpdateFeature( MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow )
        {
            // Only these four groups are handled; updates for any other group are dropped.
            switch (AGroupID)
            {
                case MeltazoGroupID.SpeakerHeadphone:
                case MeltazoGroupID.THXTruStudioPro:
                case MeltazoGroupID.SpeakerCalibrator:
                case MeltazoGroupID.Advance:
                    {
                        if (AID == MeltazoControlID.SpkConfig)
                        {
                            uint SpkConfig;
                            MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out SpkConfig);
                            // Either of these two SpkConfig values disables the calibrator tab;
                            // any other value enables it.
                            if (SpkConfig == 0x80000000u || SpkConfig == 0x40000000u)
                            {
                                this.btnSubTabCalibrator.IsEnabled = false;
                            }
                            else this.btnSubTabCalibrator.IsEnabled = true;
                        }

                        // Only pages already created get the update, always with AUpdateNow forced
                        // to true; tabs never opened are skipped.
                        for (int i = 0; i < this.SettingsPageList.Length; i++)
                        {
                            if (this.SettingsPageList[i] != null)
                            {
                                MeltazoPage pg = null;

                                pg = ((MeltazoPage)this.GetSettingsPage((SettingsMenuTabIndex)i));

                                if (pg != null)
                                {
                                    pg.UpdateFeature(AGroupID, AID, true);
                                }
                            }
                        }
                        break;
                    }
            }
        }

        private void btnSubTabSpkHp_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.SelectSettingsTabPage(SettingsMenuTabIndex.SpkHpSettings);
        }

        private void btnSubTabCalibrator_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.SelectSettingsTabPage(SettingsMenuTabIndex.Calibrator);
        }

        private void btnSubTabMixer_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.SelectSettingsTabPage(SettingsMenuTabIndex.Mixer);
        }

        private void btnSubTabIllumination_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.SelectSettingsTabPage(SettingsMenuTabIndex.Illumination);
        }

        /// <summary>
        /// Selecting the tab that is already current does nothing; otherwise the frame navigates to
        /// the cached or newly created page.
        /// </summary>
        private void SelectSettingsTabPage (SettingsMenuTabIndex AIndex)
        {
            if (this.CurrentSettingsTabIndex == AIndex)
                return;

            this.CurrentSettingsTabIndex = AIndex;
            this.CurrentTabPage = this.GetSettingsPage(AIndex);
            this.SettingsFrame.Navigate(this.CurrentTabPage);
        }
        
        /// <summary>
        /// Each tab's page is built once and then reused for the life of this page. An index with
        /// no matching case leaves the slot null and returns null.
        /// </summary>
        private Page GetSettingsPage( SettingsMenuTabIndex APageIndex )
		{
            if (this.SettingsPageList[(int)APageIndex] != null)
				return this.SettingsPageList[(int)APageIndex];

            switch (APageIndex)
            {
                case SettingsMenuTabIndex.SpkHpSettings:
                    this.SettingsPageList[(int)APageIndex] = new SettingsPage(MeltazoCtrl, ctSpeakers, mainWin, AudioLibrary);
                    break;
                case SettingsMenuTabIndex.Calibrator:
                    this.SettingsPageList[(int)APageIndex] = new CalibratorPage(MeltazoCtrl, ctSpeakers, mainWin);
                    break;
                case SettingsMenuTabIndex.Mixer:
                    this.SettingsPageList[(int)APageIndex] = new MixerMenuPage(MeltazoCtrl, AudioLibrary);
                    break;
                case SettingsMenuTabIndex.Illumination:
                    this.SettingsPageList[(int)APageIndex] = new IlluminationMenuPage(MeltazoCtrl, ctSpeakers, mainWin, strHWID);
                    break;
            }

			return this.SettingsPageList[ (int)APageIndex ];
		}

        /// <summary>
        /// Acts only while the calibrator tab is current; any exception from the cast or StopTest
        /// is swallowed.
        /// </summary>
        public void StopCalibrationTest()
        {
            if (CurrentSettingsTabIndex == SettingsMenuTabIndex.Calibrator)
            {
                try
                {
                    if (CurrentTabPage != null)
                        ((CalibratorPage)CurrentTabPage).StopTest();
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Runs on every unload, and calls UnloadControl on the same CTSpeakers instance that is
        /// handed to the child pages.
        /// </summary>
        private void SettingsMenuPg_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ctSpeakers.UnloadControl();
        }
        #endregion // Event Handler
    }
}
