using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VellaZa;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for EQMenuPage.xaml
    /// </summary>
    public partial class EQMenuPage : MeltazoPage
    {
        /// <summary>
        /// Presets 1 to 10 are the device's own; saved presets come after them (see
        /// MeltazoFWSavedProfile's remove-preset handling), and only those can be removed.
        /// </summary>
        private const int NumStandardPresets = 10;

        private static MeltazoControlID[] BandIDs =
        {
            MeltazoControlID.EqualizerPreamp,
            MeltazoControlID.EqualizerBand1, MeltazoControlID.EqualizerBand2, MeltazoControlID.EqualizerBand3,
            MeltazoControlID.EqualizerBand4, MeltazoControlID.EqualizerBand5, MeltazoControlID.EqualizerBand6,
            MeltazoControlID.EqualizerBand7, MeltazoControlID.EqualizerBand8, MeltazoControlID.EqualizerBand9,
            MeltazoControlID.EqualizerBand10
        };

        private MeltazoControl MalCtrl;
        private CTSlider[] BandSliders;

        private bool bUpdateUI = false;
        private bool bFirstLaunch = true;

        public EQMenuPage(MeltazoControl ACtrl)
        {
            InitializeComponent();

            MalCtrl = ACtrl;
            BandSliders = new CTSlider[] { sldrEQPreamp, sldrEQBand1, sldrEQBand2, sldrEQBand3, sldrEQBand4, sldrEQBand5,
                sldrEQBand6, sldrEQBand7, sldrEQBand8, sldrEQBand9, sldrEQBand10 };
        }

        private void EQMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
        }

        public override void ResetPage(bool AUpdateNow)
        {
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
            // Before the first Loaded the next Loaded reads everything anyway.
            if (AGroupID != MeltazoGroupID.Equalizer || bFirstLaunch)
                return;

            bUpdateUI = true;
            switch (AID)
            {
                case MeltazoControlID.EqualizerEnable:
                    UpdateEnable();
                    break;
                case MeltazoControlID.EqualizerActivePreset:
                    // A preset sets every band.
                    UpdatePreset();
                    UpdateBands();
                    break;
                case MeltazoControlID.EqualizerEnumPreset:
                case MeltazoControlID.EqualizerSavePreset:
                case MeltazoControlID.EqualizerRemovePreset:
                    InitializePresetList();
                    UpdatePreset();
                    break;
                default:
                    int nIndex = Array.IndexOf(BandIDs, AID);
                    if (nIndex >= 0)
                        UpdateBand(nIndex);
                    break;
            }
            bUpdateUI = false;
        }

        private void InitializePage()
        {
            bUpdateUI = true;

            MeltazoUtil.ValidateControl(MeltazoControlID.EqualizerEnable, EQMenuMain);
            for (int i = 0; i < BandIDs.Length; i++)
                MeltazoUtil.InitializeSlider(BandIDs[i], BandSliders[i]);
            InitializePresetList();

            UpdateEnable();
            UpdatePreset();
            UpdateBands();

            bUpdateUI = false;
        }

        private void UpdateEnable()
        {
            MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.EqualizerEnable, btnEQEnable);
            gridEQPreset.IsEnabled = btnEQEnable.IsChecked == true;
            gridEQBands.IsEnabled = btnEQEnable.IsChecked == true;
        }

        private void InitializePresetList()
        {
            List<stEnumPresetData> PresetList = new List<stEnumPresetData>();
            MalCtrl.GetPresetList(MeltazoControlID.EqualizerEnumPreset, PresetList);

            // Item 0 is the custom setting and item N is the 1-based preset N, so the selected
            // index is the preset ID.
            cboxEQPreset.Items.Clear();
            cboxEQPreset.Items.Add(MeltazoUtil.GetCustomPresentName());
            foreach (stEnumPresetData APreset in PresetList)
                cboxEQPreset.Items.Add(Util.ConvertToUnicodeString(APreset.presetInfo.presetName));
        }

        private void UpdatePreset()
        {
            uint APresetID;
            if (MalCtrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out APresetID) && APresetID < cboxEQPreset.Items.Count)
                cboxEQPreset.SelectedIndex = (int)APresetID;
            btnEQRemovePreset.IsEnabled = cboxEQPreset.SelectedIndex > NumStandardPresets;
        }

        private void UpdateBands()
        {
            for (int i = 0; i < BandIDs.Length; i++)
                UpdateBand(i);
        }

        private void UpdateBand(int AIndex)
        {
            float fValue;
            if (MalCtrl.GetParamFloat(BandIDs[AIndex], out fValue))
                BandSliders[AIndex].Value = fValue;
        }

        private void btnEQEnable_Click(object sender, RoutedEventArgs e)
        {
            bool bEnable = btnEQEnable.IsChecked == true;

            MalCtrl.SetParamBool(MeltazoControlID.EqualizerEnable, bEnable);
            try
            {
                CTGA.SendEvent(CTGA.strGACatStateSelection, CTGA.strGAActEqualizer, bEnable ? CTGA.strGALbEnabled : CTGA.strGALbDisabled, 0L);
            }
            catch (Exception)
            {
            }
        }

        private void cboxEQPreset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The custom item is only shown: the device turns custom when a band moves.
            if (bUpdateUI || cboxEQPreset.SelectedIndex <= 0)
                return;

            MalCtrl.SetActivePreset(MeltazoControlID.EqualizerActivePreset, (uint)cboxEQPreset.SelectedIndex);
        }

        private void sldrEQBand_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;

            MalCtrl.SetParamFloat(BandIDs[Array.IndexOf(BandSliders, sender)], (float)e.NewValue);
        }

        private void btnEQSavePreset_Click(object sender, RoutedEventArgs e)
        {
            string AName = "";
            if (MeltazoUtil.GetPresetSaveName(0, 0, 0, MeltazoUtil.InvalidNameChars, ref AName))
                MalCtrl.SavePreset(MeltazoControlID.EqualizerSavePreset, AName);
        }

        private void btnEQRemovePreset_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamInt(MeltazoControlID.EqualizerRemovePreset, (uint)cboxEQPreset.SelectedIndex);
        }
    }
}
