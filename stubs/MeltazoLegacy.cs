// Stand-in for the vendor's native audio-endpoint library (the CSCT* exports) that a Windows
// install supplies. Its types keep the native shapes so that CTAudioLibrary and MainWindow marshal
// them as they would the real ones.
// The endpoints come from AudioEndpoints.ini beside the program (README.md says how to add one).
// Editing that file while the program runs adds, removes, re-states or re-defaults endpoints and
// raises the notification callbacks, on the file watcher's thread. Callback data is marshalled to
// unmanaged memory for the call and freed after it; a notification passes that pointer in an int,
// which holds it because the program builds x86. Volume, mute, KS nodes and monitoring are kept in
// memory; the last endpoint and adapter per application ID in a small file under LocalApplicationData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Meltazo
{
    public static class MeltazoLegacy
    {
        public const string CTAUDENCODING_Default = "00000000-0000-0000-0000-000000000000";

        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERVOLUMEPROC(IntPtr CTRegisterVolumeProcData, int lparamUserData);
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERNOTIFYPROC(CTREGISTERNOTIFYPROCMSG msgCTRegisterNotifyProc, int lparamCTRegisterNotifyProcData, int lparamUserData);
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERCONTROLCHANGEPROC(IntPtr CTRegisterControlChangeProcData, int lparamUserData);

        public enum CTAUDENDPOINTROLE
        {
            CTAUDENDPOINTROLE_Console = 0,
            CTAUDENDPOINTROLE_Multimedia = 1,
            CTAUDENDPOINTROLE_Communications = 2
        }

        public enum CTAUDENDPOINTRESULT
        {
            CTAUDENDPOINTRESULT_Success = 0,
            CTAUDENDPOINTRESULT_Fail = 1
        }

        public enum CTREGISTERNOTIFYPROCMSG
        {
            CTREGISTERNOTIFYPROCMSG_Unknown = 0,
            CTREGISTERNOTIFYPROCMSG_DefaultDeviceChanged = 1,
            CTREGISTERNOTIFYPROCMSG_DeviceAdded = 2,
            CTREGISTERNOTIFYPROCMSG_DeviceRemoved = 3,
            CTREGISTERNOTIFYPROCMSG_DeviceStateChanged = 4,
            /// <summary>
            /// No code here raises PropertyValueChanged or Unknown. An edit that renames an
            /// endpoint, or moves it to another adapter or data flow under the same ID, therefore
            /// goes out with no message. Windows reports a changed endpoint property to its
            /// notification clients.
            /// </summary>
            CTREGISTERNOTIFYPROCMSG_PropertyValueChanged = 5
        }

        public enum CTAUDENDPOINTSTATE
        {
            CTAUDENDPOINTSTATE_Active = 0x1,
            CTAUDENDPOINTSTATE_Disabled = 0x2,
            CTAUDENDPOINTSTATE_NotPresent = 0x4,
            CTAUDENDPOINTSTATE_Unplugged = 0x8
        }

        public enum CTAUDENDPOINTDATAFLOW
        {
            CTAUDENDPOINTDATAFLOW_Render = 0,
            CTAUDENDPOINTDATAFLOW_Capture = 1,
            CTAUDENDPOINTDATAFLOW_All = 2
        }

        public enum CTAUDENDPOINTTYPE
        {
            CTAUDENDPOINTTYPE_Unknown = 0,
            CTAUDENDPOINTTYPE_Speaker = 1,
            CTAUDENDPOINTTYPE_Microphone = 4,
            CTAUDENDPOINTTYPE_SPDIF = 8
        }

        public enum CTAUDOUTPUTMONITORINGFLAG : uint
        {
            CTAUDOUTPUTMONITORINGFLAG_Default = 0
        }

        public enum KSNODE_TYPE : uint
        {
            KSNODE_TYPE_VOLUME = 0,
            KSNODE_TYPE_AGC = 1
        }

        public enum WM : uint
        {
            WM_USER = 0x0400
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERNOTIFYPROC_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpcwszAudEndpointID;
            public CTAUDENDPOINTDATAFLOW dataflowAudEndpoint;
            public CTAUDENDPOINTROLE roleAudEndpoint;
            public CTAUDENDPOINTSTATE stateAudEndpoint;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERVOLUMEPROC_DATA
        {
            public Guid guidEventContext;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpcwszAudEndpointID;
            public float flMasterVolume;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fMuted;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTAUDENCODING
        {
            public uint dwSize;
            public Guid guidCTAudEncoding;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTAUDADAPTER
        {
            public uint dwSize;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpwszFriendlyName;
        }

        #region Endpoint set

        internal class Endpoint
        {
            public string ID, Name, Adapter, HardwareID, CLSID, DisplayName, Firmware;
            public CTAUDENDPOINTDATAFLOW DataFlow;
            public CTAUDENDPOINTSTATE State;
            public CTAUDENDPOINTTYPE Type;
            public List<CTAUDENDPOINTROLE> DefaultRoles = new List<CTAUDENDPOINTROLE>();
            public float Volume;
            public bool Mute;
            /// <summary>Volume and mute as the file states them.</summary>
            public float FileVolume;
            public bool FileMute;
            /// <summary>Min, max and step in dB of the KS volume node; null when the endpoint has none.</summary>
            public float[] MicBoostRange;
            public float MicBoost;
            public bool HasAGC;
            public bool AGC;
        }

        /// <summary>A registered callback; KS nodes are opened with or without one.</summary>
        class Callback
        {
            public string EndpointID;
            public Delegate Proc;
            public int UserData;
            public KSNODE_TYPE NodeType;
        }

        internal static readonly object EndpointLock = new object();
        static readonly string EndpointFileName = Path.Combine(AppContext.BaseDirectory, "AudioEndpoints.ini");
        static readonly string LastEndpointFileName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Meltazo", "LastAudioEndpoints.ini");
        /// <summary>Replaced as a whole when the file changes, so a reader may hold it without the lock.</summary>
        internal static List<Endpoint> Endpoints;
        static readonly Dictionary<IntPtr, Callback> NotifyCallbacks = new Dictionary<IntPtr, Callback>();
        static readonly Dictionary<IntPtr, Callback> VolumeCallbacks = new Dictionary<IntPtr, Callback>();
        static readonly Dictionary<IntPtr, Callback> KsNodes = new Dictionary<IntPtr, Callback>();
        internal static readonly Dictionary<IntPtr, (string Recording, string Playback)> Monitors = new Dictionary<IntPtr, (string Recording, string Playback)>();
        static int LastHandle = 0;
        static readonly FileSystemWatcher EndpointFileWatcher;
        /// <summary>A file being written raises several events: it is read once they have stopped for 300 ms.</summary>
        static readonly Timer ReloadTimer = new Timer(AState => ReloadEndpoints());

        static MeltazoLegacy()
        {
            Endpoints = LoadEndpoints();
            EndpointFileWatcher = new FileSystemWatcher(Path.GetDirectoryName(EndpointFileName), Path.GetFileName(EndpointFileName));
            EndpointFileWatcher.Changed += OnEndpointFileChanged;
            EndpointFileWatcher.Created += OnEndpointFileChanged;
            EndpointFileWatcher.Deleted += OnEndpointFileChanged;
            EndpointFileWatcher.Renamed += OnEndpointFileChanged;
            EndpointFileWatcher.EnableRaisingEvents = true;
        }

        internal static List<KeyValuePair<string, Dictionary<string, string>>> ReadIni(string AFileName)
        {
            List<KeyValuePair<string, Dictionary<string, string>>> Sections = new List<KeyValuePair<string, Dictionary<string, string>>>();
            if (!File.Exists(AFileName))
                return Sections;

            Dictionary<string, string> Keys = null;
            foreach (string RawLine in File.ReadAllLines(AFileName))
            {
                string Line = RawLine.Trim();
                int nEqual = Line.IndexOf('=');
                if (Line.StartsWith("[") && Line.EndsWith("]"))
                {
                    Keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    Sections.Add(new KeyValuePair<string, Dictionary<string, string>>(Line.Substring(1, Line.Length - 2), Keys));
                }
                else if ((Keys != null) && (nEqual > 0) && !Line.StartsWith(";"))
                    Keys[Line.Substring(0, nEqual).Trim()] = Line.Substring(nEqual + 1).Trim();
            }
            return Sections;
        }

        static string IniValue(Dictionary<string, string> AKeys, string AKey, string ADefault = "")
        {
            string Value;
            return AKeys.TryGetValue(AKey, out Value) ? Value : ADefault;
        }

        static List<Endpoint> LoadEndpoints()
        {
            List<Endpoint> List = new List<Endpoint>();
            foreach (KeyValuePair<string, Dictionary<string, string>> Section in ReadIni(EndpointFileName))
            {
                Dictionary<string, string> Keys = Section.Value;
                Endpoint Ep = new Endpoint();
                Ep.ID = Section.Key;
                Ep.Name = IniValue(Keys, "Name");
                Ep.Adapter = IniValue(Keys, "Adapter");
                Ep.HardwareID = IniValue(Keys, "HardwareID");
                Ep.CLSID = IniValue(Keys, "CLSID");
                Ep.DisplayName = IniValue(Keys, "DisplayName");
                Ep.Firmware = IniValue(Keys, "Firmware");
                Ep.DataFlow = Enum.Parse<CTAUDENDPOINTDATAFLOW>("CTAUDENDPOINTDATAFLOW_" + IniValue(Keys, "DataFlow"), true);
                Ep.State = Enum.Parse<CTAUDENDPOINTSTATE>("CTAUDENDPOINTSTATE_" + IniValue(Keys, "State", "Active"), true);
                Ep.Type = Enum.Parse<CTAUDENDPOINTTYPE>("CTAUDENDPOINTTYPE_" + IniValue(Keys, "Type", "Unknown"), true);
                foreach (string Role in IniValue(Keys, "Default").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    Ep.DefaultRoles.Add(Enum.Parse<CTAUDENDPOINTROLE>("CTAUDENDPOINTROLE_" + Role, true));
                // An endpoint without a Volume key starts at 1.0, and one without Mute="1" starts
                // unmuted. On Windows these values come from the volume the device has stored.
                Ep.Volume = Ep.FileVolume = float.Parse(IniValue(Keys, "Volume", "1"), CultureInfo.InvariantCulture);
                Ep.Mute = Ep.FileMute = (IniValue(Keys, "Mute") == "1");
                if (Keys.ContainsKey("MicBoost"))
                {
                    Ep.MicBoostRange = Array.ConvertAll(Keys["MicBoost"].Split(','), AValue => float.Parse(AValue, CultureInfo.InvariantCulture));
                    // A newly listed endpoint's boost always starts at the bottom of its range. A
                    // real KS volume node reports whatever level the driver holds.
                    Ep.MicBoost = Ep.MicBoostRange[0];
                }
                Ep.HasAGC = Keys.ContainsKey("AGC");
                Ep.AGC = (IniValue(Keys, "AGC") == "1");
                List.Add(Ep);
            }
            return List;
        }

        internal static Endpoint FindEndpoint(string AEndpointID)
        {
            return Endpoints.Find(AEndpoint => AEndpoint.ID == AEndpointID);
        }

        static Endpoint FindActiveEndpoint(string AEndpointID)
        {
            Endpoint Ep = FindEndpoint(AEndpointID);
            return ((Ep != null) && (Ep.State == CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active)) ? Ep : null;
        }

        /// <summary>The active endpoint marked default for the role, or null.</summary>
        internal static string DefaultEndpointID(List<Endpoint> AEndpoints, CTAUDENDPOINTDATAFLOW ADataFlow, CTAUDENDPOINTROLE ARole)
        {
            // Windows keeps exactly one default endpoint per data flow and role. Here the file may
            // mark none or several: the first active one in file order wins, and an inactive
            // endpoint marked default is passed over.
            Endpoint Ep = AEndpoints.Find(AEndpoint => (AEndpoint.DataFlow == ADataFlow) && AEndpoint.DefaultRoles.Contains(ARole) &&
                (AEndpoint.State == CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active));
            return (Ep != null) ? Ep.ID : null;
        }

        static IntPtr NewHandle()
        {
            return new IntPtr(++LastHandle);
        }

        static CTAUDENDPOINTRESULT Result(bool ASuccess)
        {
            return ASuccess ? CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success : CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
        }

        /// <summary>Calls ACall with AData marshalled to unmanaged memory, freed after the call.</summary>
        static void CallWithData<T>(T AData, Action<IntPtr> ACall)
        {
            IntPtr Data = Marshal.AllocHGlobal(Marshal.SizeOf<T>());
            Marshal.StructureToPtr(AData, Data, false);
            try
            {
                ACall(Data);
            }
            finally
            {
                Marshal.DestroyStructure<T>(Data);
                Marshal.FreeHGlobal(Data);
            }
        }

        static CTREGISTERNOTIFYPROC_DATA NotifyData(string AEndpointID, CTAUDENDPOINTDATAFLOW ADataFlow, CTAUDENDPOINTROLE ARole, CTAUDENDPOINTSTATE AState)
        {
            return new CTREGISTERNOTIFYPROC_DATA() { lpcwszAudEndpointID = AEndpointID, dataflowAudEndpoint = ADataFlow, roleAudEndpoint = ARole, stateAudEndpoint = AState };
        }

        static void OnEndpointFileChanged(object sender, FileSystemEventArgs e)
        {
            ReloadTimer.Change(300, Timeout.Infinite);
        }

        /// <summary>
        /// Re-reads the endpoint file and notifies what changed. Volume, mute and KS node values of an
        /// endpoint that stays are kept, but a Volume or Mute that the file changes is set as a change
        /// made outside the program (the Windows mixer). A file that cannot be read is read again on
        /// its next change.
        /// </summary>
        static void ReloadEndpoints()
        {
            List<(CTREGISTERNOTIFYPROCMSG Msg, CTREGISTERNOTIFYPROC_DATA Data)> Notifications = new List<(CTREGISTERNOTIFYPROCMSG Msg, CTREGISTERNOTIFYPROC_DATA Data)>();
            List<Callback> Callbacks;
            List<Endpoint> OutsideChanges = new List<Endpoint>();
            lock (EndpointLock)
            {
                List<Endpoint> NewEndpoints;
                try
                {
                    NewEndpoints = LoadEndpoints();
                }
                catch (Exception)
                {
                    return;
                }

                foreach (Endpoint Ep in NewEndpoints)
                {
                    Endpoint Old = FindEndpoint(Ep.ID);
                    if (Old == null)
                    {
                        // Windows passes only an endpoint ID when a device is added or removed.
                        // Here the role is filled with Console for both messages. A removed
                        // endpoint always reports NotPresent, whatever its last state was.
                        Notifications.Add((CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceAdded,
                            NotifyData(Ep.ID, Ep.DataFlow, CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console, Ep.State)));
                        continue;
                    }
                    Ep.Volume = Old.Volume;
                    Ep.Mute = Old.Mute;
                    if ((Ep.FileVolume != Old.FileVolume) || (Ep.FileMute != Old.FileMute))
                        OutsideChanges.Add(Ep);
                    Ep.MicBoost = Old.MicBoost;
                    Ep.AGC = Old.AGC;
                    if (Ep.State != Old.State)
                        Notifications.Add((CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceStateChanged,
                            NotifyData(Ep.ID, Ep.DataFlow, CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console, Ep.State)));
                }
                foreach (Endpoint Old in Endpoints)
                {
                    if (NewEndpoints.Find(AEndpoint => AEndpoint.ID == Old.ID) == null)
                        Notifications.Add((CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceRemoved,
                            NotifyData(Old.ID, Old.DataFlow, CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console, CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_NotPresent)));
                }
                foreach (CTAUDENDPOINTDATAFLOW DataFlow in new CTAUDENDPOINTDATAFLOW[] { CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render, CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture })
                {
                    foreach (CTAUDENDPOINTROLE Role in Enum.GetValues<CTAUDENDPOINTROLE>())
                    {
                        string NewDefault = DefaultEndpointID(NewEndpoints, DataFlow, Role);
                        // When a role loses its default, NewDefault is null, so the message
                        // carries a null endpoint ID. Windows also reports no ID when no default
                        // remains, but here the state is still fixed to Active.
                        if (NewDefault != DefaultEndpointID(Endpoints, DataFlow, Role))
                            Notifications.Add((CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DefaultDeviceChanged,
                                NotifyData(NewDefault, DataFlow, Role, CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active)));
                    }
                }

                Endpoints = NewEndpoints;
                Callbacks = new List<Callback>(NotifyCallbacks.Values);
            }

            foreach ((CTREGISTERNOTIFYPROCMSG Msg, CTREGISTERNOTIFYPROC_DATA Data) Notification in Notifications)
            {
                foreach (Callback Cb in Callbacks)
                    CallWithData(Notification.Data, AData => ((PFNCTREGISTERNOTIFYPROC)Cb.Proc)(Notification.Msg, (int)AData, Cb.UserData));
            }
            foreach (Endpoint Ep in OutsideChanges)
                SetVolumeAndMute(Ep.ID, Ep.FileVolume, Ep.FileMute, Guid.Empty);
        }

        /// <summary>The last endpoint ("Playback", "Recording") or adapter ("Adapter") stored for the application, or "".</summary>
        internal static string GetLastEndpoint(string AAppID, string AKey)
        {
            lock (EndpointLock)
            {
                KeyValuePair<string, Dictionary<string, string>> Section = ReadIni(LastEndpointFileName).Find(ASection => ASection.Key == AAppID);
                return (Section.Value != null) ? IniValue(Section.Value, AKey) : "";
            }
        }

        internal static void SetLastEndpoint(string AAppID, string AKey, string AValue)
        {
            lock (EndpointLock)
            {
                List<KeyValuePair<string, Dictionary<string, string>>> Sections = ReadIni(LastEndpointFileName);
                KeyValuePair<string, Dictionary<string, string>> Section = Sections.Find(ASection => ASection.Key == AAppID);
                if (Section.Value == null)
                {
                    Section = new KeyValuePair<string, Dictionary<string, string>>(AAppID, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
                    Sections.Add(Section);
                }
                Section.Value[AKey] = AValue;

                Directory.CreateDirectory(Path.GetDirectoryName(LastEndpointFileName));
                using (StreamWriter Writer = new StreamWriter(LastEndpointFileName))
                {
                    foreach (KeyValuePair<string, Dictionary<string, string>> Entry in Sections)
                    {
                        Writer.WriteLine("[" + Entry.Key + "]");
                        foreach (KeyValuePair<string, string> Key in Entry.Value)
                            Writer.WriteLine(Key.Key + "=" + Key.Value);
                    }
                }
            }
        }

        #endregion

        #region Notification and volume

        public static CTAUDENDPOINTRESULT CSCTRegisterNotificationCallback(PFNCTREGISTERNOTIFYPROC ACallback, int AUserData, ref IntPtr AHandle)
        {
            if (ACallback == null)
                return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;

            lock (EndpointLock)
            {
                AHandle = NewHandle();
                NotifyCallbacks[AHandle] = new Callback() { Proc = ACallback, UserData = AUserData };
            }
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTUnregisterNotificationCallback(IntPtr AHandle)
        {
            lock (EndpointLock)
                return Result(NotifyCallbacks.Remove(AHandle));
        }

        public static CTAUDENDPOINTRESULT CSCTRegisterVolumeCallback(string AEndpointID, PFNCTREGISTERVOLUMEPROC ACallback, int AUserData, ref IntPtr AHandle)
        {
            lock (EndpointLock)
            {
                if ((ACallback == null) || (FindActiveEndpoint(AEndpointID) == null))
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;

                AHandle = NewHandle();
                VolumeCallbacks[AHandle] = new Callback() { EndpointID = AEndpointID, Proc = ACallback, UserData = AUserData };
            }
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTUnregisterVolumeCallback(IntPtr AHandle)
        {
            lock (EndpointLock)
                return Result(VolumeCallbacks.Remove(AHandle));
        }

        /// <summary>AScalar: the volume is a 0..1 scalar (the only form the callers use).</summary>
        public static CTAUDENDPOINTRESULT CSCTGetMasterVolume(string AEndpointID, bool AScalar, ref float AVolume)
        {
            lock (EndpointLock)
            {
                Endpoint Ep = FindActiveEndpoint(AEndpointID);
                // A false AScalar always fails, here and in CSCTSetMasterVolume. Windows endpoint
                // volume also offers the level in decibels.
                if ((Ep == null) || !AScalar)
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
                AVolume = Ep.Volume;
            }
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTSetMasterVolume(string AEndpointID, bool AScalar, float AVolume, ref Guid AEventContext)
        {
            if (!AScalar || (AVolume < 0) || (AVolume > 1))
                return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
            return SetVolumeAndMute(AEndpointID, AVolume, null, AEventContext);
        }

        public static CTAUDENDPOINTRESULT CSCTGetMute(string AEndpointID, ref bool AMute)
        {
            lock (EndpointLock)
            {
                Endpoint Ep = FindActiveEndpoint(AEndpointID);
                if (Ep == null)
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
                AMute = Ep.Mute;
            }
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTSetMute(string AEndpointID, bool AMute, ref Guid AEventContext)
        {
            return SetVolumeAndMute(AEndpointID, null, AMute, AEventContext);
        }

        /// <summary>Stores the change and calls the endpoint's volume callbacks with the caller's event context.</summary>
        static CTAUDENDPOINTRESULT SetVolumeAndMute(string AEndpointID, float? AVolume, bool? AMute, Guid AEventContext)
        {
            CTREGISTERVOLUMEPROC_DATA Data = new CTREGISTERVOLUMEPROC_DATA();
            List<Callback> Callbacks;
            lock (EndpointLock)
            {
                Endpoint Ep = FindActiveEndpoint(AEndpointID);
                if (Ep == null)
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;

                Ep.Volume = AVolume ?? Ep.Volume;
                Ep.Mute = AMute ?? Ep.Mute;
                Data.guidEventContext = AEventContext;
                Data.lpcwszAudEndpointID = AEndpointID;
                Data.flMasterVolume = Ep.Volume;
                Data.fMuted = Ep.Mute;
                Callbacks = new List<Callback>(VolumeCallbacks.Values).FindAll(ACallback => ACallback.EndpointID == AEndpointID);
            }

            foreach (Callback Cb in Callbacks)
                CallWithData(Data, AData => ((PFNCTREGISTERVOLUMEPROC)Cb.Proc)(AData, Cb.UserData));
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        #endregion

        #region KS node volume and auto gain

        public static CTAUDENDPOINTRESULT CSCTOpenKsNodeTypeVolumeOfAudioEndpoint(string AEndpointID, uint ATopologyType, PFNCTREGISTERCONTROLCHANGEPROC ACallback, int AUserData, ref IntPtr AHandle)
        {
            return OpenKsNode(AEndpointID, ATopologyType, KSNODE_TYPE.KSNODE_TYPE_VOLUME, ACallback, AUserData, ref AHandle);
        }

        public static CTAUDENDPOINTRESULT CSCTCloseKsNodeTypeVolumeOfAudioEndpoint(IntPtr AHandle)
        {
            return CloseKsNode(AHandle, KSNODE_TYPE.KSNODE_TYPE_VOLUME);
        }

        public static CTAUDENDPOINTRESULT CSCTGetLevelRangeOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr AHandle, ref float AMinLevelDB, ref float AMaxLevelDB, ref float AStepDB)
        {
            lock (EndpointLock)
            {
                Endpoint Ep = KsNodeEndpoint(AHandle, KSNODE_TYPE.KSNODE_TYPE_VOLUME);
                if (Ep == null)
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
                AMinLevelDB = Ep.MicBoostRange[0];
                AMaxLevelDB = Ep.MicBoostRange[1];
                AStepDB = Ep.MicBoostRange[2];
            }
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTGetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr AHandle, bool AAdjustable, ref float ALevelDB)
        {
            lock (EndpointLock)
            {
                Endpoint Ep = KsNodeEndpoint(AHandle, KSNODE_TYPE.KSNODE_TYPE_VOLUME);
                if (Ep == null)
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
                ALevelDB = Ep.MicBoost;
            }
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTSetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr AHandle, bool AAdjustable, float ANewLevelDB, ref Guid AEventContext)
        {
            List<KeyValuePair<IntPtr, Callback>> Callbacks;
            lock (EndpointLock)
            {
                Endpoint Ep = KsNodeEndpoint(AHandle, KSNODE_TYPE.KSNODE_TYPE_VOLUME);
                if ((Ep == null) || (ANewLevelDB < Ep.MicBoostRange[0]) || (ANewLevelDB > Ep.MicBoostRange[1]))
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
                Ep.MicBoost = ANewLevelDB;
                Callbacks = ControlChangeCallbacks(Ep.ID, KSNODE_TYPE.KSNODE_TYPE_VOLUME);
            }
            RaiseControlChange(Callbacks);
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTOpenKsNodeTypeAutoGainControlOfAudioEndpoint(string AEndpointID, uint ATopologyType, PFNCTREGISTERCONTROLCHANGEPROC ACallback, int AUserData, ref IntPtr AHandle)
        {
            return OpenKsNode(AEndpointID, ATopologyType, KSNODE_TYPE.KSNODE_TYPE_AGC, ACallback, AUserData, ref AHandle);
        }

        public static CTAUDENDPOINTRESULT CSCTCloseKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr AHandle)
        {
            return CloseKsNode(AHandle, KSNODE_TYPE.KSNODE_TYPE_AGC);
        }

        public static CTAUDENDPOINTRESULT CSCTGetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr AHandle, ref bool AEnable)
        {
            lock (EndpointLock)
            {
                Endpoint Ep = KsNodeEndpoint(AHandle, KSNODE_TYPE.KSNODE_TYPE_AGC);
                if (Ep == null)
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
                AEnable = Ep.AGC;
            }
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTSetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr AHandle, bool ANewEnable, ref Guid AEventContext)
        {
            List<KeyValuePair<IntPtr, Callback>> Callbacks;
            lock (EndpointLock)
            {
                Endpoint Ep = KsNodeEndpoint(AHandle, KSNODE_TYPE.KSNODE_TYPE_AGC);
                if (Ep == null)
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
                Ep.AGC = ANewEnable;
                Callbacks = ControlChangeCallbacks(Ep.ID, KSNODE_TYPE.KSNODE_TYPE_AGC);
            }
            RaiseControlChange(Callbacks);
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>The endpoint must be active and have the node (MicBoost / AGC in the endpoint file).</summary>
        static CTAUDENDPOINTRESULT OpenKsNode(string AEndpointID, uint ATopologyType, KSNODE_TYPE ANodeType, PFNCTREGISTERCONTROLCHANGEPROC ACallback, int AUserData, ref IntPtr AHandle)
        {
            lock (EndpointLock)
            {
                Endpoint Ep = FindActiveEndpoint(AEndpointID);
                if ((Ep == null) || (ATopologyType != (uint)ANodeType) ||
                    ((ANodeType == KSNODE_TYPE.KSNODE_TYPE_VOLUME) ? (Ep.MicBoostRange == null) : !Ep.HasAGC))
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;

                AHandle = NewHandle();
                KsNodes[AHandle] = new Callback() { EndpointID = AEndpointID, Proc = ACallback, UserData = AUserData, NodeType = ANodeType };
            }
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        static CTAUDENDPOINTRESULT CloseKsNode(IntPtr AHandle, KSNODE_TYPE ANodeType)
        {
            lock (EndpointLock)
            {
                Callback Node;
                return Result(KsNodes.TryGetValue(AHandle, out Node) && (Node.NodeType == ANodeType) && KsNodes.Remove(AHandle));
            }
        }

        static Endpoint KsNodeEndpoint(IntPtr AHandle, KSNODE_TYPE ANodeType)
        {
            Callback Node;
            if (KsNodes.TryGetValue(AHandle, out Node) && (Node.NodeType == ANodeType))
                return FindActiveEndpoint(Node.EndpointID);
            return null;
        }

        static List<KeyValuePair<IntPtr, Callback>> ControlChangeCallbacks(string AEndpointID, KSNODE_TYPE ANodeType)
        {
            return new List<KeyValuePair<IntPtr, Callback>>(KsNodes).FindAll(ANode =>
                (ANode.Value.EndpointID == AEndpointID) && (ANode.Value.NodeType == ANodeType) && (ANode.Value.Proc != null));
        }

        /// <summary>Each handle open on the changed node gets its own handle as the data; the new value is read through it.</summary>
        static void RaiseControlChange(List<KeyValuePair<IntPtr, Callback>> ACallbacks)
        {
            foreach (KeyValuePair<IntPtr, Callback> Node in ACallbacks)
                ((PFNCTREGISTERCONTROLCHANGEPROC)Node.Value.Proc)(Node.Key, Node.Value.UserData);
        }

        #endregion

        #region Input monitoring, adapter and endpoint choice

        /// <summary>
        /// Monitors the recording endpoint on the playback endpoint. The two channel arguments and the
        /// output volume are not kept: the stand-in plays no sound.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTStartMonitorAudioInputEndpointEx2(string ARecordingEndpointID, string APlaybackEndpointID,
            uint AInputChannels, uint AOutputChannels, CTAUDOUTPUTMONITORINGFLAG AFlag, CTAUDENCODING AEncoding,
            IntPtr AReserved, float AOutputVolume, ref IntPtr AHandle)
        {
            lock (EndpointLock)
            {
                Endpoint Recording = FindActiveEndpoint(ARecordingEndpointID);
                Endpoint Playback = FindActiveEndpoint(APlaybackEndpointID);
                if ((Recording == null) || (Recording.DataFlow != CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture) ||
                    (Playback == null) || (Playback.DataFlow != CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render) ||
                    (AEncoding.dwSize != Marshal.SizeOf<CTAUDENCODING>()))
                    return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;

                AHandle = NewHandle();
                Monitors[AHandle] = (ARecordingEndpointID, APlaybackEndpointID);
            }
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public static CTAUDENDPOINTRESULT CSCTStopMonitorAudioInputEndpoint(IntPtr AHandle)
        {
            lock (EndpointLock)
                return Result(Monitors.Remove(AHandle));
        }

        /// <summary>Remembers the adapter as the application's last one.</summary>
        public static CTAUDENDPOINTRESULT CSCTSetAudioAdapter(string AAdapterName, string AAppID)
        {
            if (Endpoints.Find(AEndpoint => AEndpoint.Adapter == AAdapterName) == null)
                return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
            SetLastEndpoint(AAppID, "Adapter", AAdapterName);
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>Remembers the endpoint as the application's last one of its data flow.</summary>
        public static CTAUDENDPOINTRESULT CSCTSetAudioEndpoint(string AEndpointID, CTAUDENDPOINTDATAFLOW ADataFlow, string AAppID)
        {
            Endpoint Ep = FindEndpoint(AEndpointID);
            if ((Ep == null) || (Ep.DataFlow != ADataFlow))
                return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Fail;
            SetLastEndpoint(AAppID, (ADataFlow == CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render) ? "Playback" : "Recording", AEndpointID);
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>Clears the adapter description handed to a lookup.</summary>
        public static CTAUDENDPOINTRESULT CSCTReleaseAudioAdapter(ref CTAUDADAPTER AAdapter)
        {
            AAdapter = new CTAUDADAPTER();
            return CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        #endregion
    }
}
