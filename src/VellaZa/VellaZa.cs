/*
 * Declares numeric parameter identifiers grouped by feature, plus fixed-layout records for passing
 * data through the runtime's interop marshaler. Every enum member has an explicit value, so its
 * number is fixed by its literal and not by its position. Several enums keep their per-setting ids
 * low and place a shared block of preset operations at 0x100–0x104. The structs use sequential
 * layout with 4-byte packing and embed fixed-length arrays through MarshalAs ByValArray. As a
 * result, their field order and SizeConst values set the byte layout the marshaler produces. No
 * methods are declared; the types carry only values and layout.
 */
using System.Runtime.InteropServices;

namespace VellaZa
{
    /// <summary>
    /// Because each value is written out, adding or reordering members never renumbers existing
    /// ones; only editing a literal changes the number an id carries.
    /// </summary>
    public enum _etParamSurroundType
    {
        eParamSurroundType_Active = 0,
    }
    public enum _etParamUSBPowerOverdrive
    {
        eParamUSBPowerOverdrive_Enable = 0,
        eParamUSBPowerOverdrive_OffCurrent = 1,
        eParamUSBPowerOverdrive_OnCurrent = 2,
    }
    public enum _etParamLEDControl
    {
        eParamLEDControl_OnOff = 0,
        eParamLEDMode = 1,
        eParamLEDIntensity = 2,
        eParamLEDPulsation = 3,
    }
    public enum _etParamGraphicEQ
    {
        /// <summary>
        /// The ten per-band gains run contiguously after Enable (0) and PreampGain (1): band n is n
        /// + 2, so Band0 is 2 and Band9 is 11.
        /// </summary>
        eParamGraphicEQ_Enable = 0,
        eParamGraphicEQ_PreampGain = 1,
        eParamGraphicEQ_Band0_Gain = 2,
        eParamGraphicEQ_Band1_Gain = 3,
        eParamGraphicEQ_Band2_Gain = 4,
        eParamGraphicEQ_Band3_Gain = 5,
        eParamGraphicEQ_Band4_Gain = 6,
        eParamGraphicEQ_Band5_Gain = 7,
        eParamGraphicEQ_Band6_Gain = 8,
        eParamGraphicEQ_Band7_Gain = 9,
        eParamGraphicEQ_Band8_Gain = 10,
        eParamGraphicEQ_Band9_Gain = 11,
        /// <summary>
        /// Preset operations start at 0x100 (256), leaving 0–255 for settings. The Reverb,
        /// VIP_MicEQ and VIP_VoiceFX enums use the same five values 0x100–0x104. So in any of these
        /// four enums, a value at or above 0x100 is a preset operation rather than a setting.
        /// </summary>
        eParamGraphicEQ_EnumPreset = 0x100,
        eParamGraphicEQ_EnumAllPresets = 0x101,
        eParamGraphicEQ_ActivePreset = 0x102,
        eParamGraphicEQ_SavePreset = 0x103,
        eParamGraphicEQ_RemovePreset = 0x104,
    }
    public enum _etParamHWProfileControl
    {
        eParamNumHWProfileTHX = 0,
        eParamHWProfileTHX = 1,
        eParamHWProfileTHX_Valid = 2,
        eParamLoadHWProfileTHX = 3,
        eParamQueryHWProfileTHX = 4,
    }
    public enum _etParamLineNoiseReduction
    {
        /// <summary>
        /// This is the only member. Cast to an unsigned 32-bit field such as
        /// _stCallbackParam.paramId, -1 becomes 0xFFFFFFFF (4294967295).
        /// </summary>
        eParamLineNoiseReduction_Invalid = -1,
    }
    /// <summary>
    /// Values 0–21 are contiguous with no gaps, giving 22 members.
    /// </summary>
    public enum _etParamMeltazoDeviceControl
    {
        eParamMeltazoDeviceControl_LineOutConfig = 0,
        eParamMeltazoDeviceControl_LineMic1Config = 1,
        eParamMeltazoDeviceControl_LineMic2Config = 2,
        eParamMeltazoDeviceControl_SpdifOutSourceSelect = 3,
        eParamMeltazoDeviceControl_SPDIFIn_Status = 4,
        eParamMeltazoDeviceControl_SPDIFIn_BitMatchedRecord = 5,
        eParamMeltazoDeviceControl_HeadphoneJack_MuteSpeaker = 6,
        eParamMeltazoDeviceControl_HeadphoneJack_OptimizeHP = 7,
        eParamMeltazoDeviceControl_JackInfo = 8,
        eParamMeltazoDeviceControl_JackStatus = 9,
        eParamMeltazoDeviceControl_DeviceConfiguration = 10,
        eParamMeltazoDeviceControl_EnumDeviceConfiguration = 11,
        eParamMeltazoDeviceControl_EnumMultiplexInputs = 12,
        eParamMeltazoDeviceControl_MultiplexInput = 13,
        eParamMeltazoDeviceControl_EnumMultiplexOutputs = 14,
        eParamMeltazoDeviceControl_MultiplexOutput = 15,
        eParamMeltazoDeviceControl_HeadphoneLoadSelect = 16,
        eParamMeltazoDeviceControl_RetainHeadphoneLoadSetting = 17,
        eParamMeltazoDeviceControl_EnumAssociatedDevices = 18,
        eParamMeltazoDeviceControl_BlueToothDeviceInfo = 19,
        eParamMeltazoDeviceControl_FirmwareVersionString = 20,
        eParamMeltazoDeviceControl_FirmwareVersionStringEx = 21,
    }
    public enum _etParamMiscellaneous
    {
        eParamMiscellaneous_SingleCommand = 0,
        eParamMiscellaneous_MultipleCommands = 1,
        eParamMiscellaneous_XPlusModeEnable = 2,
        eParamMiscellaneous_APOEnable = 3,
    }
    public enum _etParamPitchShift
    {
        eParamPitchShift_Enable = 0,
        eParamPitchShift_ShiftFactor = 1,
    }
    /// <summary>
    /// Values 0–19 are contiguous, giving 20 members.
    /// </summary>
    public enum _etParamProcessingControl
    {
        eParamProcessingControl_SpeakerConfig = 0,
        eParamProcessingControl_PhysicalSpeakerConfig = 1,
        eParamProcessingControl_SizeSpeakerConfig = 2,
        eParamProcessingControl_EnumSpeakerConfig = 3,
        eParamProcessingControl_VIPSourceSelect = 4,
        eParamProcessingControl_MasterSampleRate = 5,
        eParamProcessingControl_EnumVIPSource = 6,
        eParamProcessingControl_DirectMode = 7,
        eParamProcessingControl_StereoDirectMode = 8,
        eParamProcessingControl_SPDIFInPassThrough = 9,
        eParamProcessingControl_SPDIFOutPassThrough = 10,
        eParamProcessingControl_HighPowerAmplifier = 11,
        eParamProcessingControl_EnumSpeakersModel = 12,
        eParamProcessingControl_SpeakersModelInfo = 13,
        eParamProcessingControl_SpeakersModel = 14,
        eParamProcessingControl_EnumSpeakersPreset = 15,
        eParamProcessingControl_SpeakersPreset = 16,
        eParamProcessingControl_SpeakersHRTFMode = 17,
        eParamProcessingControl_EnumSpeakersOutputTarget = 18,
        eParamProcessingControl_SpeakersOutputTarget = 19,
    }
    public enum _etParamProductInfo
    {
        eParamProductInfo_GUID = 0,
    }
    /// <summary>
    /// Reverb settings occupy 0–31 contiguously (32 values), so 32–255 are unused before the preset
    /// block at 0x100.
    /// </summary>
    public enum _etParamReverb
    {
        eParamReverb_Enable = 0,
        eParamReverb_RoomLevel = 1,
        eParamReverb_RoomHF = 2,
        eParamReverb_RoomLF = 3,
        eParamReverb_DecayTime = 4,
        eParamReverb_DecayHFRatio = 5,
        eParamReverb_DecayLFRatio = 6,
        eParamReverb_ReflectionsLevel = 7,
        eParamReverb_ReflectionsDelay = 8,
        eParamReverb_ReverbLevel = 9,
        eParamReverb_ReverbDelay = 10,
        eParamReverb_Size = 11,
        eParamReverb_Diffusion = 12,
        eParamReverb_AirAbsorptionHF = 13,
        eParamReverb_DecayTimeScale = 14,
        eParamReverb_DecayHFLimit = 15,
        eParamReverb_ReflectionsLevelScale = 16,
        eParamReverb_ReflectionsDelayScale = 17,
        eParamReverb_ReverbLevelScale = 18,
        eParamReverb_ReverbDelayScale = 19,
        eParamReverb_HFCutOff = 20,
        eParamReverb_LFCutOff = 21,
        eParamReverb_DetuneRate = 22,
        eParamReverb_DetuneDepth = 23,
        eParamReverb_EchoDepth = 24,
        eParamReverb_EchoRate = 25,
        eParamReverb_DetuneRateScale = 26,
        eParamReverb_EchoRateScale = 27,
        eParamReverb_ReflectionsPanAzimuth = 28,
        eParamReverb_ReflectionsPanDiverge = 29,
        eParamReverb_ReverbPanAzimuth = 30,
        eParamReverb_ReverbPanDiverge = 31,
        eParamReverb_EnumPreset = 0x100,
        eParamReverb_EnumAllPresets = 0x101,
        eParamReverb_ActivePreset = 0x102,
        eParamReverb_SavePreset = 0x103,
        eParamReverb_RemovePreset = 0x104,
    }
    public enum _etParamSimpleSurround
    {
        eParamSimpleSurround_Enable = 0,
        eParamSimpleSurround_Level = 1,
    }
    public enum _etParamSirenControl
    {
        eParamSirenControl_Enable = 0,
    }
    public enum _etParamSmartVolume
    {
        eParamSmartVolume_Enable = 0,
        eParamSmartVolume_Strength = 1,
        eParamSmartVolume_Mode = 2,
    }
    /// <summary>
    /// Eight channels keep one fixed order (FrontLeft, FrontRight, FrontCenter, LFE, RearLeft,
    /// RearRight, SurroundLeft, SurroundRight) across three runs of eight. For channel position k
    /// counted from 0, Level is 1 + k, Invert is 9 + k and Delay is 17 + k. For example, LFE at k =
    /// 3 gives 4, 12 and 20.
    /// </summary>
    public enum _etParamSpeakerCalibrator
    {
        eParamSpeakerCalibrator_CenterEQ = 0,
        eParamSpeakerCalibrator_FrontLeft_Level = 1,
        eParamSpeakerCalibrator_FrontRight_Level = 2,
        eParamSpeakerCalibrator_FrontCenter_Level = 3,
        eParamSpeakerCalibrator_LFE_Level = 4,
        eParamSpeakerCalibrator_RearLeft_Level = 5,
        eParamSpeakerCalibrator_RearRight_Level = 6,
        eParamSpeakerCalibrator_SurroundLeft_Level = 7,
        eParamSpeakerCalibrator_SurroundRight_Level = 8,
        eParamSpeakerCalibrator_FrontLeft_Invert = 9,
        eParamSpeakerCalibrator_FrontRight_Invert = 10,
        eParamSpeakerCalibrator_FrontCenter_Invert = 11,
        eParamSpeakerCalibrator_LFE_Invert = 12,
        eParamSpeakerCalibrator_RearLeft_Invert = 13,
        eParamSpeakerCalibrator_RearRight_Invert = 14,
        eParamSpeakerCalibrator_SurroundLeft_Invert = 15,
        eParamSpeakerCalibrator_SurroundRight_Invert = 16,
        eParamSpeakerCalibrator_FrontLeft_Delay = 17,
        eParamSpeakerCalibrator_FrontRight_Delay = 18,
        eParamSpeakerCalibrator_FrontCenter_Delay = 19,
        eParamSpeakerCalibrator_LFE_Delay = 20,
        eParamSpeakerCalibrator_RearLeft_Delay = 21,
        eParamSpeakerCalibrator_RearRight_Delay = 22,
        eParamSpeakerCalibrator_SurroundLeft_Delay = 23,
        eParamSpeakerCalibrator_SurroundRight_Delay = 24,
        eParamSpeakerCalibrator_MasterVolume = 25,
        eParamSpeakerCalibrator_Mute = 26,
        /// <summary>
        /// 256 stands apart from the 0–26 run. It equals 0x100, but this enum defines no preset
        /// operations.
        /// </summary>
        eParamSpeakerCalibrator_MaxSpeakerDistance = 256,
    }
    public enum _etParamSpeakerEnhancement
    {
        eParamSpeakerEnhancement_EQEnable = 0,
        eParamSpeakerEnhancement_BypassAttenuation = 1,
        eParamSpeakerEnhancement_EnumPreset = 2,
        eParamSpeakerEnhancement_EnumPresetV2 = 3,
        eParamSpeakerEnhancement_Preset = 4,
    }
    public enum _etParamSystemMicrophoneConfig
    {
        eParamSystemMicrophoneConfig_EnumMicrophoneSource = 0,
        eParamSystemMicrophoneConfig_EnumMicrophoneType = 1,
        eParamSystemMicrophoneConfig_Mic1Type = 2,
        eParamSystemMicrophoneConfig_Mic2Type = 3,
    }
    /// <summary>
    /// Six value kinds, numbered 0 to 5 without gaps.
    /// </summary>
    public enum _etParamType
    {
        eParamType_Float = 0,
        eParamType_Bool = 1,
        eParamType_Dword = 2,
        eParamType_LongInt = 3,
        eParamType_Select = 4,
        eParamType_VarSize = 5,
    }
    public enum _etParamVIP_AEC
    {
        eParamVIP_AEC_Enable = 0,
        eParamVIP_AEC_Acoust_DelayMs = 1,
        eParamVIP_AEC_AutoDelay_Enable = 2,
    }
    public enum _etParamVIP_DualMicEndFiring
    {
        eParamVIP_DualMicEndFiring_Invalid = -1,
    }
    public enum _etParamVIP_MicArray
    {
        eParamVIP_MicArray_Enable = 0,
        eParamVIP_MicArray_MicDistance = 1,
        eParamVIP_MicArray_WedgeAngle = 2,
        eParamVIP_MicArray_SourceAngle = 3,
    }
    /// <summary>
    /// The eight bands (n from 0 to 7) are laid out in three runs: Level is 2 + n, CenterFreq is 10
    /// + n and Width is 18 + n. For example, Band5's width id is 18 + 5 = 23.
    /// </summary>
    public enum _etParamVIP_MicEQ
    {
        eParamVIP_MicEQ_Enable = 0,
        eParamVIP_MicEQ_PreampGain = 1,
        eParamVIP_MicEQ_Band0_Level = 2,
        eParamVIP_MicEQ_Band1_Level = 3,
        eParamVIP_MicEQ_Band2_Level = 4,
        eParamVIP_MicEQ_Band3_Level = 5,
        eParamVIP_MicEQ_Band4_Level = 6,
        eParamVIP_MicEQ_Band5_Level = 7,
        eParamVIP_MicEQ_Band6_Level = 8,
        eParamVIP_MicEQ_Band7_Level = 9,
        eParamVIP_MicEQ_Band0_CenterFreq = 10,
        eParamVIP_MicEQ_Band1_CenterFreq = 11,
        eParamVIP_MicEQ_Band2_CenterFreq = 12,
        eParamVIP_MicEQ_Band3_CenterFreq = 13,
        eParamVIP_MicEQ_Band4_CenterFreq = 14,
        eParamVIP_MicEQ_Band5_CenterFreq = 15,
        eParamVIP_MicEQ_Band6_CenterFreq = 16,
        eParamVIP_MicEQ_Band7_CenterFreq = 17,
        eParamVIP_MicEQ_Band0_Width = 18,
        eParamVIP_MicEQ_Band1_Width = 19,
        eParamVIP_MicEQ_Band2_Width = 20,
        eParamVIP_MicEQ_Band3_Width = 21,
        eParamVIP_MicEQ_Band4_Width = 22,
        eParamVIP_MicEQ_Band5_Width = 23,
        eParamVIP_MicEQ_Band6_Width = 24,
        eParamVIP_MicEQ_Band7_Width = 25,
        eParamVIP_MicEQ_EnumPreset = 0x100,
        eParamVIP_MicEQ_EnumAllPresets = 0x101,
        eParamVIP_MicEQ_ActivePreset = 0x102,
        eParamVIP_MicEQ_SavePreset = 0x103,
        eParamVIP_MicEQ_RemovePreset = 0x104,
    }
    public enum _etParamVIP_MicSmartVolume
    {
        eParamVIP_MicSmartVolume_Enable = 0,
        eParamVIP_MicSmartVolume_Strength = 1,
    }
    public enum _etParamVIP_NoiseReduction
    {
        eParamVIP_NoiseReduction_Enable = 0,
        eParamVIP_NoiseReduction_Strength = 1,
        eParamVIP_NoiseReduction_StrengthV2 = 2,
    }
    public enum _etParamVIP_Silencer
    {
        eParamVIP_Silencer_Enable = 0,
    }
    public enum _etParamVIP_VoiceFX
    {
        eParamVIP_VoiceFX_Enable = 0,
        eParamVIP_VoiceFX_FormantFreq1 = 1,
        eParamVIP_VoiceFX_FormantFreq2 = 2,
        eParamVIP_VoiceFX_FormantFreq3 = 3,
        eParamVIP_VoiceFX_PitchMod = 4,
        eParamVIP_VoiceFX_EnvelopeMod = 5,
        eParamVIP_VoiceFX_PitchVariability = 6,
        eParamVIP_VoiceFX_QuiverDepth = 7,
        eParamVIP_VoiceFX_ContourDepth = 8,
        eParamVIP_VoiceFX_EnumPreset = 0x100,
        eParamVIP_VoiceFX_EnumAllPresets = 0x101,
        eParamVIP_VoiceFX_ActivePreset = 0x102,
        eParamVIP_VoiceFX_SavePreset = 0x103,
        eParamVIP_VoiceFX_RemovePreset = 0x104,
    }
    public enum _etParamWaveTest
    {
        eParamWaveTest_SpeakerWhiteNoiseTest = 0,
    }
    public enum _etParamXBass
    {
        eParamXBass_Enable = 0,
        eParamXBass_Strength = 1,
        eParamXBass_Freq_Hz = 2,
    }
    /// <summary>
    /// Twelve contiguous ids, 0 to 11.
    /// </summary>
    public enum _etParamXena2Control
    {
        eParamXena2Control_SlotcardStatus = 0,
        eParamXena2Control_HeadsetStatus = 1,
        eParamXena2Control_Pulsation = 2,
        eParamXena2Control_Intensity = 3,
        eParamXena2Control_BatteryLevel = 4,
        eParamXena2Control_BatteryLevelStepSize = 5,
        eParamXena2Control_BatteryChargingStatus = 6,
        eParamXena2Control_LowBattStatus = 7,
        eParamXena2Control_USBPowered = 8,
        eParamXena2Control_PollingInterval = 9,
        eParamXena2Control_TxVersion = 10,
        eParamXena2Control_RxVersion = 11,
    }
    /// <summary>
    /// Four contiguous modes, 0 to 3.
    /// </summary>
    public enum _etRestoreState
    {
        eRestoreState_LastState = 0,
        eRestoreState_Default = 1,
        eRestoreState_InstallationDefault = 2,
        eRestoreState_AllDefault = 3,
    }
    /// <summary>
    /// Sequential layout keeps fields in declaration order, and Pack = 4 caps each field's
    /// alignment at four bytes. Reordering fields or changing any SizeConst therefore shifts the
    /// offsets the marshaler uses.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stAssociatedDeviceInfo
    {
        public int index;
        /// <summary>
        /// This is an inline array of 32 16-bit units (64 bytes). With index (4 bytes) and deviceId
        /// (260 × 2 = 520 bytes), the struct marshals to 4 + 64 + 520 = 588 bytes, a multiple of
        /// four.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public ushort[] DeviceName;
        /// <summary>
        /// When copying to native memory, ByValArray marshaling needs the managed array to hold
        /// exactly SizeConst elements. An array that is too short makes marshaling throw
        /// ArgumentException, so allocate 260 elements before use.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public ushort[] deviceId;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stCallbackParam
    {
        public _etFeature featureId;
        /// <summary>
        /// paramId is unsigned while the parameter enums are int-based, so storing an enum member
        /// here needs an explicit cast. A -1 member stored here reads back as 4294967295.
        /// </summary>
        public uint paramId;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stContextInfo
    {
        public _etContext contextId;
        /// <summary>
        /// This holds 32 signed 8-bit units (32 bytes), unlike the 16-bit ushort arrays in the
        /// other records. It must still have exactly 32 elements when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public sbyte[] szDescription;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stDirectMonitorInputSourceInfo
    {
        public int index;
        public _etDirectMonitorInputSource source;
        /// <summary>
        /// These are the same two inline arrays as in _stAssociatedDeviceInfo (64 and 520 bytes),
        /// but here they sit between source and state. Their size therefore fixes the offset of
        /// state.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public ushort[] DeviceName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public ushort[] deviceId;
        public int state;
    }
    /// <summary>
    /// Both multiplex records share one 8-byte shape: a 4-byte int index followed by a 4-byte uint
    /// item, with no padding between them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stEnumMultiplexInputItemsData
    {
        public int index;
        public uint dwItem;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stEnumMultiplexOutputsItemsData
    {
        public int index;
        public uint dwItem;
    }
    /// <summary>
    /// This has the same 8-byte index-plus-uint shape as the multiplex records, with the second
    /// field holding a mask.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stEnumSpeakerConfigData
    {
        public int index;
        public uint speakerMask;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stEnumSpeakerEnhancementPreset
    {
        public _stSpeakerEnhancementPreset SEPreset;
        /// <summary>
        /// displayName is 64 16-bit units (128 bytes) and imageFile is 260 units (520 bytes). Both
        /// follow the nested SEPreset, so they start after its full size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public ushort[] displayName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public ushort[] imageFile;
    }
    /// <summary>
    /// The field sequence is identical to _stEnumSpeakerEnhancementPreset with presetId appended.
    /// The two records share every offset up to the end of imageFile and differ only by 4 trailing
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stEnumSpeakerEnhancementPresetV2
    {
        public _stSpeakerEnhancementPreset SEPreset;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public ushort[] displayName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public ushort[] imageFile;
        public uint presetId;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stEventInfo
    {
        /// <summary>
        /// The @ prefix lets the field use the C# keyword event as its name. Only the field's order
        /// and type affect the marshaled layout, not its name.
        /// </summary>
        public _etEventMask @event;
        public _utEventData eventData;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stFeatureInfo
    {
        public _etFeature featureId;
        /// <summary>
        /// szDescription is 32 bytes and szVersion is 16 bytes, both 8-bit units. Each array must
        /// have exactly its SizeConst length when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public sbyte[] szDescription;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public sbyte[] szVersion;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stHardwareInfo
    {
        public _etHardwareInfoType infoType;
        /// <summary>
        /// infoType precedes info in sequential order; swapping them would change both offsets.
        /// </summary>
        public _utInfo info;
    }
}
