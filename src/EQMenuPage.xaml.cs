/*
 * Sets up the equalizer page on the shared preset-page base. It hands over the equalizer group and
 * its switch, preset and band control IDs, then the matching page elements, and reports changes to
 * the switch through TrackEnable.
 */
namespace Meltazo
{
    /// <summary>
    /// Interaction logic for EQMenuPage.xaml
    /// </summary>
    public partial class EQMenuPage : PresetMenuPage
    {
        /// <summary>
        /// Presets 1 to 10 are the device's own; saved presets come after them (see
        /// MeltazoFWSavedProfile's remove-preset handling), and only those can be removed.
        /// </summary>
        private const int NumStandardPresets = 10;

        /// <summary>
        /// Preamp comes first, then bands 1 to 10. SetControls receives the sliders in the same
        /// order, so each index pairs one control ID with one slider, and the two arrays must keep
        /// the same length.
        /// </summary>
        private static MeltazoControlID[] BandIDs =
        {
            MeltazoControlID.EqualizerPreamp,
            MeltazoControlID.EqualizerBand1, MeltazoControlID.EqualizerBand2, MeltazoControlID.EqualizerBand3,
            MeltazoControlID.EqualizerBand4, MeltazoControlID.EqualizerBand5, MeltazoControlID.EqualizerBand6,
            MeltazoControlID.EqualizerBand7, MeltazoControlID.EqualizerBand8, MeltazoControlID.EqualizerBand9,
            MeltazoControlID.EqualizerBand10
        };

        public EQMenuPage(MeltazoControl ACtrl)
        {
            InitializeComponent();

            SetControlIDs(ACtrl, MeltazoGroupID.Equalizer, MeltazoControlID.EqualizerEnable, MeltazoControlID.EqualizerActivePreset,
                MeltazoControlID.EqualizerEnumPreset, MeltazoControlID.EqualizerSavePreset, MeltazoControlID.EqualizerRemovePreset,
                BandIDs, NumStandardPresets);
            // Runs after InitializeComponent, which creates the named elements passed here.
            SetControls(EQMenuMain, btnEQEnable, gridEQPreset, cboxEQPreset, btnEQRemovePreset, gridEQBands,
                new CTSlider[] { sldrEQPreamp, sldrEQBand1, sldrEQBand2, sldrEQBand3, sldrEQBand4, sldrEQBand5,
                    sldrEQBand6, sldrEQBand7, sldrEQBand8, sldrEQBand9, sldrEQBand10 });
        }

        protected override void TrackEnable(bool AEnable)
        {
            // Passes Enabled or Disabled for the new switch state as the label, with a value of 0.
            CTGA.SendEvent(CTGA.strGACatStateSelection, CTGA.strGAActEqualizer, AEnable ? CTGA.strGALbEnabled : CTGA.strGALbDisabled, 0L);
        }
    }
}
