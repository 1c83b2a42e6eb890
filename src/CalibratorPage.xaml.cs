/*
 * Shows one row per speaker with a test button, a level slider and, for every speaker but the
 * subwoofer, a distance slider; all per-speaker arrays hold eight entries in one shared channel
 * order, so one index ties a row, its controls, its parameter IDs and its registry key together.
 * Level changes go straight to MeltazoControl parameters, while distances are stored as text under
 * the current user registry and turned into per-speaker delays by SetDelays. The bUpdateUI flag is
 * raised whenever the page itself writes slider values, so the ValueChanged handlers do not send
 * those values back. State is read on the first Loaded or on ResetPage(true), and UpdateFeature
 * then refreshes single parts, while a speaker test keeps playback effects off until StopTest runs
 * on unload.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using VellaZa;


namespace Meltazo
{
    public partial class CalibratorPage : MeltazoPage
    {
        /// <summary>
        /// Level slider range and step; each level slider sits at the default of 0 until the page
        /// reads the real values.
        /// </summary>
        private static double m_dMaxLevel = 20.0;
        private static double m_dMinLevel = -20.0;
        private static double m_dDefaultLevelValue = 0.0;
        private static double m_dLevelLargeChange = 1.0;

        /// <summary>
        /// Distance slider range and step, so any delay computed from two shown sliders stays
        /// within (2.4 - 0.7) / 343 * 1000, about 5 ms.
        /// </summary>
        private static double m_dMinDistance = 0.7;
        private static double m_dMaxDistance = 2.4;
        /// <summary>
        /// Also serves as the registry fallback in GetDistance when a key is missing or unreadable.
        /// </summary>
        public static double m_dDefaultDistanceValue = 2.0;
        private static double m_dDistanceLargeChange = 0.1;

        private static double TopTimes = 1.0;

        private delegate void changeButtonHighlightToNormalDelegate(object thisSender);
        private delegate void changeButtonHighlightToDownDelegate(object thisSender);
        private delegate void changeButtonHighlightToOverDelegate(object thisSender);

        /// <summary>
        /// Metres per second. A speaker nearer than the farthest one is delayed by the time sound
        /// takes to cover the difference, so that all arrive together: delay in ms =
        /// (longest - distance) / 343 * 1000; 2.4 m against 0.7 m gives about 5 ms.
        /// </summary>
        private const double SpeedOfSound = 343.0;
        /// <summary>
        /// Registry value name under which SetDelays stores the farthest distance among the shown
        /// speakers.
        /// </summary>
        private const string RegKeyLongestDistance = "LongestDistance";

        // Every table below is in CTSpeakers._eChLayout order (FL, FR, FC, SW, RL, RR, SL, SR).
        // The subwoofer has no distance value under the registry, so no delay is set for it.
        private static CTSpeakers._eChLayout[] Channels =
        {
            CTSpeakers._eChLayout.kSpeakerPos_FL, CTSpeakers._eChLayout.kSpeakerPos_FR, CTSpeakers._eChLayout.kSpeakerPos_FC,
            CTSpeakers._eChLayout.kSpeakerPos_SW, CTSpeakers._eChLayout.kSpeakerPos_RL, CTSpeakers._eChLayout.kSpeakerPos_RR,
            CTSpeakers._eChLayout.kSpeakerPos_SL, CTSpeakers._eChLayout.kSpeakerPos_SR
        };
        /// <summary>
        /// Indexed like Channels, so the index of a level slider picks its parameter ID.
        /// </summary>
        private static MeltazoControlID[] LevelIDs =
        {
            MeltazoControlID.SpkCalibratorFrontLeftLevel, MeltazoControlID.SpkCalibratorFrontRightLevel,
            MeltazoControlID.SpkCalibratorFrontCenterLevel, MeltazoControlID.SpkCalibratorLFELevel,
            MeltazoControlID.SpkCalibratorRearLeftLevel, MeltazoControlID.SpkCalibratorRearRightLevel,
            MeltazoControlID.SpkCalibratorSurroundLeftLevel, MeltazoControlID.SpkCalibratorSurroundRightLevel
        };
        private static MeltazoControlID[] DelayIDs =
        {
            MeltazoControlID.SpkCalibratorFrontLeftDelay, MeltazoControlID.SpkCalibratorFrontRightDelay,
            MeltazoControlID.SpkCalibratorFrontCenterDelay, MeltazoControlID.SpkCalibratorLFEDelay,
            MeltazoControlID.SpkCalibratorRearLeftDelay, MeltazoControlID.SpkCalibratorRearRightDelay,
            MeltazoControlID.SpkCalibratorSurroundLeftDelay, MeltazoControlID.SpkCalibratorSurroundRightDelay
        };
        /// <summary>
        /// The null at the subwoofer index matches the null distance slider; UpdateDistances skips
        /// that index before reading a key, so GetDistance is never given null.
        /// </summary>
        private static string[] DistanceKeys = { "FLDistance", "FRDistance", "FCtrDistance", null, "RLDistance", "RRDistance", "SLDistance", "SRDistance" };
        /// <summary>
        /// Config bits tested in UpdateSpeakers to decide which rows are shown; the shown rows in
        /// turn decide which speakers SetDelays counts.
        /// </summary>
        private static etMeltazoSpeakerConfig[] SpeakerBits =
        {
            etMeltazoSpeakerConfig.eSpeakerConfigFL, etMeltazoSpeakerConfig.eSpeakerConfigFR,
            etMeltazoSpeakerConfig.eSpeakerConfigC, etMeltazoSpeakerConfig.eSpeakerConfigSub,
            etMeltazoSpeakerConfig.eSpeakerConfigRL, etMeltazoSpeakerConfig.eSpeakerConfigRR,
            etMeltazoSpeakerConfig.eSpeakerConfigSL, etMeltazoSpeakerConfig.eSpeakerConfigSR
        };

        private MeltazoControl MalCtrl;
        private CTSpeakers ctSpeakers;
        private MainWindow mainWin;
        private Grid[] SpeakerRows;
        private Button[] TestButtons;
        private CTSlider[] LevelSliders;
        private CTSlider[] DistanceSliders;

        private bool bUpdateUI = false;
        /// <summary>
        /// True while the page has not read its state; the next Loaded then reads it.
        /// </summary>
        private bool bFirstLaunch = true;

        public CalibratorPage(MeltazoControl malCtrl, CTSpeakers ctSpeakersTemp, MainWindow mainWinTemp)
        {
            InitializeComponent();

            MalCtrl = malCtrl;
            ctSpeakers = ctSpeakersTemp;
            mainWin = mainWinTemp;
            // These arrays must keep the order of the static tables, because the handlers map a
            // sender to its channel with Array.IndexOf on them.
            SpeakerRows = new Grid[] { gridSpkFL, gridSpkFR, gridSpkCtr, gridSpkSub, gridSpkRL, gridSpkRR, gridSpkSL, gridSpkSR };
            TestButtons = new Button[] { btnTestFL, btnTestFR, btnTestCtr, btnTestSub, btnTestRL, btnTestRR, btnTestSL, btnTestSR };
            LevelSliders = new CTSlider[] { sldrLevelFL, sldrLevelFR, sldrLevelCtr, sldrLevelSub, sldrLevelRL, sldrLevelRR, sldrLevelSL, sldrLevelSR };
            DistanceSliders = new CTSlider[] { sldrDistanceFL, sldrDistanceFR, sldrDistanceCtr, null, sldrDistanceRL, sldrDistanceRR, sldrDistanceSL, sldrDistanceSR };

            // Raised so the initial slider values do not fire the handlers and write defaults to
            // the device or the registry.
            bUpdateUI = true;
            for (int i = 0; i < LevelSliders.Length; i++)
            {
                InitializeSlider(LevelSliders[i], m_dMinLevel, m_dMaxLevel, m_dLevelLargeChange, m_dDefaultLevelValue);
                if (DistanceSliders[i] != null)
                    InitializeSlider(DistanceSliders[i], m_dMinDistance, m_dMaxDistance, m_dDistanceLargeChange, m_dDefaultDistanceValue);
            }
            bUpdateUI = false;
        }

        /// <summary>
        /// Small change, large change and tick spacing all use one step, so keyboard, clicks and
        /// ticks move by the same amount.
        /// </summary>
        private static void InitializeSlider(CTSlider ASlider, double AMin, double AMax, double AStep, double AValue)
        {
            ASlider.Minimum = AMin;
            ASlider.Maximum = AMax;
            ASlider.SmallChange = AStep;
            ASlider.LargeChange = AStep;
            ASlider.TickFrequency = AStep;
            ASlider.Value = AValue;
        }

        /// <summary>
        /// Only the first Loaded after construction, or after ResetPage(false), reads state; later
        /// loads keep what UpdateFeature has kept current.
        /// </summary>
        private void CalibratorPg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
        }

        private void CalibratorPg_Unloaded(object sender, RoutedEventArgs e)
        {
            StopTest();
        }

        public override void UnloadPage()
        {
            StopActivities();
        }

        public override void StopActivities()
        {
            StopTest();
        }

        /// <summary>
        /// True re-reads everything at once; false marks the page unread, so the next Loaded reads
        /// it instead.
        /// </summary>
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
            if (bFirstLaunch)
                return;

            bUpdateUI = true;
            if (AID == MeltazoControlID.SpkConfig)
            {
                UpdateSpeakers();
            }
            else if (AGroupID == MeltazoGroupID.SpeakerCalibrator)
            {
                // IndexOf gives -1 for an ID that is not a level, and then no slider is touched.
                int nIndex = Array.IndexOf(LevelIDs, AID);
                if (nIndex >= 0)
                    UpdateLevel(nIndex);
                // The distances behind the delays live under the registry; a delay set elsewhere
                // (restore defaults) comes with them reset.
                if (Array.IndexOf(DelayIDs, AID) >= 0)
                    UpdateDistances();
            }
            bUpdateUI = false;
        }

        /// <summary>
        /// Reads configuration, all levels and all distances with bUpdateUI raised, so none of
        /// these writes reaches the device or the registry.
        /// </summary>
        private void InitializePage()
        {
            bUpdateUI = true;
            UpdateSpeakers();
            for (int i = 0; i < LevelSliders.Length; i++)
                UpdateLevel(i);
            UpdateDistances();
            bUpdateUI = false;
        }

        /// <summary>
        /// Shows the rows of the speakers in the current configuration.
        /// </summary>
        private void UpdateSpeakers()
        {
            uint SpkConfig;
            // A failed read falls back to 0, and every row's visibility is then decided by testing
            // its bit against 0.
            if (!MalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out SpkConfig))
                SpkConfig = 0;

            for (int i = 0; i < SpeakerRows.Length; i++)
                SpeakerRows[i].Visibility = ctSpeakers.HasSpeakerConfig(SpkConfig, (UInt32)SpeakerBits[i]) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpdateLevel(int AIndex)
        {
            double dLevel;
            // When the read fails, the slider keeps whatever value it had.
            if (MalCtrl.GetParamDouble(LevelIDs[AIndex], out dLevel))
                LevelSliders[AIndex].Value = dLevel;
        }

        private void UpdateDistances()
        {
            for (int i = 0; i < DistanceSliders.Length; i++)
            {
                if (DistanceSliders[i] != null)
                    DistanceSliders[i].Value = GetDistance(DistanceKeys[i]);
            }
        }

        private static double GetDistance(string AKey)
        {
            double dDistance;
            // Invariant culture on both write and read keeps a decimal point in the stored text
            // whatever the user's locale.
            string strValue = MeltazoUtil.GetCurrentUserRegistryKey("", AKey, m_dDefaultDistanceValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
            // Text that does not parse as a number falls back to the default of 2.0.
            if (!double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out dDistance))
                dDistance = m_dDefaultDistanceValue;
            return dDistance;
        }

        /// <summary>
        /// Sets every shown speaker's delay from its distance to the farthest shown speaker.
        /// </summary>
        private void SetDelays()
        {
            // Starts at 0, so if no distance row is shown, 0 is stored and no delay is sent.
            double dLongest = 0;
            for (int i = 0; i < DistanceSliders.Length; i++)
            {
                // Hidden speakers are left out, so a hidden far speaker does not delay the shown
                // ones.
                if (DistanceSliders[i] != null && SpeakerRows[i].Visibility == Visibility.Visible)
                    dLongest = Math.Max(dLongest, DistanceSliders[i].Value);
            }
            MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyLongestDistance, dLongest.ToString(CultureInfo.InvariantCulture.NumberFormat));

            for (int i = 0; i < DistanceSliders.Length; i++)
            {
                if (DistanceSliders[i] != null && SpeakerRows[i].Visibility == Visibility.Visible)
                    MalCtrl.SetParamDouble(DelayIDs[i], (dLongest - DistanceSliders[i].Value) / SpeedOfSound * 1000.0);
            }
        }

        private void sldrLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;

            // The sender's place in LevelSliders picks the parameter ID.
            MalCtrl.SetParamDouble(LevelIDs[Array.IndexOf(LevelSliders, sender)], e.NewValue);
        }

        private void sldrDistance_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;

            // Rounded to the 0.1 step so that the stored text stays short (1.2, not 1.2000000000000002).
            string strDistance = Math.Round(e.NewValue, 1).ToString(CultureInfo.InvariantCulture.NumberFormat);
            // The stored text is what UpdateDistances reads back later; SetDelays itself works
            // from the current slider values.
            MeltazoUtil.SetCurrentUserRegistryKey("", DistanceKeys[Array.IndexOf(DistanceSliders, sender)], strDistance);
            SetDelays();
        }

        /// <summary>
        /// The playback effects stay off from the first test until the test is stopped, so that
        /// the levels are matched on the plain sound.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            ctSpeakers.TurnOffAllPlaybackEffect(MalCtrl, mainWin, false);
            // The button's index picks the channel, which is passed to the test as its numeric
            // layout value.
            ctSpeakers.TestOneSpeaker((uint)Channels[Array.IndexOf(TestButtons, sender)]);
        }

        /// <summary>
        /// Runs from Unloaded and from StopActivities, so leaving the page ends any test and turns
        /// the playback effects back on.
        /// </summary>
        public void StopTest()
        {
            ctSpeakers.StopSpeakersTest();
            ctSpeakers.TurnOnAllPlaybackEffect(MalCtrl, mainWin);
        }
    }
}
