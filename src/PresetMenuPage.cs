using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VellaZa;

namespace Meltazo
{
    /// <summary>
    /// Base of the feature pages made of an enable checkbox, a preset list with Save As and
    /// Remove, and one slider per float parameter (EQMenuPage, VoiceFXMenuPage). The derived page
    /// gives its control IDs to SetControlIDs and its controls to SetControls; its XAML names the
    /// handlers here. Not abstract: the XAML markup compiler needs a page root type it could build.
    /// </summary>
    public class PresetMenuPage : MeltazoPage
    {
        private MeltazoControl MalCtrl;
        private MeltazoGroupID GroupID;
        private MeltazoControlID EnableID;
        private MeltazoControlID ActivePresetID;
        private MeltazoControlID EnumPresetID;
        private MeltazoControlID SavePresetID;
        private MeltazoControlID RemovePresetID;
        private MeltazoControlID[] ParamIDs;
        private int NumStandardPresets;

        private Grid gridMain;
        private CheckBox btnEnable;
        private Grid gridPreset;
        private ComboBox cboxPreset;
        private Button btnRemovePreset;
        private Grid gridParams;
        private CTSlider[] ParamSliders;

        private bool bUpdateUI = false;
        private bool bFirstLaunch = true;

        /// <summary>
        /// Presets 1 to ANumStandardPresets are the device's own; only saved presets after them
        /// can be removed.
        /// </summary>
        protected void SetControlIDs(MeltazoControl ACtrl, MeltazoGroupID AGroupID, MeltazoControlID AEnableID,
            MeltazoControlID AActivePresetID, MeltazoControlID AEnumPresetID, MeltazoControlID ASavePresetID,
            MeltazoControlID ARemovePresetID, MeltazoControlID[] AParamIDs, int ANumStandardPresets)
        {
            MalCtrl = ACtrl;
            GroupID = AGroupID;
            EnableID = AEnableID;
            ActivePresetID = AActivePresetID;
            EnumPresetID = AEnumPresetID;
            SavePresetID = ASavePresetID;
            RemovePresetID = ARemovePresetID;
            ParamIDs = AParamIDs;
            NumStandardPresets = ANumStandardPresets;
        }

        /// <summary>
        /// ASliders holds one slider per control in the AParamIDs given to SetControlIDs, in order.
        /// </summary>
        protected void SetControls(Grid AMain, CheckBox AEnable, Grid APresetGrid, ComboBox APresets,
            Button ARemovePreset, Grid AParamGrid, CTSlider[] ASliders)
        {
            gridMain = AMain;
            btnEnable = AEnable;
            gridPreset = APresetGrid;
            cboxPreset = APresets;
            btnRemovePreset = ARemovePreset;
            gridParams = AParamGrid;
            ParamSliders = ASliders;
        }

        /// <summary>
        /// Analytics for the enable checkbox; the caller catches what it throws.
        /// </summary>
        protected virtual void TrackEnable(bool AEnable)
        {
        }

        /// <summary>
        /// Analytics for a preset chosen in the list; the caller catches what it throws.
        /// </summary>
        protected virtual void TrackPreset(int APresetID)
        {
        }

        protected void PresetMenuPg_Loaded(object sender, RoutedEventArgs e)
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
            if (AGroupID != GroupID || bFirstLaunch)
                return;

            bUpdateUI = true;
            if (AID == EnableID)
            {
                UpdateEnable();
            }
            else if (AID == ActivePresetID)
            {
                // A preset sets every parameter.
                UpdatePreset();
                UpdateParams();
            }
            else if (AID == EnumPresetID || AID == SavePresetID || AID == RemovePresetID)
            {
                InitializePresetList();
                UpdatePreset();
            }
            else
            {
                int nIndex = Array.IndexOf(ParamIDs, AID);
                if (nIndex >= 0)
                    UpdateParam(nIndex);
            }
            bUpdateUI = false;
        }

        private void InitializePage()
        {
            bUpdateUI = true;

            MeltazoUtil.ValidateControl(EnableID, gridMain);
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
            MeltazoUtil.UpdateCheckboxValue(EnableID, btnEnable);
            gridPreset.IsEnabled = btnEnable.IsChecked == true;
            gridParams.IsEnabled = btnEnable.IsChecked == true;
        }

        private void InitializePresetList()
        {
            List<stEnumPresetData> PresetList = new List<stEnumPresetData>();
            MalCtrl.GetPresetList(EnumPresetID, PresetList);

            // Item 0 is the custom setting and item N is the 1-based preset N, so the selected
            // index is the preset ID.
            cboxPreset.Items.Clear();
            cboxPreset.Items.Add(MeltazoUtil.GetCustomPresetName());
            foreach (stEnumPresetData APreset in PresetList)
                cboxPreset.Items.Add(Util.ConvertToUnicodeString(APreset.presetInfo.presetName));
        }

        private void UpdatePreset()
        {
            uint APresetID;
            if (MalCtrl.GetActivePreset(ActivePresetID, out APresetID) && APresetID < cboxPreset.Items.Count)
                cboxPreset.SelectedIndex = (int)APresetID;
            btnRemovePreset.IsEnabled = cboxPreset.SelectedIndex > NumStandardPresets;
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

        protected void btnEnable_Click(object sender, RoutedEventArgs e)
        {
            bool bEnable = btnEnable.IsChecked == true;

            MalCtrl.SetParamBool(EnableID, bEnable);
            try
            {
                TrackEnable(bEnable);
            }
            catch (Exception)
            {
            }
        }

        protected void cboxPreset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The custom item is only shown: the device turns custom when a parameter moves.
            if (bUpdateUI || cboxPreset.SelectedIndex <= 0)
                return;

            MalCtrl.SetActivePreset(ActivePresetID, (uint)cboxPreset.SelectedIndex);
            try
            {
                TrackPreset(cboxPreset.SelectedIndex);
            }
            catch (Exception)
            {
            }
        }

        protected void sldrParam_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;

            MalCtrl.SetParamFloat(ParamIDs[Array.IndexOf(ParamSliders, sender)], (float)e.NewValue);
        }

        protected void btnSavePreset_Click(object sender, RoutedEventArgs e)
        {
            string AName = "";
            if (MeltazoUtil.GetPresetSaveName(0, 0, 0, MeltazoUtil.InvalidNameChars, ref AName))
                MalCtrl.SavePreset(SavePresetID, AName);
        }

        protected void btnRemovePreset_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamInt(RemovePresetID, (uint)cboxPreset.SelectedIndex);
        }
    }
}
