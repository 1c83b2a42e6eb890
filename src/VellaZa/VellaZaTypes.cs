using System.Runtime.InteropServices;

namespace VellaZa
{
    /// <summary>
    /// Interop types of the device-control component that VellaZa.cs and the program name beside
    /// the ones declared there.
    /// </summary>
    public enum _etFeature
    {
        eFeature_System_ProcessingControl = 0,
        eFeature_System_DeviceControl = 1,
        eFeature_System_Miscellaneous = 2,
        eFeature_System_ProductInfo = 3,
        eFeature_System_LEDControl = 4,
        eFeature_System_HWProfileControl = 5,
        eFeature_System_USBPowerOverdrive = 6,
        eFeature_System_SirenControl = 7,
        eFeature_System_MicrophoneConfig = 8,
        eFeature_System_WaveTest = 9,
        eFeature_System_Xena2Control = 10,
        eFeature_EffectsProfile = 11,
        eFeature_Effects_SimpleSurround = 12,
        eFeature_Effects_CMSS3D = 13,
        eFeature_Effects_Crystalizer = 14,
        eFeature_Effects_XBass = 15,
        eFeature_Effects_SmartVolume = 16,
        eFeature_Effects_DialogPlus = 17,
        eFeature_Effects_BassManagement = 18,
        eFeature_Effects_GraphicEQ = 19,
        eFeature_Effects_EAX3 = 20,
        eFeature_Effects_EAXEnvironment = 21,
        eFeature_Effects_SpeakerCalibrator = 22,
        eFeature_Effects_SpeakerEnhancement = 23,
        eFeature_Effects_PitchShift = 24,
        eFeature_Effects_Reverb = 25,
        eFeature_Effects_VIP_AEC = 26,
        eFeature_Effects_VIP_MicArray = 27,
        eFeature_Effects_VIP_MicSmartVolume = 28,
        eFeature_Effects_VIP_NoiseReduction = 29,
        eFeature_Effects_VIP_VoiceFX = 30,
        eFeature_Effects_VIP_MicEQ = 31,
        eFeature_Effects_VIP_Silencer = 32,
        eFeature_Effects_ScoutMode = 33,
        eFeature_System_Battery = 34,
    }
    /// <summary>
    /// One bit per kind of event, so a callback may carry several at once.
    /// </summary>
    public enum _etEventMask
    {
        eEvent_ParamChange = 0x01,
        eEvent_ConfigChange = 0x02,
        eEvent_ContextChange = 0x04,
        eEvent_DeviceReset = 0x08,
        eEvent_External = 0x10,
        eEvent_FeatureRequery = 0x20,
    }
    public enum _etContext
    {
    }
    public enum _etDirectMonitorInputSource
    {
    }
    public enum _etHardwareInfoType
    {
    }
    /// <summary>
    /// C unions: every member starts at offset 0; no member is read by the program.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 4)]
    public struct _utEventData
    {
    }
    [StructLayout(LayoutKind.Explicit, Pack = 4)]
    public struct _utInfo
    {
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _stSpeakerEnhancementPreset
    {
        public uint speakerConfig;
        public uint index;
    }
    /// <summary>
    /// One effect parameter of a firmware profile: ParamType is a _etParamType value and
    /// ParamValue holds its four bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stEffectsParamDetail
    {
        public uint ProfileEffectID;
        public uint ProfileEffectParamID;
        public uint ParamType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ParamValue;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stProfileInfo
    {
        public uint ProfileIndex;
        public uint ProfileMainID;
        public uint ProfileSubID;
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsDefault;
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsCustomizable;
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsAutoSave;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stActiveProfile
    {
        public uint ProfileIndex;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stProfileAvatarID
    {
        public uint index;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stMiscellaneousSingleCommand
    {
        public uint paramType;
        public uint paramSrcID;
        public float flValue;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stBatteryInfo
    {
        public int MinLevel;
        public int MaxLevel;
        public int StepSize;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stFirmwareVersionStringEx
    {
        public uint dwVendorID;
        public uint dwProductID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szFirmwareVersionString;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szDeviceDisplayName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szSerialNumberString;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stPresetInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public ushort[] presetName;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct stEnumPresetData
    {
        public stPresetInfo presetInfo;
    }
    /// <summary>
    /// The type of a single command's value: _etParamType + 1, so that 0 stays unknown.
    /// </summary>
    public enum etMiscellaneousSingleCommandParamType : uint
    {
        ParamType_Unknown = 0,
        ParamType_Float = 1,
        ParamType_Bool = 2,
        ParamType_Dword = 3,
    }
    /// <summary>
    /// The parameter a single command sets: its feature in the high 16 bits, its parameter ID in
    /// the low 16 bits.
    /// </summary>
    public enum etMiscellaneousSingleCommandSourceID : uint
    {
        SourceID_Unknown = 0xFFFFFFFF,
    }
    /// <summary>
    /// Speaker bits of a speaker configuration (bits 0-11, the Windows speaker positions). Bits
    /// 12-23 repeat them for the speakers that are really there when the layout is rendered
    /// virtually (0x3003 is plain stereo); 0x80000000 and 0x40000000 tag headphone outputs.
    /// </summary>
    public enum etMeltazoSpeakerConfig : uint
    {
        eSpeakerConfigFL = 0x1,
        eSpeakerConfigFR = 0x2,
        eSpeakerConfigC = 0x4,
        eSpeakerConfigSub = 0x8,
        eSpeakerConfigRL = 0x10,
        eSpeakerConfigRR = 0x20,
        eSpeakerConfigSL = 0x200,
        eSpeakerConfigSR = 0x400,
    }
}
