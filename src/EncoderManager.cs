using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    /// <summary>
    /// The Dolby Digital Live and DTS Connect encoders of the encoder products. They encode the
    /// playback onto the adapter's S/PDIF output, so they are offered while that endpoint is
    /// active; the endpoint notifications keep that up to date.
    /// </summary>
    public class EncoderManager
    {
        private static string SpdifOutEndpointID = "";
        private static bool SpdifOutActive = false;

        /// <summary>
        /// Kept in a field so that it lives as long as the native side holds it.
        /// </summary>
        private MeltazoLegacy.PFNCTREGISTERNOTIFYPROC EncoderChangeProc;
        private IntPtr EncoderChangeHandle = IntPtr.Zero;

        public static bool DolbyDigitalLiveSupported()
        {
            return SpdifOutActive;
        }

        public static bool DTSConnectSupported()
        {
            return SpdifOutActive;
        }

        public void InitializeEncoder(string AAdapterName, string AHardwareID)
        {
            if (ProductInfo.SupportEncoder() && (AHardwareID != ""))
                SpdifOutEndpointID = MalLgcyLib.GetSpdifOutEndpointID(AAdapterName);
            else
                SpdifOutEndpointID = "";
            SpdifOutActive = (SpdifOutEndpointID != "") && MalLgcyLib.IsEndpointActive(SpdifOutEndpointID);

            if (EncoderChangeHandle == IntPtr.Zero)
            {
                EncoderChangeProc = new MeltazoLegacy.PFNCTREGISTERNOTIFYPROC(EncoderChangeProcedure);
                MeltazoLegacy.CSCTRegisterNotificationCallback(EncoderChangeProc, 0, ref EncoderChangeHandle);
            }
        }

        /// <summary>
        /// Restore-default: turns the encoders of the device off.
        /// </summary>
        public void StopEncoder(MeltazoControl ACtrl)
        {
            MeltazoControlID[] EncoderIDs = { MeltazoControlID.CineEncDDLEnable, MeltazoControlID.CineEncDTSEnable, MeltazoControlID.CineEncDTSNeoPCEnable };
            foreach (MeltazoControlID AID in EncoderIDs)
            {
                if (ACtrl.ValidateParamInfo(AID))
                    ACtrl.SetParamBool(AID, false);
            }
        }

        public void UnregisterEncoderChangeCallback()
        {
            if (EncoderChangeHandle != IntPtr.Zero)
            {
                MeltazoLegacy.CSCTUnregisterNotificationCallback(EncoderChangeHandle);
                EncoderChangeHandle = IntPtr.Zero;
            }
        }

        private MeltazoLegacy.CTAUDENDPOINTRESULT EncoderChangeProcedure(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG msgCTRegisterNotifyProc, int lparamCTRegisterNotifyProcData, int lparamUserData)
        {
            MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA Data = (MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA)Marshal.PtrToStructure((IntPtr)lparamCTRegisterNotifyProcData, typeof(MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA));
            if ((SpdifOutEndpointID != "") && (Data.lpcwszAudEndpointID == SpdifOutEndpointID))
                SpdifOutActive = MalLgcyLib.IsEndpointActive(SpdifOutEndpointID);
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }
    }
}
