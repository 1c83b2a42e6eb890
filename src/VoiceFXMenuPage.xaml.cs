/*
 * Connects the VoiceFX controls of the microphone line-in group to PresetMenuPage. The constructor
 * gives the base class the control IDs for enable, preset choice, preset list, saving, removal and
 * parameters, along with the matching UI elements. The two overrides send the enable state and the
 * chosen preset to CTGA.
 */
namespace Meltazo
{
    /// <summary>
    /// Interaction logic for VoiceFXMenuPage.xaml
    /// </summary>
    public partial class VoiceFXMenuPage : PresetMenuPage
    {
        /// <summary>
        /// Presets 1 to 18 are the device's own (the ones CTGA.TrackVoiceFXActivePreset names);
        /// only saved presets after them can be removed.
        /// </summary>
        private const int NumStandardPresets = 18;

        /// <summary>
        /// These IDs are listed in the same order as the sliders passed to SetControls below, from
        /// pitch through variability.
        /// </summary>
        private static MeltazoControlID[] ParamIDs =
        {
            MeltazoControlID.MicVoiceFXPitch, MeltazoControlID.MicVoiceFXFormants,
            MeltazoControlID.MicVoiceFXF1, MeltazoControlID.MicVoiceFXF2, MeltazoControlID.MicVoiceFXF3,
            MeltazoControlID.MicVoiceFXQuiver, MeltazoControlID.MicVoiceFXModulation, MeltazoControlID.MicVoiceFXVariability
        };

        public VoiceFXMenuPage(MeltazoControl ACtrl, CTAudioLibrary AudioLib)
        {
            InitializeComponent();

            SetControlIDs(ACtrl, MeltazoGroupID.MicrophoneLineIn, MeltazoControlID.MicVoiceFXEnable, MeltazoControlID.MicVoiceFXActivePreset,
                MeltazoControlID.MicVoiceFXEnumPreset, MeltazoControlID.MicVoiceFXSavePreset, MeltazoControlID.MicVoiceFXRemovePreset,
                ParamIDs, NumStandardPresets);
            SetControls(VoiceFXMenuMain, btnVoiceFXEnable, gridVoiceFXPreset, cboxVoiceFXPreset, btnVoiceFXRemovePreset, gridVoiceFXParams,
                new CTSlider[] { sldrVoiceFXPitch, sldrVoiceFXFormants, sldrVoiceFXF1, sldrVoiceFXF2, sldrVoiceFXF3,
                    sldrVoiceFXQuiver, sldrVoiceFXModulation, sldrVoiceFXVariability });
        }

        protected override void TrackEnable(bool AEnable)
        {
            // The value argument is always 0; only the label carries the enabled or disabled
            // state.
            CTGA.SendEvent(CTGA.strGACatStateSelection, CTGA.strGAActVoiceFX, AEnable ? CTGA.strGALbEnabled : CTGA.strGALbDisabled, 0L);
        }

        protected override void TrackPreset(int APresetID)
        {
            CTGA.TrackVoiceFXActivePreset(APresetID, 0L);
        }
    }
}
