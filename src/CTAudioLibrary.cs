/*
 * Wraps native calls from MeltazoLegacy to read and set volume, mute, mic boost and AGC on audio
 * endpoints, to start and stop input monitoring, and to turn native callbacks into managed events.
 * The constructor creates the callback delegates and registers device notifications. The native
 * library then calls DeviceNotifyProcedure and WindowsPlaybackVolumeCallbackProcedure, which copy
 * the native data and raise private events that callers join through the Register methods.
 * WindowsPlaybackEndptID and its volume handle are shared state: UpdateWindowsPlaybackEndptID
 * moves the native volume registration whenever the endpoint changes, and the Windows-playback
 * getters and setters act on whichever endpoint is current. Mic boost and AGC handles are returned
 * to the caller, who must close them; ShutDown releases this object's own registrations and any
 * monitor session.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    public class CTAudioLibrary
    {
        /// <summary>
        /// Kept in a field for the object's lifetime so the delegate handed to the native volume
        /// registration is not garbage collected while the library still holds a pointer to it;
        /// this one instance is reused for each playback endpoint registered.
        /// </summary>
        MeltazoLegacy.PFNCTREGISTERVOLUMEPROC WindowsPlaybackVolumeCallbackProc;

        /// <summary>
        /// Held in a field for the same reason as the volume delegate: the native notification
        /// registration made in the constructor keeps calling it until UnregisterAllCallback runs.
        /// </summary>
        MeltazoLegacy.PFNCTREGISTERNOTIFYPROC DeviceNotifyProc;

        /// <summary>
        /// Window message number one above WM_USER; with WM_USER at 0x0400 this is 0x0401.
        /// </summary>
        public static int AUDIOLIB_MSG_CALLBACK = (int)(MeltazoLegacy.WM.WM_USER + 1);
        /// <summary>
        /// Raised from WindowsPlaybackVolumeCallbackProcedure with the new level and mute flag;
        /// handlers join through RegisterPlaybackMasterVolumeCallback, and no code in this class
        /// removes them.
        /// </summary>
        private event AudioLibMasterVolumeCallbackHandle WindowsPlaybackVolumeCallback;
        /// <summary>
        /// Raised from DeviceNotifyProcedure with the native message and its unmarshalled data;
        /// handlers join through RegisterDeviceNotifyCallback.
        /// </summary>
        private event AudioLibDeviceNotifyCallbackHandle AudioLibDeviceNotifyCallback;

        /// <summary>
        /// Event context passed when setting mic boost level and AGC state through this class.
        /// </summary>
        public System.Guid CTAppGUID = new System.Guid("5151294E-8B76-4FD9-9136-A74E6693A8F1");
        /// <summary>
        /// Event context passed on each master volume and mute set in this class;
        /// WindowsPlaybackVolumeCallbackProcedure drops any volume event carrying it, so those sets
        /// are not echoed back to handlers.
        /// </summary>
        System.Guid CTAppMasterVolGUID = new System.Guid("749c1284-ddc2-4100-affd-721d9ab1e8fe");

        #region Default Playback, Recording Endpoint

        /// <summary>
        /// Endpoint the playback volume registration is bound to; while it is empty, every
        /// Windows-playback getter returns its fallback and every setter does nothing.
        /// </summary>
        string WindowsPlaybackEndptID = "";
        /// <summary>
        /// Native volume-callback handle for WindowsPlaybackEndptID; zero means not registered,
        /// which RegisterPlaybackMasterVolumeCallback checks so it does not register twice.
        /// </summary>
        IntPtr WindowsPlaybackVolHandle = IntPtr.Zero;

        /// <summary>
        /// Default capture endpoint for each role. IsWindowsRecordingEndpointID fills these lazily
        /// and UpdateWindowsRecordingEndptID overwrites them; empty means not yet known.
        /// </summary>
        string WinRecordingConsoleEndptID = "";
        string WinRecordingMultimediaEndptID = "";
        string WinRecordingCommunicationsEndptID = "";

        /// <summary>
        /// For BlasterX, read-write property of current playback endpointID
        /// </summary>
        public string PlaybackEndpointID
        { get { return this.CurrentPlaybackEndptID; } set { this.CurrentPlaybackEndptID = value; } }

        /// <summary>
        /// For BlasterX, read-write property of current active playback endpointID
        /// </summary>
        public string ActivePlaybackEndpointID
        { get { return this.CurrentActivePlaybackEndptID; } set { this.CurrentActivePlaybackEndptID = value; } }

        /// <summary>
        /// For BlasterX, read-write property of current recording endpointID
        /// </summary>
        public string RecordingEndpointID
        { get { return this.CurrentRecordingEndptID; } set { this.CurrentRecordingEndptID = value; } }

        /// <summary>
        /// For BlasterX, read-write property of the name of current adapter
        /// </summary>
        public string AdapterName
        { get { return this.CurrentAdapterName; } set { this.CurrentAdapterName = value; } }

        /// <summary>
        /// For BlasterX, read-write property of the hardware ID of current adapter
        /// </summary>
        public string HardwareID
        { get { return this.CurrentHardwareID; } set { this.CurrentHardwareID = value; } }

        #endregion

        #region Monitor Audio Endpoint

        /// <summary>
        /// Handle from the constructor's device notification registration, meaningful only when
        /// DeviceNotifyRegistered is true.
        /// </summary>
        IntPtr DeviceNotifyHandle = IntPtr.Zero;
        /// <summary>
        /// Guards UnregisterAllCallback, so that it unregisters only what the constructor actually
        /// registered.
        /// </summary>
        bool DeviceNotifyRegistered = false;
        /// <summary>
        /// Backing stores for the public read-write properties; nothing else in this class reads or
        /// writes them.
        /// </summary>
        string CurrentPlaybackEndptID = "";
        string CurrentActivePlaybackEndptID = "";
        string CurrentRecordingEndptID = "";
        string CurrentAdapterName = "";
        string CurrentHardwareID = "";
        /// <summary>
        /// Handle of the single active input monitoring session; a non-zero value blocks a second
        /// start until StopMonitorAudioInputEndpoint clears it.
        /// </summary>
        IntPtr MonitorHandle = IntPtr.Zero;

        #endregion

        #region Init, Uninit, Open, Close

        /// <summary>
        /// The delegates are created before registering, so the native library is only given a
        /// delegate already rooted in a field. A failed registration raises no exception; it only
        /// leaves DeviceNotifyRegistered false.
        /// </summary>
        public CTAudioLibrary()
        {
            DeviceNotifyProc = new MeltazoLegacy.PFNCTREGISTERNOTIFYPROC(DeviceNotifyProcedure);
            WindowsPlaybackVolumeCallbackProc = new MeltazoLegacy.PFNCTREGISTERVOLUMEPROC(WindowsPlaybackVolumeCallbackProcedure);

            DeviceNotifyRegistered = MeltazoLegacy.CSCTRegisterNotificationCallback(DeviceNotifyProc, 0, ref DeviceNotifyHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>
        /// Releases the native callbacks first, then any monitor session.
        /// </summary>
        public void ShutDown()
        {
            UnregisterAllCallback();
            StopMonitorAudioInputEndpoint();
        }

        /// <summary>
        /// Returns false without any native call if a session is already open. Otherwise it returns
        /// whether the native start succeeded, and MonitorHandle receives the native handle by ref.
        /// </summary>
        public bool StartMonitorAudioInputEndpoint(string APlaybackEndpointID, string ARecordingEndpointID, float AOutputVolume)
        {
            if (MonitorHandle != IntPtr.Zero)
                return false;

            MeltazoLegacy.CTAUDENCODING pCTAudEncoding = new MeltazoLegacy.CTAUDENCODING();
            // dwSize carries the marshalled size of the struct for the native call.
            pCTAudEncoding.dwSize = (uint)(Marshal.SizeOf(pCTAudEncoding));
            pCTAudEncoding.guidCTAudEncoding = new Guid(MeltazoLegacy.CTAUDENCODING_Default);

            // The native call takes the recording endpoint first and the playback endpoint second,
            // the reverse of this method's parameter order.
            return MeltazoLegacy.CSCTStartMonitorAudioInputEndpointEx2(ARecordingEndpointID, APlaybackEndpointID,
                uint.MaxValue, uint.MaxValue,
                MeltazoLegacy.CTAUDOUTPUTMONITORINGFLAG.CTAUDOUTPUTMONITORINGFLAG_Default, pCTAudEncoding,
                IntPtr.Zero, AOutputVolume, ref MonitorHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public void StopMonitorAudioInputEndpoint()
        {
            // The handle is cleared after stopping, so a later start is allowed and a repeated
            // stop does nothing.
            if (MonitorHandle != IntPtr.Zero)
            {
                MeltazoLegacy.CSCTStopMonitorAudioInputEndpoint(MonitorHandle);
                MonitorHandle = IntPtr.Zero;
            }
        }

        #endregion

        #region Register, Unregister Callback

        /// <summary>
        /// Only adds the handler to the managed event, because the native side was wired in the
        /// constructor; it returns true even if that registration failed.
        /// </summary>
        public bool RegisterDeviceNotifyCallback(AudioLibDeviceNotifyCallbackHandle ACallbackHandle)
        {
            AudioLibDeviceNotifyCallback += ACallbackHandle;

            return true;
        }

        /// <summary>
        /// Register Windows's master volume callback
        /// </summary>
        /// <param name="ACallbackHandle"></param>
        /// <returns></returns>
        public bool RegisterPlaybackMasterVolumeCallback(AudioLibMasterVolumeCallbackHandle ACallbackHandle)
        {
            // On products other than BlasterX, the Windows default console render endpoint is
            // looked up here, and a changed one moves the native registration to it. On BlasterX,
            // the endpoint must already have been set through UpdateWindowsPlaybackEndptID, and
            // if it is still empty this returns false.
            if (ProductInfo.GetMeltazoProductID() != MeltazoProductID.BlasterX)
            {
                // When the endpoint changes, UpdateWindowsPlaybackEndptID registers the native
                // callback itself, so WindowsPlaybackVolHandle may already be set by the check
                // below.
                bool bRegistered = false;
                UpdateWindowsPlaybackEndptID(MalLgcyLib.GetWindowDefaultEndpointID(
                    MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render, MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console), ref bRegistered);
            }

            // The handler joins the managed event even without an endpoint, so that the native
            // registration UpdateWindowsPlaybackEndptID makes later reaches it.
            WindowsPlaybackVolumeCallback += ACallbackHandle;
            // Example: on the first call with a non-empty default endpoint, Update registers it
            // and sets the handle, so this branch returns true without registering again. If the
            // handle is still zero, registration is tried here and its result is returned.
            if (WindowsPlaybackEndptID != "")
            {

                // A non-zero handle means the current endpoint is already registered, so the
                // registration is not repeated.
                if (WindowsPlaybackVolHandle == IntPtr.Zero)
                {
                    return MeltazoLegacy.CSCTRegisterVolumeCallback(
                        WindowsPlaybackEndptID, WindowsPlaybackVolumeCallbackProc, 0, ref WindowsPlaybackVolHandle) ==
                        MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when the endpoint changed, with AResult telling whether the new native
        /// registration succeeded; when the ID is unchanged it returns false and leaves AResult
        /// untouched. Example: with the current ID "A", a call with "B" releases A's handle,
        /// registers B and returns true; a second call with "B" returns false.
        /// </summary>
        public bool UpdateWindowsPlaybackEndptID(string AEndpointID, ref bool AResult)
        {
            Util.PrintDebug("*** UpdateWindowsPlaybackEndptID, ori=" + WindowsPlaybackEndptID + ", new=" + AEndpointID);

            // C# string inequality is ordinal, so IDs that differ only in letter case count as a
            // change.
            if (WindowsPlaybackEndptID != AEndpointID)
            {
                // Release old Volume Callback
                if (WindowsPlaybackVolHandle != IntPtr.Zero)
                {
                    // The old handle must be released before the endpoint is reassigned; otherwise
                    // it would stay registered on the previous device with no field left holding
                    // it.
                    MeltazoLegacy.CSCTUnregisterVolumeCallback(WindowsPlaybackVolHandle);
                    WindowsPlaybackVolHandle = IntPtr.Zero;
                }
                // End Release

                WindowsPlaybackEndptID = AEndpointID;

                // Changing to an empty ID releases the old registration and sets AResult to false,
                // yet the method still returns true because the endpoint did change.
                if (WindowsPlaybackEndptID != "")
                {
                    AResult = MeltazoLegacy.CSCTRegisterVolumeCallback(WindowsPlaybackEndptID, WindowsPlaybackVolumeCallbackProc, 0, ref WindowsPlaybackVolHandle) ==
                        MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
                }
                else
                {
                    AResult = false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the new default capture endpoint for one role and returns whether the three
        /// stored IDs, taken together, changed. A role value other than the three cases changes
        /// nothing and returns false.
        /// </summary>
        public bool UpdateWindowsRecordingEndptID(string AEndpointID, MeltazoLegacy.CTAUDENDPOINTROLE AAudEndpointRole)
        {
            // The concatenation of the three IDs serves as a before-snapshot. Example: before,
            // "A"+"A"+"A" gives "AAA"; setting Console to "B" gives "BAA", so true is returned.
            string CurrentWindowRecordingEndptID = WinRecordingConsoleEndptID + WinRecordingMultimediaEndptID + WinRecordingCommunicationsEndptID;

            switch (AAudEndpointRole)
            {
                case MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console:
                    WinRecordingConsoleEndptID = AEndpointID;
                    break;
                case MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Multimedia:
                    WinRecordingMultimediaEndptID = AEndpointID;
                    break;
                case MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Communications:
                    WinRecordingCommunicationsEndptID = AEndpointID;
                    break;
            }

            return (CurrentWindowRecordingEndptID != (WinRecordingConsoleEndptID + WinRecordingMultimediaEndptID + WinRecordingCommunicationsEndptID));
        }

        /// <summary>
        /// Called only from ShutDown. The volume handle is released if it is set, and the device
        /// notification only if the constructor's registration succeeded; a failure is logged, not
        /// thrown.
        /// </summary>
        private void UnregisterAllCallback()
        {
            if (WindowsPlaybackVolHandle != IntPtr.Zero)
                MeltazoLegacy.CSCTUnregisterVolumeCallback(WindowsPlaybackVolHandle);

            if (DeviceNotifyRegistered)
            {
                if (MeltazoLegacy.CSCTUnregisterNotificationCallback(DeviceNotifyHandle) != MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    Util.PrintDebug("Error: Unregister Notification Callback");
            }
        }

        /// <summary>
        /// Register Audio Endpoint's master volume callback
        /// </summary>
        /// <param name="AEndpointID"></param>
        /// <param name="ACallbackFunc"></param>
        /// <param name="AHandle"></param>
        /// <returns></returns>
        public bool RegisterMasterVolumeCallback(string AEndpointID, MeltazoLegacy.PFNCTREGISTERVOLUMEPROC ACallbackFunc, ref IntPtr AHandle)
        {
            // An empty ID skips the native call and returns false, leaving AHandle as passed. The
            // caller owns any handle returned and releases it with UnregisterMasterVolumeCallback.
            if (AEndpointID != "")
            {
                return MeltazoLegacy.CSCTRegisterVolumeCallback(
                    AEndpointID, ACallbackFunc, 0, ref AHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
            }

            return false;
        }

        /// <summary>
        /// Unregister Audio Endpoint's master volume callback
        /// </summary>
        /// <param name="AHandle"></param>
        /// <returns></returns>
        public bool UnregisterMasterVolumeCallback(IntPtr AHandle)
        {
            return MeltazoLegacy.CSCTUnregisterVolumeCallback(AHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>
        /// Get Audio Endpoint master volume level
        /// </summary>
        /// <param name="AEndpointID"></param>
        /// <returns></returns>
        public float GetMasterVolumeLevel(string AEndpointID)
        {
            // Returns 0 for an empty ID and for a native failure alike, so neither can be told
            // apart from a real zero level; GetWindowsPlaybackVolume uses -1 for these cases
            // instead.
            if (AEndpointID != "")
            {
                float fVolume = 0;

                if (MeltazoLegacy.CSCTGetMasterVolume(AEndpointID, true, ref fVolume) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    return fVolume;
                else
                    return 0;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Set Audio Endpoint master volume level
        /// </summary>
        /// <param name="AEndpointID"></param>
        /// <param name="AValue"></param>
        public void SetMasterVolumeLevel(string AEndpointID, float AValue)
        {
            if (AEndpointID != "")
            {
                // The set is tagged with CTAppMasterVolGUID, so if this is the current playback
                // endpoint, the volume callback drops the resulting event.
                if (MeltazoLegacy.CSCTSetMasterVolume(AEndpointID, true, AValue, ref CTAppMasterVolGUID) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// Get Audio Endpoint master volume mute state
        /// </summary>
        /// <param name="AEndpointID"></param>
        /// <returns></returns>
        public bool GetMasterVolumeMute(string AEndpointID)
        {
            // An empty ID or a native failure returns false, the same value as unmuted.
            if (AEndpointID != "")
            {
                bool bMute = false;

                if (MeltazoLegacy.CSCTGetMute(AEndpointID, ref bMute) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    return bMute;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Set Audio Endpoint master volume mute state
        /// </summary>
        /// <param name="AEndpointID"></param>
        /// <param name="AMute"></param>
        public void SetMasterVolumeMute(string AEndpointID, bool AMute)
        {
            if (AEndpointID != "")
            {
                // The outcome is only written to the debug log; the caller is not told whether it
                // worked.
                if (MeltazoLegacy.CSCTSetMute(AEndpointID, AMute, ref CTAppMasterVolGUID) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    Util.PrintDebug("Set Master Volume Mute: " + AMute.ToString());
                else
                    Util.PrintDebug("Fail to Set Master Volume Mute: " + AEndpointID);
            }
        }

        /// <summary>
        /// Register Audio Endpoint's mic boost callback
        /// </summary>
        /// <param name="AEndpointID"></param>
        /// <param name="ACallbackFunc"></param>
        /// <param name="AHandle"></param>
        /// <returns></returns>
        public bool RegisterMicBoostCallback(string AEndpointID, MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC ACallbackFunc, ref IntPtr AHandle)
        {
            // Opens a volume-type kernel streaming node on the endpoint. The handle returned by
            // ref is the one GetMicBoostInfo, GetMicBoostValue and SetMicBoostValue expect, and
            // UnregisterMicBoostCallback must close it.
            uint dwTopologyType = (uint)(MeltazoLegacy.KSNODE_TYPE.KSNODE_TYPE_VOLUME);

            // The control change callback will be invoked in the same thread as the caller of
            // CSCTSetLevelOfKsNodeTypeVolumeOfAudioEndpoint.
            int lParam = 0;

            return MeltazoLegacy.CSCTOpenKsNodeTypeVolumeOfAudioEndpoint(AEndpointID, dwTopologyType, ACallbackFunc, lParam, ref AHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>
        /// Unregister Audio Endpoint's mic boost callback
        /// </summary>
        /// <param name="AHandle"></param>
        /// <returns></returns>
        public bool UnregisterMicBoostCallback(IntPtr AHandle)
        {
            // A zero handle returns false without a native call.
            if (AHandle != IntPtr.Zero)
            {
                return MeltazoLegacy.CSCTCloseKsNodeTypeVolumeOfAudioEndpoint(AHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get Audio Endpoint microphone boost information
        /// </summary>
        /// <param name="AHandle"></param>
        /// <param name="AMinLevelDB"></param>
        /// <param name="AMaxLevelDB"></param>
        /// <param name="AStepDB"></param>
        /// <returns></returns>
        public bool GetMicBoostInfo(IntPtr AHandle, ref float AMinLevelDB, ref float AMaxLevelDB, ref float AStepDB)
        {
            // With a zero handle the three ref values are left as the caller passed them.
            if (AHandle != IntPtr.Zero)
                return MeltazoLegacy.CSCTGetLevelRangeOfKsNodeTypeVolumeOfAudioEndpoint(AHandle, ref AMinLevelDB, ref AMaxLevelDB, ref AStepDB) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
            else
                return false;
        }

        /// <summary>
        /// Get Audio Endpoint microphone boost value
        /// </summary>
        /// <param name="AHandle"></param>
        /// <returns></returns>
        public float GetMicBoostValue(IntPtr AHandle)
        {
            // Returns 0 for a zero handle or a native failure, which a caller cannot tell apart
            // from a real level of 0.
            if (AHandle != IntPtr.Zero)
            {
                bool Adjustable = false;
                float Level = 0;

                if (MeltazoLegacy.CSCTGetLevelOfKsNodeTypeVolumeOfAudioEndpoint(AHandle, Adjustable, ref Level) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    return Level;
                else
                    return 0;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Set Audio Endpoint microphone boost value
        /// </summary>
        /// <param name="AHandle"></param>
        /// <param name="ANewLevelDB"></param>
        /// <returns></returns>
        public bool SetMicBoostValue(IntPtr AHandle, float ANewLevelDB)
        {
            if (AHandle != IntPtr.Zero)
            {
                bool Adjustable = false;
                Util.PrintDebug("Set Mic Boost Value: " + ANewLevelDB);

                // Tagged with CTAppGUID, not the master-volume context, so the playback volume
                // callback does not filter on it.
                return MeltazoLegacy.CSCTSetLevelOfKsNodeTypeVolumeOfAudioEndpoint(AHandle, Adjustable, ANewLevelDB, ref CTAppGUID) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Register Audio Endpoint's microphone AGC callback
        /// </summary>
        /// <param name="AEndpointID"></param>
        /// <param name="ACallbackFunc"></param>
        /// <param name="AHandle"></param>
        /// <returns></returns>
        public bool RegisterMicAGCCallback(string AEndpointID, MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC ACallbackFunc, ref IntPtr AHandle)
        {
            // Follows the same pattern as RegisterMicBoostCallback but opens the AGC node type;
            // the handle feeds GetMicAGCState and SetMicAGCValue and is closed by
            // UnregisterMicAGCCallback.
            uint dwTopologyType = (uint)(MeltazoLegacy.KSNODE_TYPE.KSNODE_TYPE_AGC);

            int lParam = 0;

            return MeltazoLegacy.CSCTOpenKsNodeTypeAutoGainControlOfAudioEndpoint(AEndpointID, dwTopologyType, ACallbackFunc, lParam, ref AHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>
        /// Unregister Audio Endpoint's microphone AGC callback
        /// </summary>
        /// <param name="AHandle"></param>
        /// <returns></returns>
        public bool UnregisterMicAGCCallback(IntPtr AHandle)
        {
            if (AHandle != IntPtr.Zero)
            {
                return MeltazoLegacy.CSCTCloseKsNodeTypeAutoGainControlOfAudioEndpoint(AHandle) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get Audio Endpoint microphone AGC state
        /// </summary>
        /// <param name="AHandle"></param>
        /// <returns></returns>
        public bool GetMicAGCState(IntPtr AHandle)
        {
            // A zero handle and a native failure both fall through to false, the same value as AGC
            // off.
            if (AHandle != IntPtr.Zero)
            {
                bool Enable = false;
                if (MeltazoLegacy.CSCTGetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(AHandle, ref Enable) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    return Enable;
            }
            return false;
        }

        /// <summary>
        /// Set Audio Endpoint microphone AGC value
        /// </summary>
        /// <param name="AHandle"></param>
        /// <param name="ANewEnable"></param>
        /// <returns></returns>
        public bool SetMicAGCValue(IntPtr AHandle, bool ANewEnable)
        {
            if (AHandle != IntPtr.Zero)
                return MeltazoLegacy.CSCTSetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(AHandle, ANewEnable, ref CTAppGUID) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
            else
                return false;
        }

        #endregion

        #region Autoswitch, Hardware Control

        /// <summary>
        /// Get the ID of Windows's default playback endpoint
        /// </summary>
        /// <returns></returns>
        public string GetWindowsPlaybackEndpointID()
        {
            // Returns the cached endpoint last set through UpdateWindowsPlaybackEndptID, either
            // directly or by RegisterPlaybackMasterVolumeCallback; Windows is not queried here,
            // and the value is empty until one of them has run.
            return WindowsPlaybackEndptID;
        }

        /// <summary>
        /// Check if AEndpointID is the default Recording endpoint of Windows
        /// </summary>
        /// <param name="AEndpointID"></param>
        /// <returns></returns>
        public bool IsWindowsRecordingEndpointID(string AEndpointID)
        {
            // Each role is looked up from Windows only while its cached ID is empty; after that,
            // changes arrive only through UpdateWindowsRecordingEndptID.
            if (WinRecordingConsoleEndptID == "")
                WinRecordingConsoleEndptID = MalLgcyLib.GetWindowDefaultEndpointID(
                    MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture, MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console);

            if (WinRecordingMultimediaEndptID == "")
                WinRecordingMultimediaEndptID = MalLgcyLib.GetWindowDefaultEndpointID(
                    MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture, MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Multimedia);

            if (WinRecordingCommunicationsEndptID == "")
                WinRecordingCommunicationsEndptID = MalLgcyLib.GetWindowDefaultEndpointID(
                    MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture, MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Communications);

            // True only when the ID is the default for all three roles; for example, an endpoint
            // that is the console default but not the communications default gives false.
            return ((AEndpointID == WinRecordingConsoleEndptID) &&
                (AEndpointID == WinRecordingMultimediaEndptID) &&
                (AEndpointID == WinRecordingCommunicationsEndptID));
        }

        /// <summary>
        /// Get the volume of Windows's default playback endpoint
        /// </summary>
        /// <returns></returns>
        public double GetWindowsPlaybackVolume()
        {
            // Returns -1 when there is no endpoint or the native call fails, a value distinct from
            // any level of zero or above.
            if (WindowsPlaybackEndptID != "")
            {
                float fVolume = 0;

                if (MeltazoLegacy.CSCTGetMasterVolume(WindowsPlaybackEndptID, true, ref fVolume) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    return fVolume;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Set the volume of Windows's default playback endpoint
        /// </summary>
        /// <param name="AVolume"></param>
        public void SetWindowsPlaybackVolume(double AVolume)
        {
            if (WindowsPlaybackEndptID != "")
            {
                Util.PrintDebug("Set Master Volume " + AVolume.ToString());
                // The double is narrowed to float for the native call, the native result is
                // ignored, and CTAppMasterVolGUID tags the change so the volume callback drops it.
                MeltazoLegacy.CSCTSetMasterVolume(WindowsPlaybackEndptID, true, (float)AVolume, ref CTAppMasterVolGUID);
            }
        }

        /// <summary>
        /// Get the mute state of Windows's default playback endpoint
        /// </summary>
        /// <returns></returns>
        public bool GetWindowsPlaybackMute()
        {
            if (WindowsPlaybackEndptID != "")
            {
                bool bMute = false;
                if (MeltazoLegacy.CSCTGetMute(WindowsPlaybackEndptID, ref bMute) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    return bMute;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Set the mute state of Windows's default playback endpoint
        /// </summary>
        /// <param name="AMute"></param>
        public void SetWindowsPlaybackMute(bool AMute)
        {
            if (WindowsPlaybackEndptID != "")
            {
                // Uses the same context GUID, so the mute event this set causes is also dropped by
                // the volume callback.
                MeltazoLegacy.CSCTSetMute(WindowsPlaybackEndptID, AMute, ref CTAppMasterVolGUID);
            }
        }

        #endregion Autoswitch, Hardware Control

        #region Callback Procedure

        /// <summary>
        /// Called by the native library when the registered endpoint's volume or mute changes. It
        /// copies the native struct from the pointer, drops events tagged with CTAppMasterVolGUID
        /// and events for any endpoint other than the current one, then raises the managed event;
        /// it returns success to the native side in every case.
        /// </summary>
        MeltazoLegacy.CTAUDENDPOINTRESULT WindowsPlaybackVolumeCallbackProcedure(IntPtr CTRegisterVolumeProcData, int lparamUserData)
        {
            MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA pCTRegisterVolumeProcData = new MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA();

            pCTRegisterVolumeProcData = (MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA)Marshal.PtrToStructure(CTRegisterVolumeProcData, typeof(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA));

            if (pCTRegisterVolumeProcData.guidEventContext != CTAppMasterVolGUID)
            {
                // Events from an endpoint other than WindowsPlaybackEndptID raise nothing, so
                // handlers only hear about the endpoint currently tracked.
                if (pCTRegisterVolumeProcData.lpcwszAudEndpointID == WindowsPlaybackEndptID)
                {
                    // Null until some handler has joined through
                    // RegisterPlaybackMasterVolumeCallback.
                    if (WindowsPlaybackVolumeCallback != null)
                    {
                        WindowsPlaybackVolumeCallback(pCTRegisterVolumeProcData.flMasterVolume, pCTRegisterVolumeProcData.fMuted);
                    }
                }
            }
            else
            {
            }

            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>
        /// Receives the device notifications registered in the constructor and passes the message
        /// and copied data to every joined handler. It returns success whether or not any handler
        /// is joined.
        /// </summary>
        MeltazoLegacy.CTAUDENDPOINTRESULT DeviceNotifyProcedure(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG msgCTRegisterNotifyProc, int lparamCTRegisterNotifyProcData, int lparamUserData)
        {
            MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA pCTRegisterNotifyProcData = new MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA();
            // The int argument carries an address, so it is cast to IntPtr for PtrToStructure to
            // copy the native data into a managed struct.
            pCTRegisterNotifyProcData = (MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA)Marshal.PtrToStructure((IntPtr)lparamCTRegisterNotifyProcData, typeof(MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA));

            if (AudioLibDeviceNotifyCallback != null)
            {
                AudioLibDeviceNotifyCallback(msgCTRegisterNotifyProc, pCTRegisterNotifyProcData);
            }

            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        #endregion Callback Procedure
    }
}
