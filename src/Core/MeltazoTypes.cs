/*
 * Shared types for the audio control layer: a byte-overlay union for effect values, status codes,
 * one-bit-per-panel flags, a device-list entry, and numbered enums for products, profile avatars,
 * headphone load, volume modes and parameter types. The types do not depend on each other. Only
 * the CTGetPdtLibrary flags are meant to be combined, by bitwise OR into a ulong mask that
 * CTSSF_All covers in full.
 */
using System.Runtime.InteropServices;

namespace Meltazo
{
    /// <summary>
    /// The four bytes of an effect value, read back as the float or the integer they hold.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct UnionBytesEffect
    {
        /// <summary>
        /// The four bytes overlap EffectFloat and EffectInt. On a little-endian machine EffectByte1
        /// is the least significant byte, so EffectInt = 1 reads back as EffectByte1 = 1 and the
        /// other three bytes as 0.
        /// </summary>
        [FieldOffset(0)] public byte EffectByte1;
        [FieldOffset(1)] public byte EffectByte2;
        [FieldOffset(2)] public byte EffectByte3;
        [FieldOffset(3)] public byte EffectByte4;
        /// <summary>
        /// Writing one overlapped field and reading the other reinterprets the bits instead of
        /// converting the number. For example, EffectFloat = 1.0f reads back as EffectInt =
        /// 0x3F800000 (1065353216), because floats use the IEEE 754 single-precision layout.
        /// </summary>
        [FieldOffset(0)] public float EffectFloat;
        [FieldOffset(0)] public int EffectInt;
    }

    /// <summary>
    /// The 32-bit jack indication word of JackStatus (pin-config type and sub-function bits).
    /// </summary>
    public enum PinConfig : uint
    {
    }

    public static class MalConst
    {
        /// <summary>
        /// Both codes are non-negative. As HRESULT-style results both therefore count as success,
        /// and a caller that must tell them apart has to compare against the exact value.
        /// </summary>
        public const uint S_OK = 0;
        public const uint S_FALSE = 1;
        /// <summary>Registry sub-key of the settings menu: one value per hot-key task.</summary>
        public const string SubKey_SettingMenu = "SettingMenu";
    }

    /// <summary>
    /// The control panels a product's software supports, one bit each.
    /// </summary>
    public static class CTGetPdtLibrary
    {
        /// <summary>
        /// CTSSF_None is zero, so (mask &amp; CTSSF_None) is always zero. Use equality with
        /// CTSSF_None to test that no panel is set.
        /// </summary>
        public const ulong CTSSF_None = 0;
        /// <summary>
        /// Each flag below is its own bit, from 0 to 27. A product's supported panels are the OR of
        /// its flags, and one panel is tested with (mask &amp; flag) != 0.
        /// </summary>
        public const ulong CTSSF_THXTruStudioControlPanel = 1UL << 0;
        public const ulong CTSSF_THXTruStudioProControlPanel = 1UL << 1;
        public const ulong CTSSF_SBXFiMB3ControlPanel = 1UL << 2;
        public const ulong CTSSF_SBXFiMB5ControlPanel = 1UL << 3;
        public const ulong CTSSF_SBRecon3DControlPanel = 1UL << 4;
        public const ulong CTSSF_SBRecon3DSBXControlPanel = 1UL << 5;
        public const ulong CTSSF_SBRecon3DPCIeControlPanel = 1UL << 6;
        public const ulong CTSSF_SBRecon3DPCIeSBXControlPanel = 1UL << 7;
        public const ulong CTSSF_SBRecon3DiControlPanel = 1UL << 8;
        public const ulong CTSSF_SBRecon3DiSBXControlPanel = 1UL << 9;
        public const ulong CTSSF_SBZSeriesControlPanel = 1UL << 10;
        public const ulong CTSSF_SBZxRiControlPanel = 1UL << 11;
        public const ulong CTSSF_SBAudigyFXControlPanel = 1UL << 12;
        public const ulong CTSSF_SBMORBControlPanel = 1UL << 13;
        public const ulong CTSSF_SBAxxControlPanel = 1UL << 14;
        public const ulong CTSSF_SBZetaSeriesControlPanel = 1UL << 15;
        public const ulong CTSSF_SBU2ControlPanel = 1UL << 16;
        public const ulong CTSSF_SBUoKeControlPanel = 1UL << 17;
        public const ulong CTSSF_SBC4ControlPanel = 1UL << 18;
        public const ulong CTSSF_SBESeriesControlPanel = 1UL << 19;
        public const ulong CTSSF_SBRSeriesControlPanel = 1UL << 20;
        public const ulong CTSSF_SBACESeriesControlPanel = 1UL << 21;
        public const ulong CTSSF_SBX7ControlPanel = 1UL << 22;
        public const ulong CTSSF_SBX50ControlPanel = 1UL << 23;
        public const ulong CTSSF_SBVortexControlPanel = 1UL << 24;
        public const ulong CTSSF_SBHunterAnalogControlPanel = 1UL << 25;
        public const ulong CTSSF_SBHunterUSBControlPanel = 1UL << 26;
        public const ulong CTSSF_BlasterXAcousticEngineProControlPanel = 1UL << 27;
        /// <summary>
        /// (1UL &lt;&lt; 28) - 1 is 0x0FFFFFFF, which sets bits 0 through 27 and so covers exactly
        /// the 28 flags above. A flag added at bit 28 lies outside CTSSF_All unless this shift is
        /// raised as well.
        /// </summary>
        public const ulong CTSSF_All = (1UL << 28) - 1;
    }

    /// <summary>
    /// An entry of the product page's device list.
    /// </summary>
    public struct StDeviceInfo
    {
        public string DeviceID;
        public string DisplayName;
    }

    /// <summary>
    /// The members are numbered implicitly from 0 in declaration order, so MORB is 0 and Meltazo is
    /// 28. Inserting a member changes the number of every member after it.
    /// </summary>
    public enum MeltazoProductID
    {
        MORB,
        Saturn,
        SaturnSBX,
        Mercury,
        SBReconi,
        SBReconiSBX,
        Mars,
        Ironman,
        IronmanSBX,
        SW20,
        Zeta,
        U2,
        Uoke,
        C4,
        ESeries,
        RSeries,
        BlasterX,
        Ace,
        U1,
        SBX50,
        Vortex,
        ZxRi,
        MB5,
        HunterAnalog,
        HunterUSB,
        Apollo8,
        Apollo18,
        Apollo28,
        Meltazo
    }

    /// <summary>
    /// Numbering is implicit and starts at AvatarIDUndefined = 0, which is also the default value
    /// of an unset field of this type.
    /// </summary>
    public enum etProfileAvatarID
    {
        AvatarIDUndefined,
        AvatarIDDeviceProfileUndefined,
        AvatarIDDeviceProfileMusic,
        AvatarIDDeviceProfileMovie,
        AvatarIDDeviceProfileGame,
        AvatarIDDeviceProfileActionAndAdventure,
        AvatarIDDeviceProfileDrivingSimulation,
        AvatarIDDeviceProfileFatal1ty,
        AvatarIDDeviceProfileFirstPersonShooter,
        AvatarIDDeviceProfileRealTimeStrategy,
        AvatarIDDeviceProfileDefault,
        AvatarIDDeviceProfileVoice,
        AvatarIDDeviceProfileEffectsOff,
        AvatarIDDeviceProfileSports,
        AvatarIDDeviceProfileStadium,
        AvatarIDDeviceProfileUnknown,
        AvatarIDGamingScoutMode,
        AvatarIDGamingCinematicAction,
        AvatarIDGamingStadiumSurround,
        AvatarIDGamingClearComms,
        AvatarIDMovieDynamicBoost,
        AvatarIDMovieNightMode,
        AvatarIDMovieLoudMode,
        AvatarIDMovieClearDialog,
        AvatarIDMusicWarmSound,
        AvatarIDMusicVocalPurity,
        AvatarIDMusicExplosiveBass,
        AvatarIDMusicSmartVolume,
        AvatarIDCommunicationGroupChat,
        AvatarIDCommunicationVoiceFocus,
        AvatarIDCommunicationVoiceRecognition,
        AvatarIDCommunicationVoiceFX
    }

    public enum etProfileTypeID
    {
        /// <summary>
        /// The only member equals 0, so the default value of this type is PROFILETYPEID_Device.
        /// </summary>
        PROFILETYPEID_Device
    }

    public enum etEnumHeadphoneLoadSelect : uint
    {
        /// <summary>
        /// The values are pinned explicitly, so 0 and 1 keep their meaning even if members are
        /// reordered.
        /// </summary>
        eEnumHeadphoneLoadSelect_32Ohms = 0,
        eEnumHeadphoneLoadSelect_600Ohms = 1
    }

    public enum THX_DynamX_SVM_MODE : uint
    {
        /// <summary>
        /// The modes are pinned to 0, 1 and 2 regardless of declaration order.
        /// </summary>
        THX_DynamX_SVM_MODE_NORMAL = 0,
        THX_DynamX_SVM_MODE_LOUD = 1,
        THX_DynamX_SVM_MODE_NIGHT = 2
    }

    /// <summary>
    /// The type of stEffectsParamDetail.ParamType, numbered as VellaZa._etParamType.
    /// </summary>
    public enum etCTSC_SDK_PARAMTYPE : uint
    {
        /// <summary>
        /// SoundCoreObject.SaveProfileDetail stores the raw _etParamType number in ParamType. These
        /// values therefore have to stay equal to that enum's numbers.
        /// </summary>
        CTSC_SDK_PARAMTYPE_Float = 0,
        CTSC_SDK_PARAMTYPE_Bool = 1,
        CTSC_SDK_PARAMTYPE_UInt = 2
    }
}
