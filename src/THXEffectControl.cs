/*
 * Declares the effect modes, whose values 0 to 4 index THXEffectWindow's per-effect arrays, so
 * their order matters.
 */
using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// The effect shown by THXEffectWindow.
    /// </summary>
    public class THXEffectControl : Control
    {
        public enum THXEffectMode
        {
            THXEffectSurround = 0,
            THXEffectCrystalizer,
            THXEffectBass,
            THXEffectSmartVolume,
            THXEffectDialogPlus
        }
    }
}
