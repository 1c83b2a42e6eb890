using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// The start of the program: loads the product named by the data file beside the executable,
    /// then shows the main window, or keeps it in the tray when started with "/r" (the Run-at-
    /// start-up entry).
    /// </summary>
    public partial class App : Application
    {
        public static string AppTitle { get; set; } = "";
        public static string AppID { get; set; } = "";
        public static int AppLangID { get; set; } = System.Globalization.CultureInfo.CurrentUICulture.LCID;
        public static MeltazoAppSavedProfile MalProMgrTemp { get; set; }

        private const string SetupWizardFilename = "SetupWizard.exe";
        private const int LOCALE_NAME_MAX_LENGTH = 85;
        private System.Windows.Forms.NotifyIcon TrayIcon = null;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (!ProductInfo.LoadProductInfo())
            {
                MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrDeviceNotSup"), AppDomain.CurrentDomain.FriendlyName);
                Shutdown();
                return;
            }
            AppTitle = AppID;
            LoadLanguage();

            bool bStartInTray = false;
            foreach (string strArg in Util.ParseCmdlineStr(Environment.CommandLine))
            {
                if (strArg == "/r")
                    bStartInTray = true;
            }
            // The Run-at-start-up entry stays, so a start it makes ends when the user turned it off.
            if (bStartInTray && (Meltazo.MainWindow.CheckDoNotRunAtStartupFromRegistry() == "1"))
            {
                Shutdown();
                return;
            }

            MainWindow mainWin = new MainWindow();
            this.MainWindow = mainWin;
            CreateTrayIcon(mainWin);
            if (bStartInTray)
            {
                // The window is shown once so that it loads and binds the device, then it goes to
                // the tray.
                mainWin.ShowInTaskbar = false;
                mainWin.WindowState = WindowState.Minimized;
                mainWin.ContentRendered += (s, args) =>
                {
                    mainWin.Hide();
                    mainWin.WindowState = WindowState.Normal;
                    mainWin.ShowInTaskbar = true;
                };
            }
            mainWin.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (TrayIcon != null)
            {
                TrayIcon.Visible = false;
                TrayIcon.Dispose();
                TrayIcon = null;
            }
            base.OnExit(e);
        }

        /// <summary>
        /// Makes the language CTLoadRs chooses for the software ID (the one the user picked in the
        /// language selector, else the best one available) the preferred UI language and the
        /// language ID; the string table serves every language. Without CTLoadRs.dll the current
        /// language stays.
        /// </summary>
        private static void LoadLanguage()
        {
            try
            {
                StringBuilder strLangName = new StringBuilder(LOCALE_NAME_MAX_LENGTH);
                int nRequiredLen = 0;
                string strSoftwareID = ProductInfo.GetSoftwareID();
                if (CTLoadRsLibrary.CTGetBestAvailableLanguageToUseForFile(Environment.ProcessPath, null, strSoftwareID, null,
                        strLangName, strLangName.Capacity, ref nRequiredLen) < 0)
                    return;
                CTLoadRsLibrary.CTSetPreferredUILanguages(strLangName.ToString(), strSoftwareID, null,
                    CTLoadRsLibrary.CTSETPREFERREDUILANGUAGES.CTSETPREFERREDUILANGUAGES_Process);
                int nLangID = 0;
                if (CTLoadRsLibrary.CTConvertLocaleNameToLCID(strLangName.ToString(), ref nLangID) >= 0)
                    AppLangID = nLangID;
            }
            catch (DllNotFoundException)
            {
                Util.PrintDebug("CTLoadRs.dll is not installed: the current language stays");
            }
        }

        private void CreateTrayIcon(MainWindow AMainWin)
        {
            TrayIcon = new System.Windows.Forms.NotifyIcon();
            string strIconName = ProductInfo.GetNotifyIconFilename();
            Stream iconStream = (strIconName != "") ? typeof(App).Assembly.GetManifestResourceStream(strIconName) : null;
            if (iconStream != null)
                TrayIcon.Icon = new System.Drawing.Icon(iconStream);
            else
                TrayIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath);
            TrayIcon.Text = (AppTitle.Length > 63) ? AppTitle.Substring(0, 63) : AppTitle;
            TrayIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            TrayIcon.ContextMenuStrip.Items.Add("Open", null, (s, args) => AMainWin.ShowApp());
            TrayIcon.ContextMenuStrip.Items.Add("Exit", null, (s, args) => AMainWin.AppExit());
            TrayIcon.DoubleClick += (s, args) => AMainWin.ShowApp();
            TrayIcon.Visible = true;
        }

        /// <summary>
        /// Starts the setup wizard that a Windows install places beside the executable; it tells
        /// the main window to hide and come back through the CTWINMSG_SetupWizard message.
        /// </summary>
        public static void LaunchSetupWizard(bool AAtStartup)
        {
            string strWizard = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SetupWizardFilename);
            if (File.Exists(strWizard))
                Process.Start(new ProcessStartInfo(strWizard, AAtStartup ? "/r" : "") { UseShellExecute = true });
            else
                Util.PrintDebug(SetupWizardFilename + " is not installed");
        }
    }
}
