using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VellaZa;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for VoiceFXMenuPage.xaml
    /// </summary>
    public partial class VoiceFXMenuPage : MeltazoPage
    {
        /// <summary>
        /// Presets 1 to 18 are the device's own (the ones CTGA.TrackVoiceFXActivePreset names);
        /// only saved presets after them can be removed.
        /// </summary>
        private const int NumStandardPresets = 18;

        private static MeltazoControlID[] ParamIDs =
        {
            MeltazoControlID.MicVoiceFXPitch, MeltazoControlID.MicVoiceFXFormats,
            MeltazoControlID.MicVoiceFXF1, MeltazoControlID.MicVoiceFXF2, MeltazoControlID.MicVoiceFXF3,
            MeltazoControlID.MicVoiceFXQuiver, MeltazoControlID.MicVoiceFXModulation, MeltazoControlID.MicVoiceFXVariability
        };

        private MeltazoControl MalCtrl;
        private CTSlider[] ParamSliders;

        private bool bUpdateUI = false;
        private bool bFirstLaunch = true;

        public VoiceFXMenuPage(MeltazoControl ACtrl, CTAudioLibrary AudioLib)
        {
            InitializeComponent();

            MalCtrl = ACtrl;
            ParamSliders = new CTSlider[] { sldrVoiceFXPitch, sldrVoiceFXFormats, sldrVoiceFXF1, sldrVoiceFXF2, sldrVoiceFXF3,
                sldrVoiceFXQuiver, sldrVoiceFXModulation, sldrVoiceFXVariability };
        }

        private void VoiceFXMenuPg_Loaded(object sender, RoutedEventArgs e)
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
            if (AGroupID != MeltazoGroupID.MicrophoneLineIn || bFirstLaunch)
                return;

            bUpdateUI = true;
            switch (AID)
            {
                case MeltazoControlID.MicVoiceFXEnable:
                    UpdateEnable();
                    break;
                case MeltazoControlID.MicVoiceFXActivePreset:
                    // A preset sets every parameter.
                    UpdatePreset();
                    UpdateParams();
                    break;
                case MeltazoControlID.MicVoiceFXEnumPreset:
                case MeltazoControlID.MicVoiceFXSavePreset:
                case MeltazoControlID.MicVoiceFXRemovePreset:
                    InitializePresetList();
                    UpdatePreset();
                    break;
                default:
                    int nIndex = Array.IndexOf(ParamIDs, AID);
                    if (nIndex >= 0)
                        UpdateParam(nIndex);
                    break;
            }
            bUpdateUI = false;
        }

        private void InitializePage()
        {
            bUpdateUI = true;

            MeltazoUtil.ValidateControl(MeltazoControlID.MicVoiceFXEnable, VoiceFXMenuMain);
            for (int i = 0; i < ParamIDs.Length; i++)
                MeltazoUtil.InitializeSlider(ParamIDs[i], ParamSliders[i]);
            InitializePresetList();

            UpdateEnable();
            UpdatePreset();
            UpdateParams();

            bUpdateUI = false;
        }

        private void UpdateEnable()
        {
            MeltazoUtil.UpdateCheckboxValue(MeltazoControlID.MicVoiceFXEnable, btnVoiceFXEnable);
            gridVoiceFXPreset.IsEnabled = btnVoiceFXEnable.IsChecked == true;
            gridVoiceFXParams.IsEnabled = btnVoiceFXEnable.IsChecked == true;
        }

        private void InitializePresetList()
        {
            List<stEnumPresetData> PresetList = new List<stEnumPresetData>();
            MalCtrl.GetPresetList(MeltazoControlID.MicVoiceFXEnumPreset, PresetList);

            // Item 0 is the custom setting and item N is the 1-based preset N, so the selected
            // index is the preset ID.
            cboxVoiceFXPreset.Items.Clear();
            cboxVoiceFXPreset.Items.Add(MeltazoUtil.GetCustomPresentName());
            foreach (stEnumPresetData APreset in PresetList)
                cboxVoiceFXPreset.Items.Add(Util.ConvertToUnicodeString(APreset.presetInfo.presetName));
        }

        private void UpdatePreset()
        {
            uint APresetID;
            if (MalCtrl.GetActivePreset(MeltazoControlID.MicVoiceFXActivePreset, out APresetID) && APresetID < cboxVoiceFXPreset.Items.Count)
                cboxVoiceFXPreset.SelectedIndex = (int)APresetID;
            btnVoiceFXRemovePreset.IsEnabled = cboxVoiceFXPreset.SelectedIndex > NumStandardPresets;
        }

        private void UpdateParams()
        {
            for (int i = 0; i < ParamIDs.Length; i++)
                UpdateParam(i);
        }

        private void UpdateParam(int AIndex)
        {
            float fValue;
            if (MalCtrl.GetParamFloat(ParamIDs[AIndex], out fValue))
                ParamSliders[AIndex].Value = fValue;
        }

        private void btnVoiceFXEnable_Click(object sender, RoutedEventArgs e)
        {
            bool bEnable = btnVoiceFXEnable.IsChecked == true;

            MalCtrl.SetParamBool(MeltazoControlID.MicVoiceFXEnable, bEnable);
            try
            {
                CTGA.SendEvent(CTGA.strGACatStateSelection, CTGA.strGAActVoiceFX, bEnable ? CTGA.strGALbEnabled : CTGA.strGALbDisabled, 0L);
            }
            catch (Exception)
            {
            }
        }

        private void cboxVoiceFXPreset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The custom item is only shown: the device turns custom when a parameter moves.
            if (bUpdateUI || cboxVoiceFXPreset.SelectedIndex <= 0)
                return;

            MalCtrl.SetActivePreset(MeltazoControlID.MicVoiceFXActivePreset, (uint)cboxVoiceFXPreset.SelectedIndex);
            try
            {
                CTGA.TrackVoiceFXActivePreset(cboxVoiceFXPreset.SelectedIndex, 0L);
            }
            catch (Exception)
            {
            }
        }

        private void sldrVoiceFXParam_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;

            MalCtrl.SetParamFloat(ParamIDs[Array.IndexOf(ParamSliders, sender)], (float)e.NewValue);
        }

        private void btnVoiceFXSavePreset_Click(object sender, RoutedEventArgs e)
        {
            string AName = "";
            if (MeltazoUtil.GetPresetSaveName(0, 0, 0, MeltazoUtil.InvalidNameChars, ref AName))
                MalCtrl.SavePreset(MeltazoControlID.MicVoiceFXSavePreset, AName);
        }

        private void btnVoiceFXRemovePreset_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamInt(MeltazoControlID.MicVoiceFXRemovePreset, (uint)cboxVoiceFXPreset.SelectedIndex);
        }
    }
}
