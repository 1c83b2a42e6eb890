/*
 * Shows and sets the master level and mute of the current playback and recording endpoints, along
 * with the recording endpoint's mic boost level and AGC switch, all through CTAudioLibrary.
 * InitializePage first drops any earlier registrations and asks MalCtrl for the current endpoint
 * IDs. It then opens one registration per control, keeps the returned handles, hides every row
 * whose registration fails, and copies the current values into the controls. User changes go
 * straight to the library. Changes made elsewhere arrive as callbacks, which are queued onto the
 * dispatcher and read the values again. The bUpdateUI flag is raised around every refresh the page
 * makes itself, so the slider ValueChanged handlers do not write back a value that was just read.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace Meltazo
{
    /// <summary>
    /// Levels and mutes of the bound playback and recording endpoints, through the audio-endpoint
    /// library. The page registers for the endpoints' change callbacks while it is loaded.
    /// </summary>
    public partial class MixerMenuPage : MeltazoPage
    {
        private MeltazoControl MalCtrl;
        private CTAudioLibrary AudioLibrary;

        // Kept in fields so that they stay reachable while native code holds the function pointers.
        private MeltazoLegacy.PFNCTREGISTERVOLUMEPROC VolumeCallbackProc;
        private MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC MicBoostCallbackProc;
        private MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC MicAGCCallbackProc;

        /// <summary>
        /// HandleVolumeCallback compares a callback's endpoint ID with these two fields to decide
        /// which row to refresh. They are read again on every InitializePage.
        /// </summary>
        private string PlaybackEndpointID = "";
        private string RecordingEndpointID = "";
        /// <summary>
        /// A handle is nonzero only while its registration is open. The Update methods read nothing
        /// through a zero handle, so a row that failed to open is never filled.
        /// </summary>
        private IntPtr PlaybackVolHandle = IntPtr.Zero;
        private IntPtr RecordingVolHandle = IntPtr.Zero;
        private IntPtr MicBoostHandle = IntPtr.Zero;
        private IntPtr MicAGCHandle = IntPtr.Zero;

        /// <summary>
        /// True while the page writes values into its own controls. During that time the
        /// ValueChanged handlers return without calling the library.
        /// </summary>
        private bool bUpdateUI = false;

        public MixerMenuPage(MeltazoControl ACtrl, CTAudioLibrary AudioLib)
        {
            InitializeComponent();

            MalCtrl = ACtrl;
            AudioLibrary = AudioLib;
            // Each delegate is created once and reused for every registration, so the one volume
            // procedure serves both the playback handle and the recording handle.
            VolumeCallbackProc = new MeltazoLegacy.PFNCTREGISTERVOLUMEPROC(VolumeCallbackProcedure);
            MicBoostCallbackProc = new MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC(MicBoostCallbackProcedure);
            MicAGCCallbackProc = new MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC(MicAGCCallbackProcedure);
        }

        // The endpoints can change while another tab is shown, so every Loaded reads them again.
        private void MixerMenuPg_Loaded(object sender, RoutedEventArgs e)
        {
            InitializePage();
        }

        private void MixerMenuPg_Unloaded(object sender, RoutedEventArgs e)
        {
            ReleaseEndpoints();
        }

        /// <summary>
        /// ReleaseEndpoints zeroes every handle it releases, so a later Unloaded does not
        /// unregister the same volume handles a second time.
        /// </summary>
        public override void UnloadPage()
        {
            ReleaseEndpoints();
        }

        public override void ResetPage(bool AUpdateNow)
        {
            // Endpoints are read again only when the caller asks for an immediate update and the
            // page is loaded. Otherwise the next Loaded event does the work.
            if (AUpdateNow && IsLoaded)
                InitializePage();
        }

        private void InitializePage()
        {
            // Releasing first means a reload never leaves callbacks registered on endpoints that
            // are no longer current.
            ReleaseEndpoints();

            // Raised before any slider property is set, because setting Minimum, Maximum or Value
            // can raise ValueChanged, which would otherwise send the value back to the endpoint.
            bUpdateUI = true;

            PlaybackEndpointID = MalCtrl.GetCurrentPlaybackEndpointID();
            RecordingEndpointID = MalCtrl.GetCurrentRecordingEndpointID();

            // A row whose endpoint control cannot be opened is hidden.
            gridPlayback.Visibility = AudioLibrary.RegisterMasterVolumeCallback(PlaybackEndpointID, VolumeCallbackProc, ref PlaybackVolHandle) ? Visibility.Visible : Visibility.Collapsed;
            gridRecording.Visibility = AudioLibrary.RegisterMasterVolumeCallback(RecordingEndpointID, VolumeCallbackProc, ref RecordingVolHandle) ? Visibility.Visible : Visibility.Collapsed;

            float flMin = 0, flMax = 0, flStep = 0;
            // Mic boost is shown only when the node opens and its range can be read. The slider
            // uses the library's units directly, with one step for the small change, the large
            // change and the ticks. For example, a range of 0 to 30 with step 10 gives ticks at 0,
            // 10, 20 and 30, and each arrow or page key moves the slider by 10.
            if (AudioLibrary.RegisterMicBoostCallback(RecordingEndpointID, MicBoostCallbackProc, ref MicBoostHandle) &&
                AudioLibrary.GetMicBoostInfo(MicBoostHandle, ref flMin, ref flMax, ref flStep))
            {
                sldrMicBoost.Minimum = flMin;
                sldrMicBoost.Maximum = flMax;
                sldrMicBoost.SmallChange = flStep;
                sldrMicBoost.LargeChange = flStep;
                sldrMicBoost.TickFrequency = flStep;
                gridMicBoost.Visibility = Visibility.Visible;
            }
            else
            {
                gridMicBoost.Visibility = Visibility.Collapsed;
            }

            btnMicAGC.Visibility = AudioLibrary.RegisterMicAGCCallback(RecordingEndpointID, MicAGCCallbackProc, ref MicAGCHandle) ? Visibility.Visible : Visibility.Collapsed;

            // Each Update method skips a row whose handle stayed zero, so hidden rows are left
            // untouched.
            UpdatePlayback();
            UpdateRecording();
            UpdateMicBoost();
            UpdateMicAGC();

            bUpdateUI = false;
        }

        private void ReleaseEndpoints()
        {
            if (PlaybackVolHandle != IntPtr.Zero)
                AudioLibrary.UnregisterMasterVolumeCallback(PlaybackVolHandle);
            if (RecordingVolHandle != IntPtr.Zero)
                AudioLibrary.UnregisterMasterVolumeCallback(RecordingVolHandle);
            AudioLibrary.UnregisterMicBoostCallback(MicBoostHandle);
            AudioLibrary.UnregisterMicAGCCallback(MicAGCHandle);

            // Zeroing after the calls marks every row as closed. The Update methods and the next
            // ReleaseEndpoints both rely on this.
            PlaybackVolHandle = IntPtr.Zero;
            RecordingVolHandle = IntPtr.Zero;
            MicBoostHandle = IntPtr.Zero;
            MicAGCHandle = IntPtr.Zero;
        }

        // The library's level is a 0 to 1 scalar, shown as 0 to 100.
        private void UpdatePlayback()
        {
            if (PlaybackVolHandle != IntPtr.Zero)
            {
                // The level is read by endpoint ID, not by handle, and rounded to a whole percent:
                // a level of 0.456 becomes 45.6 and shows as 46.
                sldrPlaybackVolume.Value = Math.Round(AudioLibrary.GetMasterVolumeLevel(PlaybackEndpointID) * 100.0);
                btnPlaybackMute.IsChecked = AudioLibrary.GetMasterVolumeMute(PlaybackEndpointID);
            }
        }

        private void UpdateRecording()
        {
            if (RecordingVolHandle != IntPtr.Zero)
            {
                sldrRecordingVolume.Value = Math.Round(AudioLibrary.GetMasterVolumeLevel(RecordingEndpointID) * 100.0);
                btnRecordingMute.IsChecked = AudioLibrary.GetMasterVolumeMute(RecordingEndpointID);
            }
        }

        private void UpdateMicBoost()
        {
            // The boost value goes into the slider unscaled, in the same units as the range set in
            // InitializePage, unlike the volume sliders, which are scaled to percent.
            if (MicBoostHandle != IntPtr.Zero)
                sldrMicBoost.Value = AudioLibrary.GetMicBoostValue(MicBoostHandle);
        }

        private void UpdateMicAGC()
        {
            if (MicAGCHandle != IntPtr.Zero)
                btnMicAGC.IsChecked = AudioLibrary.GetMicAGCState(MicAGCHandle);
        }

        private void sldrPlaybackVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Returns while the page fills the slider itself. Otherwise a slider value of 46 is
            // sent to the endpoint as 0.46f.
            if (bUpdateUI)
                return;
            AudioLibrary.SetMasterVolumeLevel(PlaybackEndpointID, (float)(e.NewValue / 100.0));
        }

        /// <summary>
        /// The mute handlers need no bUpdateUI check, because setting IsChecked from code does not
        /// raise Click in WPF.
        /// </summary>
        private void btnPlaybackMute_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and only true mutes, so an indeterminate state counts
            // as unmuted.
            AudioLibrary.SetMasterVolumeMute(PlaybackEndpointID, btnPlaybackMute.IsChecked == true);
        }

        private void sldrRecordingVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;
            AudioLibrary.SetMasterVolumeLevel(RecordingEndpointID, (float)(e.NewValue / 100.0));
        }

        private void btnRecordingMute_Click(object sender, RoutedEventArgs e)
        {
            AudioLibrary.SetMasterVolumeMute(RecordingEndpointID, btnRecordingMute.IsChecked == true);
        }

        private void sldrMicBoost_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;
            // The slider value is passed unscaled, in the same units that GetMicBoostInfo gave for
            // the slider's range.
            AudioLibrary.SetMicBoostValue(MicBoostHandle, (float)e.NewValue);
        }

        private void btnMicAGC_Click(object sender, RoutedEventArgs e)
        {
            AudioLibrary.SetMicAGCValue(MicAGCHandle, btnMicAGC.IsChecked == true);
        }

        #region Callback Procedure

        // The endpoint callbacks can come on a native thread, so the page is updated through its
        // dispatcher.
        private MeltazoLegacy.CTAUDENDPOINTRESULT VolumeCallbackProcedure(IntPtr CTRegisterVolumeProcData, int lparamUserData)
        {
            // The native data block is copied into a managed struct while the pointer is still
            // valid. Only the endpoint ID is passed on, and the handler reads the level and mute
            // again from the library.
            MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA AData = (MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA)Marshal.PtrToStructure(CTRegisterVolumeProcData, typeof(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA));
            // BeginInvoke queues the update and returns at once, so the native thread does not
            // wait for the UI thread before the callback reports success.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(HandleVolumeCallback), AData.lpcwszAudEndpointID);
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        private MeltazoLegacy.CTAUDENDPOINTRESULT MicBoostCallbackProcedure(IntPtr CTRegisterControlChangeProcData, int lparamUserData)
        {
            // The control-change data pointer is not read. The handler reads the current value
            // again through the page's own handle.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(HandleMicBoostCallback));
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        private MeltazoLegacy.CTAUDENDPOINTRESULT MicAGCCallbackProcedure(IntPtr CTRegisterControlChangeProcData, int lparamUserData)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(HandleMicAGCCallback));
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>
        /// A call queued before ReleaseEndpoints can still run after it. By then the handles are
        /// zero, so the Update methods do nothing.
        /// </summary>
        private void HandleVolumeCallback(string AEndpointID)
        {
            bUpdateUI = true;
            // There are two separate checks rather than an else, so an ID that matches both fields
            // refreshes both rows.
            if (AEndpointID == PlaybackEndpointID)
                UpdatePlayback();
            if (AEndpointID == RecordingEndpointID)
                UpdateRecording();
            bUpdateUI = false;
        }

        private void HandleMicBoostCallback()
        {
            bUpdateUI = true;
            UpdateMicBoost();
            bUpdateUI = false;
        }

        private void HandleMicAGCCallback()
        {
            bUpdateUI = true;
            UpdateMicAGC();
            bUpdateUI = false;
        }

        #endregion Callback Procedure
    }
}
