/*
 * Shows a battery level as a progress bar and a text label, and redraws both whenever any of its
 * six dependency properties changes. Every property registers the same OnBatteryChanged callback,
 * which calls UpdateBattery on the instance. UpdateBattery reads all six values afresh each time,
 * so the order in which a page sets them does not matter. The constructor calls UpdateBattery once
 * after InitializeComponent for two reasons: WPF fires no change callback for default values, and
 * pbLevel and tblkLevel exist only after InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltazo
{
    /// <summary>
    /// Battery indicator. The level moves from MinBatteryLevel to MaxBatteryLevel in steps of
    /// BatteryLevelStepSize; a level below the minimum is one that could not be read.
    /// </summary>
    public partial class CTBattery : UserControl
    {
        public static readonly DependencyProperty BatteryLevelProperty =
            DependencyProperty.Register("BatteryLevel", typeof(int), typeof(CTBattery), new PropertyMetadata(0, OnBatteryChanged));
        public static readonly DependencyProperty MinBatteryLevelProperty =
            DependencyProperty.Register("MinBatteryLevel", typeof(int), typeof(CTBattery), new PropertyMetadata(0, OnBatteryChanged));
        public static readonly DependencyProperty MaxBatteryLevelProperty =
            DependencyProperty.Register("MaxBatteryLevel", typeof(int), typeof(CTBattery), new PropertyMetadata(100, OnBatteryChanged));
        public static readonly DependencyProperty BatteryLevelStepSizeProperty =
            DependencyProperty.Register("BatteryLevelStepSize", typeof(int), typeof(CTBattery), new PropertyMetadata(1, OnBatteryChanged));
        public static readonly DependencyProperty BatteryIsLowProperty =
            DependencyProperty.Register("BatteryIsLow", typeof(bool), typeof(CTBattery), new PropertyMetadata(false, OnBatteryChanged));
        public static readonly DependencyProperty BatteryIsChargingProperty =
            DependencyProperty.Register("BatteryIsCharging", typeof(bool), typeof(CTBattery), new PropertyMetadata(false, OnBatteryChanged));

        public CTBattery()
        {
            InitializeComponent();
            // With the defaults (level 0, range 0 to 100, step 1, not low, not charging) this
            // first pass shows an empty green bar and 0%.
            UpdateBattery();
        }

        public int BatteryLevel
        {
            get { return (int)GetValue(BatteryLevelProperty); }
            set { SetValue(BatteryLevelProperty, value); }
        }

        public int MinBatteryLevel
        {
            get { return (int)GetValue(MinBatteryLevelProperty); }
            set { SetValue(MinBatteryLevelProperty, value); }
        }

        public int MaxBatteryLevel
        {
            get { return (int)GetValue(MaxBatteryLevelProperty); }
            set { SetValue(MaxBatteryLevelProperty, value); }
        }

        public int BatteryLevelStepSize
        {
            get { return (int)GetValue(BatteryLevelStepSizeProperty); }
            set { SetValue(BatteryLevelStepSizeProperty, value); }
        }

        public bool BatteryIsLow
        {
            get { return (bool)GetValue(BatteryIsLowProperty); }
            set { SetValue(BatteryIsLowProperty, value); }
        }

        public bool BatteryIsCharging
        {
            get { return (bool)GetValue(BatteryIsChargingProperty); }
            set { SetValue(BatteryIsChargingProperty, value); }
        }

        private static void OnBatteryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CTBattery)d).UpdateBattery();
        }

        private void UpdateBattery()
        {
            int nMin = MinBatteryLevel;
            int nMax = MaxBatteryLevel;
            pbLevel.Minimum = nMin;
            pbLevel.Maximum = nMax;
            // The colour depends only on BatteryIsLow and not on the level, so an unreadable level
            // can still show red.
            pbLevel.Foreground = BatteryIsLow ? Brushes.Red : Brushes.Green;

            string strLevel;
            // The nMax <= nMin test also keeps the percentage below from dividing by zero; both
            // cases show an empty bar and a question mark.
            if ((BatteryLevel < nMin) || (nMax <= nMin))
            {
                pbLevel.Value = nMin;
                strLevel = "?";
            }
            else
            {
                // Shown in whole steps: with steps of 25, a level of 60 shows as 50.
                int nLevel = BatteryLevel;
                // Step sizes of 1, 0 or below are skipped, so there is no division by zero.
                // Because BatteryLevel >= nMin here, the integer division rounds down. Another
                // example: range 10 to 110, step 25, level 73 gives 10 + 63 / 25 * 25 = 60.
                if (BatteryLevelStepSize > 1)
                    nLevel = nMin + (nLevel - nMin) / BatteryLevelStepSize * BatteryLevelStepSize;
                pbLevel.Value = nLevel;
                // The percentage uses the rounded level. For the example above, 100 * (60 - 10) /
                // (110 - 10) = 50%.
                strLevel = (100 * (nLevel - nMin) / (nMax - nMin)).ToString() + "%";
            }
            // Charging appends " +", even to the question mark of an unreadable level.
            tblkLevel.Text = BatteryIsCharging ? strLevel + " +" : strLevel;
        }
    }
}
