using System.Runtime.InteropServices;

namespace Meltazo
{
    /// <summary>
    /// The four bytes of an effect value, read back as the float or the integer they hold.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct UnionBytesEffect
    {
        [FieldOffset(0)] public byte EffectByte1;
        [FieldOffset(1)] public byte EffectByte2;
        [FieldOffset(2)] public byte EffectByte3;
        [FieldOffset(3)] public byte EffectByte4;
        [FieldOffset(0)] public float EffectFloat;
        [FieldOffset(0)] public int EffectInt;
    }

    /// <summary>
    /// The 32-bit jack indication word of JackStatus (pin-config type and sub-function bits).
    /// </summary>
    public enum PinConfig : uint
    {
    }
}
