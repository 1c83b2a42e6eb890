// Stand-in for the higher-level helpers of the vendor's audio-endpoint library: endpoint lookup,
// the last endpoint or adapter per application, the selection dialogs, the CLSID of an endpoint's
// control object and the host GUID. It works on the endpoint set of the MeltazoLegacy stand-in.
// An endpoint is supported when it is active and names a control-object CLSID; a selection dialog
// shows nothing and chooses the first supported endpoint or adapter.
using System;
using System.Security.Cryptography;
using System.Text;
using static Meltazo.MeltazoLegacy;

namespace Meltazo
{
    public static class MalLgcyLib
    {
        /// <summary>
        /// Per machine: a GUID made from the computer name, so it stays the same across runs.
        /// </summary>
        public static Guid HostGuid
        {
            get { return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))); }
        }

        static string FindEndpointID(Predicate<Endpoint> AMatch)
        {
            Endpoint Ep = Endpoints.Find(AMatch);
            return (Ep != null) ? Ep.ID : "";
        }

        /// <summary>AAdapterName null: on any adapter.</summary>
        static string FirstSupportedEndpointID(string AAdapterName, CTAUDENDPOINTDATAFLOW ADataFlow)
        {
            return FindEndpointID(AEndpoint => (AEndpoint.DataFlow == ADataFlow) && (AEndpoint.CLSID != "") &&
                (AEndpoint.State == CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active) && ((AAdapterName == null) || (AEndpoint.Adapter == AAdapterName)));
        }

        static string EndpointValue(string AEndpointID, Func<Endpoint, string> AValue)
        {
            Endpoint Ep = FindEndpoint(AEndpointID);
            return (Ep != null) ? AValue(Ep) : "";
        }

        /// <summary>
        /// The endpoint stored for the application while it is active, else the Windows default
        /// (console role), so that an application that stored none follows Windows.
        /// </summary>
        static string LastEndpointID(string AAppID, string AKey, CTAUDENDPOINTDATAFLOW ADataFlow)
        {
            Endpoint Ep = FindEndpoint(GetLastEndpoint(AAppID, AKey));
            if ((Ep != null) && (Ep.DataFlow == ADataFlow) && (Ep.State == CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active))
                return Ep.ID;
            return GetWindowDefaultEndpointID(ADataFlow, CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console);
        }

        static bool GetAdapterInfo(string AAdapterName, out string APlaybackEndpointID, out string AActivePlaybackEndpointID, out string ARecordingEndpointID)
        {
            APlaybackEndpointID = FirstSupportedEndpointID(AAdapterName, CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render);
            ARecordingEndpointID = FirstSupportedEndpointID(AAdapterName, CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture);
            AActivePlaybackEndpointID = GetActiveSpeakerEndpointID(new CTAUDADAPTER() { lpwszFriendlyName = AAdapterName });
            return (APlaybackEndpointID != "") || (ARecordingEndpointID != "");
        }

        public static string GetWindowDefaultEndpointID(CTAUDENDPOINTDATAFLOW ADataFlow, CTAUDENDPOINTROLE ARole)
        {
            return DefaultEndpointID(Endpoints, ADataFlow, ARole) ?? "";
        }

        public static bool GetLastEndpointID(string AAppID, ref string APlaybackEndpointID, ref string ARecordingEndpointID, ref string AAdapterName)
        {
            APlaybackEndpointID = LastEndpointID(AAppID, "Playback", CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render);
            ARecordingEndpointID = LastEndpointID(AAppID, "Recording", CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture);
            AAdapterName = GetEndpointAdapterName((APlaybackEndpointID != "") ? APlaybackEndpointID : ARecordingEndpointID);
            return (APlaybackEndpointID != "") || (ARecordingEndpointID != "");
        }

        /// <summary>
        /// The endpoints of the adapter stored for the application, else of the first supported adapter.
        /// </summary>
        public static bool GetLastAdapterEndpointID(string AAppID, ref string APlaybackEndpointID, ref string AActivePlaybackEndpointID, ref string ARecordingEndpointID, ref string AAdapterName)
        {
            string AdapterName = GetLastEndpoint(AAppID, "Adapter");
            string PlaybackEndpointID, ActivePlaybackEndpointID, RecordingEndpointID;
            bool bFound = GetAdapterInfo(AdapterName, out PlaybackEndpointID, out ActivePlaybackEndpointID, out RecordingEndpointID) ||
                GetSupportedAdapterInfo(out AdapterName, out PlaybackEndpointID, out ActivePlaybackEndpointID, out RecordingEndpointID);

            APlaybackEndpointID = PlaybackEndpointID;
            AActivePlaybackEndpointID = ActivePlaybackEndpointID;
            ARecordingEndpointID = RecordingEndpointID;
            AAdapterName = AdapterName;
            return bFound;
        }

        public static bool GetSupportedAdapterInfo(out string AAdapterName, out string APlaybackEndpointID, out string AActivePlaybackEndpointID, out string ARecordingEndpointID)
        {
            foreach (Endpoint Ep in Endpoints)
            {
                AAdapterName = Ep.Adapter;
                if (GetAdapterInfo(AAdapterName, out APlaybackEndpointID, out AActivePlaybackEndpointID, out ARecordingEndpointID))
                    return true;
            }
            AAdapterName = "";
            APlaybackEndpointID = "";
            AActivePlaybackEndpointID = "";
            ARecordingEndpointID = "";
            return false;
        }

        /// <summary>The adapters that have a supported endpoint, each named once, in the order of the endpoints.</summary>
        public static System.Collections.Generic.List<string> GetSupportedAdapterNames()
        {
            System.Collections.Generic.List<string> AdapterNames = new System.Collections.Generic.List<string>();
            string PlaybackEndpointID, ActivePlaybackEndpointID, RecordingEndpointID;
            foreach (Endpoint Ep in Endpoints)
            {
                if (!AdapterNames.Contains(Ep.Adapter) && GetAdapterInfo(Ep.Adapter, out PlaybackEndpointID, out ActivePlaybackEndpointID, out RecordingEndpointID))
                    AdapterNames.Add(Ep.Adapter);
            }
            return AdapterNames;
        }

        public static bool GetSupportedEndpointID(out string APlaybackEndpointID, out string AAdapterName)
        {
            APlaybackEndpointID = FirstSupportedEndpointID(null, CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render);
            AAdapterName = GetEndpointAdapterName(APlaybackEndpointID);
            return APlaybackEndpointID != "";
        }

        /// <summary>The first active speaker endpoint of the adapter, or "".</summary>
        public static string GetActiveSpeakerEndpointID(CTAUDADAPTER AAdapter)
        {
            return FindEndpointID(AEndpoint => (AEndpoint.Adapter == AAdapter.lpwszFriendlyName) && (AEndpoint.DataFlow == CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render) &&
                (AEndpoint.Type == CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_Speaker) && (AEndpoint.State == CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active));
        }

        public static string GetSpdifOutEndpointID(string AAdapterName)
        {
            return FindEndpointID(AEndpoint => (AEndpoint.Adapter == AAdapterName) && (AEndpoint.DataFlow == CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render) &&
                (AEndpoint.Type == CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_SPDIF));
        }

        /// <summary>The endpoint's own GUID: the part of its ID after the last dot.</summary>
        public static string GetCurrentEndpointGUID(string AEndpointID)
        {
            return EndpointValue(AEndpointID, AEndpoint => AEndpoint.ID.Substring(AEndpoint.ID.LastIndexOf('.') + 1));
        }

        public static string GetEndpointAdapterName(string AEndpointID)
        {
            return EndpointValue(AEndpointID, AEndpoint => AEndpoint.Adapter);
        }

        /// <summary>The Windows friendly name, e.g. "Speakers (adapter)".</summary>
        public static string GetEndpointName(string AEndpointID)
        {
            return EndpointValue(AEndpointID, AEndpoint => AEndpoint.Name + " (" + AEndpoint.Adapter + ")");
        }

        public static string GetHardwareID(string AEndpointID)
        {
            return EndpointValue(AEndpointID, AEndpoint => AEndpoint.HardwareID);
        }

        /// <summary>The CLSID of the endpoint's control object; "" for an unsupported endpoint.</summary>
        public static string GetMeltazoCLSID(string AEndpointID)
        {
            return EndpointValue(AEndpointID, AEndpoint => AEndpoint.CLSID);
        }

        /// <summary>CTAUDENDPOINTDATAFLOW_All for an unknown endpoint.</summary>
        public static CTAUDENDPOINTDATAFLOW GetEndpointDataflow(string AEndpointID)
        {
            Endpoint Ep = FindEndpoint(AEndpointID);
            return (Ep != null) ? Ep.DataFlow : CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_All;
        }

        public static bool IsEndpointActive(string AEndpointID)
        {
            Endpoint Ep = FindEndpoint(AEndpointID);
            return (Ep != null) && (Ep.State == CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active);
        }

        public static bool IsEndpointInfo(string AEndpointID, string AAdapterName, CTAUDENDPOINTDATAFLOW ADataFlow)
        {
            Endpoint Ep = FindEndpoint(AEndpointID);
            return (Ep != null) && (Ep.Adapter == AAdapterName) && (Ep.DataFlow == ADataFlow);
        }

        public static bool IsEndpointInfo(string AEndpointID, string AAdapterName, CTAUDENDPOINTTYPE AType)
        {
            Endpoint Ep = FindEndpoint(AEndpointID);
            return (Ep != null) && (Ep.Adapter == AAdapterName) && (Ep.Type == AType);
        }

        /// <summary>Returns 1 when an adapter is chosen, 0 when there is none.</summary>
        public static int ShowAdapterSelection(string AAppID, string AAppTitle, string AMessage)
        {
            string AdapterName, PlaybackEndpointID, ActivePlaybackEndpointID, RecordingEndpointID;
            if (!GetSupportedAdapterInfo(out AdapterName, out PlaybackEndpointID, out ActivePlaybackEndpointID, out RecordingEndpointID))
                return 0;
            return (CSCTSetAudioAdapter(AdapterName, AAppID) == CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success) ? 1 : -1;
        }

        public static int ShowEndpointSelection(string AAppID, string AAppTitle, string AMessage)
        {
            return SelectEndpoint(AAppID, CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render);
        }

        public static int ShowRecordingEndpointSelection(string AAppID, string AAppTitle, string AMessage)
        {
            return SelectEndpoint(AAppID, CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture);
        }

        static int SelectEndpoint(string AAppID, CTAUDENDPOINTDATAFLOW ADataFlow)
        {
            string EndpointID = FirstSupportedEndpointID(null, ADataFlow);
            if (EndpointID == "")
                return 0;
            return (CSCTSetAudioEndpoint(EndpointID, ADataFlow, AAppID) == CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success) ? 1 : -1;
        }

        /// <summary>Stops every input monitoring that plays on the endpoint or on any endpoint of the adapter.</summary>
        public static void StopAllOutputEndpointGlobalMonitorAudioInputEndpoint(string APlaybackEndpointID, string AAdapterName)
        {
            lock (EndpointLock)
            {
                foreach (IntPtr Handle in new System.Collections.Generic.List<IntPtr>(Monitors.Keys))
                {
                    if ((Monitors[Handle].Playback == APlaybackEndpointID) || (GetEndpointAdapterName(Monitors[Handle].Playback) == AAdapterName))
                        CSCTStopMonitorAudioInputEndpoint(Handle);
                }
            }
        }
    }
}
