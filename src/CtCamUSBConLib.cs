using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    public class CTCamUSBConLib
    {
        /// <summary>
        /// This is the event value the native library sends when the camera sits on a USB2 port.
        /// Any other value is ignored.
        /// </summary>
        public const int CONNECTED_TO_USB2_PORT = 1;

        public delegate void CTRegisterCamUSBConnectionCallback(UIntPtr lpEvent);

        //The realsense SDK will fail to deliver any depth when starting the stream
        //if your device is only connected with a USB2-only port or cable.
        [DllImport("CheckCameraUSBConnection.dll", CharSet = CharSet.Unicode)]
        public static extern int CTRegisterEventCallback(CTRegisterCamUSBConnectionCallback pfnCTRegisterNotifyProc);

        [DllImport("CheckCameraUSBConnection.dll", CharSet = CharSet.Unicode)]
        public static extern int CTUnregisterEventCallback();
    }

    class CamUSBConMgr
    {
        /// <summary>
        /// The delegate is held in a field so the native library's function pointer stays valid
        /// until Uninitialize.
        /// </summary>
        CTCamUSBConLib.CTRegisterCamUSBConnectionCallback CTCamUSBConnectionCallbackProc;
        bool bInit = false;

        public CamUSBConMgr()
        {
            CTCamUSBConnectionCallbackProc = new CTCamUSBConLib.CTRegisterCamUSBConnectionCallback(CamUSBConCallbackFunc);
            int result = CTCamUSBConLib.CTRegisterEventCallback(CTCamUSBConnectionCallbackProc);
            Util.PrintDebug("***** CamUSBConMgr(), CTRegisterEventCallback result = " + result.ToString());
            // Zero means registration succeeded. Only then will Uninitialize call the native
            // unregister.
            if (result == 0)
            {
                bInit = true;
            }
        }

        public void Uninitialize()
        {
            // The field is cleared only after the native unregister, so the delegate cannot be
            // collected while the library may still call it.
            if (bInit)
            {
                int result = CTCamUSBConLib.CTUnregisterEventCallback();
                Util.PrintDebug("***** CamUSBConMgr::Uninitialize(), CTUnregisterEventCallback result = " + result.ToString());
            }

            CTCamUSBConnectionCallbackProc = null;
        }

        private void CamUSBConCallbackFunc(UIntPtr lpEvent)
        {
            // The event pointer argument carries a plain code, not an address, so it is compared
            // as a number.
            if ((uint)lpEvent == CTCamUSBConLib.CONNECTED_TO_USB2_PORT)
            {
                Util.PrintDebug("********** CamUSBConCallbackFunc(), CONNECTED_TO_USB2_PORT");
                // This shows a message box with no owner window on the callback's thread and
                // blocks it until the user dismisses it.
                MeltazoUtil.ShowMessageBoxWithOwner(MeltazoUtil.GetResourceString("resStrCamConnectToUSB3"), App.AppTitle, null, System.Windows.MessageBoxButton.OK);
            }
        }
    }
}
