namespace Meltazo
{
    /// <summary>
    /// The XAudio work-around of the products that need it monitors audio inputs onto the
    /// adapter's S/PDIF output endpoint. This keeps that endpoint for the current device ("" for
    /// none) so that a restore-default can stop those monitorings.
    /// </summary>
    public static class XAudioMonitorAOEMgr
    {
        private static string SpdifOutEndpointID = "";

        public static void InitializeMonitorInfo(string AHardwareID, string APlaybackEndpointID, string ASpdifOutEndpointID)
        {
            SpdifOutEndpointID = (AHardwareID != "") ? ASpdifOutEndpointID : "";
        }

        public static void StopGlobalMonitorAudioOutputEndpoint(MeltazoControl ACtrl)
        {
            if (SpdifOutEndpointID != "")
                MalLgcyLib.StopAllOutputEndpointGlobalMonitorAudioInputEndpoint(SpdifOutEndpointID, MalLgcyLib.GetEndpointAdapterName(SpdifOutEndpointID));
        }
    }
}
