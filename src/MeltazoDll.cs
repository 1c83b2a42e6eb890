/*
 * Declares the shared vocabulary for talking to the audio device layer: callback delegate
 * signatures, enums for player, session, slider, feature, profile, update and jack states, and a
 * few small data structs. Each control in MeltazoControlID is numbered inside a block derived from
 * its MeltazoGroupID, while MeltazoFeaturesID is numbered on its own scale. The profile status
 * enums for hardware and firmware-saved profiles mirror each other member for member, as do the
 * two effect item structs. There are no methods and no shared state here; only declarations that
 * other code subscribes to, passes around or switches on.
 */
using VellaZa;
using System;
using System.Collections;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;

namespace Meltazo
{
    /// <summary>
    /// The handler receives only the control ID and no value, so a handler that needs the new
    /// setting has to read it separately.
    /// </summary>
    public delegate void MeltazoControlValueChangedNotify(MeltazoControlID AID);
    /// <summary>
    /// Both the control and the meaning of the uint parameter travel with the event mask, so one
    /// handler signature serves every event kind and the mask decides how AParam is read.
    /// </summary>
    public delegate void MeltazoCallbackHandler(_etEventMask AEventMask, MeltazoControlID AID, uint AParam, string AEndpointID);
    public delegate void EventCallbackHandler(_stEventInfo eventInfo);
    public delegate void AudioLibDeviceNotifyCallbackHandle(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG ADeviceNotify, MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA AData);
    /// <summary>
    /// Volume and mute arrive together in one call, so a handler sees both states at once.
    /// </summary>
    public delegate void AudioLibMasterVolumeCallbackHandle(double AVolume, bool AMute);
    /// <summary>
    /// The signature does not fix the length of the channel volume array, so handlers should use
    /// its Length instead of assuming a channel count.
    /// </summary>
    public delegate void AudioLibAVolumeCallbackHandle(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA AData, float[] AflChannelVolumesArray);
    public delegate void MeltazoPageChangedNotify();
    public delegate void EncoderStatusChangedEventHandle();
    public delegate void MalCTMediaPlayerEventDelegate(MalCTMediaPlayerEventType eventType);
    /// <summary>
    /// The values are explicit, so Unknown stays 6 whatever event kinds are added before it.
    /// </summary>
    public enum MalCTMediaPlayerEventType
    {
        PlaybackStarted = 0,
        PlaybackStopped = 1,
        PlaybackPaused = 2,
        PlaybackCompleted = 3,
        PlaybackProgress = 4,
        AudioSessionDeviceRemoved = 5,
        Unknown = 6
    }
    /// <summary>
    /// Closed is 0, so an unset field of this type reads as Closed.
    /// </summary>
    public enum CTMFPLAYERSTATE
    {
        CTMFPLAYERSTATE_Closed = 0,
        CTMFPLAYERSTATE_Ready = 1,
        CTMFPLAYERSTATE_OpenPending = 2,
        CTMFPLAYERSTATE_Started = 3,
        CTMFPLAYERSTATE_Paused = 4,
        CTMFPLAYERSTATE_Stopped = 5,
        CTMFPLAYERSTATE_Closing = 6
    }
    /// <summary>
    /// The uint base is required because 0xFFFFFFFF, uint.MaxValue, does not fit in a signed int.
    /// Placing Unknown at the top of the range keeps it clear of the sequential message values 0 to
    /// 6 and of any added after them.
    /// </summary>
    public enum CTMFSESSIONPROCMSG : uint
    {
        CTMFSESSIONPROCMSG_MESessionStarted = 0,
        CTMFSESSIONPROCMSG_MESessionEnded = 1,
        CTMFSESSIONPROCMSG_MESessionPaused = 2,
        CTMFSESSIONPROCMSG_MESessionStopped = 3,
        CTMFSESSIONPROCMSG_MESessionClosed = 4,
        CTMFSESSIONPROCMSG_MEAudioSessionVolumeChanged = 5,
        CTMFSESSIONPROCMSG_MEAudioSessionDeviceRemoved = 6,
        CTMFSESSIONPROCMSG_Unknown = 0xFFFFFFFF
    }
    /// <summary>
    /// Backed by uint like the session messages, so values cast straight to and from an unsigned
    /// native parameter.
    /// </summary>
    public enum CTEffectCtrlSurroundType : uint
    {
        SurroundType_Simple = 0,
        SurroundType_CMSS = 1
    }
    /// <summary>
    /// Success is 0, so default(MalCtrlInitResult) and an unassigned field both read as Success,
    /// not as a failure.
    /// </summary>
    public enum MalCtrlInitResult
    {
        Success = 0,
        BindHardwareFail = 1,
        GetContextFail = 2,
        Unknown = 3
    }
    public enum CTSliderValueType
    {
        /// <summary>
        /// CTSliderNone is 0, so a slider whose unit was never set shows no unit.
        /// </summary>
        CTSliderNone = 0,
        CTSliderValuePercentage = 1,
        CTSliderValueHz = 2,
        CTSliderValuedB = 3,
        CTSliderValuePlusdB = 4,
        CTSliderValueDegree = 5
    }
    public delegate void CTProfileButtonSelectionChangedEventHandler(Object sender);
    public delegate void HideFeatureEventHandler(Object sender, bool done);
    /// <summary>
    /// There is no member with value 0, so default(MeltazoGroupID) names no group. The microphone
    /// groups jump to 101 to 103, which puts their control blocks at 10100 and above.
    /// </summary>
    public enum MeltazoGroupID
    {
        THXTruStudioPro = 1,
        SpeakerHeadphone = 2,
        SpeakerCalibrator = 3,
        Mixer = 4,
        Equalizer = 5,
        Karaoke = 6,
        Cinematic = 7,
        JackSetup = 8,
        Advance = 9,
        Reserved = 10,
        EAXReverb = 11,
        ScoutMode = 12,
        EffectsProfile = 13,
        DeviceControlPermission = 14,
        Xena2Control = 15,
		Battery = 16,
        DeviceFeature = 17,
        MicrophoneLineIn = 101,
        MicrophoneLineIn2 = 102,
        MicReverb = 103
    }

    /// <summary>
    /// Each block of control IDs starts at the MeltazoGroupID value times 100. For example,
    /// Equalizer group 5 owns 501 to 516, and MicrophoneLineIn group 101 owns 10101 and up. Keep
    /// new IDs inside their group's block.
    /// </summary>
    public enum MeltazoControlID
    {
        // GUI Group
        THXMasterOnOff = 100,
        /// <summary>
        /// THX controls fill 100 to 116. Enable and value pairs sit on adjacent numbers, for
        /// example crystal 106 and 107, and bass 108 and 109.
        /// </summary>
        THXSurroundEnable = 101,
        THXSurroundValue = 102,  // Get GUI settings from VDI interface level
        THXSimpleSurroundEnable = 103,
        THXSimpleSurroundValue = 104, // Set surround value to VDI interface driver
        THXSurroundActiveType = 105, // THX's Active surround type

        THXCrystalEnable = 106,
        THXCrystalValue = 107,
        THXBassEnable = 108,
        THXBassValue = 109,
        THXBassFreqValue = 110,
        THXDlgPlusEnable = 111,
        THXDlgPlusValue = 112,
        THXSmrtVolEnable = 113,
        THXSmrtVolValue = 114,
        THXSmrtVolMode = 115,
        THXSpeakerEQ = 116,

        // Speaker Group
        SpkSwfMgtEnable = 201,
        /// <summary>
        /// Numbers 204 to 210 and 217 to 220 are left unused in the speaker block, so new speaker
        /// controls can fill them without leaving the 200 block.
        /// </summary>
        SpkSwfMgtFreqValue = 202,
        SpkSwfBoostEnable = 203,

        SpkConfig = 211,    // bitmap of System.Speaker.Config
        SpkPhysicalSpkConfig = 212,
        SpkSizeSpkConfig = 213,
        SpkEnumSpkConfig = 214,
        SpkEnhancementPreset = 215, // bitmap product model
        SpkEnumSpkEnhancementPreset = 216, // bitmap product model
        SpkEnumMultiplexOutputs = 221,
        SpkMultiplexOutput = 222,
        SpkHpLoadSettings = 223,
        SpkRetainHpLoadSettings = 224,
        SpkEnumSpeakerEQ = 225,
        SpkEQ = 226,
        SpkDirectMode = 227,
        SpkStereoDirectMode = 228,
        SpkSPDIFInPassThrough = 229,
        SpkSPDIFOutPassThrough = 230,
        SpkHighPowerAmplifier = 231,
        SpkHRTFMode = 232,

        // Speaker Calibrator Group
        SpkCalibratorCenterEQ = 301,
        /// <summary>
        /// Levels 302 to 309, inverts 310 to 317 and delays 318 to 325 list the eight channels in
        /// the same order, so a channel's invert is its level plus 8 and its delay its level plus
        /// 16: FrontLeft level 302, invert 310, delay 318.
        /// </summary>
        SpkCalibratorFrontLeftLevel = 302,
        SpkCalibratorFrontRightLevel = 303,
        SpkCalibratorFrontCenterLevel = 304,
        SpkCalibratorLFELevel = 305,
        SpkCalibratorRearLeftLevel = 306,
        SpkCalibratorRearRightLevel = 307,
        SpkCalibratorSurroundLeftLevel = 308,
        SpkCalibratorSurroundRightLevel = 309,
        SpkCalibratorFrontLeftInvert = 310,
        SpkCalibratorFrontRightInvert = 311,
        SpkCalibratorFrontCenterInvert = 312,
        SpkCalibratorLFEInvert = 313,
        SpkCalibratorRearLeftInvert = 314,
        SpkCalibratorRearRightInvert = 315,
        SpkCalibratorSurroundLeftInvert = 316,
        SpkCalibratorSurroundRightInvert = 317,
        SpkCalibratorFrontLeftDelay = 318,
        SpkCalibratorFrontRightDelay = 319,
        SpkCalibratorFrontCenterDelay = 320,
        SpkCalibratorLFEDelay = 321,
        SpkCalibratorRearLeftDelay = 322,
        SpkCalibratorRearRightDelay = 323,
        SpkCalibratorSurroundLeftDelay = 324,
        SpkCalibratorSurroundRightDelay = 325,
        SpkCalibratorMasterVolume = 326,
        SpkCalibratorMute = 327,
        SpkCalibratorMaxSpeakerDistance = 328,

        // Mixer Panel
        MixerUpdate = 401,
        MixerEnumMultiplexInputs = 402,
        MixerMultiplexInput = 403,

        MixerEnumDirectMonitorSource = 404,
        MixerDirectMonitorLineIn1Enable = 405,
        MixerDirectMonitorLineIn2Enable = 406,
        MixerDirectMonitorMic1Enable = 407,
        MixerDirectMonitorMic2Enable = 408,
        MixerDirectMonitorFPMic1Enable = 409,
        MixerDirectMonitorFPAux1Enable = 410,
        MixerDirectMonitorMasterMicEnable = 411,
        MixerDirectMonitorMic1Level = 412,
        MixerDirectMonitorMic2Level = 413,
        MixerEnumAssociatedDeviceData = 414,

        // Equalizer Group Panel
        EqualizerEnable = 501,
        /// <summary>
        /// The equalizer block stays within 501 to 516, well inside the 500 block for group 5.
        /// </summary>
        EqualizerActivePreset = 502,    //Active Preset Name
        EqualizerEnumPreset = 503,
        EqualizerSavePreset = 504,
        EqualizerRemovePreset = 505,
        EqualizerPreamp = 506,
        /// <summary>
        /// The ten bands are consecutive, so band n is EqualizerBand1 plus n minus 1; for example
        /// band 4 is 507 + 3 = 510.
        /// </summary>
        EqualizerBand1 = 507,
        EqualizerBand2 = 508,
        EqualizerBand3 = 509,
        EqualizerBand4 = 510,
        EqualizerBand5 = 511,
        EqualizerBand6 = 512,
        EqualizerBand7 = 513,
        EqualizerBand8 = 514,
        EqualizerBand9 = 515,
        EqualizerBand10 = 516,

        // Karaoke Group Panel
        PitchShiftFactor = 601,

        // Cinematic Group Panel
        CineEncDDLEnable = 701,

        /// <summary>
        /// Encoder controls take 701 to 705 and decoder controls continue at 706 to 708 in the same
        /// cinematic block.
        /// </summary>
        CineEncDTSEnable = 702,
        CineEncDTSNeoPCEnable = 703,
        CineEncDTSNeoPCMode = 704,
        CineEncDTSNeoPCLevel = 705,

        CineDecDRCMode = 706,
        CineDecDPLMode = 707,
        CineDecDDExMode = 708,

        // Jack Setup Group Panel
        JackEnumDeviceConfig = 801,
        JackDeviceConfig = 802,
        JackLineOutConfig = 803,
        JackStatus = 804,
        JackInfo = 805,

        // Advanced button in Speaker or Microphone group view.
        AdvBitMatch = 901,
        AdvSpdifOutSource = 902,
        AdvUSBPowerOverdrive = 903,
        AdvBluetoothAutoConnect = 904,
        /// <summary>
        /// The THX hardware profile controls run from 905 to 909: count, save, save validity, load
        /// and query.
        /// </summary>
        AdvNumHWProfileTHX = 905,
        AdvSaveHWProfileTHX = 906,
        AdvSaveHWProfileTHXValid = 907,
        AdvLoadHWProfileTHX = 908,
        AdvQueryHWProfileTHX = 909,
        AdvLEDOnOff = 910,
        AdvLEDMode = 911,
        AdvLEDIntensity = 912,
        AdvLEDPulsation = 913,
        AdvSirenCtrlEnable = 914,
        AdvBluetoothDeviceInfo = 915,
        AdvMiscellaneousSingleCommand = 916,
        AdvMiscellaneousMultipleCommands = 917,
        AdvMiscellaneousXPlusModeEnable = 918,
        AdvMiscellaneousAPOEnable = 919,
        AdvFirmwareVersionStringEx = 920,

        // EAX tab in Reverb and Spatial tabs
        EAXEnvEnable = 1101,
        EAXEnvValue = 1102,
        EAX3ActivePreset = 1103,
        EAX3EnumPreset = 1104,

        // Scout Mode
        ScoutModeOnOff = 1201,

        // Profile Page
        ProfileNum = 1301,
        ProfileInfo = 1302,
        ProfileSave = 1303,
        ProfileLoad = 1304,
        ProfileActive = 1305,
        ProfileDetail = 1306,
        ProfileAvatarID = 1307,
        ProfileRestore = 1308,
        ProfileLoadComplete = 1309,

        /// <summary>
        /// Although it is no profile control, this value sits at 1310, inside the 1300 block after
        /// the profile controls.
        /// </summary>
        SBXMasterOnOff = 1310,

        // Device Control Permission page
        DeviceControlPermissionState = 1401,

        // Xena2 Control
        Xena2ControlSlotcardStatus = 1501,
        Xena2ControlHeadsetStatus = 1502,
        Xena2ControlPulsation = 1503,
        Xena2ControlIntensity = 1504,
        Xena2ControlBatteryLevel = 1505,
        Xena2ControlBatteryLevelStepSize = 1506,
        Xena2ControlBatteryChargingStatus = 1507,
        Xena2ControlLowBattStatus = 1508,
        Xena2ControlUSBPowered = 1509,
        Xena2ControlPollingInterval = 1510,
        Xena2ControlTxVersion = 1511,
        Xena2ControlRxVersion = 1512,

        // Battery
        BatteryInfo = 1601,

        // Device Feature
        BatteryLevel = 1602,
        /// <summary>
        /// BatteryLevel 1602 and BatteryStatus 1603 continue the 1600 block after BatteryInfo 1601,
        /// not the 1700 block that group 17 would give.
        /// </summary>
        BatteryStatus = 1603,

        // ANC
        ANCEnable = 1701,

        // MIC Group
        MicMasterOnOff = 10101,
        /// <summary>
        /// The first microphone block starts at MicMasterOnOff 10101. It has eight EQ bands, 10123
        /// to 10130, where the playback equalizer has ten.
        /// </summary>
        MicVoiceFXEnable = 10102,
        MicVoiceFXActivePreset = 10103,
        MicVoiceFXEnumPreset = 10104,
        MicVoiceFXSavePreset = 10105,
        MicVoiceFXRemovePreset = 10106,
        MicVoiceFXPitch = 10107,
        MicVoiceFXFormants = 10108,
        MicVoiceFXF1 = 10109,
        MicVoiceFXF2 = 10110,
        MicVoiceFXF3 = 10111,
        MicVoiceFXQuiver = 10112,
        MicVoiceFXModulation = 10113,
        MicVoiceFXVariability = 10114,
        MicSmrtVolEnable = 10115,
        MicSmrtVolValue = 10116,
        MicEQEnable = 10117,
        MicEQActivePreset = 10118,  //Active Preset Name
        MicEQEnumPreset = 10119,
        MicEQSavePreset = 10120,
        MicEQRemovePreset = 10121,
        MicEQPreampGain = 10122,
        MicEQBand1 = 10123,
        MicEQBand2 = 10124,
        MicEQBand3 = 10125,
        MicEQBand4 = 10126,
        MicEQBand5 = 10127,
        MicEQBand6 = 10128,
        MicEQBand7 = 10129,
        MicEQBand8 = 10130,
        MicNoiseEnable = 10131,
        MicNoiseLevel = 10132,
        MicEchoEnable = 10133,
        MicVoiceFcsEnable = 10134,
        MicVoiceFcsValue = 10135,
        MicReverbEnable = 10136,
        MicReverbActivePreset = 10137,
        MicReverbEnumPreset = 10138,
        MicReverbSavePreset = 10139,
        MicReverbRemovePreset = 10140,
        /// <summary>
        /// Mute, boost and source configuration controls continue the same 10100 block without a
        /// gap after the reverb preset controls.
        /// </summary>
        MicrophoneMasterMute = 10141,
        MicrophoneBoost = 10142,
        MicrophoneConfigEnumSource = 10143,
        MicrophoneConfigEnumType = 10144,
        MicrophoneConfigMic1Type = 10145,
        MicrophoneConfigMic2Type = 10146,

        MicLineMic1Config = 10147,
        MicLineMic2Config = 10148,
        MicEnumVIPSource = 10149,
        MicVIPSourceSelect = 10150,

        // System Default Microphone (Windows)
        MicWindowsDefault = 10151,

        // MIC Group 2
        Mic2VoiceFXEnable = 10201,
        /// <summary>
        /// Second microphone controls start at 10201, which is group 102 times 100. The block
        /// covers voice FX presets, smart volume, EQ and reverb enable, but no voice FX tuning,
        /// noise or echo controls.
        /// </summary>
        Mic2VoiceFXActivePreset = 10202,
        Mic2VoiceFXEnumPreset = 10203,
        Mic2VoiceFXSavePreset = 10204,
        Mic2VoiceFXRemovePreset = 10205,
        Mic2SmrtVolEnable = 10206,
        Mic2SmrtVolValue = 10207,
        Mic2EQEnable = 10208,
        Mic2EQActivePreset = 10209, //Active Preset Name
        Mic2EQEnumPreset = 10210,
        Mic2EQSavePreset = 10211,
        Mic2EQRemovePreset = 10212,
        Mic2EQPreampGain = 10213,
        Mic2EQBand1 = 10214,
        Mic2EQBand2 = 10215,
        Mic2EQBand3 = 10216,
        Mic2EQBand4 = 10217,
        Mic2EQBand5 = 10218,
        Mic2EQBand6 = 10219,
        Mic2EQBand7 = 10220,
        Mic2EQBand8 = 10221,
        Mic2ReverbEnable = 10222,

        // MIC Reverb Tab Panel
        MicReverbRoomLevel = 10301,
        /// <summary>
        /// Reverb tuning parameters occupy 10301 to 10331, the block of MicReverb group 103.
        /// </summary>
        MicReverbRoomHF = 10302,
        MicReverbRoomLF = 10303,
        MicReverbDecayTime = 10304,
        MicReverbDecayHFRatio = 10305,
        MicReverbDecayLFRatio = 10306,
        MicReverbReflectionsLevel = 10307,
        MicReverbReflectionsDelay = 10308,
        MicReverbReverbLevel = 10309,
        MicReverbReverbDelay = 10310,
        MicReverbSize = 10311,
        MicReverbDiffusion = 10312,
        MicReverbAirAbsorptionHF = 10313,
        MicReverbDecayTimeScale = 10314,
        MicReverbDecayHFLimit = 10315,
        MicReverbReflectionsLevelScale = 10316,
        MicReverbReflectionsDelayScale = 10317,
        MicReverbReverbLevelScale = 10318,
        MicReverbReverbDelayScale = 10319,
        MicReverbHFCutOff = 10320,
        MicReverbLFCutOff = 10321,
        MicReverbDetuneRate = 10322,
        MicReverbDetuneDepth = 10323,
        MicReverbEchoDepth = 10324,
        MicReverbEchoRate = 10325,
        MicReverbDetuneRateScale = 10326,
        MicReverbEchoRateScale = 10327,
        MicReverbReflectionsPanAzimuth = 10328,
        MicReverbReflectionsPanDiverge = 10329,
        MicReverbReverbPanAzimuth = 10330,
        MicReverbReverbPanDiverge = 10331,

        /// <summary>
        /// Invalid is negative, so it falls outside every group block. default(MeltazoControlID) is
        /// 0, not Invalid, so a field meant to hold no control has to be set to Invalid explicitly.
        /// </summary>
        Invalid = -1
    }
    /// <summary>
    /// These values are zero-based and numbered independently of MeltazoGroupID (for example Mixer
    /// is 5 here but 4 there). A value of one enum cannot be cast to the other.
    /// </summary>
    public enum MeltazoFeaturesID
    {
        // Sound group
        THXTruStudioPro = 0, // GROUP_THX_TruStudio_Pro

        /// <summary>
        /// Numbers continue from 0 without gaps up to Profile at 19, so a feature ID can serve as
        /// an index into a 20-entry array.
        /// </summary>
        MicLineIn = 1, // GROUP_MIC_INPUT
        ScoutMode = 2, // GROUP_SCOUT_MODE
        // Features in device
        SpeakerHeadphone = 3, // GROUP_HEADPHONE_WIZARD
        Cinematic = 4, // GROUP_CINEMATIC
        Mixer = 5, // GROUP_DIRECT_MODE
        Equalizer = 6, // GROUP_SPEAKER_EQ
        Karaoke = 7, // GROUP_PITCHSHIFT
        JackSetup = 8, // GROUP_JACKSETUP
        EAXReverb = 9, // GROUP_EAX_Environment
        /// <summary>
        /// The trailing comments link each feature to a group or list constant defined elsewhere
        /// and do not change the numeric values.
        /// </summary>
        AdvanceFeatures = 10, // CommonData.MalCtrlList
        SBUpgradePage = 11,    // GROUP_SB_UPGRADE    
        SBGamingPage = 12,    // GROUP_SB_GAMING
        THXDemoPage = 13,    // GROUP_THX_DEMO
        CrystalVoiceDemoPage = 14,    // GROUP_THX_CRYSTALVOICE_DEMO
        HWSpkProfile = 15,  // HW profile feature for playback
        HWMicProfile = 16,  // HW profile feature for recording
        SBXEqualizer = 17,  // SBX eqalizer with +/- 15db
        ProductPage = 18, // Native product page
        Profile = 19,
    }
    public enum MeltazoFeaturesListType
    {
        /// <summary>
        /// Implicitly numbered 0 to 3, so AllFeaturesList is 3 and sorts after the three single
        /// lists.
        /// </summary>
        PlaybackFeaturesList = 0,
        RecordingFeaturesList,
        DeviceFeaturesList,
        AllFeaturesList
    }
    public enum DownloadUpdateStatus
    {
        /// <summary>
        /// Proceed values come before Cancel values, and Unknown is 4, past every real decision.
        /// </summary>
        ProceedDownload = 0,
        ProceedInstall = 1,
        CancelDownload = 2,
        CancelUpdate = 3,
        Unknown = 4
    }
    public delegate void DownloadUpdateStatusChangedEvent(DownloadUpdateStatus AStatus);

    public delegate void ActivePlaybackEndpointChangedNotify();

    public enum HotKeyTask : uint
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is no task. The rest follow implicitly: SBX 2, VoiceFx 3,
        /// Profile1 4, Profile2 5, Profile3 6.
        /// </summary>
        ScoutModeOn = 1,
        SBX,
        VoiceFx,
        Profile1,
        Profile2,
        Profile3
    }
    public delegate void HotKeyStatusChangedEventHandle(String AEndpointID);

    /// <summary>
    /// Events for profile selection/avater/delete changes
    /// </summary>
    public enum MeltazoAppSavedProfileType
    {
        /// <summary>
        /// Standard is 0, so default(MeltazoAppSavedProfileType) reads as a standard profile.
        /// </summary>
        ProfileTypeStandard = 0,
        ProfileTypeCustom,
    }
    public enum MeltazoAppSavedProfileStatusID
    {
        /// <summary>
        /// Implicitly numbered 0 to 3; ProfileChanged is also what an uninitialized status reads
        /// as.
        /// </summary>
        ProfileChanged = 0,
        ProfileListChanged,
        ProfileItemAdded,
        ProfileItemDeleted
    }
    /// <summary>
    /// As a struct, the tag is copied when assigned or boxed into an object field, so changing a
    /// local copy leaves a stored tag unchanged.
    /// </summary>
    public struct CustomComboboxTag
    {
        public int ID;
        public bool IsFactory;
    }
    public struct MeltazoAppSavedProfileInfo
    {
        /// <summary>
        /// Copying this struct copies the Hashtable reference, not its contents, so every copy
        /// shares and mutates the same ContentXMLList.
        /// </summary>
        public MeltazoAppSavedProfileType ProfileType;
        public string ProfileFileName;
        public string DisplayName;
        public Hashtable ContentXMLList;
        public string AvatarFileName;    // just only file Name without full path
    }
    public struct HWProfileEffectItem
    {
        /// <summary>
        /// Its fields match FWSavedProfileEffectItem exactly, but the types are distinct, so moving
        /// an item between them means copying field by field.
        /// </summary>
        public MeltazoControlID MalCtrlID;
        public stEffectsParamDetail ParamDetail;
        public string ParamDetailString;
    }
    public delegate void MeltazoAppSavedProfileStatusChangedEventHandler<T>(MeltazoAppSavedProfileStatusID AID);
    /// <summary>
    /// The bool travels with each status change, so the sender decides per event whether profile
    /// detail should be refreshed immediately.
    /// </summary>
    public delegate void MeltazoHWProfileStatusChangedEventHandler(Object sender, MeltazoHWProfileStatusID AID, bool AUpdateProfileDetailNow);
    /// <summary>
    /// The members are implicitly numbered 0 to 7 and match MeltazoFWSavedProfileStatusID member
    /// for member. The two remain distinct types, so converting between them relies on casting
    /// through the number.
    /// </summary>
    public enum MeltazoHWProfileStatusID
    {
        ProfileNameChanged = 0,
        ProfileAvatarChanged,
        ProfileInfoChanged,
        ProfileDetailChanged,
        ProfileSelectedChanged,
        MeltazoFeatureChanged,
        ProfileLoadStarted,
        ProfileLoadCompleted
    }

    public struct FWSavedProfileEffectItem
    {
        /// <summary>
        /// Same three fields as HWProfileEffectItem. A change to one struct's fields needs the same
        /// change in the other, or the two stop lining up.
        /// </summary>
        public MeltazoControlID MalCtrlID;
        public stEffectsParamDetail ParamDetail;
        public string ParamDetailString;
    }
    public delegate void MeltazoFWSavedProfileStatusChangedEventHandler(Object sender, MeltazoFWSavedProfileStatusID AID, bool AUpdateProfileDetailNow);
    /// <summary>
    /// These ordinals match MeltazoHWProfileStatusID. Reordering one enum without the other breaks
    /// any numeric conversion between them.
    /// </summary>
    public enum MeltazoFWSavedProfileStatusID
    {
        ProfileNameChanged = 0,
        ProfileAvatarChanged,
        ProfileInfoChanged,
        ProfileDetailChanged,
        ProfileSelectedChanged,
        MeltazoFeatureChanged,
        ProfileLoadStarted,
        ProfileLoadCompleted
    }

    /// <summary>
    /// Implicitly numbered 0 to 2, in the order combo jack, duplicate location and multi-jack link.
    /// </summary>
    public enum JackConfigExInfoType
    {
        configExHPComboJackInfo = 0,
        configExDuplicateJackLocationInfo,
        configExMultiJackLinkInfo
    }

    // Status for each jack or headsetCombo Jack
    // This structure should have same value with _stJackStatus structure in ctsconst.h 
    public struct JackStatus
    { // Do not use this value to get Jack Description string
        /// <summary>
        /// JackID and Connected together give a default JackStatus of jack 0, disconnected.
        /// </summary>
        public int JackID;
        public bool Connected;

        // Indication bit definition (32bits):
        //     XXXX 0000 0000 0TTT TTTT TTTT TTTT FFFF
        //     X - Unused bits, would be filled as 0s
        //     T - PinConfig type
        //     F - Sub fuction on Jack (headphone or headset or reserved for test mode)
        public PinConfig Config;

        /// <summary>
        /// New fields belong after these, so the field order that matches the native structure is
        /// kept. Without a StructLayout attribute, a C# struct uses sequential layout by default.
        /// </summary>
        public int ConfigExOrder;
        public int ConfigExCustomJack;
        public int ConfigExDupLocation; //Duplicate Jack Location which reported from codec driver
    }
} // End of namespace Meltazo
