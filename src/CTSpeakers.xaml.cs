using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VellaZa;

namespace Meltazo
{
    /// <summary>
    /// The speaker layout and the speaker test. The pages show on the btnSpk* buttons which
    /// speakers the current configuration has; the round-robin test plays white noise on each of
    /// them in turn, a single test on one speaker for a while. The playback effects are switched
    /// off for a test and back to what they were after it.
    /// </summary>
    public partial class CTSpeakers : UserControl
    {
        /// <summary>
        /// Speaker channels. 0 is no channel: the pages read a CurrentSpkIndex of 0 as "no test".
        /// </summary>
        public enum _eChLayout : uint
        {
            kSpeakerPos_FL = 1,
            kSpeakerPos_FR,
            kSpeakerPos_FC,
            kSpeakerPos_SW,
            kSpeakerPos_RL,
            kSpeakerPos_RR,
            kSpeakerPos_SL,
            kSpeakerPos_SR
        }

        private const int SpeakerTestSeconds = 2;

        // Test order, clockwise from front left, then the subwoofer; same order as SpeakerButtons.
        private static readonly _eChLayout[] SpeakerChannels =
        {
            _eChLayout.kSpeakerPos_FL, _eChLayout.kSpeakerPos_FC, _eChLayout.kSpeakerPos_FR, _eChLayout.kSpeakerPos_SR,
            _eChLayout.kSpeakerPos_RR, _eChLayout.kSpeakerPos_RL, _eChLayout.kSpeakerPos_SL, _eChLayout.kSpeakerPos_SW
        };
        private static readonly uint[] SpeakerBits =
        {
            (uint)etMeltazoSpeakerConfig.eSpeakerConfigFL, (uint)etMeltazoSpeakerConfig.eSpeakerConfigC,
            (uint)etMeltazoSpeakerConfig.eSpeakerConfigFR, (uint)etMeltazoSpeakerConfig.eSpeakerConfigSR,
            (uint)etMeltazoSpeakerConfig.eSpeakerConfigRR, (uint)etMeltazoSpeakerConfig.eSpeakerConfigRL,
            (uint)etMeltazoSpeakerConfig.eSpeakerConfigSL, (uint)etMeltazoSpeakerConfig.eSpeakerConfigSub
        };
        private static readonly MeltazoControlID[] PlaybackEffects =
        {
            MeltazoControlID.THXSurroundEnable, MeltazoControlID.THXCrystalEnable, MeltazoControlID.THXBassEnable,
            MeltazoControlID.THXDlgPlusEnable, MeltazoControlID.THXSmrtVolEnable, MeltazoControlID.EqualizerEnable
        };

        private Button[] SpeakerButtons;
        private uint m_SpeakerConfig = 0;
        // Read by the pages' polling threads.
        private volatile uint m_CurrentSpkIndex = 0;
        private volatile bool bTesting = false;
        private bool bRoundRobin = false;
        private List<_eChLayout> TestChannels = new List<_eChLayout>();
        private int TestPosition = 0;
        private DispatcherTimer TestTimer;

        private MeltazoControl MalCtrl = null;
        private MainWindow MainWin = null;
        private bool bEffectsOff = false;
        private Dictionary<MeltazoControlID, bool> SavedEffects = new Dictionary<MeltazoControlID, bool>();

        public CTSpeakers()
        {
            InitializeComponent();
            SpeakerButtons = new Button[] { btnSpkFL, btnSpkCtr, btnSpkFR, btnSpkSR, btnSpkRR, btnSpkRL, btnSpkSL, btnSpkSub };
            TestTimer = new DispatcherTimer();
            TestTimer.Interval = TimeSpan.FromSeconds(SpeakerTestSeconds);
            TestTimer.Tick += TestTimer_Tick;
        }

        public string SpeakerEndpointID { get; set; } = "";

        /// <summary>
        /// The speaker mask (etMeltazoSpeakerConfig bits); setting it shows the buttons of its
        /// speakers.
        /// </summary>
        public uint SpeakerConfig
        {
            get { return m_SpeakerConfig; }
            set
            {
                m_SpeakerConfig = value;
                for (int i = 0; i < SpeakerButtons.Length; i++)
                    SpeakerButtons[i].Visibility = HasSpeakerConfig(value, SpeakerBits[i]) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The channel the round-robin test is playing, 0 when none. A page may set its own
        /// marker while a single test runs.
        /// </summary>
        public uint CurrentSpkIndex
        {
            get { return m_CurrentSpkIndex; }
            set { m_CurrentSpkIndex = value; }
        }

        public bool HasSpeakerConfig(uint ASpeakerConfig, uint ASpeaker)
        {
            return (ASpeakerConfig & ASpeaker) != 0;
        }

        public bool SpeakerTesting()
        {
            return bTesting;
        }

        /// <summary>
        /// Plays the noise on one speaker for SpeakerTestSeconds.
        /// </summary>
        public void TestOneSpeaker(uint AChannel)
        {
            StopSpeakersTest();
            if (PlayChannel(AChannel))
                TestTimer.Start();
        }

        /// <summary>
        /// Plays the noise on each speaker whose button is shown, in turn, until stopped.
        /// </summary>
        public void StartSpeakersTest()
        {
            StopSpeakersTest();
            TestChannels.Clear();
            for (int i = 0; i < SpeakerButtons.Length; i++)
            {
                if (SpeakerButtons[i].Visibility == Visibility.Visible)
                    TestChannels.Add(SpeakerChannels[i]);
            }
            if (TestChannels.Count == 0)
                return;

            TestPosition = 0;
            if (PlayChannel((uint)TestChannels[0]))
            {
                bRoundRobin = true;
                CurrentSpkIndex = (uint)TestChannels[0];
                TestTimer.Start();
            }
        }

        public void StopSpeakersTest()
        {
            TestTimer.Stop();
            if (bTesting && (MalCtrl != null))
                MalCtrl.StopSpeakerWaveTest();
            bTesting = false;
            bRoundRobin = false;
            CurrentSpkIndex = 0;
        }

        private void TestTimer_Tick(object sender, EventArgs e)
        {
            if (!bRoundRobin)
            {
                StopSpeakersTest();
                return;
            }
            TestPosition = (TestPosition + 1) % TestChannels.Count;
            if (PlayChannel((uint)TestChannels[TestPosition]))
                CurrentSpkIndex = (uint)TestChannels[TestPosition];
            else
                StopSpeakersTest();
        }

        private bool PlayChannel(uint AChannel)
        {
            // The device counts its channels from 0 (front left), one below _eChLayout.
            bTesting = (MalCtrl != null) && (AChannel > 0) && MalCtrl.StartSpeakerWaveTest(AChannel - 1);
            return bTesting;
        }

        /// <summary>
        /// Switches the playback effects off for a test (surround on instead when the test needs
        /// it) and keeps what they were. Profiles meanwhile ignore the surround changes.
        /// </summary>
        public void TurnOffAllPlaybackEffect(MeltazoControl ACtrl, MainWindow AMainWin, bool ATurnOnSurround)
        {
            MalCtrl = ACtrl;
            MainWin = AMainWin;
            // Already switched for a test not yet ended: the kept states stay.
            if (bEffectsOff || (ACtrl == null))
                return;
            bEffectsOff = true;
            if (AMainWin != null)
                AMainWin.OnTempPauseProfileUpdate(false);

            SavedEffects.Clear();
            foreach (MeltazoControlID id in PlaybackEffects)
            {
                bool bOn;
                bool bTestState = ATurnOnSurround && (id == MeltazoControlID.THXSurroundEnable);
                if (ACtrl.GetParamBool(id, out bOn) && (bOn != bTestState))
                {
                    SavedEffects[id] = bOn;
                    ACtrl.SetParamBool(id, bTestState);
                }
            }
        }

        /// <summary>
        /// Sets the playback effects back to what they were before the test.
        /// </summary>
        public void TurnOnAllPlaybackEffect(MeltazoControl ACtrl, MainWindow AMainWin)
        {
            if (!bEffectsOff || (ACtrl == null))
                return;
            bEffectsOff = false;
            foreach (KeyValuePair<MeltazoControlID, bool> effect in SavedEffects)
                ACtrl.SetParamBool(effect.Key, effect.Value);
            SavedEffects.Clear();
            if (AMainWin != null)
                AMainWin.OnTempPauseProfileUpdate(true);
        }

        /// <summary>
        /// Ends a running test and restores the playback effects when the settings pages close.
        /// </summary>
        public void UnloadControl()
        {
            StopSpeakersTest();
            TurnOnAllPlaybackEffect(MalCtrl, MainWin);
        }
    }
}
