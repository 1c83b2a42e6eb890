/*
 * Declares entry points into a native resource-language library, plus the enum used as the mode
 * argument for setting preferred UI languages. The class holds no managed logic. Each function
 * returns an int, and every string argument is marshalled as a UTF-16 pointer.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Resources;
using System.Windows.Automation;
using System.Resources;
using System.Windows;

namespace Meltazo
{
    class CTLoadRsLibrary
    {
        #region For C# and ResourceXLate.Dll (CTLoadRs.dll)

        /// <summary>
        /// Marshalled as its underlying int, so these numeric values must stay equal to the ones
        /// the native library expects.
        /// </summary>
        public enum CTSETPREFERREDUILANGUAGES
        {
            CTSETPREFERREDUILANGUAGES_ProcessElseThread = 0,
            CTSETPREFERREDUILANGUAGES_Process = 1,
            CTSETPREFERREDUILANGUAGES_Thread = 2,
            CTSETPREFERREDUILANGUAGES_Thread_ForWindowsVistaOnly = 3
        }

        /// <summary>
        /// DialogBoxResult is passed by reference so the native dialog can write the user's choice
        /// back to the caller.
        /// </summary>
        [DllImport("CTLoadRs.dll", CharSet = CharSet.Unicode)]
        public static extern int CTLaunchResourceLanguageSelector(IntPtr Hwnd,
                                                            [MarshalAs(UnmanagedType.LPWStr)]string SoftwareID,
                                                            [MarshalAs(UnmanagedType.LPWStr)]string SoftwareFriendlyName,
                                                            [MarshalAs(UnmanagedType.LPWStr)]string DialogCaptionText,
                                                            [MarshalAs(UnmanagedType.LPWStr)]string DialogBodyText,
                                                            ref int DialogBoxResult);

        /// <summary>
        /// The StringBuilder is marshalled as a writable buffer; BufSize should be its capacity,
        /// and RequiredBufLen is passed by reference so the native side can report a length back.
        /// </summary>
        [DllImport("CTLoadRs.dll", CharSet = CharSet.Unicode)]
        public static extern int CTGetBestAvailableLanguageToUseForFile(
                            [MarshalAs(UnmanagedType.LPWStr)]string LangFile,
                            [MarshalAs(UnmanagedType.LPWStr)]string LangName,
                            [MarshalAs(UnmanagedType.LPWStr)]string SoftwareID,
                            [MarshalAs(UnmanagedType.LPWStr)]string FallbackLangNames,
                            [MarshalAs(UnmanagedType.LPWStr)]System.Text.StringBuilder LangNameBuf,
                            int BufSize,
                            ref int RequiredBufLen );

        /// <summary>
        /// The mode value chooses among process, thread or process-else-thread scope for the
        /// language setting.
        /// </summary>
        [DllImport("CTLoadRs.dll", CharSet = CharSet.Unicode)]
        public static extern int CTSetPreferredUILanguages(
            [MarshalAs(UnmanagedType.LPWStr)]string LangName,
            [MarshalAs(UnmanagedType.LPWStr)]string SoftwareID,
            [MarshalAs(UnmanagedType.LPWStr)]string FallbackLangNames,
            CTSETPREFERREDUILANGUAGES modeSetPreferredUILanguages);

        /// <summary>
        /// LocaleID is passed by reference and receives the converted identifier; the int return
        /// carries the call's status.
        /// </summary>
        [DllImport("CTLoadRs.dll", CharSet = CharSet.Unicode)]
        public static extern int CTConvertLocaleNameToLCID(
                            [MarshalAs(UnmanagedType.LPWStr)]string LocaleName,
                            ref int LocaleID);
        #endregion
    }
}
