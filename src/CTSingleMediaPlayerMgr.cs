/*
 * Keeps at most one CTMediaPlayerWindow in a static field shared by all pages. Creation, pause,
 * stop and close all act on that one instance and do nothing while it does not exist.
 */
using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// Owns the one demo player that the pages share.
    /// </summary>
    public static class CTSingleMediaPlayerMgr
    {
        private static CTMediaPlayerWindow PlayerWindow = null;

        public static void CreateCTMediaPlayerWindow(Window AOwner)
        {
            // While a player exists, a later call with a different owner is ignored.
            if (PlayerWindow == null)
                PlayerWindow = new CTMediaPlayerWindow(AOwner);
        }

        /// <summary>
        /// Null until CreateCTMediaPlayerWindow has run, and after CloseCTMediaPlayerWindow.
        /// </summary>
        public static CTMediaPlayerWindow GetCTMediaPlayerWindow()
        {
            return PlayerWindow;
        }

        public static void PauseAllCTMediaPlayers()
        {
            if (PlayerWindow != null)
                PlayerWindow.Pause();
        }

        public static void StopAllCTMediaPlayers()
        {
            if (PlayerWindow != null)
                PlayerWindow.Stop();
        }

        public static void CloseCTMediaPlayerWindow()
        {
            if (PlayerWindow != null)
            {
                PlayerWindow.ClosePlayer();
                // Clearing the field lets the next CreateCTMediaPlayerWindow build a fresh window.
                PlayerWindow = null;
            }
        }
    }
}
