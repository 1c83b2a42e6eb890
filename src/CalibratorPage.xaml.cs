using System.Windows;
using System.Windows.Controls;


namespace Meltazo
{
    public partial class CalibratorPage : MeltazoPage
    {
        /// <summary>
        /// Level calibration range is symmetric around the 0.0 default, -20 to +20, moved by steps
        /// of 1.0.
        /// </summary>
        private static double m_dMaxLevel = 20.0;
        private static double m_dMinLevel = -20.0;
        private static double m_dDefaultLevelValue = 0.0;
        private static double m_dLevelLargeChange = 1.0;

        /// <summary>
        /// Distance calibration runs from 0.7 to 2.4 in 0.1 steps; the 2.0 default sits inside that
        /// range.
        /// </summary>
        private static double m_dMinDistance = 0.7;
        private static double m_dMaxDistance = 2.4;
        public static double m_dDefaultDistanceValue = 2.0;
        private static double m_dDistanceLargeChange = 0.1;

        private static double TopTimes = 1.0;

        private delegate void changeButtonHighlightToNormalDelegate(object thisSender);
        private delegate void changeButtonHighlightToDownDelegate(object thisSender);
        private delegate void changeButtonHighlightToOverDelegate(object thisSender);
    }
}
