using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Resources;
using System.Runtime.InteropServices;
using System.Windows.Automation;
using System.Resources;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Linq;

using GoogleAnalytics.Core;

namespace Meltazo
{
    /// <summary>
    /// Static wrapper around one GoogleAnalytics.Core tracker. All state is shared across the
    /// process. SendEvent and SendView do nothing until StartTracking has set theTracker, and
    /// after StopTracking.
    /// </summary>
    public class CTGA
    {
        // https://developers.google.com/analytics/devguides/collection/other/events#category

        #region Platform info Setup

        private const string ProjectIniFile = "CTGA.ini";
        private const string m_strTAG = "CTGA";

        /// <summary>
        /// The provider and manager are built once and reused by later StartTracking calls until
        /// ReleaseTracker clears them. The tracker itself is fetched again on every start.
        /// </summary>
        private static TrackerManager trackerManager=null;
        private static PlatformInfoProvider platformInfoProvider=null;
        private static Tracker theTracker=null;

        private static bool IsTracking = false;

        /// <summary>
        /// The debug log's listener, opened by the first StartTracking and kept for later ones.
        /// </summary>
        private static TextWriterTraceListener m_DebugListener = null;


        /// <summary>
        /// The title for the Meltazo Application.
        /// This is used for 'Application Launch' tracking to identify which Meltazo Application was launched since the 'Application Launch' tracking is common among all Meltazo Application.  :-(
        /// </summary>
        public static string m_AppTitle = "";

        /// <summary>
        /// The GUID for the Meltazo application.
        /// This is used for Tracker Initialization.
        /// </summary>
        public static string m_AppID = "";


        /// <summary>
        /// AppLanguage to identify Language para when initialization is done.
        /// eg. The application wants to track from which country, Meltazo should get the value from Meltazo Driver OSAL.
        /// </summary>
        public static string m_AppLanguage = "en-US";

        /// <summary>
        /// The current Meltazo Application Version.
        /// </summary>
        public static string m_AppVersion = "0.0.0";

        /// <summary>
        /// The width of the current Meltazo Application.
        /// </summary>
        public static int m_AppWidth = 0;

        /// <summary>
        /// The Height of the current Meltazo Application.
        /// </summary>
        public static int m_AppHeight = 0;

        /// <summary>
        /// Stays an empty rectangle until SetScreenRect runs, so a start before that reports a 0x0
        /// screen resolution.
        /// </summary>
        private static Rectangle m_ScreenRect;

        /// <summary>
        /// Set only by GetDebugOutputFile, and only when CTGA.ini exists next to the executable. It
        /// gates every Trace line in this class.
        /// </summary>
        private static bool m_bDebug = false;

        #endregion

        #region Meltazo Predefined GA Category and Action
        
        // standard category type
        public static string strGAUsage = "Usage";
        public static string strGAUsageError = "Usage Error";
        public static string strGAApplicationLaunch = "Application Launch";
        public static string strGAUSBConnection = "USB Connection";

        // standard page view type
        public static string strGAHomeView = "Home";
        public static string strGAClarityView = "Clarity View";
        public static string strGAFXView = "Voice FX View";

        // standard category type
        public static string strGACatPresetSelection = "Preset Selection";
        public static string strGACatStateSelection = "State Selection";
        public static string strGACatSpeakerSettings = "Speaker Settings";

        // standard action type
        public static string strGAActAEC = "AEC";
        public static string strGAActNR = "Noise Reduction";
        public static string strGAActFocus = "Focus";
        public static string strGAActSmartVolume = "Smart Volume";

        public static string strGAActVoiceFX = "Voice FX";

        public static string strGAActEqualizer = "Equalizer";
        public static string strGAActSurround = "Surround";
        public static string strGAActDialogPlus = "DialogPlus";

        public static string strGAActFirmwareUpdate = "Firmware Update";

        public static string strGAActInstall = "Install";
        public static string strGAActUnInstall = "UnInstall";
        #endregion

        #region Meltazo Predefined GA Action Label

        // standard label
        public static string strGALbEnabled = "Enabled";
        public static string strGALbDisabled = "Disabled";
        public static string strGALbActive = "Active";

        // Attention: The following labels should be the same as the Meltazo GUI definition. (Refer to CTAudioLocalizeString.cs )

        // standard Preset Selection Action
        public static string strGALbAlienBrute = "Alien Brute";
        public static string strGALbAlienInfiltrator = "Alien Infiltrator";
        public static string strGALbDeepVoice = "Deep Voice";
        public static string strGALbDemon = "Demon";
        public static string strGALbDwarf = "Dwarf";
        public static string strGALbElderly = "Elderly";
        public static string strGALbElf = "Elf";
        public static string strGALbEmo = "Emo";
        public static string strGALbFemaleToMale = "Female to Male";
        public static string strGALbFromUpNorth = "From Up North";
        public static string strGALbMaleToFemale = "Male to Female";
        public static string strGALbMarine = "Marine";
        public static string strGALbMunchkin = "Munchkin";
        public static string strGALbNeutral = "Neutral";
        public static string strGALbOrc = "Orc";
        public static string strGALbRobot = "Robot";
        public static string strGALbScrappyKid = "Scrappy Kid";
        public static string strGALbUnstable = "Unstable";
        public static string strGALbCustom = "Custom";
        
        #endregion

        private static long lgGAResultSuccess = 0;
        private static long lgGAResultFailed = 1;

        /// <summary>
        /// to start the tracking for this application
        /// TO USE, YOU SHOULD check how the SendApplicationLaunchEvent be called.  : )
        /// </summary>
        /// <param name="ATrackID">The TrackID should be recorded in GA_TRACKING_ID field in MeltazoConfig.xml</param>
        public static void StartTracking(String ATrackID)
        {
            // Must run before the first Trace call below, because it is what switches m_bDebug on.
            string outputfile = GetDebugOutputFile();

            if (!string.IsNullOrEmpty(outputfile) && (m_DebugListener == null))
            {
                // The log lands on the current user's Desktop. It is opened in Append mode, so
                // successive runs add to one file.
                string debugfile = Environment.ExpandEnvironmentVariables("%userprofile%") + "\\Desktop\\" + outputfile;

                m_DebugListener = new TextWriterTraceListener(new FileStream(debugfile, FileMode.Append, FileAccess.Write));
                Trace.Listeners.Add(m_DebugListener);
            }

            // at the first time, print out a timestamp
            Trace.WriteLineIf(m_bDebug, "\n\r\n\r[" + System.DateTime.Now.ToString() + " " + m_AppTitle + "]", m_strTAG);
            Trace.Flush();

            // Restarting closes the current tracker first. A null or empty ID therefore leaves
            // tracking stopped, which makes StartTracking("") act as a stop.
            if (IsTracking)             StopTracking();
            if (string.IsNullOrEmpty(ATrackID)) return;

            try
            {
                // Built only on the first start. Client ID, user agent, language and viewport are
                // fixed then. Only ScreenResolution is updated later, by SetScreenRect.
                if (platformInfoProvider == null)
                {
                    // ViewPortResolution needs a WPF Application with a MainWindow. A missing
                    // window ends in the catch below with tracking off. The main window sizes to
                    // its content, so its Width stays NaN: the actual size is read.
                    platformInfoProvider = new PlatformInfoProvider()
                    {
                        AnonymousClientId = GetUniqueTrackerUserID(),
                        ScreenColorDepthBits = GetScreenColorDepthBits(),
                        ScreenResolution = new Dimensions(m_ScreenRect.Width, m_ScreenRect.Height),
                        UserAgent = GetUserAgentString(),
                        UserLanguage = m_AppLanguage,
                        ViewPortResolution = new Dimensions(Convert.ToInt32(Application.Current.MainWindow.ActualWidth), Convert.ToInt32(Application.Current.MainWindow.ActualHeight))
                    };

                    // EventHandler Schedule for Future
                    platformInfoProvider.ScreenResolutionChanged += OnScreenResolutionChanged;
                }

                if (trackerManager == null)
                {
                    trackerManager = new TrackerManager(platformInfoProvider);
                }

                theTracker = trackerManager.GetTracker(ATrackID);

                // App info is copied at start. SetAppTitle, SetAppID and SetAppVersion must be
                // called before StartTracking to take effect.
                theTracker.AppName    = m_AppTitle;
                theTracker.AppId      = m_AppID;
                theTracker.AppVersion = m_AppVersion;

                Trace.WriteLineIf(m_bDebug, "Start Tracking: " + ATrackID, m_strTAG);
                Trace.Flush();

                // Reached only when nothing above threw, so IsTracking is false after any failure.
                IsTracking = (theTracker != null);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(m_bDebug, "Start Tracking Error: " + ex.ToString(), m_strTAG);
                Trace.Flush();
            }
        }

        /// <summary>
        /// Keeps the manager and provider so that the next StartTracking can reuse them. The
        /// closed tracker is dropped, so later hits are ignored.
        /// </summary>
        public static void StopTracking()
        {
            IsTracking = false;

            if ((trackerManager != null) && (theTracker != null))
                trackerManager.CloseTracker(theTracker);
            theTracker = null;
        }

        /// <summary>
        /// Only drops the references; it does not close the tracker. The next StartTracking
        /// rebuilds the provider and manager from the current static values.
        /// </summary>
        public static void ReleaseTracker()
        {
            theTracker = null;
            trackerManager = null;
            platformInfoProvider = null;
        }

        /// <summary>
        /// Returns null when the primary screen cannot be queried, so the depth can be left unset.
        /// </summary>
        static int? GetScreenColorDepthBits()
        {
            int? colorDepthBits = null;

            try
            {
                colorDepthBits = System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel;
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(m_bDebug, "Error when getting primary screen bits per pixel: " + ex.ToString(), m_strTAG);
            }

            return colorDepthBits;
        }

        /// <summary>
        /// Only logs the change. Resolution updates reach the provider through SetScreenRect.
        /// </summary>
        static void OnScreenResolutionChanged(Object sender, EventArgs e)
        {
            Trace.WriteLineIf(m_bDebug, e.ToString(), m_strTAG);
        }

        #region Assign App Info
        /// <summary>
        /// Assign the Application Title for tracking
        /// </summary>
        /// <param name="title"></param>
        public static void SetAppTitle(String title)
        {
            m_AppTitle = title;
        }

        /// <summary>
        /// Assign the Application ID for tracker Init.  : )
        /// </summary>
        /// <param name="softwareID"></param>
        public static void SetAppID(String softwareID)
        {
            m_AppID = softwareID;
        }

        /// <summary>
        /// Assign the Application Version for tracking
        /// </summary>
        /// <param name="version"></param>
        public static void SetAppVersion(String version)
        {
            m_AppVersion = version;
        }

        /// <summary>
        /// Assign the Application's screen size
        /// </summary>
        /// <param name="AScreenRect"></param>
        public static void SetScreenRect(Rectangle AScreenRect)
        {
            // Also pushes the new size into an existing provider, so changes after start show up
            // in later hits.
            m_ScreenRect = AScreenRect;

            if (platformInfoProvider != null)
                platformInfoProvider.ScreenResolution = new Dimensions(m_ScreenRect.Width, m_ScreenRect.Height);
        }

        /// <summary>
        /// Assigne the Application's dimension, such like Width and Height.
        /// This might be managed by the Meltazo.exe because it has too much dependency to Meltazo GUI.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void SetAppDimension(int width, int height)
        {
            m_AppWidth = width;
            m_AppHeight = height;
        }
        #endregion

        #region GA Calculate
        /// <summary>
        /// The anonymous client ID is created once and stored in the current user's registry under
        /// "UserID". Every later launch reports the same client. Removing the value starts a new
        /// client.
        /// </summary>
        private static String GetUniqueTrackerUserID()
        {
            // for registry path and key name definition
            string strSection = "UserID";

            string strUserID = MeltazoUtil.GetCurrentUserRegistryKey("", strSection, "");

            if (string.IsNullOrEmpty(strUserID))
            {
                strUserID = Guid.NewGuid().ToString();
                MeltazoUtil.SetCurrentUserRegistryKey("", strSection, strUserID);
            }

            return strUserID;
        }

        private static string GetOperatingSystemVersion()
        {
            // try to get the OS version
            string os = "";
            try
            {
                // http://msdn.microsoft.com/en-us/library/system.environment.osversion.aspx
                os = System.Environment.OSVersion.ToString();
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(m_bDebug, "Error when getting OS version: " + ex.ToString(), m_strTAG);
            }

            return os;
        }

        /// <summary>
        /// Declared Ansi, so the user agent comes back as a narrow string.
        /// </summary>
        [DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
        private static extern int ObtainUserAgentString(int option, StringBuilder buffer, ref uint size);
        private static string GetUserAgentString()
        {
            // size is passed in as the buffer capacity (1024 characters) and passed by ref to the
            // native call.
            uint size = 1024;
            StringBuilder sb = new StringBuilder((int)size);

            try
            {
                ObtainUserAgentString(0, sb, ref size);
                // Removes every occurrence of "Tablet PC" from the agent string.
                sb.Replace("Tablet PC", "");
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(m_bDebug, "Error when getting user agent: " + ex.ToString(), m_strTAG);
            }

            // On failure this returns whatever the buffer holds, which is an empty string if the
            // native call never ran.
            return sb.ToString();
        }
        #endregion

        #region Reading Ini file for Debug Usage

        /// <summary>
        /// Get Tracker ID for Debug
        /// The ini file lays in the application base directory ( CTGA.ini )
        /// </summary>
        /// <returns></returns>
        public static string GetDebugTrackerID()
        {
            string Flags = "";

            if (GetProjectIniFlag("Debug", "TrackerID", "", ref Flags))
            {
                return Flags;
            }

            return "";
        }

        /// <summary>
        /// Get the debug output file name, and turn on debug tracing when the ini file exists
        /// </summary>
        /// <returns></returns>
        public static string GetDebugOutputFile()
        {
            string Flags = "";

            // Returns true whenever CTGA.ini exists, even if Output is empty. Debug tracing then
            // turns on without a log file.
            if (GetProjectIniFlag("Debug", "Output", "", ref Flags))
            {
                m_bDebug = true;

                return Flags;
            }

            return "";
        }

        #region private - Ini File Process
        /// <summary>
        /// GetDebugIniFlag
        /// </summary>
        /// <param name="category"></param>
        /// <param name="key"></param>
        /// <param name="defaultvalue"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool GetProjectIniFlag(string category, string key, string defaultvalue, ref string value)
        {
            // The result means "ini file exists", not "key found". A missing key yields
            // defaultvalue and still returns true.
            string projectIniFile = GetProjectIniFilename();

            if (File.Exists(projectIniFile))
            {
                string retString = GetIniFileString(projectIniFile, category, key, defaultvalue);

                if (retString != "")
                {
                    value = retString;
                }
                else
                    value = defaultvalue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the Project Ini File Path
        /// </summary>
        /// <returns></returns>
        private static string GetProjectIniFilename()
        {
            // Resolved against the application base directory, not the current working directory,
            // so it does not depend on how the app was launched.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProjectIniFile);
        }

        /// <summary>
        /// ExactSpelling binds the wide entry point directly, matching the Unicode string
        /// marshalling.
        /// </summary>
        [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
        EntryPoint = "GetPrivateProfileStringW")]
        static extern Int32 GetPrivateProfileString(
          String lpAppName,
          String lpKeyName,
          String lpDefault,
          String lpReturnString,
          Int32 nSize,
          String lpFilename);

        /// <summary>
        /// Return a string; the profile string associated to a key in a section
        /// in the ini file.
        /// </summary>
        /// <param name="iniFile">Name of the ini file</param>
        /// <param name="category">Section of the ini file</param>
        /// <param name="key">The key identifier.</param>
        /// <param name="defaultValue">Default value to be returned if the key is missing or not set.</param>
        /// <returns>If key is found, the value associated with the section/Key is
        /// returned. If the key is not found, the
        /// DefaultValue Is returned.</returns>
        private static string GetIniFileString(string iniFile, string category,
                                                string key, string defaultValue)
        {
            const Int32 BufferSize = 1024;

            string s = new string(' ', BufferSize);
            GetPrivateProfileString(category, key, defaultValue, s, BufferSize, iniFile);

            // The native call terminates the value with '\0'; only the text before the first
            // terminator is kept. For example, "log.txt\0" followed by padding becomes "log.txt".
            return s.Split('\0')[0];
        }
        #endregion
        #endregion

        #region Application Specific Tracking Methods
        /// <summary>
        /// Silently ignored before a successful StartTracking. The trace line is written after the
        /// hit is handed to the tracker.
        /// </summary>
        public static void SendEvent(String ACategory, String AAction, String ALabel, Int64 AValue)
        {
            if (theTracker == null) return;

            theTracker.SendEvent(ACategory, AAction, ALabel, AValue);

            Trace.WriteLineIf(m_bDebug, String.Format("SendEvent: \"{0}\" / \"{1}\" / \"{2}\" / \"{3}\"", ACategory, AAction, ALabel, AValue), m_strTAG);
            Trace.Flush();
        }

        /// <summary>
        /// Silently ignored before a successful StartTracking.
        /// </summary>
        public static void SendView(String AScreenName)
        {
            if (theTracker == null) return;

            theTracker.SendView(AScreenName);

            Trace.WriteLineIf(m_bDebug, "SendView: " + AScreenName, m_strTAG);
            Trace.Flush();
        }

        // NOTE: SHOULD BE CALLED AFTER Firmware Version can be obtained, or Firmware Version is the exception usage hint. :<
        public static void SendApplicationLaunchEvent()
        {
            Int64 lastUsedDate;
            double LastUsedSinceDays = 0;
            Int64 nTmpLastUsedSinceDays = 0;

            String strCategory;
            String strAction;

            // get the stored last used date
            lastUsedDate = MeltazoUtil.GetCurrentUserRegistryKey("", "LastUsed", (Int64)0);

            try
            {
                // if no used date is stored, that means it's the first time the user has launched the app
                if (lastUsedDate != 0)
                {
                    // calculate how many days it's bee since the user last used the app
                    DateTime lastUseDate = DateTime.FromBinary(lastUsedDate);
                    // Whole days, using Math.Round's default to-even rule. For example, 2.6 days
                    // gives 3, 2.5 gives 2 and 3.5 gives 4.
                    LastUsedSinceDays = Math.Round((System.DateTime.Now - lastUseDate).TotalDays);

                    nTmpLastUsedSinceDays = Convert.ToInt64(LastUsedSinceDays);
                }
                else
                {
                    LastUsedSinceDays = 0;
                }

                Trace.WriteLineIf(m_bDebug, "Last used since " + nTmpLastUsedSinceDays.ToString() + " days ago\n\r", m_strTAG);
                Trace.Flush();
            }
            catch
            {
                // just eat it
            }

            strCategory = CTGA.strGAUsage;

            // GA Specification:
            // The event action typically represents the interaction a user has with an object within your application or game.
            strAction = CTGA.strGAApplicationLaunch;

            // The label carries the app title because "Application Launch" is shared by all Meltazo
            // applications. The value is the number of days since last use.
            SendEvent(strCategory, strAction, m_AppTitle, nTmpLastUsedSinceDays);
        }

        /// <summary>
        /// Device preset IDs 1 to 18 each map to one label, and any other ID is sent as Custom. The
        /// labels must match the GUI strings in CTAudioLocalizeString.cs.
        /// </summary>
        public static void TrackVoiceFXActivePreset(int nID, Int64 AValue)
        {
            String strActiveVoiceFXLabel = "";

            switch (nID)
            {
                case 9:
                    strActiveVoiceFXLabel = CTGA.strGALbAlienBrute;
                    break;
                case 10:
                    strActiveVoiceFXLabel = CTGA.strGALbAlienInfiltrator;
                    break;
                case 16:
                    strActiveVoiceFXLabel = CTGA.strGALbDeepVoice;
                    break;
                case 18:
                    strActiveVoiceFXLabel = CTGA.strGALbDemon;
                    break;
                case 8:
                    strActiveVoiceFXLabel = CTGA.strGALbDwarf;
                    break;
                case 5:
                    strActiveVoiceFXLabel = CTGA.strGALbElderly;
                    break;
                case 7:
                    strActiveVoiceFXLabel = CTGA.strGALbElf;
                    break;
                case 13:
                    strActiveVoiceFXLabel = CTGA.strGALbEmo;
                    break;
                case 2:
                    strActiveVoiceFXLabel = CTGA.strGALbFemaleToMale;
                    break;
                case 15:
                    strActiveVoiceFXLabel = CTGA.strGALbFromUpNorth;
                    break;
                case 3:
                    strActiveVoiceFXLabel = CTGA.strGALbMaleToFemale;
                    break;
                case 12:
                    strActiveVoiceFXLabel = CTGA.strGALbMarine;
                    break;
                case 17:
                    strActiveVoiceFXLabel = CTGA.strGALbMunchkin;
                    break;
                case 1:
                    strActiveVoiceFXLabel = CTGA.strGALbNeutral;
                    break;
                case 6:
                    strActiveVoiceFXLabel = CTGA.strGALbOrc;
                    break;
                case 11:
                    strActiveVoiceFXLabel = CTGA.strGALbRobot;
                    break;
                case 4:
                    strActiveVoiceFXLabel = CTGA.strGALbScrappyKid;
                    break;
                case 14:
                    strActiveVoiceFXLabel = CTGA.strGALbUnstable;
                    break;
                default:
                    strActiveVoiceFXLabel = CTGA.strGALbCustom;
                    break;
            }

            // Reported as category "Preset Selection", action "Voice FX", label set to the preset
            // name, and the caller's value.
            SendEvent(CTGA.strGACatPresetSelection, CTGA.strGAActVoiceFX, strActiveVoiceFXLabel, AValue);
        }
        #endregion

    }
}
