/*
 * Shows a native About dialog through one DLL entry point whose first argument selects the
 * operation. ShowAboutBox fills the show struct with file paths, the parent window, the language
 * and localized strings, then counts and builds the credit entries and copies them into one
 * unmanaged block that pCredits points to. It then issues the create, show and delete commands in
 * that order, all with the handle from the create call. After that, it releases the credit strings
 * and the block.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Meltazo
{
    class CTHWAboutLibrary
    {
        /// <summary>
        /// Command codes passed as Cmd to CallHookWndAboutBox: 1 creates an instance, 3 shows it
        /// and 2 deletes it, the order ShowAboutBox uses.
        /// </summary>
        private static int FUNC_HKWNDABOUTBOX_NEW = 1;
        private static int FUNC_HKWNDABOUTBOX_DELETE = 2;
        private static int FUNC_HKWNDABOUTBOX_SHOWABOUTBOX = 3;
        /// <summary>
        /// Registry value name whose data is shown as the firmware version in the version string.
        /// </summary>
        private static string RegPackageVersion = "Package_Version";

        /// <summary>
        /// One credit entry as the native side reads it; AddCreditInfo sets nSize to the marshalled
        /// size of this struct, and each string field travels as a pointer to a UTF-16 string.
        /// </summary>
        public struct HKWNDABOUTBOX_CREDITS_STRUCT
        {
            public int nSize;
            public uint dwFlag;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_Credits;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_Logo;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_URL;
        };

        /// <summary>
        /// Passed by reference on every command; pCredits must point to nNoOfCredits contiguous
        /// credit structs, or be IntPtr.Zero when the count is zero.
        /// </summary>
        public struct HKWNDABOUTBOX_SHOWABOUTBOX_STRUCT
        {
            public int nSize;
            public uint dwFlag;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szHookWndDLLPath;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szBFFDataFilePath;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szResourceCRLPath;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szAboutBoxSkin;
            public IntPtr pParent;
            public int nLanguageID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szRegProductKey;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_Version;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_OK;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_ClientCopyright;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_ClientTitle;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string szString_LogoURL;
            public int nNoOfCredits;
            public IntPtr pCredits;
        };


        /// <summary>
        /// APtr is IntPtr.Zero for the create command and the returned instance handle for the show
        /// and delete commands.
        /// </summary>
        [DllImport("HWAboutU.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr CallHookWndAboutBox(int Cmd, IntPtr APtr, uint Param1, uint Param2, ref HKWNDABOUTBOX_SHOWABOUTBOX_STRUCT structAbt);

        public static void ShowAboutBox(IntPtr Handle, bool AShowDolbyDigital)
        {
            HKWNDABOUTBOX_SHOWABOUTBOX_STRUCT structAbt = new HKWNDABOUTBOX_SHOWABOUTBOX_STRUCT();
            string strFWVersion;

            // Firmware Version
            strFWVersion = MeltazoUtil.GetHKLMAppRegistryKey(RegPackageVersion);

            // With the string fields marshalled as pointers, this size does not depend on the
            // lengths of the strings assigned afterwards.
            structAbt.nSize = Marshal.SizeOf(structAbt);

            structAbt.szBFFDataFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SBAbout.bff");          // For C# smoke Test
            structAbt.szResourceCRLPath = Assembly.GetExecutingAssembly().Location;     // For C# smoke Test
            structAbt.pParent = Handle;
            structAbt.szAboutBoxSkin = "HWAboutSkin.INI";
            structAbt.szRegProductKey = App.AppID;
            structAbt.nLanguageID = App.AppLangID;
            structAbt.szString_OK = MeltazoUtil.GetResourceString("resStrOK");

            // Only this product ID gets the registry version appended and the flag set; every
            // other product shows the bare version label.
            if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.MB5))
            {
                structAbt.szString_Version = MeltazoUtil.GetResourceString("resStrVersion") + " : " + strFWVersion;
                structAbt.dwFlag = 0x10;    // to show external product version string.
            }
            else
                structAbt.szString_Version = MeltazoUtil.GetResourceString("resStrVersion");

            structAbt.szString_ClientCopyright = MeltazoUtil.GetResourceString("resStrCopyright");
            structAbt.szString_ClientTitle = App.AppTitle;
            structAbt.szString_LogoURL = "";

            // The count starts at 1 when the branding check is false, so the first credit is
            // included; e.g. branding false, live encoder supported, the second encoder not,
            // AShowDolbyDigital true gives 1 + 1 + 0 + 1 = 3.
            int iCreditIndex;

            // 1(THX Logo) or 0
            if (!ProductInfo.ShowXFiBrand())
                iCreditIndex = 1;
            else
                iCreditIndex = 0;

            if (EncoderManager.DolbyDigitalLiveSupported())
                iCreditIndex++;

            if (EncoderManager.DTSConnectSupported())
                iCreditIndex++;

            if (AShowDolbyDigital)
                iCreditIndex++;

            structAbt.nNoOfCredits = iCreditIndex;

            if (structAbt.nNoOfCredits > 0)
            {
                // iCreditIndex is reused as the write position, so each block below must test the
                // same condition as its counting step above, in the same order; otherwise entries
                // stay default or AddCreditInfo drops one.
                HKWNDABOUTBOX_CREDITS_STRUCT[] CreditStruct = new HKWNDABOUTBOX_CREDITS_STRUCT[structAbt.nNoOfCredits];
                iCreditIndex = 0;

                if (!ProductInfo.ShowXFiBrand())
                {
                    AddCreditInfo(CreditStruct, iCreditIndex++, GetTHXTruStudioCreditLogo(), GetTHXTruStudioCreditString());
                }

                if (EncoderManager.DolbyDigitalLiveSupported())
                {
                    AddCreditInfo(CreditStruct, iCreditIndex++, "Dolby_Digital_Live_Logo.png", MeltazoUtil.GetResourceString("resStrCreditDolbyDigitalLive"));
                }

                if (EncoderManager.DTSConnectSupported())
                {
                    AddCreditInfo(CreditStruct, iCreditIndex++, "DTS_Connect_Logo.png", MeltazoUtil.GetResourceString("resStrCreditDTSConnect1") + Environment.NewLine + MeltazoUtil.GetResourceString("resStrCreditDTSConnect2"));
                }

                if (AShowDolbyDigital)
                {
                    AddCreditInfo(CreditStruct, iCreditIndex++, "Dolby_Digital_Logo.png", MeltazoUtil.GetResourceString("resStrCreditDolbyDigitalLive"));
                }

                // One block sized as the marshalled size of one credit times the count, e.g. 3
                // credits take three struct sizes laid end to end.
                structAbt.pCredits = Marshal.AllocHGlobal(Marshal.SizeOf(CreditStruct[0]) * CreditStruct.Length);

                IntPtr tmp = structAbt.pCredits;
                for (int i = 0; i < CreditStruct.Length; i++)
                {
                    // fDeleteOld is false because the memory comes fresh from AllocHGlobal and
                    // holds no earlier strings to free.
                    Marshal.StructureToPtr(CreditStruct[i], tmp, false);
                    // Advances by one marshalled struct so the next entry lands right after this
                    // one.
                    tmp = tmp + Marshal.SizeOf(CreditStruct[i]);
                }
            }
            else
                structAbt.pCredits = IntPtr.Zero;

            try
            {
                // The create call returns the instance handle that the show and delete calls need;
                // an exception from any call is swallowed, so the dialog may simply not appear.
                IntPtr pAboutBoxLib = CallHookWndAboutBox(FUNC_HKWNDABOUTBOX_NEW, IntPtr.Zero, 0, 0, ref structAbt);
                CallHookWndAboutBox(FUNC_HKWNDABOUTBOX_SHOWABOUTBOX, pAboutBoxLib, 0, 0, ref structAbt);
                CallHookWndAboutBox(FUNC_HKWNDABOUTBOX_DELETE, pAboutBoxLib, 0, 0, ref structAbt);
            }
            catch
            {
            }

            // Placed after the try so that it runs even when a native call throws. The strings
            // that StructureToPtr allocated for each credit are released before the block. When
            // there are no credits, pCredits is IntPtr.Zero and this call does nothing.
            for (int i = 0; i < structAbt.nNoOfCredits; i++)
                Marshal.DestroyStructure<HKWNDABOUTBOX_CREDITS_STRUCT>(structAbt.pCredits + i * Marshal.SizeOf<HKWNDABOUTBOX_CREDITS_STRUCT>());
            Marshal.FreeHGlobal(structAbt.pCredits);
        }

        private static void AddCreditInfo(HKWNDABOUTBOX_CREDITS_STRUCT[] ACreditStruct,
                                            int ACreditIndex,
                                            string ACreditLogo,
                                            string ACreditText)
        {
            // An index past the end of the array is ignored, so a mismatch between counting and
            // filling loses an entry silently.
            if (ACreditIndex < ACreditStruct.Length)
            {
                ACreditStruct[ACreditIndex].nSize = Marshal.SizeOf(ACreditStruct[ACreditIndex]);
                ACreditStruct[ACreditIndex].dwFlag = 0;
                ACreditStruct[ACreditIndex].szString_Credits = ACreditText;
                ACreditStruct[ACreditIndex].szString_Logo = ACreditLogo;
            }
        }

        /// <summary>
        /// One product ID gets the first credit text and every other product gets the second,
        /// matching the logo choice in GetTHXTruStudioCreditLogo.
        /// </summary>
        private static string GetTHXTruStudioCreditString()
        {
            return (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Apollo8) ? MeltazoUtil.GetResourceString("resStrAboutCreditTHX") : MeltazoUtil.GetResourceString("resStrAboutCreditTHXPro");
        }

        /// <summary>
        /// Picks the logo file name by the same product test as GetTHXTruStudioCreditString, so
        /// logo and text stay paired.
        /// </summary>
        private static string GetTHXTruStudioCreditLogo()
        {
            return (ProductInfo.GetMeltazoProductID() == MeltazoProductID.Apollo8) ? "THX_TruStudio_Logo.png" : "THX_TruStudio_Pro_Logo.png";
        }
    }
}
