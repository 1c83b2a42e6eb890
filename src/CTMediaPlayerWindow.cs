using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltazo
{
    /// <summary>
    /// The in-app demo player: a borderless window owned by the main window and laid over a spot of
    /// it, playing one file through a MediaElement. Audio-only clips play with the window hidden.
    /// </summary>
    public class CTMediaPlayerWindow : Window
    {
        private MediaElement mePlayer;
        private CTMFPLAYERSTATE PlayerState = CTMFPLAYERSTATE.CTMFPLAYERSTATE_Closed;
        private List<MalCTMediaPlayerEventDelegate> Callbacks = new List<MalCTMediaPlayerEventDelegate>();
        private Point RelativePoint = new Point(0, 0);
        private Size PlayerSize = new Size(0, 0);
        private string EndpointID = "";

        /// <summary>
        /// False keeps the window hidden while playing, so only the sound of a video is heard.
        /// </summary>
        public bool ShowVideo { get; set; } = true;

        public CTMediaPlayerWindow(Window AOwner)
        {
            Owner = AOwner;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Background = Brushes.Black;
            Width = 0;
            Height = 0;
            mePlayer = new MediaElement();
            mePlayer.LoadedBehavior = MediaState.Manual;
            mePlayer.UnloadedBehavior = MediaState.Manual;
            mePlayer.Stretch = Stretch.Uniform;
            mePlayer.MediaEnded += (s, e) => OnPlaybackEnded(MalCTMediaPlayerEventType.PlaybackCompleted);
            // A file that cannot be played ends as a finished playback, as a missing one does in Play.
            mePlayer.MediaFailed += (s, e) => OnPlaybackEnded(MalCTMediaPlayerEventType.PlaybackCompleted);
            Content = mePlayer;
        }

        public bool IsPlayerActive
        {
            get { return (PlayerState == CTMFPLAYERSTATE.CTMFPLAYERSTATE_Started) || (PlayerState == CTMFPLAYERSTATE.CTMFPLAYERSTATE_Paused); }
        }

        public void RegisterCTMediaPlayerCallback(MalCTMediaPlayerEventDelegate ACallback)
        {
            if (!Callbacks.Contains(ACallback))
                Callbacks.Add(ACallback);
        }

        public void UnRegisterCTMediaPlayerCallback(MalCTMediaPlayerEventDelegate ACallback)
        {
            Callbacks.Remove(ACallback);
        }

        /// <summary>
        /// Opens a local media file in place of the current one; false when it does not exist.
        /// </summary>
        public bool OpenURL(string AURL)
        {
            mePlayer.Stop();
            mePlayer.Close();
            if (!File.Exists(AURL))
            {
                PlayerState = CTMFPLAYERSTATE.CTMFPLAYERSTATE_Closed;
                return false;
            }
            mePlayer.Source = new Uri(AURL, UriKind.Absolute);
            PlayerState = CTMFPLAYERSTATE.CTMFPLAYERSTATE_Ready;
            return true;
        }

        public void OpenNewURL(string AURL)
        {
            OpenURL(AURL);
        }

        public void Play()
        {
            // A file that could not be opened ends at once as a finished playback.
            if (PlayerState == CTMFPLAYERSTATE.CTMFPLAYERSTATE_Closed)
            {
                NotifyCallbacks(MalCTMediaPlayerEventType.PlaybackCompleted);
                return;
            }
            if (ShowVideo && (PlayerSize.Width > 0) && (PlayerSize.Height > 0))
            {
                UpdatePosition();
                Show();
            }
            mePlayer.Play();
            PlayerState = CTMFPLAYERSTATE.CTMFPLAYERSTATE_Started;
            NotifyCallbacks(MalCTMediaPlayerEventType.PlaybackStarted);
        }

        internal void Pause()
        {
            if (PlayerState != CTMFPLAYERSTATE.CTMFPLAYERSTATE_Started)
                return;
            mePlayer.Pause();
            PlayerState = CTMFPLAYERSTATE.CTMFPLAYERSTATE_Paused;
            NotifyCallbacks(MalCTMediaPlayerEventType.PlaybackPaused);
        }

        public void Stop()
        {
            mePlayer.Stop();
            Hide();
            if (PlayerState == CTMFPLAYERSTATE.CTMFPLAYERSTATE_Closed)
                return;
            PlayerState = CTMFPLAYERSTATE.CTMFPLAYERSTATE_Stopped;
            NotifyCallbacks(MalCTMediaPlayerEventType.PlaybackStopped);
        }

        /// <summary>
        /// The MediaElement always plays on the system's default endpoint. When the endpoint the
        /// program plays through changes under an open clip, the clip is closed and the pages are
        /// told its device went away, so that they open it again for the next play.
        /// </summary>
        public void SetEndpointID(string AEndpointID)
        {
            bool bChanged = (EndpointID != "") && (EndpointID != AEndpointID);
            EndpointID = AEndpointID;
            if (bChanged && (PlayerState != CTMFPLAYERSTATE.CTMFPLAYERSTATE_Closed))
            {
                mePlayer.Stop();
                mePlayer.Close();
                Hide();
                PlayerState = CTMFPLAYERSTATE.CTMFPLAYERSTATE_Closed;
                NotifyCallbacks(MalCTMediaPlayerEventType.AudioSessionDeviceRemoved);
            }
        }

        /// <summary>
        /// The player's top-left corner, relative to the main window.
        /// </summary>
        public void SetPlayerRelativePoint(double AX, double AY)
        {
            RelativePoint = new Point(AX, AY);
        }

        public void SetPlayerSize(double AWidth, double AHeight)
        {
            PlayerSize = new Size(AWidth, AHeight);
            Width = AWidth;
            Height = AHeight;
        }

        /// <summary>
        /// False shrinks the window to nothing (the main window is being minimised); true gives
        /// it back its player size and place.
        /// </summary>
        public void SetWindowSizeToZero(bool ARestore)
        {
            if (ARestore)
                UpdatePosition();
            else
            {
                Width = 0;
                Height = 0;
            }
        }

        /// <summary>
        /// Follows the main window, which has no frame, so its client origin is its Left/Top.
        /// </summary>
        public void UpdatePosition()
        {
            if (Owner == null)
                return;
            Left = Owner.Left + RelativePoint.X;
            Top = Owner.Top + RelativePoint.Y;
            Width = PlayerSize.Width;
            Height = PlayerSize.Height;
        }

        internal void ClosePlayer()
        {
            mePlayer.Stop();
            mePlayer.Close();
            PlayerState = CTMFPLAYERSTATE.CTMFPLAYERSTATE_Closed;
            Close();
        }

        private void OnPlaybackEnded(MalCTMediaPlayerEventType AEventType)
        {
            mePlayer.Stop();
            Hide();
            PlayerState = CTMFPLAYERSTATE.CTMFPLAYERSTATE_Stopped;
            NotifyCallbacks(AEventType);
        }

        private void NotifyCallbacks(MalCTMediaPlayerEventType AEventType)
        {
            // A callback may unregister itself (the demo page stops on completion).
            foreach (MalCTMediaPlayerEventDelegate callback in Callbacks.ToArray())
                callback(AEventType);
        }
    }
}
