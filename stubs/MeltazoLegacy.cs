// Stand-in for the vendor's native audio-endpoint library (the CSCT* exports) that a Windows
// install supplies. Its types keep the native shapes so that CTAudioLibrary and MainWindow marshal
// them as they would the real ones.
using System;
using System.Runtime.InteropServices;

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
            CTAUDENDPOINTDATAFLOW_Capture = 1
        }

        public enum CTAUDENDPOINTTYPE
        {
            CTAUDENDPOINTTYPE_Unknown = 0,
            CTAUDENDPOINTTYPE_Speaker = 1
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
    }
}
