/*
 * Keeps a level, a range and an on/off state for each of the five effects, in arrays indexed by
 * the THXEffectMode value. The window is redrawn only for the mode last passed to
 * ShowWithTHXEffect. Setters for other modes just store their values, which appear once that mode
 * is shown. Showing the window cancels any running fade and sets full opacity; hiding fades it to
 * zero over 0.3 seconds and then hides it.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Meltazo
{
    /// <summary>
    /// Floating window over the effects page showing one effect: its name, whether it is on, and
    /// its level within the range given by InitializeNormalizer.
    /// </summary>
    public partial class THXEffectWindow : Window
    {
        /// <summary>
        /// The order must match THXEffectMode, because the mode's integer value indexes this array
        /// and every array below.
        /// </summary>
        private static readonly string[] EffectNames = { "Surround", "Crystalizer", "Bass", "Smart Volume", "Dialog+" };

        private double[] Levels = new double[EffectNames.Length];
        private double[] MinLevels = new double[EffectNames.Length];
        /// <summary>
        /// Every maximum starts at 100 and every minimum at 0 until InitializeNormalizer replaces
        /// them.
        /// </summary>
        private double[] MaxLevels = { 100, 100, 100, 100, 100 };
        private bool[] Enables = new bool[EffectNames.Length];
        private THXEffectControl.THXEffectMode CurrentMode = THXEffectControl.THXEffectMode.THXEffectSurround;

        public THXEffectWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If AMax is not above AMin, that effect's bar always reads 0.
        /// </summary>
        public void InitializeNormalizer(THXEffectControl.THXEffectMode AMode, double AMin, double AMax)
        {
            MinLevels[(int)AMode] = AMin;
            MaxLevels[(int)AMode] = AMax;
            UpdateEffect(AMode);
        }

        public void SetSurroundLevel(double ALevel) { SetLevel(THXEffectControl.THXEffectMode.THXEffectSurround, ALevel); }
        public void SetCrystalizerLevel(double ALevel) { SetLevel(THXEffectControl.THXEffectMode.THXEffectCrystalizer, ALevel); }
        public void SetXbassLevel(double ALevel) { SetLevel(THXEffectControl.THXEffectMode.THXEffectBass, ALevel); }
        public void SetSmartVolumeLevel(double ALevel) { SetLevel(THXEffectControl.THXEffectMode.THXEffectSmartVolume, ALevel); }
        public void SetDialogPlusLevel(double ALevel) { SetLevel(THXEffectControl.THXEffectMode.THXEffectDialogPlus, ALevel); }

        public void SetSurroundEnable(bool AEnable) { SetEnable(THXEffectControl.THXEffectMode.THXEffectSurround, AEnable); }
        public void SetCrystalizerEnable(bool AEnable) { SetEnable(THXEffectControl.THXEffectMode.THXEffectCrystalizer, AEnable); }
        public void SetXbassEnable(bool AEnable) { SetEnable(THXEffectControl.THXEffectMode.THXEffectBass, AEnable); }
        public void SetSmartVolumeEnable(bool AEnable) { SetEnable(THXEffectControl.THXEffectMode.THXEffectSmartVolume, AEnable); }
        public void SetDialogPlusEnable(bool AEnable) { SetEnable(THXEffectControl.THXEffectMode.THXEffectDialogPlus, AEnable); }

        public void SetWindowSize(double AWidth, double AHeight)
        {
            Width = AWidth;
            Height = AHeight;
        }

        public void SetWindowPosition(double ALeft, double ATop)
        {
            Left = ALeft;
            Top = ATop;
        }

        public void ShowWithTHXEffect(THXEffectControl.THXEffectMode AMode)
        {
            CurrentMode = AMode;
            UpdateEffect(AMode);
            // Passing null removes a fade that HideWithAnimation may have started, so Opacity
            // takes the value set below instead of staying under the animation's control.
            BeginAnimation(OpacityProperty, null);
            Opacity = 1;
            Show();
        }

        public void HideWithAnimation()
        {
            DoubleAnimation fade = new DoubleAnimation(0, TimeSpan.FromSeconds(0.3));
            // The window hides only if opacity really reached zero, so when ShowWithTHXEffect cuts
            // a fade short, the window stays visible.
            fade.Completed += (s, e) => { if (Opacity == 0) Hide(); };
            BeginAnimation(OpacityProperty, fade);
        }

        private void SetLevel(THXEffectControl.THXEffectMode AMode, double ALevel)
        {
            Levels[(int)AMode] = ALevel;
            UpdateEffect(AMode);
        }

        private void SetEnable(THXEffectControl.THXEffectMode AMode, bool AEnable)
        {
            Enables[(int)AMode] = AEnable;
            UpdateEffect(AMode);
        }

        private void UpdateEffect(THXEffectControl.THXEffectMode AMode)
        {
            // A change for a mode that is not on screen stays in the arrays until
            // ShowWithTHXEffect draws it.
            if (AMode != CurrentMode)
                return;
            int i = (int)AMode;
            double dRange = MaxLevels[i] - MinLevels[i];
            // The level is mapped to a fraction of the effect's range and clamped to 0..1. For
            // example, with min 0 and max 20, a level of 5 gives 0.25 and a level of 30 gives 1. A
            // range that is zero or inverted shows 0.
            pbLevel.Value = (dRange > 0) ? Math.Min(Math.Max((Levels[i] - MinLevels[i]) / dRange, 0), 1) : 0;
            pbLevel.IsEnabled = Enables[i];
            tblkEffect.Text = EffectNames[i] + (Enables[i] ? " On" : " Off");
            // The text shows the raw level, not the fraction, formatted with the current culture.
            tblkLevel.Text = Levels[i].ToString();
        }
    }
}
