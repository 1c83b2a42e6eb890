/*
 * Drives the application's main WPF window. It binds the saved playback and recording endpoints
 * through MeltazoCtrl and CTAudLib, picks a per-product layout, and caches feature pages and MB5
 * tab pages, which it resets or rebuilds when the device changes. Window_Loaded creates the
 * controllers and profile managers. winMain_ContentRendered then calls TryInitializeDevice, which
 * asks GetNewEndpointID whether anything changed and passes the new IDs to InitializeDevice.
 * Native callbacks are posted to the dispatcher before they touch controls. DelayDeviceInit and
 * ForceInitDevice carry a pending re-initialization from a callback until the window is shown or
 * restored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Globalization;
using System.IO;
using System.Threading;
using VellaZa;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Input;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // Registry keys for main application.
        private const string RegKeyDoNotRunAtStartup = "DoNotRunAtStartup";

        // Firmware Version Id (FWID)
        private const string FWG5 = "G5_FIRMWARE";
        /// <summary>
        /// These firmware IDs are the keys of the switch in GetFirmwareVersion and the entries of
        /// FWUpdateList. A new ID has to be added in both places, or it is never probed, or it is
        /// queried with the default request values.
        /// </summary>
        private const string FWG1 = "G1_FIRMWARE";
        private const string FWG1PS4 = "G1PS4_FIRMWARE";
        private const string FWH7 = "H7_FIRMWARE";
        private const string FWH7PS4 = "H7PS4_FIRMWARE";
        private const string FWMEGAZORD = "MEGAZORD_FIRMWARE";
        /// <summary>
        /// Passed to WaitForSingleObject in HandleMeltazoCallback so the wait has no timeout. The
        /// all-ones 32-bit value is the standard Win32 "infinite" wait.
        /// </summary>
        private const uint INFINITE = 0xFFFFFFFF;

        // Registry keys for 3D audio speaker distances
        private const string RegKeyLongestDistance = "LongestDistance";
        /// <summary>
        /// Names of the per-speaker distance values. ShowRestoreDefault writes
        /// m_dDefaultDistanceValue under every one of them in the current user's key, so a new
        /// speaker position also needs a line there.
        /// </summary>
        private const string RegKeyFrontLeftDistance = "FLDistance";
        private const string RegKeyFrontRightDistance = "FRDistance";
        private const string RegKeyFrontCenterDistance = "FCtrDistance";
        private const string RegKeySideLeftDistance = "SLDistance";
        private const string RegKeySideRightDistance = "SRDistance";
        private const string RegKeyRearLeftDistance = "RLDistance";
        private const string RegKeyRearRightDistance = "RRDistance";
        /// <summary>
        /// The only place this name is used is ShowRestoreDefault. It deletes the value from the
        /// settings path of the current hardware ID, so the saved headphone choice is forgotten per
        /// device.
        /// </summary>
        private const string RegStrLastHeadphoneLoad = "LastHeadphoneLoad";

        // No menu tab page is selected
        private const MB5MenuTabIndex NoMenuTabIndex = (MB5MenuTabIndex)999;
        
        /// <summary>
        /// Signature used to post HandleMeltazoCallback through Dispatcher.BeginInvoke. BeginInvoke
        /// passes the four arguments by position, so this must keep the same parameter order and
        /// types as OnMeltazoCallback.
        /// </summary>
        public delegate void MeltazoCallbackFunction(_etEventMask AEventMask, MeltazoControlID AID, uint AParam, string AEndpointID);

        /// <summary>
        /// Tab indexes of the MB5 layouts. Each value is also a slot in MB5MenuPageList, whose
        /// length is the number of names here (eight). The values therefore have to stay 0-based
        /// and contiguous, and NoMenuTabIndex has to stay outside this range.
        /// </summary>
        private enum MB5MenuTabIndex : int
        {
            Profile = 0,
            SBX = 1,
            Scout = 2,
            VoiceFX = 3,
            EQ = 4,
            Settings = 5,
            Product = 6,
            CrystalVoice = 7,
        }
       
        //the main application window pointer
        private IntPtr mainWindowPtr;       //the main window pointer
        /// <summary>
        /// HwndSource of the window handle, taken in Window_Loaded. ShowLanguageSelection passes
        /// its handle as the owner of the language selector, so that selector can only be opened
        /// after the window is loaded.
        /// </summary>
        private HwndSource mainWindowSrc;

        // IHL Library Validation Method
        [DllImport("IHLc.DLL", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsLicenseValid1(string strLicenseNo);

        /// <summary>
        /// To register the windows message
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int RegisterWindowMessage(string message);

        /// <summary>
        /// Blocks on MalCallbackObjectHandle in HandleMeltazoCallback. SetEvent at the end of that
        /// handler releases the next waiter.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, ExactSpelling = true)]
        internal static extern uint WaitForSingleObject(
                      IntPtr handle,
                      uint milliseconds
                      );
        
        /// <summary>
        /// Creates the named event in Window_Loaded. The attributes pointer is zero, so the handle
        /// gets default security.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateEvent(
        IntPtr lpEventAttributes, bool bManualReset,
        bool bInitialState, string lpName);

        /// <summary>
        /// Signals MalCallbackObjectHandle once a callback has been handled, so that the next
        /// WaitForSingleObject can return.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool SetEvent(IntPtr hEvent);

        [DllImport("kernel32.dll")]
        private static extern bool ResetEvent(IntPtr hEvent);
        /// <summary>
        /// Set once winMain_ContentRendered has run the first automatic update check.
        /// winMain_Activated checks again only after that, so the activation that comes before the
        /// first render does not start a second check at the same moment.
        /// </summary>
        private static bool bFirstCheckSoftwareUpdateDone = false;
        /// <summary>
        /// Created in Window_Loaded. Every device parameter read or write, every endpoint binding
        /// and every device callback goes through it. It is null until Window_Loaded, which is why
        /// Window_Closing and Window_Closed test it before use.
        /// </summary>
        private MeltazoControl MeltazoCtrl;
        /// <summary>
        /// Holds the bound playback, active playback and recording endpoint IDs, the adapter name
        /// and the hardware ID. GetNewEndpointID and InitializeDevice compare new IDs against these
        /// fields to decide whether to rebind, so they are the window's record of which device is
        /// bound.
        /// </summary>
        private CTAudioLibrary CTAudLib;
        /// <summary>
        /// Created in Window_Loaded and given each new adapter and hardware ID by InitializeDevice.
        /// ShowRestoreDefault stops it before the device defaults are restored.
        /// </summary>
        private EncoderManager EncoderMgr;
        /// <summary>
        /// True after InitializeDevice and false after ResetDeviceInfo. ShowApp runs a device init
        /// when it is false, so a window shown after a failed or cleared init tries to bind again.
        /// </summary>
        private Boolean HasInitialized = false;
        /// <summary>
        /// Distance written to every speaker value by ShowRestoreDefault. It is written with the
        /// invariant culture, so 2.0 is stored as "2".
        /// </summary>
        private static double m_dDefaultDistanceValue = 2.0;
        /// <summary>
        /// Cache of feature pages indexed by (int)MeltazoFeaturesID. Window_Loaded sizes it to
        /// MeltazoFeaturesList.TotalMeltazoFeaturesPage. Slots can be null, and every reader here
        /// checks for null before casting to MeltazoPage.
        /// </summary>
        private Page[] MeltazoPageList;         // List all pages instance
        /// <summary>
        /// Bounds of the monitor the window was last placed on. SystemEvents_DisplaySettingsChanged
        /// compares it with the new bounds and passes it to CTGA, and InitializeDevice also sends
        /// it to CTGA.
        /// </summary>
        private System.Drawing.Rectangle ScreenRect;
        private ResourceDictionary CurrentSkin = null;
        /// <summary>
        /// ProfileMgr is the app-saved profile manager for generation-2 products and for products
        /// with app profiles. AppSavedProfileMgr and FWSavedProfileMgr are the hybrid pair:
        /// InitializeDevice creates them per device and ResetDeviceInfo unsubscribes from them and
        /// drops them.
        /// </summary>
        private MeltazoAppSavedProfile ProfileMgr = null;
        /// <summary>
        /// Speaker and microphone hardware profile managers. They are created only when the hybrid
        /// profile UI is off and live as long as the window. InitializeProfileList points them at a
        /// new soundcore object, or at null when no device is bound.
        /// </summary>
        private MeltazoFWSavedProfile SpkHWProfileMgr = null;
        private MeltazoFWSavedProfile MicHWProfileMgr = null;
        private MeltazoAppSavedProfile AppSavedProfileMgr = null;
        private MeltazoFWSavedProfile FWSavedProfileMgr = null;
        /// <summary>
        /// Feature lists taken from application resources in Window_Loaded. MeltazoFtList serves
        /// the single-list layouts; the speaker, microphone and device lists serve generation 2.
        /// Only one of these sets is non-null, and every user checks for null.
        /// </summary>
        private MeltazoFeaturesList MeltazoFtList = null;
        private MeltazoFeaturesList MeltazoSpkFtList = null;
        private MeltazoFeaturesList MeltazoMicFtList = null;
        private MeltazoFeaturesList MeltazoDeviceFtList = null;
        /// <summary>
        /// Filled by InitializeMeltazoMainButtonList for generation 2 only, so loops over it do
        /// nothing on other layouts.
        /// </summary>
        private List<CTProfileButton> MeltazoMainButtonList = new List<CTProfileButton>();
        /// <summary>
        /// The feature list box that holds the current selection. listboxFeatures_SelectionChanged
        /// and UnselectPageGroup clear the previous box, so at most one list shows a selection at a
        /// time.
        /// </summary>
        private ListBox CurrentSelectedListBox = null;        
        private CTProfileButton CurrentMainButton = null;
        /// <summary>
        /// ID of the page shown in MainFrame. The ResetMeltazoPages overloads compare page indexes
        /// or IDs against it to decide which page refreshes at once.
        /// </summary>
        private MeltazoFeaturesID CurrentPageID = MeltazoFeaturesID.THXTruStudioPro;
        /// <summary>
        /// Debounces device init for card products and U3B20 devices.
        /// HandleAudLibDeviceNotifyCallback restarts it with a 2 or 10 second interval, so a burst
        /// of notifications leads to a single TryInitializeDevice in DeviceTimer_Tick.
        /// </summary>
        private DispatcherTimer DeviceTimer;
        /// <summary>
        /// Removes the X-Plus tray icon 3 seconds after CreateXPlusNotifyIcon shows its balloon.
        /// </summary>
        private DispatcherTimer XPlusTooltipIconTimer;

        /// <summary>
        /// used to update all the audio endpoint, update features if the master volume has been changed from the MMDeviceEnumerator 
        /// (that is moved from MMCPL master volume)
        /// </summary>
        private AudioLibMasterVolumeCallbackHandle AudLibMasterVolumeCallback;

        /// <summary>
        /// used to update all the audio endpoint, update features if the endpoint is changed or device is removed from  the MMDeviceEnumerator 
        /// </summary>
        public AudioLibDeviceNotifyCallbackHandle AudLibDeviceNotifyCallback;
        /// <summary>
        /// Raised by BroadcastActivePlaybackEndpointChanged after the player and the speaker test
        /// have been repointed. It is null when there is no subscriber, which the broadcast checks.
        /// </summary>
        private ActivePlaybackEndpointChangedNotify ActivePlaybackEndpointChanged;
        /// <summary>
        /// Order in which winMain_Activated and ButtonOption probe firmware. ButtonOption adds one
        /// menu item for each ID whose version query succeeds.
        /// </summary>
        private string[] FWUpdateList = { FWMEGAZORD, FWG5, FWG1, FWG1PS4, FWH7, FWH7PS4 };
        /// <summary>
        /// Registered in InitializeDevice from a name that includes the playback hardware ID, so it
        /// changes with the device. It holds 0 until the first InitializeDevice.
        /// </summary>
        private int nCTWinMsg_HostAudioProfileSwitched;
        /// <summary>
        /// Registered once in RegisterMainApplicationWindow. WndProc uses it to hide or restore the
        /// window for the setup wizard.
        /// </summary>
        private int nCTWinMsg_SetupWizard;
        /// <summary>
        /// Chooses between the storyboard transition and a direct Navigate in AnimateToMalcomPage.
        /// </summary>
        private Boolean IsPageAnimated = true;
        /// <summary>
        /// Set when HideMainFrameStoryboard starts. FrameContentRendered clears it as it starts
        /// ZoomFadeStoryboard, so each transition runs its second storyboard only once.
        /// </summary>
        private Boolean IsPageAnimating = false;
        /// <summary>
        /// Page shown in MenuFrame for the MB5 layouts. Window_Closing and the volume callbacks
        /// cast it to the page type that belongs to CurrentPageIndex.
        /// </summary>
        private Page CurrentTabPage = null; //save the current mb5baseui tab page
        /// <summary>
        /// When false, Window_Closing cancels the close and hides the window instead. AppExit sets
        /// it to true before Close so that the app really exits. Window_Loaded sets it from the ini
        /// value.
        /// </summary>
        private bool CanCloseApp = true;
        /// <summary>
        /// Set when a device event arrives while the window is minimized or hidden.
        /// OnWindowStateChanged and ShowApp then run the postponed TryInitializeDevice, and
        /// GetNewEndpointID clears the flag.
        /// </summary>
        private bool DelayDeviceInit = false;
        /// <summary>
        /// One-shot request to rebind even when the endpoint IDs are unchanged. TryInitializeDevice
        /// consumes it only when called with ACheckForceInitDevice true; any other call leaves it
        /// pending.
        /// </summary>
        private bool ForceInitDevice = false;
        /// <summary>
        /// Set by Window_LocationChanged when the window moves to another monitor.
        /// SystemEvents_DisplaySettingsChanged reads and clears it and bounces the window state so
        /// it is laid out again.
        /// </summary>
        private bool ScreenDeviceChanged = false;
        /// <summary>
        /// Monitor count. Window_LocationChanged tracks monitor changes only when there is more
        /// than one monitor.
        /// </summary>
        private int ScreenCount = 1;
        private string ScreenDeviceName = "";
        /// <summary>
        /// Set when a resume happens while the window is hidden. ShowApp then runs its hide,
        /// minimize and show sequence once and clears the flag.
        /// </summary>
        private bool PowerModeResumeWhenInSystray = false;
        /// <summary>
        /// Set when display settings change while the window is hidden. ShowApp handles and clears
        /// it together with PowerModeResumeWhenInSystray.
        /// </summary>
        private bool DisplaySettingsHasChanged = false;
        /// <summary>
        /// Time of the last resume. HandleAudLibDeviceNotifyCallback uses it for U3B20 devices to
        /// treat state changes within 30 seconds of a resume as transient.
        /// </summary>
        private DateTime PowerModeResumeTime = DateTime.MinValue;
        private bool CheckSoftwareUpdate = true;
        /// <summary>
        /// Guards sldrMasterVolume_ValueChanged. While it is true the slider is being set from
        /// Windows' own value, and that value is not written back.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// Re-entrancy guard for PromptToSelectDevice. While it is set, ShowApp only activates the
        /// window and does not start a device init.
        /// </summary>
        private bool bWaitingForUserResponse = false;
        /// <summary>
        /// Tab grid of the active MB5 layout, chosen in DefineUIGeneration. It stays null for
        /// HunterAnalog and for layouts that are not MB5.
        /// </summary>
        private Grid CurrentMenuTab = null;
        /// <summary>
        /// At most one X-Plus tray icon exists. CreateXPlusNotifyIcon, XPlusTooltipIconTimer_Tick
        /// and ResetDeviceInfo hide and dispose it before setting the field to null.
        /// </summary>
        private System.Windows.Forms.NotifyIcon XPlusNotifyIcon = null;
        /// <summary>
        /// Named auto-reset event, created signalled in Window_Loaded. HandleMeltazoCallback waits
        /// on it before handling a non-reset event and sets it afterwards, so only one such handler
        /// body runs at a time.
        /// </summary>
        private IntPtr MalCallbackObjectHandle = IntPtr.Zero;
        /// <summary>
        /// NoMenuTabIndex (999) means no tab is chosen yet. It must be replaced before it is used
        /// to index MB5MenuPageList, which EnableAllCtrls does before its array access.
        /// </summary>
        private MB5MenuTabIndex CurrentPageIndex = NoMenuTabIndex;
        /// <summary>
        /// One slot per MB5MenuTabIndex name. GetMB5MenuPage fills a slot on demand, and code
        /// elsewhere forces a rebuild by setting the slot to null.
        /// </summary>
        private Page[] MB5MenuPageList = new Page[Enum.GetNames(typeof(MB5MenuTabIndex)).Length];
        /// <summary>
        /// Shared with the Settings page through GetMB5MenuPage. ResetDeviceInfo sets it to null
        /// and UpdateCTMediaPlayerEndpoint creates a new one, so the Settings page can hold an
        /// older instance.
        /// </summary>
        public CTSpeakers ctSpeakers = new CTSpeakers();
        
        /// <summary>
        /// Hooks the system power and display events and creates the two timers. Window_Closed
        /// removes both handlers, because SystemEvents keeps static references that would otherwise
        /// keep the window alive.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Routes ApplicationCommands.Close to Close. That call still passes through
            // Window_Closing, which may hide the window instead of closing it.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, args) => Close()));
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            DeviceTimer = new DispatcherTimer();
            DeviceTimer.Tick += new EventHandler(DeviceTimer_Tick);
            // Default interval only. HandleAudLibDeviceNotifyCallback sets 2 or 10 seconds before
            // each start.
            DeviceTimer.Interval = new TimeSpan(0, 0, 2);
            XPlusTooltipIconTimer = new DispatcherTimer();
            XPlusTooltipIconTimer.Tick += new EventHandler(XPlusTooltipIconTimer_Tick);
            // Three seconds, matching the 3000 ms balloon time that CreateXPlusNotifyIcon passes
            // to ShowBalloonTip.
            XPlusTooltipIconTimer.Interval = new TimeSpan(0, 0, 3);
        }


        
        /// <summary>
        /// Power Mode Changed Event will be thrown when the system is going to shutdown state and ...
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // On resume the device permission is asked for again. On suspend only the in-app
            // players are paused; the endpoints stay bound.
            if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                // Read later by the U3B20 branch of HandleAudLibDeviceNotifyCallback, which treats
                // state changes within 30 seconds of this time differently.
                PowerModeResumeTime = DateTime.Now;
                // When the window is visible, permission is requested at once. When it is in the
                // tray, the flag makes ShowApp reposition the window on the next show; ShowApp's
                // own permission request covers the rest.
                if (this.IsVisible)
                {
                    UpdateDeviceControlPermissionState(true);
                    Util.PrintDebug("Power mode resume when visible");
                }
                else
                {
                    PowerModeResumeWhenInSystray = true;
                    Util.PrintDebug("Power mode resume when in systray");
                }
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                // Suspend does not unbind anything; it only pauses the in-app players.
                CTSingleMediaPlayerMgr.PauseAllCTMediaPlayers();
            }
        }

        /// <summary>
        /// Display Settings Changed Event will be thrown when an application uses the ChangeDisplaySettings function to change the display resolution.
        /// Applications are free to ignore this message, if an application ignores the message, the WM_DISPLAYCHANGE message is passed to DefWindowProc (DefWindowProcA, DefWindowProcW).
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Refreshed first because Window_LocationChanged uses the count to decide whether to
            // track monitor changes.
            ScreenCount = System.Windows.Forms.Screen.AllScreens.Length;   
                
            if(this.IsVisible)
            {
                bool bScreenSizeChanged = false;
                // Skipped when Window_LocationChanged has already recorded a monitor change. In
                // that case the stored name and bounds were updated there, and only the window
                // bounce below runs.
                if(!ScreenDeviceChanged)
                {
                    IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                    System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromHandle(handle);
                    // Example: after the monitors are rearranged, the window may now sit on a
                    // screen with another device name. That sets ScreenDeviceChanged and causes
                    // the minimize-and-restore bounce below.
                    if (s.DeviceName != ScreenDeviceName)
                    {
                        ScreenDeviceChanged = true;
                        ScreenDeviceName = s.DeviceName;
                    }
                    
                    // Only a shrink in either dimension counts, e.g. 1920x1080 to 1280x720. A
                    // larger screen leaves the flag false, and the flag is only written to the
                    // debug output.
                    if ((ScreenRect.Width > s.Bounds.Width) || (ScreenRect.Height > s.Bounds.Height))
                    {
                        bScreenSizeChanged = true;
                    }
                    
                    ScreenRect = s.Bounds;
                    // Tracker errors are swallowed so an analytics failure cannot interrupt the
                    // display handler.
                    try
                    {
                       CTGA.SetScreenRect(ScreenRect);
                    }
                    catch
                    {
                    }
                }                
               
                if (ScreenDeviceChanged)
                {
                    Util.PrintDebug("ScreenDeviceChanged: " + ScreenDeviceChanged);
                    Util.PrintDebug("ScreenSizeChanged: " + bScreenSizeChanged);
                    ScreenDeviceChanged = false;
                    bScreenSizeChanged = false;
                    
                    // Minimizing and restoring makes WPF lay the window out again on its current
                    // monitor. A minimized window is left as it is.
                    if (this.WindowState != System.Windows.WindowState.Minimized)
                    {
                        WindowState = System.Windows.WindowState.Minimized;
                        WindowState = System.Windows.WindowState.Normal;
                    }
                }
            }
            else
            {
                // Hidden in the tray: nothing is moved now. ShowApp runs the repositioning
                // sequence the next time the window is shown.
                Util.PrintDebug("Display settings has changed");
                DisplaySettingsHasChanged = true;
            }
        }
       
       
        /// <summary>
        /// Add hook to main window procedure
        /// </summary>
        private void RegisterMainApplicationWindow(Window window)
        {
            // The hook needs the window's HwndSource, which exists only once the window has a
            // handle. Window_Loaded therefore calls this last. A null source silently adds no hook
            // and registers no message.
            HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);

                // RegisterWindowMessage returns the same ID for the same name in every process. A
                // separate setup wizard process can therefore send this message to the window.
                nCTWinMsg_SetupWizard = RegisterWindowMessage("CTWINMSG_SetupWizard");
            }
        }
        
        /// <summary>
        /// Handles the main window windows message to detect it something different
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Profile-switch message for the bound hardware. The UI thread is paused for half a
            // second and the switch is logged; no state is changed here.
            if (msg == nCTWinMsg_HostAudioProfileSwitched)
            {
                //switching to other profile, need to sleep for some seconds for checking the context correctly
                Thread.Sleep(500); // sleep to synchronize this application with McTray for profile updating, especially when this is launched by procmgr
                Util.PrintDebug("Profile change");
            }
            else if (msg == nCTWinMsg_SetupWizard)
            {
                // Acts only when the product uses the setup wizard. A wParam of 0 hides and
                // disables the window while the wizard runs; any other value brings it back.
                if ((ProductInfo.IsUseSetupWizard()))
                {
                    int n = (int)wParam;
                    if (n == 0)
                    {
                       winMain.Visibility = Visibility.Hidden;
                       winMain.IsEnabled = false;
                    }
                    else
                    {
                        winMain.IsEnabled = true;
                        winMain.Visibility = Visibility.Visible;
                        
                        // Setting Topmost and then clearing it brings the window to the front
                        // without leaving it always on top.
                        this.Topmost = true;
                        this.Topmost = false;
                    }
                }
            }
          
            // handled is never set, so WPF keeps processing every message normally, including the
            // two handled here.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Handles the CloseButton Click
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Stores the current time as DateTime.ToBinary under LastUsed. Window_Closed writes
            // the same value again when the window really closes.
            Meltazo.MeltazoUtil.SetCurrentUserRegistryKey("", "LastUsed" , DateTime.Now.ToBinary());
        }

        /// <summary>
        /// Handles the Window Closed event
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Removing the static SystemEvents handlers stops power and display callbacks from
            // reaching a closed window.
            SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            try
            {
               // Tracker errors are ignored so that shutdown continues.
               CTGA.StopTracking();
            }
            catch
            {
            }
            Meltazo.MeltazoUtil.SetCurrentUserRegistryKey("", "LastUsed", DateTime.Now.ToBinary());
            CTSingleMediaPlayerMgr.CloseCTMediaPlayerWindow();
            // Shutdown order: the encoder callback is removed and the audio library shut down
            // first. Then device permission is given back, only if it is held, and finally every
            // endpoint is cleared.
            if (EncoderMgr != null)
                EncoderMgr.UnregisterEncoderChangeCallback();
            if (CTAudLib != null)
                CTAudLib.ShutDown();
            if (MeltazoCtrl != null)
            {
                if (MeltazoCtrl.GetDeviceControlPermitted())
                    MeltazoCtrl.SetDeviceControlPermissionState(false);

                MeltazoCtrl.ClearAllEndpoints();
            }
        }
        

        /// <summary>
        /// Handles the Window Closing event
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Final effect states are reported through OnMeltazoFinalEventTracked on every close
            // attempt, including attempts that only hide the window.
            if (MeltazoCtrl != null)
                MeltazoCtrl.TrackFinalEvents();

            // When CanCloseApp is false the close button sends the app to the tray: page work,
            // players and the speaker test stop, the window hides and the close is cancelled. If a
            // step throws before e.Cancel is set, the catch swallows the error and the window
            // closes for real.
            if (!CanCloseApp)
            {//If not close from close button, just close the window
                try
                {
                    StopCurrentPageActivities(); //stop all the activities before close
                    CTSingleMediaPlayerMgr.StopAllCTMediaPlayers();
                    if (ctSpeakers != null)
                    {
                        // The speaker index goes back to 0 before the test threads are stopped.
                        ctSpeakers.CurrentSpkIndex = 0;
                        ctSpeakers.StopSpeakersTest(); // kill speaker test threads
                    }
                    // Only the Settings tab runs a calibration test. The cast relies on
                    // CurrentTabPage being a SettingsMenuPage whenever that tab is current, which
                    // GetMB5MenuPage ensures.
                    if (CurrentPageIndex == MB5MenuTabIndex.Settings)
                    {
                        if (CurrentTabPage != null)
                            (CurrentTabPage as SettingsMenuPage).StopCalibrationTest();
                    }
                    this.Hide();
                    e.Cancel = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Handles the Window Loaded event
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The order matters. Test flags and product variables are set before
            // DefineUIGeneration. MeltazoCtrl and CTAudLib are created before the profile managers
            // that take them, and the window hook is added last, once the handle exists.
            MeltazoUtil.SetInternalTest();
            MeltazoUtil.SetThemeTest();
            // Records where MainFrame sits in window coordinates for WindowUtil's page
            // positioning.
            WindowUtil.SetPagePosition(MainFrame.TranslatePoint(new Point(0, 0), this));
            ProductInfo.SetApplicationVariables();
            // Must run before the menus and the title are set up below, because it rewrites
            // resource strings and chooses which layout grids are visible.
            DefineUIGeneration();
            mainWindowPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            mainWindowSrc = HwndSource.FromHwnd(mainWindowPtr);
            Title = App.AppTitle;

            imgLogo.Style = MeltazoUtil.GetResourceStyle(ProductInfo.GetAppTitleLogoStyleName());
            txtblkErrorMessage.Visibility = Visibility.Collapsed;
            btnToggleView.Visibility = (ProductInfo.CanToggleToMiniView()) ? Visibility.Visible : Visibility.Collapsed;
            gridSpeakerHPToggle.Visibility = Visibility.Collapsed;
            // The callbacks are wired before MeltazoUtil shares the control, so any later user
            // receives a control that already reports events to this window.
            MeltazoCtrl = new MeltazoControl();
            MeltazoCtrl.MeltazoCallback += new MeltazoCallbackHandler(OnMeltazoCallback);
            MeltazoCtrl.FinalEventTracked += new MeltazoTrackEventHandler(OnMeltazoFinalEventTracked);
            MeltazoUtil.SetMeltazoControl(MeltazoCtrl);
            
            // The callback delegates are kept in fields so they live as long as the window while
            // the audio library holds them.
            AudLibMasterVolumeCallback = new AudioLibMasterVolumeCallbackHandle(OnAudLibMasterVolumeCallback);
            AudLibDeviceNotifyCallback = new AudioLibDeviceNotifyCallbackHandle(OnAudLibDeviceNotifyCallback);
            CTAudLib = new CTAudioLibrary();
            CTAudLib.RegisterDeviceNotifyCallback(AudLibDeviceNotifyCallback);
            // The Windows volume slider is shown only if the product supports it and the volume
            // callback registration succeeds. Otherwise UpdateMasterVolumeControls(false) hides
            // it, except in internal test builds.
            if(ProductInfo.SupportWindowsMasterVolumeControl() && CTAudLib.RegisterPlaybackMasterVolumeCallback(AudLibMasterVolumeCallback))
                UpdateMasterVolumeControls(true);
            else
                UpdateMasterVolumeControls(false);
            EncoderMgr = new EncoderManager();
            // Hybrid products get AppSavedProfileMgr and FWSavedProfileMgr per device in
            // InitializeDevice. All other products get the two hardware profile managers here,
            // once.
            if (ProductInfo.SupportHybridProfileUI())
            {
                //not to support HW profile
            }
            else
            {
                SpkHWProfileMgr = new MeltazoFWSavedProfile();
                SpkHWProfileMgr.MeltazoFWSavedProfileStatusChanged += new MeltazoFWSavedProfileStatusChangedEventHandler(OnMeltazoHWProfileStatusChanged);
                MicHWProfileMgr = new MeltazoFWSavedProfile();
                MicHWProfileMgr.MeltazoFWSavedProfileStatusChanged += new MeltazoFWSavedProfileStatusChangedEventHandler(OnMeltazoHWProfileStatusChanged);
            }
            // Generation 2 uses three resource-backed feature lists and the speaker and microphone
            // main buttons. The other generations use the single MalFeatureList.
            if (ProductInfo.IsUIGeneration2())
            {
                ProfileMgr = new MeltazoAppSavedProfile(MeltazoCtrl, CTAudLib, EncoderMgr);
                ProfileMgr.MeltazoAppSavedProfileStatusChanged += new MeltazoAppSavedProfileStatusChangedEventHandler<MeltazoAppSavedProfileStatusID>(OnMeltazoProfileStatusChanged);
                InitializeMeltazoMainButtonList();
                // The lists come from ObjectDataProvider resources, so these are the same
                // instances that the XAML list boxes display. The cast gives null if a resource
                // holds some other type.
                MeltazoSpkFtList = (App.Current.Resources["MalPlaybackFeatureList"] as System.Windows.Data.ObjectDataProvider).Data as MeltazoFeaturesList;
                MeltazoSpkFtList.FeaturesListType = MeltazoFeaturesListType.PlaybackFeaturesList;
                MeltazoSpkFtList.OnHideFeature += HandleHideFeatureEvent;
                MeltazoSpkFtList.OnShowFeature += HandleShowFeatureEvent;
                MeltazoMicFtList = (App.Current.Resources["MalRecordingFeatureList"] as System.Windows.Data.ObjectDataProvider).Data as MeltazoFeaturesList;
                MeltazoMicFtList.FeaturesListType = MeltazoFeaturesListType.RecordingFeaturesList;
                MeltazoMicFtList.OnHideFeature += HandleHideFeatureEvent;
                MeltazoMicFtList.OnShowFeature += HandleShowFeatureEvent;
                MeltazoDeviceFtList = (App.Current.Resources["MalDeviceFeatureList"] as System.Windows.Data.ObjectDataProvider).Data as MeltazoFeaturesList;
                MeltazoDeviceFtList.FeaturesListType = MeltazoFeaturesListType.DeviceFeaturesList;      
                // First page for generation 2: the product page if the product shows one,
                // otherwise the speaker hardware profile page.
                if(ProductInfo.ShowProductPage())
                    CurrentPageID = MeltazoFeaturesID.ProductPage;
                else
                    CurrentPageID = MeltazoFeaturesID.HWSpkProfile;
            }
            else
            {
                CurrentPageID = MeltazoFeaturesID.THXTruStudioPro;
                if (ProductInfo.SupportHybridProfileUI())
                {//Use new profile and feature control combined in HW profile page
                }
                else if (ProductInfo.SupportAppProfile())
                {
                    ProfileMgr = new MeltazoAppSavedProfile(MeltazoCtrl, CTAudLib, EncoderMgr);
                    ProfileMgr.MeltazoAppSavedProfileStatusChanged += new MeltazoAppSavedProfileStatusChangedEventHandler<MeltazoAppSavedProfileStatusID>(OnMeltazoProfileStatusChanged);
                }
                else
                {
                    // With neither hybrid nor app profiles, the profile button, title and border
                    // are hidden and ProfileMgr stays null.
                    ShowProfileSelection(false);
                }
                MeltazoFtList = (App.Current.Resources["MalFeatureList"] as System.Windows.Data.ObjectDataProvider).Data as MeltazoFeaturesList;
                MeltazoFtList.FeaturesListType = MeltazoFeaturesListType.AllFeaturesList;
            }

            // Publishes the profile manager through App for code outside this window. It is null
            // for products without app profiles.
            App.MalProMgrTemp = this.ProfileMgr;
            // Sized once. Slots are filled by page index, which is (int)MeltazoFeaturesID.
            MeltazoPageList = new Page[MeltazoFeaturesList.TotalMeltazoFeaturesPage]; 
            miRunAtStartupMB5.Header = MeltazoUtil.GetMenuTextRunAtStartup();
            miRunAtStartupMB5.IsChecked = GetRunAtStartup();
            miOptionsMB5.Visibility = Visibility.Collapsed;
            miUpdateMB5.Visibility = ProductInfo.IsSupportSoftwareUpdate()? Visibility.Visible : Visibility.Collapsed;
            miSetupWizMB5.Visibility = ProductInfo.IsUseSetupWizard() ? Visibility.Visible : Visibility.Collapsed;
            miAboutMB5.Header = string.Format(GetResourceString("resStrAbtAppTitle"), App.AppTitle);
            // Only an ini value of exactly 1 makes the close button quit. A missing file, an empty
            // value, text that is not a number (-1) or 0 all send the window to the tray.
            CanCloseApp = (GetDoNotRunAtSystemTrayWhenCloseFromIni() == 1);
            // The player window is created with this window as owner before any device is bound.
            // Later code therefore only has to check the player for null.
            CTSingleMediaPlayerMgr.CreateCTMediaPlayerWindow(this);
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
            {
                CTMediaPlayerWindow window = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
                if (window != null)
                {
                    window.ShowVideo = false;//do not show the video in blasterX
                }
            }
            // Starts from a cleared device state, so the first TryInitializeDevice finds nothing
            // bound in MeltazoCtrl.
            ResetDeviceInfo();   
            // Screen count, device name and bounds start from the monitor the window opened on.
            // Later display and location events compare against these values.
            ScreenCount = System.Windows.Forms.Screen.AllScreens.Length;
            System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromHandle(mainWindowPtr);
            ScreenDeviceName = s.DeviceName;
            ScreenRect = s.Bounds;

            //one event created to make the thread waiting for
            IntPtr exclusiveHandle = (IntPtr)0x00000000;
            // Auto-reset and initially signalled: the first WaitForSingleObject returns at once,
            // and each wait consumes the signal until SetEvent restores it. The name includes the
            // app GUID, so CreateEvent returns the existing event when one with that name already
            // exists.
            bool manualReset = false;
            bool initialState = true;
            string eventName = "Callback " + ProductInfo.GetAppGUID();
            MalCallbackObjectHandle = CreateEvent(exclusiveHandle, manualReset, initialState, eventName);
            RegisterMainApplicationWindow(this);
        }
        
        /// <summary>
        /// Update motherboard audio controls
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged can fire before Loaded. The X-Plus check needs CTAudLib and
            // MeltazoCtrl, which exist only after Window_Loaded.
            if (this.IsLoaded)//valid only when the main window is loaded
            {
                // Each time the window becomes visible, X-Plus mode is switched off and the
                // balloon is shown with PROMPT_ALWAYS.
                if (this.IsVisible)
                {
                    //update motherboard audio controls
                    CheckAndSetXPlus(false, PromptType.PROMPT_ALWAYS);
                }
            }

        }

        /// <summary>
        /// Update motherboard audio controls
        /// </summary>
        private void CheckAndSetXPlus_Obsolete(bool bEnable, PromptType fPrompt)
        {
            //update motherboard audio controls
            //Only Ferrari families supported X-Plus mode
            if (ProductInfo.SupportXPlusMode(CTAudLib.HardwareID))
            {
                // Does nothing unless the device exposes the X-Plus parameter.
                if (MeltazoCtrl.ValidateParamInfo(MeltazoControlID.AdvMiscellaneousXPlusModeEnable))    //FOXC21
                {
                    bool isXPlusMode = false;
                    string adapterName = CTAudLib.AdapterName;
                    string strMessage = "";
                    if (MeltazoCtrl.GetParamBool(MeltazoControlID.AdvMiscellaneousXPlusModeEnable, out isXPlusMode))
                    {
                        // Only a real change is written: on to off when bEnable is false, off to
                        // on when it is true. A failed read skips both.
                        if (isXPlusMode && !bEnable)
                        {
                            //turn off
                            if (MeltazoCtrl.SetParamBool(MeltazoControlID.AdvMiscellaneousXPlusModeEnable, false))
                            {
                                //show notification when user explicitly set
                                if (fPrompt == PromptType.PROMPT_WHEN_SET_OFF || fPrompt == PromptType.PROMPT_WHEN_TOGGLED)
                                {
                                    strMessage = MeltazoUtil.GetResourceString("resStrDeviceModeAcousticEngine");
                                    CreateXPlusNotifyIcon(adapterName, strMessage);
                                }
                            }
                        }
                        else if (!isXPlusMode && bEnable)
                        {
                            //enable xplus mode
                            if (MeltazoCtrl.SetParamBool(MeltazoControlID.AdvMiscellaneousXPlusModeEnable, true))
                            {
                                //show notification when user explicitly set
                                if (fPrompt == PromptType.PROMPT_WHEN_SET_ON || fPrompt == PromptType.PROMPT_WHEN_TOGGLED)
                                {
                                    strMessage = MeltazoUtil.GetResourceString("resStrDeviceModeXPlus");
                                    CreateXPlusNotifyIcon(adapterName, strMessage);
                                }
                            }
                        }
                    }
                    // PROMPT_ALWAYS shows the balloon whether or not anything changed. When
                    // nothing changed, strMessage is still empty and the balloon has no text.
                    if (fPrompt == PromptType.PROMPT_ALWAYS)
                        CreateXPlusNotifyIcon(adapterName, strMessage);
                }
            }
        }

        /// <summary>
        /// Only a false bEnable changes anything. The device leaves X-Plus mode and the APO is
        /// switched on, and a balloon may report the mode. It is called with false and
        /// PROMPT_ALWAYS from InitializeDevice and whenever the window becomes visible.
        /// </summary>
        private void CheckAndSetXPlus(bool bEnable, PromptType fPrompt)
        {
            //update motherboard audio controls
            //Only Ferrari families supported X-Plus mode
            if (ProductInfo.SupportXPlusMode(CTAudLib.HardwareID))
            {
                // The adapter name is the balloon title; the mode text is its body.
                string adapterName = CTAudLib.AdapterName;
                string strMessage = "";
                if (bEnable)
                {
                }
                else
                {
                    bool isXPlusMode = false;
                    bool isAPOOn = false;
                    //switch to FW mode first
                    if (MeltazoCtrl.GetParamBool(MeltazoControlID.AdvMiscellaneousXPlusModeEnable, out isXPlusMode))
                    {
                        // X-Plus is switched off first, before the APO is checked. A failed X-Plus
                        // read skips this step but still goes on to the APO.
                        if(isXPlusMode)
                        {
                            MeltazoCtrl.SetParamBool(MeltazoControlID.AdvMiscellaneousXPlusModeEnable, false);
                        }
                    }
                    //turn on the APO
                    if (MeltazoCtrl.GetParamBool(MeltazoControlID.AdvMiscellaneousAPOEnable, out isAPOOn))
                    {
                        bool bSuccess = false;
                        if (isAPOOn)
                        {
                            bSuccess = true;
                        }
                        else
                        {
                            if (MeltazoCtrl.SetParamBool(MeltazoControlID.AdvMiscellaneousAPOEnable, true))
                            {
                                bSuccess = true;
                            }
                        }

                        strMessage = MeltazoUtil.GetResourceString("resStrDeviceModeAcousticEngine");
                        // PROMPT_WHEN_SET_OFF and PROMPT_WHEN_TOGGLED show the balloon only when
                        // the APO ends up on. PROMPT_ALWAYS shows it even if enabling failed.
                        // PROMPT_NEVER and PROMPT_WHEN_SET_ON never show it here.
                        if (bSuccess && (fPrompt == PromptType.PROMPT_WHEN_SET_OFF || fPrompt == PromptType.PROMPT_WHEN_TOGGLED))
                        {
                            CreateXPlusNotifyIcon(adapterName, strMessage);
                        }
                        else if (fPrompt == PromptType.PROMPT_ALWAYS)
                            CreateXPlusNotifyIcon(adapterName, strMessage);

                    }
                }
            }
        }

        /// <summary>
        /// The list order is the priority ResetToFirstPage uses when it picks a first page: speaker
        /// button first, then microphone.
        /// </summary>
        private void InitializeMeltazoMainButtonList()
        {
            MeltazoMainButtonList.Add(btnSpkSettings);
            MeltazoMainButtonList.Add(btnMicSettings);
        }

        /// <summary>
        /// Copies the value stored under NewResName into OriginalResName in the application
        /// resources. A missing NewResName gives null from the indexer, so OriginalResName becomes
        /// null. A value that is not a string fails the cast, and an empty string is stored
        /// instead.
        /// </summary>
        public void ReplaceResourceString(string OriginalResName, string NewResName)
        {
            try
            {
                string OriginalStr = "";
                try
                {
                    OriginalStr = (string)System.Windows.Application.Current.Resources[NewResName];
                }
                catch (Exception ) { }
                System.Windows.Application.Current.Resources[OriginalResName] = OriginalStr;
            }
            catch (Exception ) { }
        }

        /// <summary>
        /// User-defined localize string, Enable related string overwriting (Brand dependent)
        /// </summary>
        private void DefineUIGeneration()
        {
            // Rebranding overwrites the old keys at application level, so any later lookup of an
            // old key gets the new text.
            if (ProductInfo.ShowXFiBrand())
            {
                //Overwrite resStrFtTHXTruStudioPro --> resStrFtSBXProStudio
                ReplaceResourceString("resStrFtTHXTruStudioPro", "resStrFtSBXProStudio");
                //Overwrite resStrTHXMasterOnOffToolTip --> resStrSBXMasterOnOffToolTip
                ReplaceResourceString("resStrTHXMasterOnOffToolTip", "resStrSBXMasterOnOffToolTip");
                //Overwrite resStrTHXAudioSettings --> resStrSBXAudioSettings
                ReplaceResourceString("resStrTHXAudioSettings", "resStrSBXAudioSettings");
                //Overwrite resStrModeTruStudio -> resStrModeProStudio
                ReplaceResourceString("resStrModeTruStudio", "resStrModeProStudio");

                //Change the App title for first tab (Unlike BlasterX titles, XFi titles do not need to be differentiated by card mode)
                try
                {
                    // Resources defined on the window shadow the application's for this window, so
                    // the window's own copy of the key is overwritten as well.
                    this.Resources["resStrModeTruStudio"] = this.Resources["resStrModeProStudio"];
                }
                catch (Exception ) { }
            }

            // The flag is true only for generation 1, that is, neither generation 2 nor generation
            // 3.
            MeltazoFeaturesNameList.InitializeFeatureNameList(!ProductInfo.IsUIGeneration2() && !ProductInfo.IsUIGeneration3());

            // The MB5 layouts hide the older side panel, main grid, options box and title buttons
            // and use their own tabs and frame instead.
            if (ProductInfo.IsUseMB5UIBase())
            {
                // The MB5 layout has its own tabs, page frame and title buttons; the first layout
                // keeps only its logo and battery.
                gridSide.Visibility = Visibility.Collapsed;
                gridMain.Visibility = Visibility.Collapsed;
                cmboxOptions.Visibility = Visibility.Collapsed;
                btnMinimize.Visibility = Visibility.Collapsed;
                btnClose.Visibility = Visibility.Collapsed;
               
                // For HunterUSB and BlasterX, window-level overrides map the surround and
                // equalizer names to acoustic-engine and equalizer strings. Any failure is ignored
                // and the defaults stay.
                if((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) || (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
                {
                    try
                    {                       
                        this.Resources["resStrFtSBXProStudio"] = this.Resources["resStrAcousticEngine"];
                        this.Resources["resStrFtEAXAndEQ"] = this.Resources["resStrFtEqualizer"];
                        ReplaceResourceString("resStrTHXMasterOnOffToolTip", "resStrAcousticEngineOnOffToolTip");
                        ReplaceResourceString("resStrSBXMasterOnOffToolTip", "resStrAcousticEngineOnOffToolTip");
                        txtCurrentProfile.Text = MeltazoUtil.GetResourceString("resStrCurrentSBXProfile");
                    }
                    catch (Exception ) { }
                }
                else
                {
                    txtCurrentProfile.Text = MeltazoUtil.GetResourceString("resStrCurrentProfile");
                }

                // Upper-cases the captions of both tab sets when the product asks for it.
                if (ProductInfo.IsUseUpperCaseForMenuText())
                    ConvertMenuTabNameToUpper();
                // Three MB5 variants. HunterAnalog shows its background and sets no
                // CurrentMenuTab. HunterUSB and BlasterX use gridMenuTabV2 and hide both device
                // menus. Every other product uses gridMenuTab.
                if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
                {
                    imgBlasterXBkgnd.Visibility = Visibility.Visible;
                    miRecordingDeviceMB5.Visibility = Visibility.Collapsed;
                }
                else if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) || (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
                {
                    imgBkgndV2.Visibility = Visibility.Visible;
                    CurrentMenuTab = gridMenuTabV2;
                    CurrentMenuTab.Visibility = Visibility.Visible;
                    gridCurrentProfileV2.Visibility = Visibility.Visible;
                    gridLinkIcons.Visibility = Visibility.Visible;
                    miPlaybackDeviceMB5.Visibility = Visibility.Collapsed;
                    miRecordingDeviceMB5.Visibility = Visibility.Collapsed;
                }
                else
                {
                    CurrentMenuTab = gridMenuTab;
                    CurrentMenuTab.Visibility = Visibility.Visible;
                    imgMB5Bkgnd.Visibility = Visibility.Visible;
                }
                
            }
            else
            {
                // Layouts that are not MB5 hide the MB5 grid and pick feature panel V1 or V2 by UI
                // generation.
                gridMB5.Visibility = Visibility.Collapsed;
                if (ProductInfo.IsUIGeneration2())
                {
                    btnMixer.Visibility = Visibility.Collapsed;
                    btnAdvSettings.Visibility = Visibility.Collapsed;
                    gridFeatureV2.Visibility = Visibility.Visible;
                    gridFeatureV1.Visibility = Visibility.Collapsed;
                    imgVolumeBkgnd.Visibility = (ProductInfo.SupportWindowsMasterVolumeControl()) ? Visibility.Visible : Visibility.Collapsed;
                    btnDeviceInfo.IsEnabled = ProductInfo.ShowProductPage();
                }
                else if (ProductInfo.IsUIGeneration3())
                {
                    gridFeatureV1.Visibility = Visibility.Visible;
                    gridFeatureV2.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Generation 1 upper-cases the profile button, whose Content has to be a
                    // string here.
                    btnProfile.Content = (btnProfile.Content as String).ToUpper();
                    gridFeatureV1.Visibility = Visibility.Visible;
                    gridFeatureV2.Visibility = Visibility.Collapsed;
                    imgVolumeBkgnd.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Converts both tab sets, whichever one is shown, so switching variants needs no second
        /// pass.
        /// </summary>
        private void ConvertMenuTabNameToUpper()
        {
            btnTabProfile.Content = btnTabProfile.Content.ToString().ToUpper();
            btnTabSBX.Content = btnTabSBX.Content.ToString().ToUpper();
            btnTabScout.Content = btnTabScout.Content.ToString().ToUpper();
            btnTabVoice.Content = btnTabVoice.Content.ToString().ToUpper();
            btnTabEQ.Content = btnTabEQ.Content.ToString().ToUpper();
            btnTabSettings.Content = btnTabSettings.Content.ToString().ToUpper();

            btnTabProfileV2.Content = btnTabProfileV2.Content.ToString().ToUpper();
            btnTabSBXV2.Content = btnTabSBXV2.Content.ToString().ToUpper();
            btnTabScoutV2.Content = btnTabScoutV2.Content.ToString().ToUpper();
            btnTabCrystalVoiceV2.Content = btnTabCrystalVoiceV2.Content.ToString().ToUpper();
            btnTabVoiceV2.Content = btnTabVoiceV2.Content.ToString().ToUpper();
            btnTabEQV2.Content = btnTabEQV2.Content.ToString().ToUpper();
            btnTabSettingsV2.Content = btnTabSettingsV2.Content.ToString().ToUpper();
        }
       
        /// <summary>
        /// Handle the recording endpoint changed only
        /// </summary>
        /// <param name="ARecEndpointID"></param>
        private void OnRecordingEndpointChangedNotify(string ARecEndpointID)
        {
            // The old ID is kept before SetRecordingEndpointID overwrites
            // CTAudLib.RecordingEndpointID, so the comparison below can detect a real change.
            string OldEndpointID = CTAudLib.RecordingEndpointID;
            string RecordMeltazoCLSID = "";
            // An empty ID skips the CLSID lookup. SetRecordingEndpointID then only removes the old
            // endpoint and returns Unknown, so nothing below runs.
            if(ARecEndpointID != "")
                RecordMeltazoCLSID = MalLgcyLib.GetMeltazoCLSID(ARecEndpointID);

            //call set recording
            if (SetRecordingEndpointID(RecordMeltazoCLSID, ARecEndpointID, false) == MalCtrlInitResult.Success)
            {
                // The follow-up work runs only for a new ID. Forcing is passed as false, so the
                // same ID already returns Success before this point.
                if (OldEndpointID != ARecEndpointID) //new
                {
                    // Registers the new capture endpoint for this app, points the microphone
                    // hardware profiles at it and resets the recording pages of the active
                    // generation.
                    MeltazoLegacy.CSCTSetAudioEndpoint(ARecEndpointID, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture, App.AppID);
                    if (MicHWProfileMgr != null)
                       MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                    if (ProductInfo.IsUIGeneration2())
                    {
                        if (MeltazoMicFtList != null)
                        {
                            ResetMeltazoPages(MeltazoMicFtList.FeaturesList);
                        }
                        ResetMeltazoPages(MeltazoFeaturesID.HWMicProfile);                        
                        
                    }
                    else
                    {
                        ResetMeltazoPages(MeltazoFeaturesID.MicLineIn);
                        ResetMeltazoPages(MeltazoFeaturesID.Karaoke);       
                    }
                }
            }
        }
        
        /// <summary>
        /// Entry point for binding or rebinding. GetNewEndpointID decides whether anything changed,
        /// then InitializeDevice runs under a wait cursor. ACheckForceInitDevice lets a caller
        /// consume a pending ForceInitDevice request; calls that pass false leave it pending.
        /// </summary>
        public void TryInitializeDevice(bool AForcePrompt, bool ACheckForceInitDevice)
        {
            string NewPlaybackEndpointID = "";
            string NewActivePlaybackEndpointID = "";
            string NewPlaybackMeltazoCLSID = "";
            string NewRecordingEndpointID = "";
            string NewRecordMeltazoCLSID = "";
            string NewAdapterName = "";
            bool bForceInitDevice = false;
            // Consumes ForceInitDevice only when the caller asks, so a force request set by a
            // device reset survives the calls that pass false.
            if (ACheckForceInitDevice && ForceInitDevice)
            {
                ForceInitDevice = false;
                bForceInitDevice = true;
            }
            else
                bForceInitDevice = false;

            // False means there is nothing to do: the endpoints are unchanged, no supported device
            // exists, or the app is exiting after the licence check.
            if (GetNewEndpointID(AForcePrompt, bForceInitDevice, ref NewPlaybackEndpointID, ref NewActivePlaybackEndpointID, ref NewPlaybackMeltazoCLSID,
                ref NewRecordingEndpointID, ref NewRecordMeltazoCLSID, ref NewAdapterName) == false)
            {
                return;
            }
            // An adapter name registers the device with MeltazoUtil and sends a connection event.
            // Tracker errors are ignored.
            if ((NewAdapterName != ""))
            {
                MeltazoUtil.InitializeCurrentDevice(new StDeviceInfo() {DeviceID=NewAdapterName, DisplayName=NewAdapterName});
                //send google event for USB device connection
                try
                {
                    CTGA.SendEvent(CTGA.strGAUsage, CTGA.strGAUSBConnection, NewAdapterName, 0);
                }
                catch
                {
                }
            }

            // The cursor override is restored after the try/catch, both on success and after a
            // handled failure.
            System.Windows.Input.Cursor origCur = Cursor;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            try
            {
                // The current page stops its work before its endpoints are removed underneath it.
                StopCurrentPageActivities();
                InitializeDevice(bForceInitDevice, NewPlaybackEndpointID, NewActivePlaybackEndpointID,
                        NewPlaybackMeltazoCLSID, NewRecordingEndpointID, NewRecordMeltazoCLSID, NewAdapterName);
                txtblkErrorMessage.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // Any failure during init shows the exception message and clears device state, so
                // the UI is left disabled rather than half-bound.
                MessageBox.Show(ex.Message, App.AppTitle);
                ResetDeviceInfo();
            }

            System.Windows.Input.Mouse.OverrideCursor = origCur;
            
        }

        /// <summary>
        /// Handles the window state changed event.
        /// This handler can only process the window state changed by title bar icons or title bar context menu.
        /// </summary>
        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            // Restoring to Normal undoes the zero-size player set in btnMinimize_Click and runs
            // any device init postponed while the window was minimized.
            if (WindowState == System.Windows.WindowState.Normal)
            {
                CTMediaPlayerWindow window = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
                if ((window != null) && window.IsPlayerActive)
                {
                    window.SetWindowSizeToZero(true);
                }
                if (DelayDeviceInit)
                    TryInitializeDevice(true, true);               
            }
        }
        
        /// <summary>
        /// Get the audio endpoints.
        /// </summary>
        private bool GetNewEndpointID(bool AForcePrompt, bool AForceInitDevice, ref string ANewPlaybackEndpointID,
                 ref string ANewActivePlaybackEndpointID, ref string ANewPlaybackMeltazoCLSID,
                 ref string ANewRecordingEndpointID, ref string ANewRecordMeltazoCLSID, ref string ANewAdapterName)
        {
            // Returns true only when the caller should rebind. The ref results are written only on
            // that path, so after false the caller's empty strings are left as they were.
            DelayDeviceInit = false; //never delay if it's asked to run immediately

            string PlaybackEndpointID = "";
            string ActivePlaybackEndpointID = "";
            string PlaybackMeltazoCLSID = "";
            string RecordingEndpointID = "";
            string RecordMeltazoCLSID = "";
            string AdapterName = "";
            Util.PrintDebug("Get New Endpoint ID");
            bool bHasEndpoint;
            // HunterAnalog needs a valid licence before any endpoint is read. A result of 0,
            // including the case of a missing licence DLL, asks whether to activate and exits
            // either way.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                var strLicenseID = ProductInfo.GetLicenseID();
                int serialStatus = 0;
                try
                {
                    serialStatus = IsLicenseValid1(strLicenseID);
                }
                catch (DllNotFoundException)
                {
                    // Without the licence library the product counts as not activated.
                }
                if (serialStatus == 0)
                {
                    if (MessageBox.Show(this, GetResourceString("resStrErrProductNotActivated"), App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        Meltazo.MeltazoUtil.RunActivationMgrDialog();
                        AppExit();
                    }
                    else
                        AppExit();
                    return false;
                }

            }

            //the format change for get last endpoint text
            bHasEndpoint = GetLastEndpointID(ref PlaybackEndpointID, ref ActivePlaybackEndpointID, ref RecordingEndpointID, ref AdapterName);
            // No saved endpoint: internal test builds fake a "test" playback endpoint and adapter.
            // Otherwise the IDs are stored, device state is cleared and the call fails without
            // showing a prompt.
            if (bHasEndpoint == false)
            {
                if (MeltazoUtil.IsInternalTest() == true)
                {
                    PlaybackEndpointID = "test";
                    AdapterName = "test";
                }
                else
                {
                    Util.PrintDebug("Error: Invalid Endpoint ID");
                    bool PromptForDevice = AForcePrompt || ((PlaybackEndpointID != CTAudLib.PlaybackEndpointID) || (RecordingEndpointID != CTAudLib.RecordingEndpointID));
                    CTAudLib.PlaybackEndpointID = PlaybackEndpointID;
                    CTAudLib.ActivePlaybackEndpointID = ActivePlaybackEndpointID;
                    CTAudLib.RecordingEndpointID = RecordingEndpointID;
                    ResetDeviceInfo();
                    return false;
                }
            }   
            // CLSIDs are looked up only for non-empty IDs; an empty ID leaves its CLSID empty.
            if (PlaybackEndpointID != "")
                PlaybackMeltazoCLSID = MalLgcyLib.GetMeltazoCLSID(PlaybackEndpointID);
            if (RecordingEndpointID != "")
                RecordMeltazoCLSID = MalLgcyLib.GetMeltazoCLSID(RecordingEndpointID);            
            // Neither endpoint maps to a CLSID outside internal test. The prompt decision is made
            // before CTAudLib is overwritten, against the old IDs. Example: the same unsupported
            // endpoint reported twice prompts only the first time, unless AForcePrompt is set.
            if ((PlaybackMeltazoCLSID == "") && (RecordMeltazoCLSID == "") && (MeltazoUtil.IsInternalTest() == false))
            {
                Util.PrintDebug("Error: Invalid Playback/Recording CLSID");
                bool PromptForDevice = AForcePrompt || ((PlaybackEndpointID != CTAudLib.PlaybackEndpointID) || (RecordingEndpointID != CTAudLib.RecordingEndpointID));
                CTAudLib.PlaybackEndpointID = PlaybackEndpointID;
                CTAudLib.ActivePlaybackEndpointID = ActivePlaybackEndpointID;
                CTAudLib.RecordingEndpointID = RecordingEndpointID;
                ResetDeviceInfo();
                if (PromptForDevice)
                    PromptToSelectDevice();
                return false;
            }
            else if ((PlaybackEndpointID == CTAudLib.PlaybackEndpointID) && (RecordingEndpointID == CTAudLib.RecordingEndpointID))
            {
                if (CTAudLib.ActivePlaybackEndpointID != ActivePlaybackEndpointID)
                {
                    CTAudLib.ActivePlaybackEndpointID = ActivePlaybackEndpointID;
                    BroadcastActivePlaybackEndpointChanged();
                }
                Util.PrintDebug("Same Endpoints");
                if (AForceInitDevice == false)
                    return false;
                Util.PrintDebug("Force Init Device");
            }

            ANewPlaybackEndpointID = PlaybackEndpointID;
            ANewActivePlaybackEndpointID = ActivePlaybackEndpointID;
            ANewRecordingEndpointID = RecordingEndpointID;
            ANewAdapterName = AdapterName;
            ANewPlaybackMeltazoCLSID = PlaybackMeltazoCLSID;
            ANewRecordMeltazoCLSID = RecordMeltazoCLSID;
            return true;
        }

        /// <summary>
        /// Enables or disables the menus and rebuilds the MB5 tab pages. Disabling drops the cached
        /// tab pages so they are created for the next device; enabling recreates only the current
        /// tab and shows it.
        /// </summary>
        private void EnableAllCtrls(Boolean isEnable)
        {
            miRestoreMB5.IsEnabled = isEnable;
            gridMenuPage.IsEnabled = isEnable;

            // HunterUSB and BlasterX use the V2 tab set, where tabs are shown or hidden by device
            // capability.
            if((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) || 
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                gridMenuTabV2.IsEnabled = isEnable;
                if (isEnable == false)
                {
                    // While no device is bound, every V2 tab except the product tab is hidden.
                    btnTabProfileV2.Visibility = Visibility.Collapsed;
                    btnTabSBXV2.Visibility = Visibility.Collapsed;
                    btnTabEQV2.Visibility = Visibility.Collapsed;
                    btnTabScoutV2.Visibility = Visibility.Collapsed;
                    btnTabCrystalVoiceV2.Visibility = Visibility.Collapsed;
                    btnTabVoiceV2.Visibility = Visibility.Collapsed;
                    btnTabSettingsV2.Visibility = Visibility.Collapsed;
                    // Avatars are cleared so no profile picture of the old device remains on
                    // screen.
                    if (ProfileMgr != null)
                    {
                        ProfileMgr.Avatar = "";
                    }
                    if (AppSavedProfileMgr != null)
                    {
                        AppSavedProfileMgr.Avatar = "";
                    }
                    // Checks the product tab unless it is already the current one.
                    if (CurrentPageIndex != MB5MenuTabIndex.Product)
                    {
                        btnTabProductV2.IsChecked = true;
                    }
                    // The product slot is cleared and the page built again at once. It is reset
                    // and cleared of its hardware ID only if it reports its UI as initiated.
                    MB5MenuPageList[(int)MB5MenuTabIndex.Product] = null; //force it re-create
                    Page product_page = GetMB5MenuPage(MB5MenuTabIndex.Product, false);
                    if (product_page != null)
                    {
                        if ((product_page as ProductMenuPage).bUIInitiated == true)
                        {
                            (product_page as ProductMenuPage).strHWID = "";
                            (product_page as ProductMenuPage).ResetPage(true);
                        }
                    }
                    // The other tab pages are dropped and built again the next time they are
                    // selected, with the managers current at that time.
                    MB5MenuPageList[(int)MB5MenuTabIndex.Profile] = null;
                    MB5MenuPageList[(int)MB5MenuTabIndex.Settings] = null; //force it re-create
                    MB5MenuPageList[(int)MB5MenuTabIndex.SBX] = null;
                    MB5MenuPageList[(int)MB5MenuTabIndex.EQ] = null;
                    MB5MenuPageList[(int)MB5MenuTabIndex.Scout] = null;
                    MB5MenuPageList[(int)MB5MenuTabIndex.VoiceFX] = null;
                    MB5MenuPageList[(int)MB5MenuTabIndex.CrystalVoice] = null; //force it re-create
                }
                else
                {
                    // The playback tabs need a playback endpoint. CrystalVoice needs hardware
                    // support for the page and at least one of the noise, echo or voice-focus
                    // parameters. VoiceFX needs its enable parameter.
                    bool bHasPlaybackEndpoint = (CTAudLib.PlaybackEndpointID != "");
                    bool bSupportVoiceFX = false;
                    bool bSupportCrystalVoice = false;
                    if (MeltazoCtrl != null)
                    {
                        if (ProductInfo.IsCrystalVoicePageSupported(CTAudLib.HardwareID))
                        {
                            bSupportCrystalVoice = (MeltazoCtrl.ValidateParamInfo(MeltazoControlID.MicNoiseEnable) || MeltazoCtrl.ValidateParamInfo(MeltazoControlID.MicEchoEnable) || MeltazoCtrl.ValidateParamInfo(MeltazoControlID.MicVoiceFcsEnable));
                        }
                        bSupportVoiceFX = MeltazoCtrl.ValidateParamInfo(MeltazoControlID.MicVoiceFXEnable);
                    }
                    btnTabProfileV2.Visibility = bHasPlaybackEndpoint ? Visibility.Visible : Visibility.Collapsed;
                    btnTabSBXV2.Visibility = bHasPlaybackEndpoint ? Visibility.Visible : Visibility.Collapsed;
                    btnTabEQV2.Visibility = bHasPlaybackEndpoint ? Visibility.Visible : Visibility.Collapsed;
                    btnTabScoutV2.Visibility = bHasPlaybackEndpoint ? Visibility.Visible : Visibility.Collapsed;
                    btnTabCrystalVoiceV2.Visibility = bSupportCrystalVoice ? Visibility.Visible : Visibility.Collapsed;
                    btnTabVoiceV2.Visibility = bSupportVoiceFX ? Visibility.Visible : Visibility.Collapsed;                    
                    btnTabSettingsV2.Visibility = bHasPlaybackEndpoint ? Visibility.Visible : Visibility.Collapsed;
                    // With no tab chosen yet, the product tab becomes current. Its page is then
                    // built again for the new device and shown.
                    if (CurrentPageIndex == NoMenuTabIndex)
                        CurrentPageIndex = MB5MenuTabIndex.Product;
                    MB5MenuPageList[(int)CurrentPageIndex] = null; //force it re-create
                    CurrentTabPage = GetMB5MenuPage(CurrentPageIndex, false);
                    MenuFrame.Navigate(CurrentTabPage);
                }
            }
            else
            {
                // Original MB5 tab set: disabling moves to the Profile tab, enabling rebuilds the
                // current tab (Profile if none) and shows it.
                gridMenuTab.IsEnabled = isEnable;
                if (isEnable == false)
                {
                    if (ProfileMgr != null)
                    {
                        ProfileMgr.Avatar = "";
                    }
                    if (AppSavedProfileMgr != null)
                    {
                        AppSavedProfileMgr.Avatar = "";
                    }
                    // Checks the Profile tab unless it is already the current one.
                    if (CurrentPageIndex != MB5MenuTabIndex.Profile)
                    {
                        btnTabProfile.IsChecked = true;
                    }
                }
                else
                {
                    // No tab chosen yet: Profile becomes current before its slot is indexed.
                    if (CurrentPageIndex == NoMenuTabIndex)
                        CurrentPageIndex = MB5MenuTabIndex.Profile;
                    MB5MenuPageList[(int)CurrentPageIndex] = null; //force it re-create
                    CurrentTabPage = GetMB5MenuPage(CurrentPageIndex, false);
                    MenuFrame.Navigate(CurrentTabPage);
                }
            }
        }

        /// <summary>
        /// Initialize the current playback device
        /// </summary>
        private void InitializeDevice(bool AForceInitDevice, string APlaybackEndpointID, string AActivePlaybackEndpointID,
                string APlaybackMeltazoCLSID, string ARecordingEndpointID, string ARecordMeltazoCLSID,
                string AAdapterName)
        {
            // Rebinds playback and then recording, fills in CTAudLib's adapter and hardware IDs,
            // and then refreshes every manager, page and control that depends on them. The steps
            // after the bindings read CTAudLib, so they have to stay after them.
            Util.PrintDebug("Initialize New Device");

            // Marked as initialized before any step that could throw. TryInitializeDevice's catch
            // calls ResetDeviceInfo, which clears it again.
            HasInitialized = true;
            // Set endpoint info           

            MalCtrlInitResult nPlaybackResult = MalCtrlInitResult.Unknown;
            bool isPlaybackEndptChanged = false;
            // ProductUtil.RunUokePatch receives the new playback ID before anything is rebound.
            ProductUtil.RunUokePatch(APlaybackEndpointID);
            // Controls are disabled first only when a device was bound and is being replaced or
            // forced. A first bind from an empty ID skips this.
            if ((CTAudLib.PlaybackEndpointID != "") &&
                ((CTAudLib.PlaybackEndpointID != APlaybackEndpointID) || (AForceInitDevice == true)))
            {
                EnableAllCtrls(false);
            }

            // Rebind when the ID changes or when forced. ResetDeviceInfo does not touch CTAudLib's
            // IDs, so RemovePlaybackEndpoint still receives the old ID.
            if ((CTAudLib.PlaybackEndpointID != APlaybackEndpointID) || (AForceInitDevice == true))
            {
                // Remove the audio endpoint first
                ResetDeviceInfo();
                MeltazoCtrl.RemovePlaybackEndpoint(CTAudLib.PlaybackEndpointID);
                
                // Select the new playback endpoint.
                if ((APlaybackMeltazoCLSID != "") && (APlaybackEndpointID != ""))
                {
                    // The endpoint is selected only after a successful bind. A failure leaves the
                    // reason in nPlaybackResult, and GetContextFail later shows the
                    // unsupported-mode message.
                    nPlaybackResult = MeltazoCtrl.BindPlaybackEndpoint(APlaybackMeltazoCLSID, APlaybackEndpointID);
                    if (nPlaybackResult == MalCtrlInitResult.Success)
                        MeltazoCtrl.SelectPlaybackEndpoint(APlaybackEndpointID);
                }
                // Set the playback and active endpointID
                CTAudLib.PlaybackEndpointID = APlaybackEndpointID;
                // CTAudLib takes the new IDs even if the bind failed, so the next GetNewEndpointID
                // sees them as unchanged.
                CTAudLib.ActivePlaybackEndpointID = AActivePlaybackEndpointID;
                isPlaybackEndptChanged = true;
               
                // For BlasterX, CTAudLib's Windows playback endpoint is moved to the new one. The
                // return value and the skip flag are not used here.
                if(ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
                {
                    bool bSkipChangeDefault = false;
                    if(CTAudLib.UpdateWindowsPlaybackEndptID(APlaybackEndpointID, ref bSkipChangeDefault))
                    {
                    }
                }
            }
            else
                nPlaybackResult = MalCtrlInitResult.Success;
                        
            // Kept before SetRecordingEndpointID overwrites it, for the recording-centric check
            // below.
            string LastRecordingEndpointID = CTAudLib.RecordingEndpointID;
            // Recording is handled after playback. It returns Success when unchanged and not
            // forced.
            // A playback change reset every endpoint, the recording one too, so it is bound again.
            MalCtrlInitResult nRecordingResult = SetRecordingEndpointID(ARecordMeltazoCLSID, ARecordingEndpointID, AForceInitDevice || isPlaybackEndptChanged);

            // Recording-centric products treat a change of the recording endpoint as the device
            // change instead of the playback one.
            if (ProductInfo.IsRecordingCentric()) //These card mode will re-go to AE page  after device changed
                isPlaybackEndptChanged = (ARecordingEndpointID != LastRecordingEndpointID);

            // The hardware ID comes from the playback endpoint, or else from the recording one.
            // With neither bound it keeps its previous value.
            CTAudLib.AdapterName = AAdapterName;
            if (CTAudLib.PlaybackEndpointID != "")
                CTAudLib.HardwareID = MalLgcyLib.GetHardwareID(CTAudLib.PlaybackEndpointID);
            else if (CTAudLib.RecordingEndpointID != "")
                CTAudLib.HardwareID = MalLgcyLib.GetHardwareID(CTAudLib.RecordingEndpointID);
            Util.PrintDebug("CTAudLib.HardwareID = " + CTAudLib.HardwareID);
            string RenderEndpointID = MalLgcyLib.GetCurrentEndpointGUID(CTAudLib.PlaybackEndpointID);

           
            // Update Product Title Logo
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                imgLogoBlasterX.Visibility = Visibility.Visible;
            }
            else if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) || (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                //do not imgEmblem.Source for BlasterX or Ace
            }
            else
            {
                if (this.CTAudLib.HardwareID != "")
                {
                    // A substring match on the hardware ID selects another emblem image. Otherwise
                    // the emblem keeps the source it already had.
                    if (this.CTAudLib.HardwareID.IndexOf("SUBSYS_1025") >= 0)
                        imgEmblem.Source = MeltazoUtil.GetResourceImageBrush("ImageEmblemPredator");
                }
                imgEmblem.Visibility = Visibility.Visible;
            }

            // get the Trigger message
            string strTrigger = "CTWINMSG_HostAudioProfileSwitched_" + MalLgcyLib.GetHardwareID(CTAudLib.PlaybackEndpointID);
            // Registered again per device because the message name includes the playback hardware
            // ID. WndProc therefore reacts to profile switches for the bound hardware.
            nCTWinMsg_HostAudioProfileSwitched = RegisterWindowMessage(strTrigger);

            // Initialize the encoder manager
            EncoderMgr.InitializeEncoder(CTAudLib.AdapterName, CTAudLib.HardwareID);
            // Registers the hot keys of the endpoints just bound.
            HotKeyMgr.InitializeHotKey(this, MeltazoCtrl);


            //start xaudio monitor ao when game mode's effect is using
            if (ProductInfo.IncludeXAudioWorkaround())
                XAudioMonitorAOEMgr.InitializeMonitorInfo(CTAudLib.HardwareID, CTAudLib.PlaybackEndpointID, MalLgcyLib.GetSpdifOutEndpointID(CTAudLib.AdapterName));
            else
                XAudioMonitorAOEMgr.InitializeMonitorInfo("", "", "");

            // set the endpoint for in-app player
            UpdateCTMediaPlayerEndpoint();

            // Controls are enabled if either direction bound, so a recording-only device still
            // gets a usable UI.
            if ((nPlaybackResult == MalCtrlInitResult.Success) || (nRecordingResult == MalCtrlInitResult.Success))
            {
                EnableAllCtrls(true);
            }
            else
            {
                EnableAllCtrls(false);
            }

            //Check device control permission state for MMDevice APO permission and input jack.
            CheckDeviceControlPermissionState();
            //update motherboard xplus control value or indicator on both init time and device changed time
            CheckAndSetXPlus(false, PromptType.PROMPT_ALWAYS);
            // The last profile is loaded for the new hardware and endpoint only after a successful
            // playback bind; otherwise empty IDs are passed.
            if (ProfileMgr != null)
            {
                if (nPlaybackResult == MalCtrlInitResult.Success)
                {
                    ProfileMgr.LoadLastProfile(CTAudLib.HardwareID, CTAudLib.PlaybackEndpointID);
                }
                else
                    ProfileMgr.LoadLastProfile("", "");
                          
            }

            // App And HW profile supported
            if (ProductInfo.SupportHybridProfileUI())
            {
                // The hybrid managers are created once per device and kept until ResetDeviceInfo.
                // The FW manager exists only for hardware that supports hybrid profiles, and it is
                // linked to the app manager.
                if (CTAudLib.PlaybackEndpointID != "")
                {
                    if (AppSavedProfileMgr == null)
                    {
                        AppSavedProfileMgr = new MeltazoAppSavedProfile(MeltazoCtrl, CTAudLib, EncoderMgr);
                        AppSavedProfileMgr.MeltazoAppSavedProfileStatusChanged += new MeltazoAppSavedProfileStatusChangedEventHandler<MeltazoAppSavedProfileStatusID>(OnMeltazoAppSavedProfileStatusChanged);
                    }
                    Util.PrintDebug("xxxxx CTAudLib.HardwareID:" + CTAudLib.HardwareID);

                    if (ProductInfo.SupportHybridProfile(CTAudLib.HardwareID))
                    {
                        if (FWSavedProfileMgr == null)
                        {
                            FWSavedProfileMgr = new MeltazoFWSavedProfile();
                            FWSavedProfileMgr.MeltazoFWSavedProfileStatusChanged += new MeltazoFWSavedProfileStatusChangedEventHandler(OnMeltazoFWSavedProfileStatusChanged);
                        }
                        if (FWSavedProfileMgr != null) FWSavedProfileMgr.SetAppSavedProfileMgr(AppSavedProfileMgr);
                    }
                }


                //only show the "Current Profile" if profile manage is supported
                bool hasProfileManage = (AppSavedProfileMgr != null || FWSavedProfileMgr != null);
                // "Current Profile" and the profile name are shown only when at least one hybrid
                // manager exists.
                txtCurrentProfile.Visibility = hasProfileManage ? Visibility.Visible : Visibility.Collapsed;
                txtCurrentProfileName.Visibility = hasProfileManage ? Visibility.Visible : Visibility.Collapsed;
            }

            //app profile
            if (AppSavedProfileMgr != null)
            {
                // After a successful bind, the app manager loads the last profile and builds its
                // list. Otherwise it loads with empty IDs and no list is built.
                if (nPlaybackResult == MalCtrlInitResult.Success)
                {
                    AppSavedProfileMgr.LoadLastProfile(CTAudLib.HardwareID, CTAudLib.PlaybackEndpointID);
                    AppSavedProfileMgr.InitializeProfileList();
                }
                else
                    AppSavedProfileMgr.LoadLastProfile("", "");                
            }

            // Each hardware profile list is built again from the soundcore object of the endpoint
            // just bound.
            if (FWSavedProfileMgr != null)
                FWSavedProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
            if (SpkHWProfileMgr != null)
                SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
            if (MicHWProfileMgr != null)
                MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());

            // A context failure on bind is the only playback result reported to the user here.
            if (nPlaybackResult == MalCtrlInitResult.GetContextFail)
                MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrUnsupportedDeviceMode"), App.AppTitle);

            // Controls follow the permission state that CheckDeviceControlPermissionState
            // requested above.
            EnableDeviceControls(MeltazoCtrl.GetDeviceControlPermitted());
            UpdateProductButton(CTAudLib.HardwareID);

            // The main buttons, battery and output toggle are set before the feature lists,
            // because each list's starting visibility depends on whether btnSpkSettings or
            // btnMicSettings is visible.
            InitializeMeltazoFeatureControls();
           
            // Initialize the feature list
            if (this.MeltazoFtList != null)
                this.MeltazoFtList.InitializeFeatures(System.Windows.Visibility.Visible);
            if (MeltazoSpkFtList != null)
            {
                // A visible main button starts its list collapsed behind it. Without a button, the
                // features show directly.
                MeltazoSpkFtList.InitializeFeatures((btnSpkSettings.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible);
            }
            if (MeltazoMicFtList != null)
            {
                MeltazoMicFtList.InitializeFeatures((btnMicSettings.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible);
            }
            if (MeltazoDeviceFtList != null)
                MeltazoDeviceFtList.InitializeFeatures(Visibility.Visible);


            // Every cached page is reset. The current one refreshes at once only if MainFrame
            // shows content and the current ID still has a features page.
            ResetMeltazoPages((MainFrame.Content != null) && MeltazoUtil.HasFeaturesPage(CurrentPageID));

            // HunterUSB shows the ProfileMgr profile name in the title area and keeps it current
            // through the status event.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                //Add profile description on the profile page title
                UpdateCurrentProfileName(MeltazoAppSavedProfileStatusID.ProfileChanged);
                ProfileMgr.MeltazoAppSavedProfileStatusChanged += UpdateCurrentProfileName;
            }
            else if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
            {
               
                // BlasterX subscribes to the hybrid managers created above. ResetDeviceInfo sets
                // them to null, so the next device gets new instances and new subscriptions.
                if (AppSavedProfileMgr != null)
                {
                    UpdateCurrentAppProfileName(MeltazoAppSavedProfileStatusID.ProfileChanged);
                    AppSavedProfileMgr.MeltazoAppSavedProfileStatusChanged += UpdateCurrentAppProfileName;
                }
                if (FWSavedProfileMgr != null)
                {
                    UpdateCurrentFWProfileName(null, MeltazoFWSavedProfileStatusID.MeltazoFeatureChanged, false);
                    FWSavedProfileMgr.MeltazoFWSavedProfileStatusChanged += UpdateCurrentFWProfileName;
                }
            }

            //send google event for usage when launching app
            Util.PrintDebug("CTGA");
            // Analytics setup runs last and swallows every error, so a tracker failure never
            // undoes the device init.
            try
            {
                CTGA.SetAppTitle(App.AppTitle);
                CTGA.SetAppID(App.AppID);
                CTGA.SetAppVersion(Util.GetSoftwareInstalledVersion(App.AppID));
                CTGA.SetScreenRect(ScreenRect);
                CTGA.StartTracking(this.GetGoogleAnalyticTrackerID());
                CTGA.SendApplicationLaunchEvent();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Update Current Profile Name
        /// </summary>
        private void UpdateCurrentProfileName(MeltazoAppSavedProfileStatusID AID)
        {
            // Both a profile switch and a list change can rename the current profile, so both
            // refresh the label; other status IDs are ignored.
            if (ProfileMgr == null)
                return;
            
            switch (AID)
            {
                // If Avatar icon is changed, Profile name and description is also changed.
                case MeltazoAppSavedProfileStatusID.ProfileChanged:
                case MeltazoAppSavedProfileStatusID.ProfileListChanged:
                    txtCurrentProfileName.Text = ": " + ProfileMgr.GetProfileDisplayName();
                    break;
            }
        }

        /// <summary>
        /// Update Current Profile Name
        /// </summary>
        private void UpdateCurrentAppProfileName(MeltazoAppSavedProfileStatusID AID)
        {
            // When a FW manager exists, the hardware profile name wins. ProfileChanged is then
            // left to the FW status handler, and ProfileListChanged first asks the FW manager to
            // read its name again.
            if (AppSavedProfileMgr == null)
                return;

            switch (AID)
            {
                //note: hardware profile info is reset after init finish(returned from MeltazoFWSavedProfile.ResetCurrentFWSavedProfileProfileName, 
                //and the name combined in MeltazoFWSavedProfileStatusID handler
                // If Avatar icon is changed, Profile name and description is also changed.
                case MeltazoAppSavedProfileStatusID.ProfileChanged:
                    if (FWSavedProfileMgr == null)
                        UpdateCurrentHybridProfileName();
                    break;
                case MeltazoAppSavedProfileStatusID.ProfileListChanged:
                    if (FWSavedProfileMgr != null)
                    {//request hardware profile info from mcudriver after init finish (the profile may not be changed)
                         FWSavedProfileMgr.ResetCurrentFWSavedProfileProfileName(false);
                    }
                        UpdateCurrentHybridProfileName();
                    break;
                case MeltazoAppSavedProfileStatusID.ProfileItemDeleted:
                    //update of hardware profile will be processed under MeltazoFWSavedProfileStatusID and MeltazoAppSavedProfileStatusID
                    UpdateCurrentHybridProfileName();
                    break;
            }
        }

        /// <summary>
        /// Update Current Profile Name
        /// </summary>
        private void UpdateCurrentFWProfileName(object Sender, MeltazoFWSavedProfileStatusID AID, bool AUpdateProfileDetailNow)
        {
            // Only a change of profile info or of the selected profile can change the shown name.
            if (FWSavedProfileMgr == null)
                return;

            switch (AID)
            {
                // hardware profile info is reset after init finish(returned from MeltazoFWSavedProfile.ResetCurrentFWSavedProfileProfileName, 
                // when any hardware profile defined in HardwareProfileList.xml is selected, need to show the hardware profile name rather than app profile name
                case MeltazoFWSavedProfileStatusID.ProfileInfoChanged:
                case MeltazoFWSavedProfileStatusID.ProfileSelectedChanged:
                    UpdateCurrentHybridProfileName();
                    break;
            }
        }
       
        /// <summary>
        /// Get current hardware profile name from MeltazoFWSavedProfileMgr if it's not null, or app profile name from MeltazoAppSavedProfileMgr
        /// </summary>
        private void UpdateCurrentHybridProfileName()
        {
             // The hardware profile name takes priority over the app profile name. With neither
             // manager the label reads ": ".
             string name = "";
             //get current profile
             if (FWSavedProfileMgr != null)
                 name = FWSavedProfileMgr.GetCurrentFWSavedProfileProfileName();
             else if (AppSavedProfileMgr != null)
                 name = AppSavedProfileMgr.GetProfileDisplayName();
             txtCurrentProfileName.Text = ": " + name;
        }

        /// <summary>
        /// Update Device Control State
        /// </summary>
        private void UpdateDeviceControlPermissionState(bool AReinstate)
        {
            // Compares the permission before and after a request (AReinstate true) or a revoke
            // (false). bPresentPermitted stays false on revoke, so a revoke only does work when
            // permission was held.
            bool bPrevPermitted = MeltazoCtrl.GetDeviceControlPermitted();
            bool bPresentPermitted = false;
            if (AReinstate == true)
            {
                bPresentPermitted = MeltazoCtrl.SetDeviceControlPermissionState(true);
            }
            else
            {
                MeltazoCtrl.RevokeDeviceControlPermissionState();
            }

            // Example: permission held, then revoked, gives previous true and present false.
            // Activities stop, profile lists empty, pages reset, controls are disabled and, if the
            // window is visible, the connection error is shown.
            if (bPrevPermitted != bPresentPermitted)
            {
                if (bPresentPermitted == true)
                {
                    if (SpkHWProfileMgr != null)
                        SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                    if (MicHWProfileMgr != null)
                        MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                }
                else
                {
                    StopCurrentPageActivities();
                    CTSingleMediaPlayerMgr.StopAllCTMediaPlayers();
                    if (SpkHWProfileMgr != null)
                        SpkHWProfileMgr.InitializeProfileList(null);
                    if (MicHWProfileMgr != null)
                        MicHWProfileMgr.InitializeProfileList(null);
                }

                // Main buttons are rebuilt first, because the list refreshes below read
                // btnSpkSettings and btnMicSettings visibility.
                InitializeMeltazoFeatureControls();
                if (MeltazoSpkFtList != null)
                {
                    MeltazoSpkFtList.RefreshList((btnSpkSettings.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible);
                    listboxSpkFeatures.Items.Refresh();
                }
                if (MeltazoMicFtList != null)
                {
                    MeltazoMicFtList.RefreshList((btnMicSettings.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible);
                    listboxMicFeatures.Items.Refresh();
                }
                if (MeltazoDeviceFtList != null)
                {
                    MeltazoDeviceFtList.RefreshList(Visibility.Visible);
                    listboxDeviceFeatures.Items.Refresh();
                }
                // Reset the pages
                ResetMeltazoPages(true);
                // false tries to keep the current page before falling back to the first one.
                ResetToFirstPage(false);
                EnableDeviceControls(bPresentPermitted); 

                if (!bPresentPermitted && this.IsVisible) //on unpacking, this is called, if show the message, it will get nest wait box and click style not working
                    MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrErrFailToConnect"), App.AppTitle, CTAudLib.AdapterName), App.AppTitle);                
            }
        }

        /// <summary>
        /// Check if the application own device control permission, only for Digital HP
        /// </summary>
        private void CheckDeviceControlPermissionState()
        {            
            // Permission is requested on every device init. Failure only informs the user; the
            // controls are then disabled by InitializeDevice's EnableDeviceControls.
            if (MeltazoCtrl.SetDeviceControlPermissionState(true) == false)
                MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrErrFailToConnect"), App.AppTitle, CTAudLib.AdapterName), App.AppTitle);
        }

        #region Features Control

        /// <summary>
        /// Refreshes the controls outside the feature lists: the main buttons, the battery and the
        /// speaker/headphone toggle.
        /// </summary>
        private void InitializeMeltazoFeatureControls()
        {
            InitializeMainButtonFeatures();
            InitializeBatteryStatus();
            if (ProductInfo.ShowSpeakerHeadphoneToggleOnMainWindow())
            {
                gridSpeakerHPToggle.Visibility = Visibility.Visible;
                // The grid is made visible before the update, because UpdateSpkHpMultiplex acts
                // only while the toggle grid is visible.
                UpdateSpkHpMultiplex(MeltazoControlID.SpkEnumMultiplexOutputs);
            }
            else
            {
                gridSpeakerHPToggle.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Counterpart of InitializeMeltazoFeatureControls, used by ResetDeviceInfo: it hides the
        /// main buttons and the battery.
        /// </summary>
        private void ResetMeltazoFeatureControls()
        {
            ResetMainButtonFeatures();
            ResetBatteryStatus();
        }

        private void InitializeBatteryStatus()
        {
            // The battery shows only when the product supports one and the range query succeeds.
            // The range is copied before the first level read so the control can place the level.
            if (MeltazoUtil.HasBatterySupport())
            {
                stBatteryInfo param = new stBatteryInfo();
                if (MeltazoCtrl.GetBatteryInfo(MeltazoControlID.BatteryInfo, ref param))
                {
                    ctrlBattery.MaxBatteryLevel = param.MaxLevel;
                    ctrlBattery.MinBatteryLevel = param.MinLevel;
                    ctrlBattery.BatteryLevelStepSize = param.StepSize;
                    ctrlBattery.Visibility = Visibility.Visible;
                    UpdateBatteryStatus();
                }
                else
                    ctrlBattery.Visibility = Visibility.Collapsed;
            }
            else
                ctrlBattery.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads both the level and the status. Either one that fails to read falls back to its own
        /// default.
        /// </summary>
        private void UpdateBatteryStatus()
        {
            UpdateBatteryStatus(MeltazoControlID.BatteryLevel);
            UpdateBatteryStatus(MeltazoControlID.BatteryStatus);
        }

        private void UpdateBatteryStatus(MeltazoControlID AID)
        {
            uint nParam;
            // A hidden battery means no support or no range, so no reads are made.
            if (ctrlBattery.Visibility != Visibility.Visible)
                return;
            if (AID == MeltazoControlID.BatteryLevel)
            {
                // A failed read sets the level one below the minimum, outside the valid range.
                // Example: MinLevel 0 gives -1.
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.BatteryLevel, out nParam))
                    ctrlBattery.BatteryLevel = (int)nParam;
                else
                    ctrlBattery.BatteryLevel = ctrlBattery.MinBatteryLevel - 1;
            }
            else if (AID == MeltazoControlID.BatteryStatus)
            {
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.BatteryStatus, out nParam))
                {
                    // Status is a bit field: bit 0 means low and bit 1 means charging. Example: 3
                    // means low and charging, 2 only charging.
                    ctrlBattery.BatteryIsLow = (nParam & 1) == 1;
                    ctrlBattery.BatteryIsCharging = (nParam & 2) == 2;
                }
                else
                {
                    ctrlBattery.BatteryIsLow = false;
                    ctrlBattery.BatteryIsCharging = false;
                }
            }
        }

        private void ResetBatteryStatus()
        {
            ctrlBattery.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Each main button shows only when its features page exists, with the extra rule for
        /// hardware profile buttons below.
        /// </summary>
        private void InitializeMainButtonFeatures()
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                MeltazoMainButtonList[i].Visibility = HasMainButtonFeaturesPage(MeltazoMainButtonList[i].FeaturesID) ? Visibility.Visible: Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A hardware profile button also needs its manager and more than one saved profile. A
        /// count of 0 or 1 hides the button.
        /// </summary>
        private bool HasMainButtonFeaturesPage(MeltazoFeaturesID AID)
        {
            switch (AID)
            {
                case MeltazoFeaturesID.HWSpkProfile:
                    return MeltazoUtil.HasFeaturesPage(AID) && (SpkHWProfileMgr != null) && (SpkHWProfileMgr.FWSavedProfileCount > 1);
                case MeltazoFeaturesID.HWMicProfile:
                    return MeltazoUtil.HasFeaturesPage(AID) && (MicHWProfileMgr != null) && (MicHWProfileMgr.FWSavedProfileCount > 1);
                default:
                    return MeltazoUtil.HasFeaturesPage(AID);
            }            
        }

        private void ResetMainButtonFeatures()
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                MeltazoMainButtonList[i].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only IsEnabled is changed; the visibility set by InitializeMainButtonFeatures stays as
        /// it is.
        /// </summary>
        private void EnableMainButtonFeatures(Boolean AEnable)
        {
            for (int i = 0; i < MeltazoMainButtonList.Count; i++)
            {
                MeltazoMainButtonList[i].IsEnabled = AEnable;
            }
        }

        /// <summary>
        /// Reset the page to default
        /// </summary>
        /// <param name="AForceReset"></param>
        private void ResetToFirstPage(bool AForceReset)
        {
            Boolean bSelected;
            int i;

            // Generation 2 keeps the current page if it can still be reached. Otherwise it picks
            // the first available page in the order product page, main buttons, device features,
            // and with none available it empties the frame.
            if (ProductInfo.IsUIGeneration2())
            {
                // Something has to be selectable for the keep-or-choose logic to run at all.
                if ((btnDeviceInfo.Visibility == this.Visibility && btnDeviceInfo.IsEnabled) ||
                    (btnSpkSettings.Visibility == Visibility.Visible) || (btnMicSettings.Visibility == Visibility.Visible) ||
                    (btnMixer.Visibility == Visibility.Visible) || (btnAdvSettings.Visibility == Visibility.Visible) ||
                    (listboxDeviceFeatures.Items.Count > 0))
                {
                    bSelected = false;
                    // AForceReset true skips the attempt to keep the page and goes straight to the
                    // first page.
                    if (!AForceReset)
                    {
                        //Keep the previous page
                        //If the current page is device info page
                        if ((CurrentPageID == MeltazoFeaturesID.ProductPage) && (btnDeviceInfo.Visibility == Visibility.Visible) && btnDeviceInfo.IsEnabled)
                        {
                            bSelected = true;
                            SelectProductPage(true, false);
                        }
                        if (!bSelected)
                        {
                            // First the list box that owned the selection is searched for the
                            // current page ID, and its matching item is selected again.
                            if (CurrentSelectedListBox != null)
                            {
                                //check the current device list to keep the page stay same
                                for (i = 0; i < CurrentSelectedListBox.Items.Count; i++)
                                {
                                    if (((MeltazoFeaturesObject)CurrentSelectedListBox.Items[i]).ID == CurrentPageID)
                                    {
                                        bSelected = true;
                                        SelectMalcomPage(CurrentPageID);
                                        CurrentSelectedListBox.SelectedIndex = i;
                                        break;
                                    }
                                }
                            }
                            if (!bSelected)
                            {
                                //if the current page is in other main buttons, we selected the page, then try to avoit change the page after expand
                                for (i = 0; i < MeltazoMainButtonList.Count; i++)
                                {
                                    if (MeltazoMainButtonList[i].FeaturesID == CurrentPageID)
                                    {
                                        if (MeltazoMainButtonList[i].Visibility == Visibility.Visible)
                                        {
                                            SelectMainButton(MeltazoMainButtonList[i], true, false);
                                            bSelected = true;
                                        }
                                        // A matching but hidden button ends the search without
                                        // selecting anything, which leads to the first-page choice
                                        // below.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (!bSelected)
                    {//Select the first page
                        if ((btnDeviceInfo.Visibility == Visibility.Visible) && btnDeviceInfo.IsEnabled)
                        {
                            bSelected = true;
                            SelectProductPage(true, false);
                        }
                        //The Rec. profile is on the top, prority Playback -> Recording -> Device
                        if (!bSelected)
                        {
                            for (i = 0; i < MeltazoMainButtonList.Count; i++)
                            {
                                if (MeltazoMainButtonList[i].Visibility == Visibility.Visible)
                                {
                                    SelectMainButton(MeltazoMainButtonList[i], true, false);
                                    bSelected = true;
                                    break;
                                }
                            }
                        }
                        if (!bSelected)
                        {
                            // The last fallback is the first device feature; if there is none, the
                            // frame is emptied.
                            if (listboxDeviceFeatures.Items.Count > 0)
                            {
                                SelectMalcomPage(((MeltazoFeaturesObject)listboxDeviceFeatures.Items[0]).ID);
                                listboxDeviceFeatures.SelectedIndex = 0;
                                bSelected = true;
                            }
                        }
                        if (!bSelected)
                            MainFrame.Navigate(null);
                    }
                }
                else
                    MainFrame.Navigate(null);
            }
            else
            {
                //Since the profile list changed event is not fired, so we have to  management the page here
                if (listboxFeatures.Items.Count > 0)
                {
                    // nChoice stays 0 when the current ID is not in the list or a forced reset is
                    // asked, so the first feature is picked.
                    int nChoice = 0;
                    if (!AForceReset)
                    {
                        for (i = 0; i < listboxFeatures.Items.Count; i++)
                        {
                            if (((MeltazoFeaturesObject)listboxFeatures.Items[i]).ID == CurrentPageID)
                            {
                                nChoice = i;
                                break;
                            }
                        }
                    }
                    SelectMalcomPage(((MeltazoFeaturesObject)listboxFeatures.Items[nChoice]).ID);
                    listboxFeatures.SelectedIndex = nChoice;
                }
            }
        }

        /// <summary>
        /// Rebinds recording when the ID changes or when forced. It returns Success when nothing
        /// needed doing, Unknown when the new ID or CLSID is empty, and the bind result otherwise.
        /// The new ID is stored even when binding fails, so the next call sees it as unchanged.
        /// </summary>
        private MalCtrlInitResult SetRecordingEndpointID(string ACLSID, string AEndpointID, bool AForceInitDevice)
        {
            MalCtrlInitResult nResult = MalCtrlInitResult.Unknown;
            if ((CTAudLib.RecordingEndpointID != AEndpointID) || (AForceInitDevice == true))
            {

                // Remove the audio endpoint first
                MeltazoCtrl.RemoveRecordingEndpoint(CTAudLib.RecordingEndpointID);

                // Select the new recording endpoint.
                if ((ACLSID != "") && (AEndpointID != ""))
                {
                    nResult = MeltazoCtrl.BindRecordingEndpoint(ACLSID, AEndpointID);
                    if (nResult == MalCtrlInitResult.Success)
                        MeltazoCtrl.SelectRecordingEndpoint(AEndpointID);
                }

                // Set the recording endpointID
                CTAudLib.RecordingEndpointID = AEndpointID;
            }
            else
                nResult = MalCtrlInitResult.Success;

            return nResult;
        }

        #endregion
        #region Method

        /// <summary>
        /// Returns the window to the no-device state: it unbinds all endpoints, clears lists,
        /// pages, profiles and the X-Plus icon, and disables controls. CTAudLib's endpoint IDs are
        /// not cleared; callers overwrite them or compare against them.
        /// </summary>
        public void ResetDeviceInfo()
        {
            Util.PrintDebug("xxxxx ResetDeviceInfo()");
            HasInitialized = false;
            gridSpeakerHPToggle.Visibility = Visibility.Collapsed;
            // The theme saved in the registry is applied again; if it fails to load, the default
            // theme is used.
            if (!(MeltazoUtil.LoadTheme(MeltazoUtil.GetRegTheme())))
                MeltazoUtil.LoadDefaultTheme(); //If fail to load the last set theme, load the default theme

            CTSingleMediaPlayerMgr.StopAllCTMediaPlayers();
            if (MeltazoCtrl != null)
                MeltazoCtrl.ClearAllEndpoints();
            // For the MB5 layouts this also drops the cached tab pages so they are built again for
            // the next device.
            EnableAllCtrls(false);
            if (MeltazoFtList != null)
                MeltazoFtList.ClearAllFeatures();
             if (this.MeltazoSpkFtList != null)
                this.MeltazoSpkFtList.ClearAllFeatures();
            if (this.MeltazoMicFtList != null)
                this.MeltazoMicFtList.ClearAllFeatures();
             if (this.MeltazoDeviceFtList != null)
                this.MeltazoDeviceFtList.ClearAllFeatures();

            //reset pages
            this.MainFrame.Navigate(null);
            if (this.ProfileMgr != null)
                this.ProfileMgr.ClearAllProfiles();
           
            // The hybrid managers are unsubscribed and dropped, and InitializeDevice creates new
            // ones. Removing with a new delegate instance works because delegates compare by
            // target and method.
            if (AppSavedProfileMgr != null)
            {
                AppSavedProfileMgr.MeltazoAppSavedProfileStatusChanged -= new MeltazoAppSavedProfileStatusChangedEventHandler<MeltazoAppSavedProfileStatusID>(OnMeltazoAppSavedProfileStatusChanged);
                AppSavedProfileMgr.ClearAllProfiles();
                AppSavedProfileMgr = null;
            }
            if (FWSavedProfileMgr != null)
            {
                FWSavedProfileMgr.MeltazoFWSavedProfileStatusChanged -= new MeltazoFWSavedProfileStatusChangedEventHandler(OnMeltazoFWSavedProfileStatusChanged);
                FWSavedProfileMgr.InitializeProfileList(null);
                FWSavedProfileMgr = null;
            }
            // The persistent hardware profile managers are kept but emptied by pointing them at no
            // soundcore object.
            if (SpkHWProfileMgr != null)
                SpkHWProfileMgr.InitializeProfileList(null);
            if (MicHWProfileMgr != null)
                MicHWProfileMgr.InitializeProfileList(null);
            ResetMeltazoFeatureControls();
            ResetMeltazoPagesDeviceInfo();
           
            UpdateProductButton("");
            EnableDeviceControls(false);
#region Close XPlus notify icon
            // A pending balloon icon is removed so it does not outlive the device.
            if (XPlusNotifyIcon != null)
            {
               XPlusNotifyIcon.Visible = false;
               XPlusNotifyIcon.Dispose();
               XPlusNotifyIcon = null;
            }
#endregion

            // ctSpeakers is dropped here. UpdateCTMediaPlayerEndpoint creates a new one on the
            // next bind.
            if (ctSpeakers != null)
            {
                ctSpeakers = null;
            }
        }
        
        /// <summary>
        /// Adapter-centric products also get an active playback ID. The endpoint-based call leaves
        /// AActivePlaybackID unchanged, so it keeps the caller's empty value.
        /// </summary>
        private bool GetLastEndpointID(ref string APlaybackEndptID, ref string AActivePlaybackID, ref string ARecordingEndptID, ref string AAdapterName)
        {
            if (ProductInfo.IsAdapterCentric())
                return MalLgcyLib.GetLastAdapterEndpointID(App.AppID, ref APlaybackEndptID, ref AActivePlaybackID, ref ARecordingEndptID, ref AAdapterName);
            else
                return MalLgcyLib.GetLastEndpointID(App.AppID, ref APlaybackEndptID, ref ARecordingEndptID, ref AAdapterName);
        }

        /// <summary>
        /// Only the result is used; the out values are discarded.
        /// </summary>
        private bool CheckIfHasSupportedDevice()
        {
            string PlaybackEndpointID;
            string ActivePlaybackEndpointID;
            string RecordingEndpointID;
            string AdapterName;
            if (ProductInfo.IsAdapterCentric())
                return MalLgcyLib.GetSupportedAdapterInfo(out AdapterName, out PlaybackEndpointID, out ActivePlaybackEndpointID, out RecordingEndpointID);
            else
                return MalLgcyLib.GetSupportedEndpointID(out PlaybackEndpointID, out AdapterName);
        }
        /// <summary>
        /// Prompt the device selection window
        /// </summary>
        private void PromptToSelectDevice()
        {
            // bWaitingForUserResponse is set for as long as the message box is open, so any call
            // that comes in meanwhile returns at once.
            if (bWaitingForUserResponse == true) // in case multiple prompt is created
                return;

            bWaitingForUserResponse = true;
            
            // Selection is offered only when the product follows the Windows default and a
            // supported device exists. Otherwise the inline error text is shown.
            if (ProductInfo.AllowEndpointFollowWindowsDefault() && CheckIfHasSupportedDevice())
            {
                if (MessageBox.Show(this, GetResourceString("resStrErrDeviceNotSup") + " " + GetResourceString("resStrConfirmSelectDevice"), 
                    App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    ShowPlaybackDeviceSelection();
            }
            else
            {
                txtblkErrorMessage.Visibility = Visibility.Visible;
            }

            bWaitingForUserResponse = false;
        }

        /// <summary>
        /// Shows or hides the profile button, its title and its border together.
        /// </summary>
        private void ShowProfileSelection(bool AShow)
        {
            if (AShow)
            {
                btnProfile.Visibility = Visibility.Visible;
                gridProfileTitle.Visibility = Visibility.Visible;
                bdrProfile.Visibility = Visibility.Visible;
            }
            else
            {
                btnProfile.Visibility = Visibility.Collapsed;
                gridProfileTitle.Visibility = Visibility.Collapsed;
                bdrProfile.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Enables the feature lists and main controls. Generation 3 shows or hides the whole
        /// profile block by profile support; other generations enable the profile button only when
        /// controls and profiles are both allowed.
        /// </summary>
        private void EnableDeviceControls(bool AEnable)
        {
            listboxFeatures.IsEnabled = AEnable;
            listboxSpkFeatures.IsEnabled = AEnable;
            listboxMicFeatures.IsEnabled = AEnable;
            listboxDeviceFeatures.IsEnabled = AEnable;
            gridMain.IsEnabled = AEnable;
            if (ProfileMgr != null)
            {
                if (ProductInfo.IsUIGeneration3())
                    ShowProfileSelection(ProfileMgr.ProfileSupported);
                else
                    btnProfile.IsEnabled = AEnable && ProfileMgr.ProfileSupported;
            }
            // Runs after the ProfileMgr branch, so the hybrid state wins when both exist. The
            // profile button is enabled when either app profiles are supported or hardware
            // profiles exist.
            if ((AppSavedProfileMgr != null)||(FWSavedProfileMgr != null))
            {
                bool bProfileSupported=false;
                if (AppSavedProfileMgr != null)
                    bProfileSupported = AppSavedProfileMgr.ProfileSupported;
                if (FWSavedProfileMgr != null)
                    bProfileSupported = bProfileSupported || FWSavedProfileMgr.HasFWSavedProfile;

                btnProfile.IsEnabled = (!AEnable)?false:bProfileSupported;
            }
            EnableMainButtonFeatures(AEnable);
            miRestore.IsEnabled = AEnable;
            // The title reads "playback name / recording name", or just the playback name without
            // a recording endpoint. It is empty when controls are disabled or the product shows no
            // title.
            if (AEnable && ProductInfo.ShowMainWindowTitle())
            {
                lblMainTitle.Content = MalLgcyLib.GetEndpointName(CTAudLib.PlaybackEndpointID);
                if (CTAudLib.RecordingEndpointID != "")
                    lblMainTitle.Content += " / " + MalLgcyLib.GetEndpointName(CTAudLib.RecordingEndpointID);
            }
            else
                lblMainTitle.Content = "";
        }

        /// <summary>
        /// Show the master volume slider or not
        /// </summary>
        public void UpdateMasterVolumeControls(bool AEnable)
        {
            // bUpdateUI is raised while the slider takes Windows' values, so
            // sldrMasterVolume_ValueChanged does not write the same values back.
            bUpdateUI = true;
            if (AEnable) //update and show the volume
            {
                gridVolume.Visibility = Visibility.Visible;
                sldrMasterVolume.VolumeValue = CTAudLib.GetWindowsPlaybackVolume();
                sldrMasterVolume.IsMute = CTAudLib.GetWindowsPlaybackMute();                
            }
            else if (MeltazoUtil.IsInternalTest() == false) //hide the volume, except it is in internal test
                gridVolume.Visibility = Visibility.Collapsed;
            bUpdateUI = false;
        }
        #region Registry
        /// <summary>
        /// Reports run-at-startup only if the per-user opt-out is not "1" and the machine Run entry
        /// for App.AppID starts with this executable's file name and includes "/r". Example: "x.exe
        /// /r" with the current process x.exe gives true.
        /// </summary>
        private bool GetRunAtStartup()
        {
            bool bRunAtStartup = false;
            if (CheckDoNotRunAtStartupFromRegistry() != "1")
            {
                string runKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
                string sValue = Util.GetHKLMRegistryKey(runKey, App.AppID);
                if (sValue != null && sValue != "")
                {
                    string[] strArgsList = Util.ParseCmdlineStr(sValue);
                    if (strArgsList.Length > 0)
                    {
                        // Only file names are compared, without case, so the install folder does
                        // not matter.
                        string strCurExePath = Path.GetFileName(Environment.ProcessPath);

                        //check if it equals to app file name only
                        if (Path.GetFileName(strArgsList[0]).ToLower() == strCurExePath.ToLower())
                        {
                            foreach (string strArg in strArgsList)
                            {
                                if (strArg == "/r")
                                {
                                    bRunAtStartup = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return bRunAtStartup;
        }

        
        /// <summary>
        /// The per-user value wins when it is exactly "0" or "1". Any other value, including empty,
        /// falls back to the machine-wide value, which is returned as it is.
        /// </summary>
        public static string CheckDoNotRunAtStartupFromRegistry()
        {
            // Check LHKU
            string strDoNotRunAtStartup = MeltazoUtil.GetCurrentUserRegistryKey("", MainWindow.RegKeyDoNotRunAtStartup, "");

            if ((strDoNotRunAtStartup != "1") && (strDoNotRunAtStartup != "0"))
            {
                // Check LHLM
                strDoNotRunAtStartup = MeltazoUtil.GetHKLMAppRegistryKey(MainWindow.RegKeyDoNotRunAtStartup);
            }

            return strDoNotRunAtStartup;
        }

        /// <summary>
        /// Writes only the per-user opt-out, "0" to run and "1" not to. The machine Run entry is
        /// left alone, which is why miRunAtStartup_Click reads the state back.
        /// </summary>
        private void SetRunAtStartup(bool bEnable)
        {
            if (bEnable)
                MeltazoUtil.SetCurrentUserRegistryKey("", MainWindow.RegKeyDoNotRunAtStartup, "0");
            else
                MeltazoUtil.SetCurrentUserRegistryKey("", MainWindow.RegKeyDoNotRunAtStartup, "1");
        }

        #endregion
        #region Ini

        /// <summary>
        /// Get the customer setting for close behavior of x button
        /// </summary>
        /// <returns>-1: for never write the DoNotRunAtSystemTrayWhenClose value to IniFile else return the DoNotRunAtSystemTrayWhenClose value</returns>
        private int GetDoNotRunAtSystemTrayWhenCloseFromIni()
        {
            // Reads Settings/DoNotRunAtSystemTrayWhenClose from Meltazo.ini next to the
            // executable. It returns -1 for a missing file, an empty value or text that is not a
            // number.
            int nIniResult = -1;
            //check whether if the app is in the forbidden system tray list
            string strIniFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Meltazo.ini");
            if (File.Exists(strIniFile))
            {
                string strDefault = "";
                string DoNotRunAtSystemTrayWhenClose = Util.GetIniFileString(strIniFile, "Settings", "DoNotRunAtSystemTrayWhenClose", strDefault);
                if (DoNotRunAtSystemTrayWhenClose != "")
                {
                    try
                    {
                        return System.Convert.ToInt32(DoNotRunAtSystemTrayWhenClose);
                    }
                    catch (Exception)
                    {
                        return nIniResult;
                    }
                }
                else
                    return nIniResult;
            }
            else
                return nIniResult;
        }
        #endregion

        /// <summary>
        /// Handles the profile list change event
        /// </summary>
        private void OnMeltazoProfileStatusChanged(MeltazoAppSavedProfileStatusID AID)
        {
           
        }

        /// <summary>
        /// Handles the Meltazo profile status changed
        /// </summary>
        private void OnMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID AID)
        {
            // With a FW manager present, the FW status handler owns the label. This handler only
            // covers hybrid setups that have app profiles alone.
            if (AppSavedProfileMgr == null)
                return;
            if (FWSavedProfileMgr != null)
                return;//use OnMeltazoFWSavedProfileStatusChanged to update profile info on screen due to profile may defined in HardwareProfileList.xml

            switch (AID)
            {
                case MeltazoAppSavedProfileStatusID.ProfileChanged:
                case MeltazoAppSavedProfileStatusID.ProfileListChanged:
                   UpdateCurrentHybridProfileName();
                    break;
            }
        }

        /// <summary>
        /// Handles the Meltazo Hardware profile status changed
        /// </summary>
        private void OnMeltazoFWSavedProfileStatusChanged(object Sender, MeltazoFWSavedProfileStatusID AID, bool AUpdateProfileDetailNow)
        {
            // Both a change of profile info and a new selection rename the current hardware
            // profile.
            if (FWSavedProfileMgr == null)
                return;

            switch (AID)
            {
                //from MeltazoFWSavedProfile.UpdateCurrentFWSavedProfile
                case MeltazoFWSavedProfileStatusID.ProfileInfoChanged:
                case MeltazoFWSavedProfileStatusID.ProfileSelectedChanged:
                    UpdateCurrentHybridProfileName();
                    break;
            }
        }

        /// <summary>
        /// Handles the Meltazo Hardware profile status changed
        /// </summary>
        private void OnMeltazoHWProfileStatusChanged(object Sender, MeltazoFWSavedProfileStatusID AID, bool AUpdateProfileDetailNow)
        {
            // Both hardware managers have to exist; Window_Loaded creates them together.
            if ((SpkHWProfileMgr == null) || (MicHWProfileMgr == null))
                return;
            // The manager keeps the current profile name until it is reset, so a new selection
            // or profile info is named afresh.
            if ((AID == MeltazoFWSavedProfileStatusID.ProfileSelectedChanged) || (AID == MeltazoFWSavedProfileStatusID.ProfileInfoChanged))
                (Sender as MeltazoFWSavedProfile).ResetCurrentFWSavedProfileProfileName(false);
            // Generation 2 mirrors the name and avatar onto the main button of the sender's group.
            // A sender that is neither manager is ignored.
            if (ProductInfo.IsUIGeneration2())
            {
                CTProfileButton profileBtn;
                if (Sender == SpkHWProfileMgr)
                {
                    profileBtn = btnSpkSettings;
                }
                else if (Sender == MicHWProfileMgr)
                {
                    profileBtn = btnMicSettings;
                }
                else
                    return;
                
                switch (AID)
                {
                    case MeltazoFWSavedProfileStatusID.ProfileNameChanged:
                        profileBtn.ProfileSubTitle = (Sender as MeltazoFWSavedProfile).GetCurrentFWSavedProfileProfileName();
                        break;
                    case MeltazoFWSavedProfileStatusID.ProfileAvatarChanged:
                        profileBtn.ProfileAvatar = (Sender as MeltazoFWSavedProfile).CurrentFWSavedProfileAvatar;
                        break;
                    case MeltazoFWSavedProfileStatusID.ProfileSelectedChanged:
                        profileBtn.ProfileSubTitle = (Sender as MeltazoFWSavedProfile).GetCurrentFWSavedProfileProfileName();
                        profileBtn.ProfileAvatar = (Sender as MeltazoFWSavedProfile).CurrentFWSavedProfileAvatar;
                        break;
                }
            }
            else
            {
                // Other generations show the active mode label from the speaker manager, or from
                // the microphone manager on recording-centric products.
                if (ProductInfo.ShowActiveModeLabel())
                {
                    MeltazoFWSavedProfile MyHWProfileMgr = null;

                    if (ProductInfo.IsRecordingCentric())
                    {
                        if (Sender == MicHWProfileMgr)
                        {
                            MyHWProfileMgr = (Sender as MeltazoFWSavedProfile);
                        }
                    }
                    else
                    {
                        if (Sender == SpkHWProfileMgr)
                        {
                            MyHWProfileMgr = (Sender as MeltazoFWSavedProfile);
                        }
                    }

                    if (MyHWProfileMgr != null)
                    {
                        // Example: the profile "Game" gives the upper-cased title followed by "
                        // GAME". An empty name clears the label.
                        string profileName = MyHWProfileMgr.GetCurrentFWSavedProfileProfileName().ToUpper();

                        if (profileName != "")
                            lblActiveMode.Content = GetResourceString("resStrActiveModeTitle").ToUpper() + " " + profileName;
                        else
                            lblActiveMode.Content = "";
                    }
                }
            }

        }

        /// <summary>
        /// Forwards the pause flag to every profile manager that exists at the moment.
        /// </summary>
        public void OnTempPauseProfileUpdate(bool AEnable)
        {
            if (ProfileMgr != null)
                ProfileMgr.PauseUpdateForTHXSurround(AEnable);
            if (AppSavedProfileMgr != null)
                AppSavedProfileMgr.PauseUpdateForTHXSurround(AEnable);
            if (FWSavedProfileMgr != null)
                FWSavedProfileMgr.PauseUpdateForTHXSurround(AEnable);
        }

        /// <summary>
        /// Selecting the first item of the open group's list moves off the profile page through the
        /// list's selection handler.
        /// </summary>
        private void OnHWProfileEdit()
        {
            if (btnSpkSettings.CurrentSelected)
            {
                listboxSpkFeatures.SelectedIndex = 0;
            }
            else if (btnMicSettings.CurrentSelected)
            {
                listboxMicFeatures.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns to the profile page of the open group, with animation.
        /// </summary>
        private void OnHWProfileEditClose()
        {
            if (btnSpkSettings.SettingsSelected)
            {
                SelectMainButton(btnSpkSettings, false, true);
            }
            else if (btnMicSettings.SettingsSelected)
            {
                SelectMainButton(btnMicSettings, false, true);
            }
        }

        #region Event
        /// <summary>
        /// Handle title bar's mouse left button down event to enable dragging window
        /// </summary>
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // Begin dragging the window
            this.DragMove();
        }

        /// <summary>
        /// Handle the transition effects
        /// </summary>
        private void FrameContentRendered(object sender, EventArgs e)
        {
            // Runs when MainFrame renders content. If a transition is pending, the zoom-fade
            // storyboard starts and the flag is cleared, so later renders do not restart it.
            if (IsPageAnimating == true)
            {
                IsPageAnimating = false;
                //The first function is end, start the second part 
                Storyboard ZoomFadeStory = (Storyboard)this.Resources["ZoomFadeStoryboard"];
                ZoomFadeStory.Begin(this);
            }
        }

        /// <summary>
        /// Handle the completed animation to end current page fading out
        /// </summary>
        private void HideMainFrameStoryboard_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handle the completed animation to end current page fading out
        /// </summary>
        private void ZoomFadeStoryboard_Completed(object sender, EventArgs e)
        {
            // Navigation, disabled when the transition began, is enabled again when the second
            // storyboard ends.
            EnablePageNavigator(true);
        }

        /// <summary>
        /// Enable main window's controls to avoid user clicking
        /// </summary>
        private void EnablePageNavigator(bool AEnable)
        {
            // Locks or unlocks every control that can start a page change, so a click cannot start
            // a second transition while one is running.
            listboxFeatures.IsEnabled = AEnable;
            listboxSpkFeatures.IsEnabled = AEnable;
            listboxMicFeatures.IsEnabled = AEnable;
            listboxDeviceFeatures.IsEnabled = AEnable;
            EnableMainButtonFeatures(AEnable);
        }
        #endregion

        /// <summary>
        /// FindResource throws for a missing key, and a value that is not a string fails the cast;
        /// both give an empty string.
        /// </summary>
        public string GetResourceString(string ResName)
        {
            string Res = "";
            try
            {
                Res = (string)this.FindResource(ResName);
            }
            catch (Exception)
            {
            }
            return Res;
        }

        /// <summary>
        /// Brings the window back, for example from the tray. While a device prompt is open it only
        /// activates the window. Otherwise it reports a launch, runs a pending or first device init
        /// (or else asks for permission again), then shows the window.
        /// </summary>
        public void ShowApp()
        {
            if (bWaitingForUserResponse)
                this.Activate();
            else
            {
                try
                {
                   CTGA.SendApplicationLaunchEvent();
                }
                catch
                {
                }

                if (DelayDeviceInit || !HasInitialized)
                    TryInitializeDevice(true, true);
                else
                    UpdateDeviceControlPermissionState(true);
                // A resume or display change while hidden needs the hide, minimize, show and
                // restore sequence below; both flags are cleared so it runs once.
                if (PowerModeResumeWhenInSystray || DisplaySettingsHasChanged)
                {
                    PowerModeResumeWhenInSystray = false;
                    DisplaySettingsHasChanged = false;
                    //Note: When the power move is switched from low to high (this is very fast),
                    //           the MainWindow is not bring to the correct position on the screen. 
                    //Solution: 
                    //    1. Hide( sample use the show_in_taskbar for that)
                    //    2. Minimize
                    //    3. Show()
                    //    4. called window.Normal
                    //This is only for workaround.
                    Util.PrintDebug("Solution for PowerModeResumeWhenInSystray and DisplaySettingsHasChanged");
                    this.ShowInTaskbar = false;
                    this.WindowState = System.Windows.WindowState.Minimized;
                    this.Show();
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.ShowInTaskbar = true;
                    //MCI doesn't need to call ShowInTaskbar
                    this.Activate();
                }
                else
                {
                    // Normal path: show, restore if minimized, and bring the window to the front.
                    this.Show();
                    if(this.WindowState == System.Windows.WindowState.Minimized)
                       this.WindowState = System.Windows.WindowState.Normal;
                    this.Activate();
                }
            }
        }

#region Exit Event
        /// <summary>
        /// Setting CanCloseApp first makes Window_Closing let the close go through instead of
        /// hiding the window.
        /// </summary>
        public void AppExit()
        {
            CanCloseApp = true;
            this.Close();
        }
#endregion

       
        private void RefreshModeChange()
        {
            // The feature list and pages are rebuilt only when the context refresh succeeds.
            if (MeltazoCtrl.RefreshContext())
            {
                if (MeltazoFtList != null)
                    MeltazoFtList.RefreshList(System.Windows.Visibility.Visible);
                listboxFeatures.Items.Refresh();
                ResetMeltazoPages(true);
            }
        }

        /// <summary>
        /// Handle the feature requery, it will be fired after the device appears by You sense/Windows.  
        /// The display and context is not ready from driver at the first moment.  
        /// 1) Get a requery notification
        /// 2) Refresh the context to load the new feature table
        /// 3) Get the new feature table and update the list
        /// </summary>
        private void HandleFeatureRequery(string AEndpointID)
        {
            // Only the endpoint named in the event is refreshed: its context, permission and
            // hardware profiles, then the matching button, list and pages.
            if (ProductInfo.IsUIGeneration2())
            {
                if (MeltazoCtrl.GetCurrentPlaybackEndpointID() == AEndpointID)
                {
                    if (MeltazoSpkFtList != null)
                    {
                        MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                        MeltazoCtrl.SetDeviceControlPermissionState(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject(), true);
                        if (SpkHWProfileMgr != null)
                            SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                        // The button's visibility is worked out first, because the list's
                        // visibility argument below depends on it.
                        btnSpkSettings.Visibility = HasMainButtonFeaturesPage(btnSpkSettings.FeaturesID) ? Visibility.Visible : Visibility.Collapsed;
                        ResetMeltazoPages(MeltazoFeaturesID.HWSpkProfile);
                        MeltazoSpkFtList.RefreshList((btnSpkSettings.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible);
                        listboxSpkFeatures.Items.Refresh();
                        ResetMeltazoPages(MeltazoSpkFtList.FeaturesList);
                        if (MeltazoDeviceFtList != null)
                        {
                            MeltazoDeviceFtList.RefreshList(Visibility.Visible);
                            listboxDeviceFeatures.Items.Refresh();
                            ResetMeltazoPages(MeltazoFeaturesID.AdvanceFeatures);
                        }
                    }
                    InitializeBatteryStatus();
                }
                else if (MeltazoCtrl.GetCurrentRecordingEndpointID() == AEndpointID)
                {
                    if (MeltazoMicFtList != null)
                    {
                        MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                        MeltazoCtrl.SetDeviceControlPermissionState(MeltazoCtrl.GetCurrentRecordingSoundcoreObject(), true);
                        if (MicHWProfileMgr != null)
                            MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                        btnMicSettings.Visibility = HasMainButtonFeaturesPage(btnMicSettings.FeaturesID) ? Visibility.Visible : Visibility.Collapsed;
                        ResetMeltazoPages(MeltazoFeaturesID.HWMicProfile);
                        MeltazoMicFtList.RefreshList((btnMicSettings.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible);
                        listboxMicFeatures.Items.Refresh();
                        ResetMeltazoPages(MeltazoMicFtList.FeaturesList);
                    }
                }
            }
            else
            {
                // Single-list generations refresh the named endpoint, then rebuild the combined
                // list once if either direction matched.
                bool bUpdateList = false;
                if (MeltazoCtrl.GetCurrentPlaybackEndpointID() == AEndpointID)
                {
                    MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                    MeltazoCtrl.SetDeviceControlPermissionState(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject(), true);
                    if (SpkHWProfileMgr != null)
                        SpkHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentPlaybackSoundcoreObject());
                    bUpdateList = true;
                    InitializeBatteryStatus();
                }
                else if (MeltazoCtrl.GetCurrentRecordingEndpointID() == AEndpointID)
                {
                    MeltazoCtrl.RefreshContext(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                    MeltazoCtrl.SetDeviceControlPermissionState(MeltazoCtrl.GetCurrentRecordingSoundcoreObject(), true);
                    if (MicHWProfileMgr != null)
                        MicHWProfileMgr.InitializeProfileList(MeltazoCtrl.GetCurrentRecordingSoundcoreObject());
                    bUpdateList = true;
                }
                if (bUpdateList && (MeltazoFtList != null))
                {// Reset the feature control page
                    MeltazoFtList.RefreshList(System.Windows.Visibility.Visible);
                    listboxFeatures.Items.Refresh();
                    ResetMeltazoPages(MeltazoFtList.FeaturesList);
                    if (ProductInfo.SupportAppProfile())
                        ResetMeltazoPages(MeltazoFeaturesID.Profile);

                    // The forced reset picks the first feature, because the list has just changed.
                    ResetToFirstPage(true);
                }
            }
        }

        /// <summary>
        /// Stop the current page activities
        /// </summary>
        private void StopCurrentPageActivities()
        {
            // With ANullable true, a page that was never created has no work to stop.
            Page page = GetMeltazoPage(CurrentPageID, true);
            if (page != null)
                (page as MeltazoPage).StopActivities();
        }

        /// <summary>
        /// Unload all pages
        /// </summary>
        private void UnloadAllPages()
        {
            // Unloads every page created so far; empty slots are skipped.
            for (int i = 0; i < MeltazoPageList.Length; i++)
            {
                Page page = MeltazoPageList[i];
                if (page != null)
                    (page as MeltazoPage).UnloadPage();
            }
        }

        /// <summary>
        /// Reset the pages
        /// </summary>
        private void ResetMeltazoPages(bool AUpdateCurrentPageNow)
        {
            // Only the page whose index equals CurrentPageID updates at once, and only if
            // AUpdateCurrentPageNow is true; the others reset for their next showing.
            for (int i = 0; i < MeltazoPageList.Length; i++)
            {
                Page page = MeltazoPageList[i];
                if (page != null)
                    (page as MeltazoPage).ResetPage(AUpdateCurrentPageNow && (i == (int)CurrentPageID));
            }
        }

        /// <summary>
        /// Resets each page of the given feature IDs that already exists; the one matching
        /// CurrentPageID updates at once.
        /// </summary>
        private void ResetMeltazoPages(MeltazoFeaturesID[] FeaturesIDList)
        {
            for (int i = 0; i < FeaturesIDList.Length; i++)
            {
                Page page = GetMeltazoPage(FeaturesIDList[i], true);
                if (page != null)
                    (page as MeltazoPage).ResetPage(FeaturesIDList[i] == CurrentPageID);
            }
        }

        /// <summary>
        /// Single-ID form of the reset; a page that was never created is skipped.
        /// </summary>
        private void ResetMeltazoPages(MeltazoFeaturesID AFeatureID)
        {
            Page page = GetMeltazoPage(AFeatureID, true);
            if (page != null)
                (page as MeltazoPage).ResetPage(AFeatureID == CurrentPageID);
        }

        private void ResetMeltazoPagesDeviceInfo()
        {

        }

        /// <summary>
        /// The group is the control ID divided by 100 with integer division. Example: an ID of 1203
        /// gives group 12.
        /// </summary>
        private void UpdateMeltazoPageFeature(MeltazoControlID AID)
        {
            MeltazoGroupID GrpID = (MeltazoGroupID)((int)AID / 100);
            for (int i = 0; i < MeltazoPageList.Length; i++)
            {
                Page page = MeltazoPageList[i];
                if (page != null)
                    (page as MeltazoPage).UpdateFeature(GrpID, AID, i == (int)CurrentPageID);
            }

            // Every existing MB5 tab page updates with immediate true. The current one is
            // navigated to again so the frame shows it.
            for (int i = 0; i < MB5MenuPageList.Length; i++)
            {
                if (MB5MenuPageList[i] != null)
                {
                    // The slot is non-null here, so GetMB5MenuPage returns the cached page and
                    // creates nothing.
                    MeltazoPage MB5Page = (MeltazoPage)GetMB5MenuPage((MB5MenuTabIndex)i, false);                    

                    MB5Page.UpdateFeature(GrpID, AID, true);
                    if (CurrentPageIndex == (MB5MenuTabIndex)i)
                    {
                        MenuFrame.Navigate(MB5Page);
                    }
                }
            }

            // Output enumeration or selection changes also refresh the speaker/headphone toggle.
            if ((AID == MeltazoControlID.SpkEnumMultiplexOutputs) || (AID == MeltazoControlID.SpkMultiplexOutput))
            {
                UpdateSpkHpMultiplex(AID);
            }

            // Called with every ID; UpdateBatteryStatus acts only on the two battery IDs.
            UpdateBatteryStatus(AID);
            
        }
        #endregion
        #region Pages Control

        /// <summary>
        /// Get Meltazo Page
        /// </summary>
        private Page GetMeltazoPage(MeltazoFeaturesID AID, bool ANullable)
        {
            // Returns the cached page slot, which may be null. Callers null-check before casting
            // to MeltazoPage.
            if ((MeltazoPageList[(int)AID] != null) || ANullable)
                return MeltazoPageList[(int)AID];
            else
                return MeltazoPageList[(int)AID];
        }

        /// <summary>
        /// Select the Meltazo Page
        /// </summary>
        private void SelectMalcomPage(MeltazoFeaturesID AID)
        {
            // CurrentPageID is set before navigating, so later resets treat the new page as
            // current. A null slot leaves the frame empty.
            CurrentPageID = AID;
            MainFrame.Navigate(GetMeltazoPage(CurrentPageID, false));
        }

        /// <summary>
        /// Animate to the Meltazo Page
        /// </summary>
        private void AnimateToMalcomPage(MeltazoFeaturesID AID)
        {
            // The same ID gives no transition. Otherwise a snapshot of the old page is painted on
            // gridTransition and navigation is locked until ZoomFadeStoryboard_Completed.
            if (CurrentPageID == AID)
                return;
            int PrevPageID = (int)CurrentPageID;
            CurrentPageID = AID;

            if (IsPageAnimated)
            {
                IsPageAnimating = true;

                EnablePageNavigator(false);


                gridTransition.Background = new VisualBrush(MeltazoPageList[PrevPageID]);

                Storyboard sb = (Storyboard)this.Resources["HideMainFrameStoryboard"];
                sb.Begin(this);
            }
            else
                MainFrame.Navigate(GetMeltazoPage(CurrentPageID, false));
        }

        /// <summary>
        /// An empty hardware ID hides the product button. The V1 panel uses btnMode with the
        /// product logo; the V2 panel uses btnDeviceInfo, and btnResources follows its visibility.
        /// </summary>
        public void UpdateProductButton(string AHardwareID)
        {
            if (gridFeatureV1.Visibility == Visibility.Visible)
            {
                btnMode.Visibility = (AHardwareID == "") ? Visibility.Collapsed : Visibility.Visible;
                if (btnMode.Visibility == Visibility.Visible)
                {
                    btnMode.IsEnabled = false;
                    Style productButtonStyle = ProductInfo.GetProductModeButtonStyle();
                    if (productButtonStyle != null)
                    {
                        btnMode.Style = productButtonStyle;
                    }
                    if (ProductInfo.ShowActiveModeLabel())
                    {
                        lblActiveMode.Visibility = Visibility.Visible;
                        if (AHardwareID == "")
                            lblActiveMode.Content = "";
                    }
                    else
                        lblActiveMode.Visibility = Visibility.Collapsed;

                    imgModeProduct.Source = ProductInfo.GetProductLogo(AHardwareID);
                    // When there is no logo image, the text title is shown instead.
                    if (imgModeProduct.Source == null)
                        tblkModeMainTitle.Visibility = Visibility.Visible;
                    else
                        tblkModeMainTitle.Visibility = Visibility.Collapsed;
                }
            }
            else if (gridFeatureV2.Visibility == Visibility.Visible)
            {
                // btnResources is enabled only for a known hardware ID, which GetResourceURL
                // needs.
                btnDeviceInfo.Visibility = AHardwareID == "" ? Visibility.Collapsed : Visibility.Visible;
                btnResources.IsEnabled = (btnDeviceInfo.Visibility == Visibility.Visible);
                if (btnDeviceInfo.Visibility == Visibility.Collapsed)
                    return;
                btnDeviceInfo.DeviceLogo = ProductInfo.GetDeviceLogo(AHardwareID);
            }
        }
        #endregion
        #region Callback

        /// <summary>
        /// Handle the Callback from Meltazo Control
        /// </summary>
        private void OnMeltazoCallback(_etEventMask AEventMask, MeltazoControlID AID, uint AParam, string AEndpointID)
        {
            // May be called off the UI thread. BeginInvoke queues the handling on the dispatcher
            // and returns at once, so callbacks are handled in the order they arrive.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new MeltazoCallbackFunction(HandleMeltazoCallback), AEventMask, AID, AParam, AEndpointID);
        }

        /// <summary>
        /// Process Meltazo Callback message
        /// </summary>
        private void HandleMeltazoCallback(_etEventMask AEventMask, MeltazoControlID AID, uint AParam, string AEndpointID)
        {
            // A permission-state event revokes permission. A device reset event schedules a forced
            // rebind. All other events are handled while holding the named event.
            if (AID == MeltazoControlID.DeviceControlPermissionState)
            {
                UpdateDeviceControlPermissionState(false);
            }
            else 
            {
                // A profile event clears the FW manager's cached name, so the hardware profile
                // name is read fresh.
                if (AID == MeltazoControlID.ProfileInfo || AID == MeltazoControlID.ProfileActive)
                {
                    if (FWSavedProfileMgr != null)
                    {//need to reset the name due to show hardware profile name as a higher priority
                        FWSavedProfileMgr.ResetCurrentFWSavedProfileProfileName(false);
                    }
                }
               
                // Device reset: ForceInitDevice is consumed by TryInitializeDevice(true, true)
                // now, or later by OnWindowStateChanged or ShowApp when the window is minimized or
                // hidden.
                if (AEventMask == VellaZa._etEventMask.eEvent_DeviceReset)
                {
                    Util.PrintDebug("Start Handle Callback: Device Reset");
                    ForceInitDevice = true;
                    if ((WindowState == System.Windows.WindowState.Minimized) || !this.IsVisible)
                        DelayDeviceInit = true;
                    else
                        TryInitializeDevice(true, true);
                    Util.PrintDebug("Finish Handle Callback: Device Reset");
                }
                else
                {
                    // The wait and the SetEvent below frame the handling. The auto-reset event
                    // lets one handler through, and the signal at the end lets the next one in.
                    WaitForSingleObject(MalCallbackObjectHandle, INFINITE);
                    Util.PrintDebug("Start Handle Callback: " + AID.ToString() + " / " + AEventMask);
                    switch (AEventMask)
                    {
                        case _etEventMask.eEvent_FeatureRequery:
                            HandleFeatureRequery(AEndpointID);
                            break;
                        case _etEventMask.eEvent_ContextChange:
                            RefreshModeChange();
                            break;
                        case _etEventMask.eEvent_ParamChange:
                        case VellaZa._etEventMask.eEvent_ConfigChange:
                        case VellaZa._etEventMask.eEvent_External:
                            // Invalid IDs carry no parameter to update.
                            if (AID != MeltazoControlID.Invalid)
                            {
                                if (FWSavedProfileMgr != null)
                                {
                                    FWSavedProfileMgr.UpdateFWSavedProfile(AID, AParam, AEndpointID, !btnSpkSettings.CurrentSelected);
                                }
                                // Pages update before the profile managers check whether the
                                // current profile was modified.
                                UpdateMeltazoPageFeature(AID);
                                if (ProfileMgr != null)
                                    ProfileMgr.CheckModified(AID);
                                if (AppSavedProfileMgr != null)
                                    AppSavedProfileMgr.CheckModified(AID);
                                if (SpkHWProfileMgr != null)
                                    SpkHWProfileMgr.UpdateFWSavedProfile(AID, AParam, AEndpointID, !btnSpkSettings.CurrentSelected);
                                if (MicHWProfileMgr != null)
                                    MicHWProfileMgr.UpdateFWSavedProfile(AID, AParam, AEndpointID, !btnMicSettings.CurrentSelected);
                            }
                            break;
                        default:
                            break;
                    }

                    Util.PrintDebug("Finish Handle Callback: " + AID.ToString() + " / " + AEventMask);
                    SetEvent(MalCallbackObjectHandle);
                }
            }
        }
        #endregion
        #region Playback Volume Property

        /// <summary>
        /// The Playback Endpoint Volume interface.
        /// </summary>
        private delegate void AudioLibMasterVolumeCallbackFunction(Double AVolume, bool AMute);
        /// <summary>
        /// Volume changes go to whichever view shows a volume control for the product: the Profile
        /// tab for HunterAnalog and the Product tab for HunterUSB and BlasterX, each only while
        /// current; otherwise the main slider.
        /// </summary>
        private void OnAudLibMasterVolumeCallback(double AVolume, bool AMute)
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                if ((CurrentPageIndex == MB5MenuTabIndex.Profile) && (CurrentTabPage != null))
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, 
                        new AudioLibMasterVolumeCallbackFunction((CurrentTabPage as ProfileMenuPage).HandleAudLibVolumeCallback), AVolume, AMute);
                }
            }
            else if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) || (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                if ((CurrentPageIndex == MB5MenuTabIndex.Product) && (CurrentTabPage != null))
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        new AudioLibMasterVolumeCallbackFunction((CurrentTabPage as ProductMenuPage).HandleAudLibVolumeCallback), AVolume, AMute);
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new AudioLibMasterVolumeCallbackFunction(HandleAudLibMasterVolumeCallback), AVolume, AMute);
            }
        }

        /// <summary>
        /// Handle Audio Library device changed Callback
        /// </summary>
        private void OnAudLibDeviceNotifyCallback(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG ADeviceNotify, MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA AData)
        {
            // The notification is posted to the UI thread, where HandleAudLibDeviceNotifyCallback
            // handles it.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new AudioLibDeviceNotifyCallbackHandle(HandleAudLibDeviceNotifyCallback), ADeviceNotify, AData);
        }

        // The Playback Endpoint Volume interface
        /// <summary>
        /// Handle Audio Library master Volume Callback
        /// </summary>
        private void HandleAudLibMasterVolumeCallback(Double AVolume, bool AMute)
        {
            //only update the UI but not trigger the value changed event by set bUpdateUI to true
            bUpdateUI = true;
            // Slider updates here only change the display, because bUpdateUI blocks the write-back
            // to Windows.
            sldrMasterVolume.VolumeValue = AVolume;
            sldrMasterVolume.IsMute = AMute;

            Util.PrintDebug("Playback Master Volume Changed: " + AVolume.ToString() + "Is Muted: " + AMute.ToString());

            bUpdateUI = false;
        }

        /// <summary>
        /// Handle Audio Library device Notify Callback
        /// </summary>
        private void HandleAudLibDeviceNotifyCallback(MeltazoLegacy.CTREGISTERNOTIFYPROCMSG ADeviceNotify, MeltazoLegacy.CTREGISTERNOTIFYPROC_DATA AData)
        {
            // Turns one audio device notification into flags and then acts on them: device init
            // (now, after the timer, or postponed), dual-endpoint tracking, volume and recording
            // updates, and a product page refresh. Property-value and unknown notifications are
            // ignored, as are those without an endpoint ID.
            if (ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_PropertyValueChanged ||
                ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_Unknown)
                return;
            if (AData.lpcwszAudEndpointID == null)
            {
                Util.PrintDebug("HandleAudLibDeviceNotifyCallback: Endpoint ID is null"); 
                return;
            }
               
            string AudEndpointID = AData.lpcwszAudEndpointID;
            bool bDoDeviceInit = false;
            bool bUpdateMasterVolSlider = false;
            bool bUpdateRecordingSlider = false;
            bool bUpdateProduct = false;
            bool bUpdateCurrentTabPageIfNeed = false;
            bool bUpdateDeviceSelection = false;
            bool bSkipSetDefault = false;
            string deviceHardwareID;
            switch (ADeviceNotify)
            {
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DefaultDeviceChanged:
                    if (AData.dataflowAudEndpoint == MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render)
                    {
                        // A default render change rebinds only if the product follows the Windows
                        // default and the new default differs from the bound endpoint. The master
                        // slider follows changes of the console role only, and never on BlasterX.
                        bDoDeviceInit = (CTAudLib.PlaybackEndpointID != AudEndpointID) && (ProductInfo.AllowEndpointFollowWindowsDefault() == true);
                        if (ProductInfo.GetMeltazoProductID() != MeltazoProductID.BlasterX)
                        {
                            bUpdateMasterVolSlider = ((AData.roleAudEndpoint == MeltazoLegacy.CTAUDENDPOINTROLE.CTAUDENDPOINTROLE_Console) && (ProductInfo.SupportWindowsMasterVolumeControl()));
                        }
                    }
                    else
                    {
                        bUpdateRecordingSlider = true;
                    }
                    bUpdateCurrentTabPageIfNeed = true;
                    Util.PrintDebug("Default Device Changed:" + AudEndpointID);
                    break;
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceAdded:                    
                    // An added device binds when nothing is bound. Products that are not cards
                    // also bind when no recording endpoint is bound.
                    if (CTAudLib.PlaybackEndpointID == "") //No endpoint selected;
                    {
                        bDoDeviceInit = true;
                    }
                    else if (!ProductInfo.IsMeltazoCardProduct())
                    {
                        bDoDeviceInit = (CTAudLib.RecordingEndpointID == "");
                    }
                    Util.PrintDebug("Device Added:" + AudEndpointID);
                    break;
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceRemoved:
                    // A removal rebinds only if the removed endpoint was the bound playback or
                    // recording one.
                    bDoDeviceInit = ((CTAudLib.PlaybackEndpointID == AudEndpointID) || (CTAudLib.RecordingEndpointID == AudEndpointID));
                    Util.PrintDebug("Device Removed:" + AudEndpointID);
                    break;
                case MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceStateChanged:
                    if (ProductInfo.IsMeltazoCardProduct())
                    {
                        // Card products rebind when nothing is bound or when the bound endpoint
                        // (with dual endpoints, also the active one) changed state. That endpoint
                        // going not-present sets bSkipSetDefault, which stretches the timer to 10
                        // seconds.
                        bDoDeviceInit = ((CTAudLib.PlaybackEndpointID == "") || (CTAudLib.PlaybackEndpointID == AudEndpointID));
                        if (ProductInfo.SupportDualEndpoint())
                            bDoDeviceInit = bDoDeviceInit || (CTAudLib.ActivePlaybackEndpointID == AudEndpointID);
                        if ((CTAudLib.PlaybackEndpointID == AudEndpointID) || (CTAudLib.ActivePlaybackEndpointID == AudEndpointID))
                        {
                            //filter out the changed notification during initializing
                            bSkipSetDefault = (AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_NotPresent);
                            Util.PrintDebug("Current Playback Endpoint State: " + AData.stateAudEndpoint.ToString());
                        }
                    }
                    else
                    {

                        // Recording-only hardware counts a newly active endpoint only when no
                        // recording endpoint is bound. Other hardware counts it when either side
                        // is unbound.
                        if (ProductInfo.IsRecordingOnly(CTAudLib.HardwareID)) //these device may not have playback endpoint, one device (SB X-fi Titanium Full) has two recording endpoints.
                            bDoDeviceInit = ((CTAudLib.PlaybackEndpointID == AudEndpointID) || (CTAudLib.RecordingEndpointID == AudEndpointID) || ((CTAudLib.RecordingEndpointID == "") && (AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active)));
                        else
                            bDoDeviceInit = ((CTAudLib.PlaybackEndpointID == AudEndpointID) || (CTAudLib.RecordingEndpointID == AudEndpointID) ||
                               (((CTAudLib.PlaybackEndpointID == "") || (CTAudLib.RecordingEndpointID == "")) && (AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active)));

                        // For U3B20 devices within 30 seconds of a resume, a not-present state or
                        // a half-bound device lengthens the timer. Example: resume at t and an
                        // event at t+12 s with state not-present give a 10-second wait.
                        if (ProductInfo.IsU3B20Device(CTAudLib.HardwareID))
                        {
                            if (bDoDeviceInit)
                            {
                                //rough disable device init in popping menu by sec device, however, it still cannot pass notification during init
                                if((DateTime.Now - PowerModeResumeTime).TotalSeconds < 30)
                                {
                                    bSkipSetDefault = (AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_NotPresent) ||
                                                ((CTAudLib.PlaybackEndpointID == "") || (CTAudLib.RecordingEndpointID == "")); //make it always returns for disconnect/reconnect
                                }
                                Util.PrintDebug("Current Endpoint State: " + AData.stateAudEndpoint.ToString());
                            }
                        }

                    }
                    bUpdateDeviceSelection = true;
                    Util.PrintDebug("Device State Changed:" + AudEndpointID);
                    // Render endpoints, and capture endpoints on recording-only hardware, mark the
                    // product page for a refresh.
                    if (MalLgcyLib.GetEndpointDataflow(AudEndpointID) == MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Render)
                    {
                        Util.PrintDebug("CTAUDENDPOINTDATAFLOW_Render, bUpdateDeviceSelection is true");
                        bUpdateProduct = true;
                    }
                    else
                    {
                        deviceHardwareID = MalLgcyLib.GetHardwareID(AudEndpointID);
                        if (ProductInfo.IsRecordingOnly(deviceHardwareID))
                        {
                            Util.PrintDebug("The changing device is Recording Only, bUpdateDeviceSelection is true");
                            bUpdateProduct = true;
                        }
                    }                      
                    break;
            }
            if (bDoDeviceInit == true)
            {
                // If the window is minimized currently, it will try to init the device after window state is changed to normal
                if ((WindowState == System.Windows.WindowState.Minimized) || !this.IsVisible)
                {
                    // The init is postponed until the window is shown. For USB products, a removal
                    // or state change of the bound speaker endpoint also forces that later rebind,
                    // so a reconnect under the same ID still rebinds.
                    DelayDeviceInit = true;
                    if ((CTAudLib.PlaybackEndpointID == AudEndpointID) && ProductInfo.IsUSBProduct())
                    {
                        //When device is removed or state changed to disable, force to init device when
                        //the window state shows as normal (not minimized) after device connection change back
                        //and  if the endpoint is selected, and It's the speaker endpoint
                        if ((ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceRemoved) ||
                             (ADeviceNotify == MeltazoLegacy.CTREGISTERNOTIFYPROCMSG.CTREGISTERNOTIFYPROCMSG_DeviceStateChanged))
                        {
                            ForceInitDevice = true;
                        }
                    }
                    
                }
                else
                {
                    // Card products and U3B20 devices restart the timer on every qualifying event,
                    // so a burst ends in one init.
                    if (ProductInfo.IsMeltazoCardProduct() || ((CTAudLib.HardwareID != "") && ProductInfo.IsU3B20Device(CTAudLib.HardwareID)))
                    {
                        Util.PrintDebug("Device Timer Start:" + DateTime.Now);
                        DeviceTimer.Stop();
                        if (bSkipSetDefault)
                            DeviceTimer.Interval = new TimeSpan(0, 0, 10);
                        else
                            DeviceTimer.Interval = new TimeSpan(0, 0, 2);
                        DeviceTimer.Start();                        
                    }
                    else
                    {
                        // Other devices init at once, after a one-second pause on the UI thread.
                        Thread.Sleep(1000); // Waiting for COM service
                        TryInitializeDevice(false, false);
                    }
                }
            }
            // With dual endpoints, an endpoint that becomes active or disappears may move the
            // active playback endpoint.
            if (ProductInfo.SupportDualEndpoint())
            {
                if ((AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_NotPresent) ||
                    (AData.stateAudEndpoint == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active))
                {
                    CheckActivePlaybackEndpoint(AudEndpointID, AData.stateAudEndpoint);
                }
            }

            // Update master volume
            if (bUpdateMasterVolSlider == true)
            {
                // The volume controls refresh only when CTAudLib accepts the new Windows playback
                // endpoint; the returned bSkipChangeDefault is passed on to them.
                bool bSkipChangeDefault = false;
                if (CTAudLib.UpdateWindowsPlaybackEndptID(AudEndpointID, ref bSkipChangeDefault))
                {
                    if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
                    {
                        if ((CurrentPageIndex == MB5MenuTabIndex.Profile) && (CurrentTabPage != null))
                        {
                            (CurrentTabPage as ProfileMenuPage).UpdateBXMasterVolumeControls(bSkipChangeDefault);
                        }
                    }
                    else
                        UpdateMasterVolumeControls(bSkipChangeDefault);
                }
            }

            // Update input endpoint
           if (bUpdateRecordingSlider == true)
                if (CTAudLib.UpdateWindowsRecordingEndptID(AudEndpointID, AData.roleAudEndpoint))
                {
                    UpdateMeltazoPageFeature(MeltazoControlID.MicWindowsDefault);
                }

           // For products that pass ProductInfo.IsCreativeProduct(), capture state changes on the
           // bound adapter refresh the VIP source, and render changes refresh the product page.
           if (ProductInfo.IsCreativeProduct())
           {
               if (bUpdateDeviceSelection == true)
               {
                   if (MalLgcyLib.IsEndpointInfo(AudEndpointID, CTAudLib.AdapterName, MeltazoLegacy.CTAUDENDPOINTDATAFLOW.CTAUDENDPOINTDATAFLOW_Capture))
                   {//Update the VIP Source
                       UpdateMeltazoPageFeature(MeltazoControlID.MicVIPSourceSelect);
                   }
               }

               if (bUpdateProduct == true)
               {
                   if (bDoDeviceInit == false)
                   {
                       // Without a rebind, the product page reads device info again after a
                       // half-second pause on the UI thread.
                       Thread.Sleep(500); //wait system has updated the new playback endpoint
                       Page product_page = GetMB5MenuPage(MB5MenuTabIndex.Product, false);
                       if (product_page != null)
                       {
                           (product_page as ProductMenuPage).ResetDeviceInfo();
                       }
                   }
               }
           }
           else
           {
               // For other products, events that are not default changes on the bound adapter
               // refresh the VIP source selector.
               if (bUpdateCurrentTabPageIfNeed == false)
               {//Update and check the device for virtual card
                   if (CheckIfSameAdapterName(AudEndpointID))
                       UpdateMeltazoPageFeature(MeltazoControlID.MicVIPSourceSelect);
               }
           }
        }

        /// <summary>
        /// Handle device timer event
        /// </summary>
        private void DeviceTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the tick runs once per start, however many notifications came
            // before it.
            DeviceTimer.Stop();
            Util.PrintDebug("Device Timer Execute:" + DateTime.Now);
            TryInitializeDevice(false, false);
        }

        /// <summary>
        /// Handle X+ notification timer event
        /// </summary>
        private void XPlusTooltipIconTimer_Tick(object sender, EventArgs e)
        {
            // Stops itself and removes the balloon icon created by CreateXPlusNotifyIcon.
            XPlusTooltipIconTimer.Stop();
            Util.PrintDebug("XPlusTooltipIconTimer End");
            if (XPlusNotifyIcon != null)
            {
                XPlusNotifyIcon.Visible = false;
                XPlusNotifyIcon.Dispose();
                XPlusNotifyIcon = null;
            }
        }

        private bool CheckIfSameAdapterName(string AEndpointID)
        {
            // True when the endpoint belongs to the bound adapter; exact string comparison.
            return (CTAudLib.AdapterName == MalLgcyLib.GetEndpointAdapterName(AEndpointID));
        }

        /// <summary>
        /// Note:this function only working when the par repormat was called in mcaudrv
        /// </summary>
        /// <param name="AEndpointID"></param>
        /// <param name="AEndpointState"></param>
        private void CheckActivePlaybackEndpoint(string AEndpointID, MeltazoLegacy.CTAUDENDPOINTSTATE AEndpointState)
        {
            // Keeps CTAudLib.ActivePlaybackEndpointID on an active endpoint of the bound adapter,
            // and broadcasts when it changes.
            string LastActivePlaybackEndpointID = CTAudLib.ActivePlaybackEndpointID;
            if (AEndpointID == CTAudLib.PlaybackEndpointID)
            {
                // If the bound endpoint is active, it becomes the active one. If it is gone,
                // another active speaker endpoint on the adapter is looked up instead.
                if (AEndpointState == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active) //Add the endpoint
                    CTAudLib.ActivePlaybackEndpointID = AEndpointID;
                else
                {
                    //Find the other available active endpoint in the adapter
                    MeltazoLegacy.CTAUDADAPTER Adapter = new MeltazoLegacy.CTAUDADAPTER();
                    // dwSize must hold the structure size before the native call, and the adapter
                    // structure is released right after the lookup.
                    Adapter.dwSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(Adapter);
                    Adapter.lpwszFriendlyName = CTAudLib.AdapterName;
                    CTAudLib.ActivePlaybackEndpointID = MalLgcyLib.GetActiveSpeakerEndpointID(Adapter);
                    MeltazoLegacy.CSCTReleaseAudioAdapter(ref Adapter);                  
                }
            }
            else if (AEndpointID == CTAudLib.ActivePlaybackEndpointID)
            {//Remove the endpoint 
                // If the active endpoint goes away, activity falls back to the bound endpoint when
                // that one is active, or to none.
                if (!(AEndpointState == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active))
                {
                    if (MalLgcyLib.IsEndpointActive(CTAudLib.PlaybackEndpointID))
                        CTAudLib.ActivePlaybackEndpointID = CTAudLib.PlaybackEndpointID;
                    else
                        CTAudLib.ActivePlaybackEndpointID = "";
                }
            }
            else if ((AEndpointState == MeltazoLegacy.CTAUDENDPOINTSTATE.CTAUDENDPOINTSTATE_Active)
                && MalLgcyLib.IsEndpointInfo(AEndpointID, CTAudLib.AdapterName, MeltazoLegacy.CTAUDENDPOINTTYPE.CTAUDENDPOINTTYPE_Speaker))
            {
                //If the adapter state changed from disable to active on driver, we have to select it again to enable the adapter.
                //At this moment, the endpoint may set as non-active, use USB_VID_041E_PID_4098 for test
                if (MalLgcyLib.IsEndpointActive(CTAudLib.PlaybackEndpointID)) //Restore the current endpoint if it is back
                    CTAudLib.ActivePlaybackEndpointID = CTAudLib.PlaybackEndpointID;
                else
                    CTAudLib.ActivePlaybackEndpointID = AEndpointID;
            }
           
            // Broadcasts only on an actual change, e.g. from empty to an endpoint when an adapter
            // comes back.
            if(CTAudLib.ActivePlaybackEndpointID != LastActivePlaybackEndpointID)
            {
                BroadcastActivePlaybackEndpointChanged();
            }
        }

        /// <summary>
        /// Update to app instances
        /// </summary>
        private void BroadcastActivePlaybackEndpointChanged()
        {
            // The in-app player and the speaker test follow the new endpoint before any subscriber
            // is told.
            Util.PrintDebug("Active playback endpoint changed to " + CTAudLib.ActivePlaybackEndpointID);
            UpdateCTMediaPlayerEndpoint(); 
            if (ActivePlaybackEndpointChanged != null)
                ActivePlaybackEndpointChanged();
        }

        /// <summary>
        /// Handle window location changed event
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // A visible in-app player follows the window as it moves.
            CTMediaPlayerWindow ctPlayer = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
            if ((ctPlayer != null) && (ctPlayer.Visibility == Visibility.Visible))
                ctPlayer.UpdatePosition();
            //window is being moved from one monitor to another
            if (this.ScreenCount > 1)
            {
                // With several monitors, moving onto another monitor records its name for
                // SystemEvents_DisplaySettingsChanged; staying on the same monitor clears the
                // flag.
                IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromHandle(handle);
                string name = s.DeviceName;
                if (name != ScreenDeviceName)
                {
                    ScreenDeviceChanged = true;
                    ScreenDeviceName = name;
                }
                else
                {
                    ScreenDeviceChanged = false;
                }
            }
        }

        /// <summary>
        /// Update Endpoint Id to In-App player.
        /// </summary>
        private void UpdateCTMediaPlayerEndpoint()
        {
            // Dual-endpoint products play through the active endpoint, others through the bound
            // one.
            string PlaybackEndpointId = ProductInfo.SupportDualEndpoint() ? CTAudLib.ActivePlaybackEndpointID : CTAudLib.PlaybackEndpointID;
            CTMediaPlayerWindow ctPlayer = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
            if (ctPlayer != null)
            {
                ctPlayer.SetEndpointID(PlaybackEndpointId);
            }
            // update speaker and headphone endpoint id
            if (ctSpeakers == null)
            {
                // Recreated here after ResetDeviceInfo dropped it, so the speaker test always has
                // an instance after a bind.
                ctSpeakers = new CTSpeakers();
            }
            if (ctSpeakers != null)
            {
                if (ctSpeakers.SpeakerEndpointID != PlaybackEndpointId)
                {
                    ctSpeakers.SpeakerEndpointID = PlaybackEndpointId;
                }
            }
        }
        #endregion       
        #region Mallcolm v1.1 Event

        /// <summary>
        /// For dragging the window
        /// </summary>
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only single clicks start a drag; double clicks are ignored.
            if (e.ClickCount <= 1)
                DragWindow(sender, e);
        }

       
        #region Mode Select

        private void btnMode_Click(object sender, RoutedEventArgs e)
        {
            // Opens the mode popup; clicks while it is open do nothing.
            if (!popupModes.IsOpen)
            {
                popupModes.IsOpen = true;
            }
        }

        /// <summary>
        /// Sends the state of each playback effect that MeltazoControl.TrackFinalEvents reports on
        /// closing.
        /// </summary>
        private void OnMeltazoFinalEventTracked(MeltazoControlID AID, bool AEnabled)
        {
            // Maps four effect IDs to analytics actions; any other ID sends nothing.
            string strAction;
            switch (AID)
            {
                case MeltazoControlID.THXSurroundEnable:
                    strAction = CTGA.strGAActSurround;
                    break;
                case MeltazoControlID.THXDlgPlusEnable:
                    strAction = CTGA.strGAActDialogPlus;
                    break;
                case MeltazoControlID.THXSmrtVolEnable:
                    strAction = CTGA.strGAActSmartVolume;
                    break;
                case MeltazoControlID.EqualizerEnable:
                    strAction = CTGA.strGAActEqualizer;
                    break;
                default:
                    return;
            }
            try
            {
                CTGA.SendEvent(CTGA.strGACatStateSelection, strAction, AEnabled ? CTGA.strGALbEnabled : CTGA.strGALbDisabled, 0L);
            }
            catch
            {
            }
        }

        private void btnSelectMode_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the context to switch to. A bad Tag fails the cast and is
            // ignored, and the popup closes either way.
            if (sender is Button)
            {
                try
                {
                    _etContext ContextTemp = (_etContext)(sender as Button).Tag;
                    MeltazoCtrl.ChangeContext(ContextTemp, false);
                }
                catch
                { }
            }
            popupModes.IsOpen = false;
        }
        #endregion

        #region Features Button

        private void listboxFeatures_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox)
            {
                ListBox listbox = (sender as ListBox);
                //note: When the profile changed, this event can be triggered with Data and SelectedIndex -1
                //           So this always return if this the one of these situations. 
                if (listbox.SelectedIndex == -1)
                {
                    return;
                }
                // Only one list box keeps a selection: the previous box's index is set to -1, and
                // any selection event with index -1 returns early above.
                if (CurrentSelectedListBox != listbox)
                {
                    if (CurrentSelectedListBox != null)
                        CurrentSelectedListBox.SelectedIndex = -1;
                    CurrentSelectedListBox = listbox;
                }
                // Choosing the page already shown does nothing.
                if(CurrentPageID == ((MeltazoFeaturesObject)listbox.SelectedItem).ID) //Do nothing if the index is same
                    return;

                // Leaving the profile button and the main buttons. The group flags record whether
                // this list is the speaker or the microphone settings list.
                btnProfile.IsChecked = false;                
                UnselectPageGroup(true, false, true);
                btnSpkSettings.SettingsSelected = sender == listboxSpkFeatures;
                btnMicSettings.SettingsSelected = sender == listboxMicFeatures;
                AnimateToMalcomPage(((MeltazoFeaturesObject)listbox.SelectedItem).ID);
            }
        }
        #endregion
        #region Buttons

        /// <summary>
        /// The same button reloads its page only when forced. A new button clears the previous one,
        /// becomes current and settings-selected, closes the old group's list and shows its page.
        /// </summary>
        private void SelectMainButton(CTProfileButton AMainButton, bool AForceLoadPage, bool AAnimatePage)
        {
            if (CurrentMainButton == AMainButton)
            {
                if (AForceLoadPage)
                    SelectMalcomPage(AMainButton.FeaturesID);
            }
            else
            {
                // Read before the flags are cleared, so HideFeaturesListBox knows which group was
                // open.
                CTProfileButton LastSettingsSelectedMainButton = GetSettingsSelectedMainButton();
                if (CurrentMainButton != null)
                {
                    CurrentMainButton.SettingsSelected = false;
                    CurrentMainButton.CurrentSelected = false;
                }
                CurrentMainButton = AMainButton;
                if (AMainButton != null)
                {
                    UnselectPageGroup(false, true, true);
                    AMainButton.CurrentSelected = true;
                    AMainButton.SettingsSelected = true;
                    HideFeaturesListBox(LastSettingsSelectedMainButton);
                    if (AAnimatePage)
                        AnimateToMalcomPage(AMainButton.FeaturesID);
                    else
                        SelectMalcomPage(AMainButton.FeaturesID);
                }
            }
        }

        private void SelectProductPage(bool AForceLoadPage, bool AAnimatePage)
        {
            // Already selected: reload only when forced. Otherwise the other groups are cleared
            // and the product page is shown, animated or at once.
            if (btnDeviceInfo.CurrentSelected)
            {
                if (AForceLoadPage)
                    SelectMalcomPage(MeltazoFeaturesID.ProductPage);
            }
            else
            {
                UnselectPageGroup(true, true, false);
                btnDeviceInfo.CurrentSelected = true;
                if (AAnimatePage)
                    AnimateToMalcomPage(MeltazoFeaturesID.ProductPage);
                else
                    SelectMalcomPage(MeltazoFeaturesID.ProductPage);
            }
        }

        /// <summary>
        /// UnSelect the combination of page
        /// </summary>
        private void UnselectPageGroup(bool AMainButton, bool AFeatureListBox, bool ADeviceButton)
        {
            // Each flag clears one selection group: the main buttons, the feature list boxes, or
            // the device info button.
            if (AMainButton)
            {//Spkssettings and Mic settings two buttons forms a group and can be selected or unselected together
                if (btnSpkSettings.SettingsSelected)
                {
                    btnSpkSettings.SettingsSelected = false;
                    btnSpkSettings.CurrentSelected = false;
                }
                else if (btnMicSettings.SettingsSelected)
                {
                    btnMicSettings.SettingsSelected = false;
                    btnMicSettings.CurrentSelected = false;
                }
                CurrentMainButton = null;
            }
            if (AFeatureListBox)
            {//Features list box is a special groud and can be added more
                if (CurrentSelectedListBox != null)
                {
                    CurrentSelectedListBox.SelectedIndex = -1;
                    CurrentSelectedListBox = null;
                }
            }
            if (ADeviceButton)
                btnDeviceInfo.CurrentSelected = false;
        }

        /// <summary>
        /// First button with SettingsSelected, in list order, or null if there is none.
        /// </summary>
        private CTProfileButton GetSettingsSelectedMainButton()
        {
            for(int i=0; i<MeltazoMainButtonList.Count; i++)
            {
                if (MeltazoMainButtonList[i].SettingsSelected)
                    return MeltazoMainButtonList[i];
            }
            return null;
        }
        #endregion
        #region Option

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            //If we don't do this, the player will return back after window minimzed
            CTMediaPlayerWindow window = CTSingleMediaPlayerMgr.GetCTMediaPlayerWindow();
            if ((window != null) && window.IsPlayerActive)
            {
                window.SetWindowSizeToZero(false);
            }
            // OnWindowStateChanged gives the player its size back when the window returns to
            // Normal.
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void cmboxOptions_KeyDown(object sender, KeyEventArgs e)
        {
            // Return opens the options drop-down.
            if (e.Key == Key.Return)
                cmboxOptions.IsDropDownOpen = true;
        }

        private void cmboxOptions_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the drop-down is closed, arrow keys are swallowed so they cannot change the
            // selection.
            if (cmboxOptions.IsDropDownOpen)
            { //do nothing
            }
            else if ((e.Key == Key.Down) || (e.Key == Key.Up))
            {//disable the combox box while it's not dropped down for the bug --> unselect/select by mouse wheel
                e.Handled = true;
            }
        }

        private void ShowPlaybackDeviceSelection()
        {
            int nResult;
            if (ProductInfo.IsAdapterCentric())
            {
                nResult = MalLgcyLib.ShowAdapterSelection(App.AppID, App.AppTitle, GetResourceString("resStrAdapterSelectionMsg"));
            }
            else 
                nResult = MalLgcyLib.ShowEndpointSelection(App.AppID, App.AppTitle, GetResourceString("resStrDeviceSelectionMsg"));

            // 1 means a device was chosen, so init runs, forcing a prompt only on dual-endpoint
            // products. 0 means no device is available. Any other value is a cancel or an error
            // and is ignored.
            switch (nResult)
            { 
                case 1: //selection successed
                    TryInitializeDevice(ProductInfo.SupportDualEndpoint(), false);
                    break;
                case 0://No endpoint
                    MessageBox.Show(GetResourceString("resStrErrNoAudioDevice"), App.AppTitle);
                    break;
                default: //cancel or other errors
                    break;
            }
        }

        private void ShowRecordingDeviceSelection()
        {
            int nResult;
            if (ProductInfo.IsAdapterCentric())
            {
                nResult = MalLgcyLib.ShowAdapterSelection(App.AppID, App.AppTitle, GetResourceString("resStrAdapterSelectionMsg"));
            }
            else
                nResult = MalLgcyLib.ShowRecordingEndpointSelection(App.AppID, App.AppTitle, GetResourceString("resStrRecordingDeviceSelectionMsg"));
            // Same result handling as the playback selection.
            switch (nResult)
            {
                case 1: //selection successed
                    TryInitializeDevice(ProductInfo.SupportDualEndpoint(), false);
                    break;
                case 0://No endpoint
                    MessageBox.Show(GetResourceString("resStrErrNoAudioDevice"), App.AppTitle);
                    break;
                default: //cancel or other errors
                    break;
            }
        }

        private void ShowLanguageSelection()
        {
            int nLanguage = 0;
            int nRes;
            // A missing selector DLL is logged and ignored. Only a non-negative result with
            // nLanguage 1 means the language changed and asks for a restart.
            try
            {
                nRes = CTLoadRsLibrary.CTLaunchResourceLanguageSelector(mainWindowSrc.Handle, null, App.AppTitle, null,
                    MeltazoUtil.GetResourceString("resStrSelectLanguage"), ref nLanguage);
            }
            catch (DllNotFoundException)
            {
                Util.PrintDebug("CTLoadRs.dll is not installed");
                return;
            }
            if (nRes >= 0)
            {               
                if( nLanguage == 1) //language is changed
                    MessageBox.Show(GetResourceString("resStrResetAppLangByRestart"),App.AppTitle);
            }
        }

        /// <summary>
        /// True when either hardware profile page exists; it chooses the restore wording that names
        /// the adapter.
        /// </summary>
        private bool HasHardwareProfile()
        {         
            return MeltazoUtil.HasFeaturesPage(MeltazoFeaturesID.HWSpkProfile) || MeltazoUtil.HasFeaturesPage(MeltazoFeaturesID.HWMicProfile);
        }

        private void ShowRestoreDefault()
        {
            // Asks for confirmation once. Profiles are reset, the encoder, monitors and hot keys
            // are stopped before the device defaults are restored, and the per-user speaker
            // distances and headphone settings are then reset.
            string strMessage = HasHardwareProfile() ? 
                string.Format(GetResourceString("resStrConfirmToRestoreWithProfile"), CTAudLib.AdapterName): //Restore to the facroty default for {0}?
                GetResourceString("resStrConfirmToRestore"); //Restore to the facroty default?

            //confirm once before restoring defaults
            if (MeltazoUtil.ShowMessageBox(strMessage, App.AppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                if (ProfileMgr != null)
                    ProfileMgr.RestoreDefault();
                // The app manager restores only when no FW manager is present.
                if ((FWSavedProfileMgr == null) && (AppSavedProfileMgr != null))
                    AppSavedProfileMgr.RestoreDefault();
                EncoderMgr.StopEncoder(MeltazoCtrl);
                XAudioMonitorAOEMgr.StopGlobalMonitorAudioOutputEndpoint(MeltazoCtrl);
                HotKeyMgr.UnbindAllHotKey(CTAudLib.PlaybackEndpointID);
                HotKeyMgr.UnbindAllHotKey(CTAudLib.RecordingEndpointID);
                MalLgcyLib.StopAllOutputEndpointGlobalMonitorAudioInputEndpoint(CTAudLib.PlaybackEndpointID, CTAudLib.AdapterName);

                MeltazoCtrl.RestoreDefault();

                #region Reset 3D audio paraemters (to Resolve that default vs actually out of sync issue)
                // Each distance is written with the invariant culture, e.g. 2.0 as "2", so reading
                // it back does not depend on the user's locale.
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyLongestDistance, m_dDefaultDistanceValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontLeftDistance, m_dDefaultDistanceValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontRightDistance, m_dDefaultDistanceValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyFrontCenterDistance, m_dDefaultDistanceValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideLeftDistance, m_dDefaultDistanceValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeySideRightDistance, m_dDefaultDistanceValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearLeftDistance, m_dDefaultDistanceValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                MeltazoUtil.SetCurrentUserRegistryKey("", RegKeyRearRightDistance, m_dDefaultDistanceValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                #endregion

                #region Reset speakers test (headphone 7.1, jack)
                // Forgets the last headphone choice for this hardware.
                MeltazoUtil.DeleteCurrentUserRegistryKey(MeltazoUtil.GetRegistrySettingsPath(CTAudLib.HardwareID), RegStrLastHeadphoneLoad);

                //Restore settings pages
                if (CurrentPageIndex == MB5MenuTabIndex.Settings)
                {
                    // The Settings tab is rebuilt in place. Clearing CurrentPageIndex defeats
                    // SelectMenuTabPage's early return for the tab that is already current.
                    MB5MenuPageList[(int)MB5MenuTabIndex.Settings] = null;
                    CurrentPageIndex = NoMenuTabIndex;
                    SelectMenuTabPage(MB5MenuTabIndex.Settings);
                }

                //Force to display all the three tips next time when launch the settings wizard.
                if (ProductInfo.SupportJackSetupDialog())
                    MeltazoUtil.RestoreShowJackConfigDlg();
                #endregion

            }            
        }

        private void CloseCmbBox(object sender)
        {
            // Closes the combo box that owns the clicked menu item; other senders are ignored.
            ComboBox cmbBox = null;

            if (sender is MenuItem)
            {
                if ((sender as MenuItem).Parent is ComboBox)
                    cmbBox = (sender as MenuItem).Parent as ComboBox;
            }
            else if (sender is ComboBox)//Actually it never happens...
            {
                cmbBox = (sender as ComboBox);
            }

            if (cmbBox != null)
            {
                cmbBox.IsDropDownOpen = false;
            }
        }


        private void MenuItemAboutClick(object sender, RoutedEventArgs e)
        {
            // The About box is owned by the application's main window. For BlasterX it shows the
            // product logo for the bound hardware, and any failure is only logged.
            AboutBox box = new AboutBox();
            try
            {
                box.Owner = System.Windows.Application.Current.MainWindow;
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if(MeltazoProductID.BlasterX == ProductInfo.GetMeltazoProductID())
                {
                    box.imgAppLogo.Source = ProductInfo.GetAboutBoxProductLogo(CTAudLib.HardwareID);
                }
                box.ShowDialogEx();                
            }
            catch (Exception exc)
            {
                Util.PrintDebug(exc.ToString());
            }
        }

        private void MenuItemPlaybackDeviceClick(object sender, RoutedEventArgs e)
        {
            ShowPlaybackDeviceSelection();
        }

        private void MenuItemRecordingDeviceClick(object sender, RoutedEventArgs e)
        {
            ShowRecordingDeviceSelection();
        }

        private void MenuItemLanguageClick(object sender, RoutedEventArgs e)
        {
            ShowLanguageSelection();
        }

        private void MenuItemRestoreClick(object sender, RoutedEventArgs e)
        {
            ShowRestoreDefault();
        }

        private void MenuItemUpdateClick(object sender, RoutedEventArgs e)
        {
            CTSWUpdateLibrary.ActivateSoftwareUpdate();
        }

        private void MB5BaseSWUpdate(object sender, RoutedEventArgs e)
        {
            //To get the software update package now         
            UpdateCheckStatus Result = AppUpdateManager.CheckApplicationUpdate();
            // An available update reports itself; only a failed check and the up-to-date case show
            // a message here.
            if (Result == UpdateCheckStatus.UpdateIsAvailable)
            {
                // The update package tells the user which version it found.
            }
            else if (Result == UpdateCheckStatus.FailToCheck)
            {
                MeltazoUtil.ShowMessageBox(MeltazoUtil.GetResourceString("resStrMsgFailToCheckUpdate"), App.AppTitle, MessageBoxButton.OK);
            }
            else if (Result == UpdateCheckStatus.NoUpdateIsAvailable)
            {
                MeltazoUtil.ShowMessageBox(MeltazoUtil.GetResourceString("resStrMsgAppIsUpToDate"), App.AppTitle, MessageBoxButton.OK);
            }
        }

        private void miOptions_Click(object sender, RoutedEventArgs e)
        {
        }

        private void miRunAtStartup_Click(object sender, RoutedEventArgs e)
        {
            // Writes the toggled opt-out, then reads the state back so the check mark shows what
            // is stored.
            SetRunAtStartup(!miRunAtStartupMB5.IsChecked);
            miRunAtStartupMB5.IsChecked = GetRunAtStartup();
            CloseCmbBox(sender);
        }

        private void MenuItemSetupWizClick(object sender, RoutedEventArgs e)
        {
            App.LaunchSetupWizard(false);
        }
        
        #endregion
        #region Volume

        private void sldrMasterVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Changes made by code are ignored, so only user moves reach Windows.
            if (bUpdateUI) return;

            if (sender is CTVolumeSlider)//shouldn't be other case..
            {
                CTAudLib.SetWindowsPlaybackVolume((sender as CTVolumeSlider).VolumeValue);
            }
        }

        private void btnVolMute_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CTVolumeSlider)//shouldn't be other case..
            {
                CTAudLib.SetWindowsPlaybackMute((sender as CTVolumeSlider).IsMute);
            }
        }
        #endregion

        private void btnFacebook_Click(object sender, RoutedEventArgs e)
        {
            // Attach FB link action here
            string href = "http://www.facebook.com/sampleaudiogaming";
            MeltazoUtil.ProcessStart(href);            
        }

        private void btnSoundBlaster_Click(object sender, RoutedEventArgs e)
        {
            // Attach product site link action here
            string href = "http://www.sample-audio.example/audio/";
            MeltazoUtil.ProcessStart(href);            
        }

        private void btnLinkBlasterX_Click(object sender, RoutedEventArgs e)
        {
            // Attach product site link action here
            string href = "http://www.gaming-audio.example";
            MeltazoUtil.ProcessStart(href);
        }

        private void btnLinkYoutube_Click(object sender, RoutedEventArgs e)
        {
            // Attach YouTube link action here
            string href = "http://www.youtube.com/sampleaudio";
            MeltazoUtil.ProcessStart(href);
        }

        private void btnLinkFacebook_Click(object sender, RoutedEventArgs e)
        {
            // Attach Facebook link action here
            string href = "http://www.facebook.com/sampleaudio";
            MeltazoUtil.ProcessStart(href);
        }

        private void btnLinkTwitter_Click(object sender, RoutedEventArgs e)
        {
            // Attach Twitter link action here
            string href = "http://www.twitter.com/sampleaudio";
            MeltazoUtil.ProcessStart(href);
        }

        private void btnResources_Click(object sender, RoutedEventArgs e)
        {
            // Attach Resources link action here
            string href = GetResourceURL();
            if(href != "")
                MeltazoUtil.ProcessStart(href);
        }

        private string GetResourceURL()
        {
            // The hardware ID loses everything up to and including its first underscore before it
            // is sent. Example: "ABC_123" becomes "123", while an ID that starts with "_" (index
            // 0) is kept whole.
            string strHardwareID = CTAudLib.HardwareID;
             if(strHardwareID == "")
                 return "";
            else
            {
                int nSeparatorIndex = strHardwareID.IndexOf("_");
                if (nSeparatorIndex > 0)
                    strHardwareID = strHardwareID.Substring(nSeparatorIndex + 1);

                return "http://www.sample-audio.example/swredir/sws/go.aspx?action=8&hwid=" + strHardwareID + "&swid=" +   ProductInfo.GetSoftwareID()
                + "&lang=" + Thread.CurrentThread.CurrentCulture.Name;
            }
        }

        private void btnProfile_Click(object sender, RoutedEventArgs e)
        {
            // The feature list selection is cleared before the animation to the profile page.
            listboxFeatures.SelectedIndex = -1;
            AnimateToMalcomPage(MeltazoFeaturesID.Profile);
        }

        #endregion


        #region Others
        private void winMain_Activated(object sender, EventArgs e)
        {
			// checking ProductInfo.IsSupportSoftwareUpdate() but disable AppUpdateManager.UpdatingInProgress in case MCI or others may enable SWU tools for checking.
			if (ProductInfo.IsSupportSoftwareUpdate())
			{
                // Every activation after the first render repeats the automatic checks, including
                // firmware, unless an application update is running.
                if (bFirstCheckSoftwareUpdateDone)
                {
                    AppUpdateManager.AutoCheckApplicationUpdate();
                    if (!AppUpdateManager.UpdatingInProgress)
                    {//If the application is updating now, we do not check anything else....
                    foreach (string fw in FWUpdateList)
                    {
                        TryAutoUpdateFirmware(fw);
                    }
                    }
                }
			}
        }

        private void TryAutoUpdateFirmware(string AFWID)
        {
            // The ID is set on FWUpdateManager before asking whether a check is due, because that
            // decision is made per firmware ID.
            if (!FWUpdateManager.UpdatingInProgress)
            {
                string Version = "0.0.0";
                string DeviceName = "";
                string SerialNumber = "";
                FWUpdateManager.SetFirmwareID(AFWID);
                if (FWUpdateManager.IsAutoCheckFirmwareUpdateNow())
                {
                    if (GetFirmwareVersion(AFWID, ref Version, ref DeviceName, ref SerialNumber))
                    {
                        FWUpdateManager.SetDeviceName(DeviceName);
                        FWUpdateManager.SetSerialNumber(SerialNumber);
                        FWUpdateManager.CheckFirmwareUpdate(Version, false);
                    }
                }
            }
        }
        #endregion

        #region  New UI

        private void BtnNormalView_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void GridStaticTop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount <= 1)
                DragWindow(sender, e);
        }

        private void btnToggleView_Click(object sender, RoutedEventArgs e)
        {
            // Starts the MainToMiniview storyboard; OnAnimationToMiniViewCompleted runs when it
            // ends.
            System.Windows.Media.Animation.Storyboard s =
            (System.Windows.Media.Animation.Storyboard)this.FindResource("MainToMiniview");
            s.Completed += new EventHandler(OnAnimationToMiniViewCompleted);
            s.Begin();
        }

        private void BtnNormalView_Click(object sender, RoutedEventArgs e)
        {
        }
        /* Skip this function  for devloping full new MiniView UI */
        private void OnAnimationToMiniViewCompleted(object sender, EventArgs e)
        {
        }

        #endregion


        private void rbtnDemoFeatures_Click(object sender, RoutedEventArgs e)
        {
            // Only events raised by a RadioButton count. Each known demo button clears the feature
            // list and animates to its page, and unknown names do nothing.
            RadioButton rbtn = e.Source as RadioButton;

            if (rbtn != null)
            {
                listboxFeatures.SelectedIndex = -1;
                switch (rbtn.Name)
                {
                    case "rbtnDemoTHX":
                        AnimateToMalcomPage(MeltazoFeaturesID.THXDemoPage);
                        break;
                    case "rbtnDemoCrystalVoice":
                        AnimateToMalcomPage(MeltazoFeaturesID.CrystalVoiceDemoPage);
                        break;
                    case "rbtnDemoSBGaming":
                        AnimateToMalcomPage(MeltazoFeaturesID.SBGamingPage);
                        break;
                }
            }
        }

        public void UpdateShowJackSetup()
        {
            //Blank function..
        }


        #region New Features Control

        private void HideFeaturesListBox(CTProfileButton AMainButton)
        {
            //If AMainButton means the last selected main button has been changed..
            if (AMainButton == CurrentMainButton)
                return;
            if (AMainButton != null)
                AMainButton.SettingsSelected = false;
        }

        private void ShowFeaturesListBox()
        {
            // Shows every feature of whichever group is still settings-selected.
            if (btnSpkSettings.SettingsSelected)
                MeltazoSpkFtList.ShowAllFeatures();
            if (btnMicSettings.SettingsSelected)
                MeltazoMicFtList.ShowAllFeatures();
        }

        public void HandleHideFeatureEvent(object sender, bool done)
        {
            // Refreshes the list box bound to the sending list. When done is true, the features of
            // whichever group is still open are shown.
            if (sender == this.MeltazoSpkFtList)
                listboxSpkFeatures.Items.Refresh();
            if (sender == this.MeltazoMicFtList)
                listboxMicFeatures.Items.Refresh();
            if (done)
                ShowFeaturesListBox();
        }

        public void HandleShowFeatureEvent(object sender, bool done)
        {
            // Only the list box of the sending list is refreshed.
            if (sender == this.MeltazoSpkFtList)
                listboxSpkFeatures.Items.Refresh();
            if (sender == this.MeltazoMicFtList)
                listboxMicFeatures.Items.Refresh();
        }

        
        private void MainFeatureButtonClick(object sender, RoutedEventArgs e)
        {
            // Main buttons select with animation and without forcing a reload.
            if (sender is CTProfileButton)
                SelectMainButton(sender as CTProfileButton, false, true);
        }

        private void btnSpkSettings_SettingsSelectionChanged(object sender)
        {
            // Tells each list whether its group is the open one.
            MeltazoSpkFtList.SetGroupSelected(btnSpkSettings.SettingsSelected);
        }

        private void btnMicSettings_SettingsSelectionChanged(object sender)
        {
            MeltazoMicFtList.SetGroupSelected(btnMicSettings.SettingsSelected);
        }

        private void btnDeviceInfo_DeviceButtonClick(object sender, RoutedEventArgs e)
        {
            SelectProductPage(false, true);
        }

       private void winMain_ContentRendered(object sender, EventArgs e)
        {
            // First render: update check, first device init, then the starting tab. For HunterUSB
            // and BlasterX the product page is rebuilt after init so it shows the bound device.
            if (ProductInfo.IsSupportSoftwareUpdate())
            {
                AppUpdateManager.AutoCheckApplicationUpdate();
                bFirstCheckSoftwareUpdateDone = true;
            }
            TryInitializeDevice(true, false);

            if((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) ||(ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                SelectMenuTabPage(MB5MenuTabIndex.Product);
                btnTabProductV2.IsChecked = true;
                MB5MenuPageList[(int)MB5MenuTabIndex.Product] = null; //force it re-create
                CurrentTabPage = GetMB5MenuPage(MB5MenuTabIndex.Product, false);
                MenuFrame.Navigate(CurrentTabPage);
                try
                {
                    CTGA.SendView(CTGA.strGAHomeView);
                }
                catch
                {
                }
            }
            else
            {
                SelectMenuTabPage(MB5MenuTabIndex.Profile);
                btnTabProfile.IsChecked = true;
            }
        }
      

        #region XPlusNotifyIcon

        /// <summary>
        /// Tells CheckAndSetXPlus when to show the tray balloon.
        /// </summary>
        public enum PromptType : uint
        {
            PROMPT_NEVER = 0,
            PROMPT_ALWAYS = 1,
            PROMPT_WHEN_TOGGLED = 2,
            PROMPT_WHEN_SET_ON = 3,
            PROMPT_WHEN_SET_OFF = 4,
        }

        private void CreateXPlusNotifyIcon(string ATitle, string AText)
        {
            Util.PrintDebug("Create XPlus notify icon");
            try
            {
                // Any previous icon is disposed and its timer stopped, so only one icon exists at
                // a time.
                if (XPlusNotifyIcon != null)
                {
                    Util.PrintDebug("***** XPlusNotifyIcon already exists");
                    XPlusNotifyIcon.Visible = false;
                    XPlusNotifyIcon.Dispose();
                    XPlusNotifyIcon = null;
                    XPlusTooltipIconTimer.Stop();
                }
                XPlusNotifyIcon = new System.Windows.Forms.NotifyIcon();
                string FileName = ProductInfo.GetNotifyIconFilename();
                // The icon comes from an embedded resource named by ProductInfo; an empty name
                // uses the executable's own icon.
                if (FileName != "")
                {
                    Assembly ass = Assembly.GetExecutingAssembly();
                    using System.IO.Stream Stm = ass.GetManifestResourceStream(FileName);
                    XPlusNotifyIcon.Icon = new System.Drawing.Icon(Stm);
                }
                else
                {
                    XPlusNotifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
                }
                XPlusNotifyIcon.Visible = true;
                // The balloon asks for 3000 ms, and the timer removes the icon after 3 seconds.
                XPlusNotifyIcon.ShowBalloonTip(3000, ATitle, AText, System.Windows.Forms.ToolTipIcon.Info);

                //After 3000ms, close tooltip icon
                if (XPlusTooltipIconTimer != null)
                {
                    XPlusTooltipIconTimer.Interval = new TimeSpan(0, 0, 3);
                    XPlusTooltipIconTimer.Start();
                }
            }
            catch (Exception)
            {
                // Failure to create the icon is only logged; the mode change it reports has
                // already been made.
                Util.PrintDebug("Fail to create XPlus notify icon");
            }
        }
  
        #endregion


        #region Speaker Headphone Select

        /// <summary>
        /// Checked the SpeakerHeadphones buttons
        /// </summary>
        private void rbtnSpkHpSelectSpkHpClick(object sender, RoutedEventArgs e)
        {
            // Keeps the two radio buttons and the toggle in step and writes the chosen button's
            // Tag as the multiplex output.
            if (sender == rbtnSpkHpSelectHp)
            {
                tbtnSpkHpSwitch.IsChecked = true;
                // The Tag is unboxed as uint; UpdateMultiplexOutputs stores uint values there.
                SelectSpeakersHeadphonesMux((uint)rbtnSpkHpSelectHp.Tag);
            }
            else if (sender == rbtnSpkHpSelectSpk)
            {
                tbtnSpkHpSwitch.IsChecked = false;
                SelectSpeakersHeadphonesMux((uint)rbtnSpkHpSelectSpk.Tag);
            }
            else if (sender == tbtnSpkHpSwitch)
            {
                rbtnSpkHpSelectSpk.IsChecked = !(tbtnSpkHpSwitch.IsChecked);
                if ((tbtnSpkHpSwitch.IsChecked) == true)
                    SelectSpeakersHeadphonesMux((uint)rbtnSpkHpSelectHp.Tag);
                else
                    SelectSpeakersHeadphonesMux((uint)rbtnSpkHpSelectSpk.Tag);
            }
        }

        private void SelectSpeakersHeadphonesMux(uint AMultiplexOutputs)
        {
            //Set the device Speakers or Headphones
            MeltazoCtrl.SetParamInt(MeltazoControlID.SpkMultiplexOutput, AMultiplexOutputs);
        }
        /// <summary>
        /// Initialize SpeakersHeadphonesMux Button
        /// </summary>
        private void SpeakersHeadphonesMux_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void UpdateMultiplexOutputs()
        {
            //If product support diable SpeakerHeadphone switch, hide this.
            if (ProductInfo.ShowSpeakerHeadphoneToggleOnMainWindow())
            {
                gridSpeakerHPToggle.Visibility = Visibility.Visible;
                rbtnSpkHpSelectHp.Visibility = Visibility.Visible;
                rbtnSpkHpSelectHp.IsEnabled = false;
                rbtnSpkHpSelectSpk.Visibility = Visibility.Visible;
                rbtnSpkHpSelectSpk.IsEnabled = false;
                tbtnSpkHpSwitch.Visibility = Visibility.Visible;
                tbtnSpkHpSwitch.IsEnabled = false;

                List<VellaZa._stEnumMultiplexOutputsItemsData> MultiplexOutputsItemList = new List<VellaZa._stEnumMultiplexOutputsItemsData>();
                if (MeltazoCtrl.GetMultiplexOutputsList(MeltazoControlID.SpkEnumMultiplexOutputs, MultiplexOutputsItemList))
                {
                    if (MultiplexOutputsItemList.Count == 0)
                    {// no copmat device (use 371) need not to call this API. 
                        rbtnSpkHpSelectHp.IsEnabled = false;
                        rbtnSpkHpSelectSpk.IsEnabled = true;
                        rbtnSpkHpSelectSpk.Tag = (uint)1;
                    }
                    else
                    {//Copmat device
                        // Example: items {1, 2} enable both buttons and the toggle, while {1}
                        // leaves headphones and the toggle disabled.
                        for (int i = 0; i < MultiplexOutputsItemList.Count; i++)
                        {
                            if (MultiplexOutputsItemList[i].dwItem == 1)
                            {//Enum Speakers
                                rbtnSpkHpSelectSpk.IsEnabled = true;
                                rbtnSpkHpSelectSpk.Tag = (uint)1;
                            }
                            else if (MultiplexOutputsItemList[i].dwItem == 2)
                            {//Enum Headphones
                                rbtnSpkHpSelectHp.IsEnabled = true;
                                rbtnSpkHpSelectHp.Tag = (uint)2;
                            }
                            else if (MultiplexOutputsItemList[i].dwItem == 0)
                            {//enum Headphones out
                                rbtnSpkHpSelectHp.IsEnabled = true;
                                rbtnSpkHpSelectHp.Tag = (uint)0;
                            }
                        }
                    }
                    if ((rbtnSpkHpSelectSpk.IsEnabled) && (rbtnSpkHpSelectHp.IsEnabled))
                    {
                        tbtnSpkHpSwitch.IsEnabled = true;
                    }
                }
            }
            else
            {
                gridSpeakerHPToggle.Visibility = Visibility.Collapsed;
            }
        }

        private void SelectCurrentMultiplexOutput()
        {
            uint nMultiplexOutput;
            // Reads the current output: 1 checks speakers, 2 or 0 checks headphones, and the
            // toggle mirrors headphones. A failed read disables all three controls.
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkMultiplexOutput, out nMultiplexOutput))
            {
                if (nMultiplexOutput == 1)
                {
                    rbtnSpkHpSelectSpk.IsChecked = true;
                }
                else if (nMultiplexOutput == 2)
                {
                    rbtnSpkHpSelectHp.IsChecked = true;
                }
                else if (nMultiplexOutput == 0)
                    rbtnSpkHpSelectHp.IsChecked = true;
                tbtnSpkHpSwitch.IsChecked = rbtnSpkHpSelectHp.IsChecked;
            }
            else
            {
                tbtnSpkHpSwitch.IsEnabled = false;
                rbtnSpkHpSelectSpk.IsEnabled = false;
                rbtnSpkHpSelectHp.IsEnabled = false;
            }
        }

        private void UpdateSpkHpMultiplex(MeltazoControlID AID)
        {
            // Acts only while the toggle grid is shown. An enumeration change rebuilds the buttons
            // first; a selection change only re-checks them.
            if (gridSpeakerHPToggle.Visibility == Visibility.Visible)
            {
                if (AID == MeltazoControlID.SpkEnumMultiplexOutputs)
                {
                    UpdateMultiplexOutputs();
                    SelectCurrentMultiplexOutput();
                }
                else if (AID == MeltazoControlID.SpkMultiplexOutput)
                {
                    SelectCurrentMultiplexOutput();
                }
            }
        }
        #endregion
        #endregion

        #region MeltazoBaseUI MB5
        /// <summary>
        /// Handles the Profile tab bbuton checked event
        /// </summary>
        private void btnTabProfile_Checked(object sender, RoutedEventArgs e)
        {
             // Every tab handler goes through SelectMenuTabPage, which ignores the tab that is
             // already current.
             SelectMenuTabPage(MB5MenuTabIndex.Profile);
        }

        /// <summary>
        /// Handles the SBX tab bbuton checked event
        /// </summary>
        private void btnTabSBX_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.SBX);
        }

        /// <summary>
        /// Handles the Scout tab bbuton checked event
        /// </summary>
        private void btnTabScout_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Scout);
        }

        /// <summary>
        /// Handles the VoiceFX tab bbuton checked event
        /// </summary>
        private void btnTabVoice_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.VoiceFX);            
        }

        /// <summary>
        /// Handles the CrystalVoice tab bbuton checked event
        /// </summary>
        private void btnTabCrystalVoice_Checked(object sender, RoutedEventArgs e)
        {            
            SelectMenuTabPage(MB5MenuTabIndex.CrystalVoice);
        }

        /// <summary>
        /// Handles the EQ tab bbuton checked event
        /// </summary>
        private void btnTabEQ_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.EQ);
        }   
        
        /// <summary>
        /// Handles the Settings tab bbuton checked event
        /// </summary>
        private void btnTabSettings_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Settings);
        }

        private void btnTabProductV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Product);
        }
        private void btnTabProfileV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Profile);
        }

        /// <summary>
        /// Handles the SBX tab bbuton checked event
        /// </summary>
        private void btnTabSBXV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.SBX);
        }


        /// <summary>
        /// Handles the Scout tab bbuton checked event
        /// </summary>
        private void btnTabScoutV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Scout);
        }

        /// <summary>
        /// Handles the VoiceFX tab bbuton checked event
        /// </summary>
        private void btnTabVoiceV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.VoiceFX);
        }

        /// <summary>
        /// Handles the CrystalVoice tab bbuton checked event
        /// </summary>
        private void btnTabCrystalVoiceV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.CrystalVoice);
        }

        /// <summary>
        /// Handles the EQ tab bbuton checked event
        /// </summary>
        private void btnTabEQV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.EQ);
        }

        /// <summary>
        /// Handles the Settings tab bbuton checked event
        /// </summary>
        private void btnTabSettingsV2_Checked(object sender, RoutedEventArgs e)
        {
            SelectMenuTabPage(MB5MenuTabIndex.Settings);
        }
          
        /// <summary>
        /// Select the menu page
        /// </summary>
        private void SelectMenuTabPage(MB5MenuTabIndex AIndex)
        {
            // Builds or reuses the tab's page and shows it, sends a view event for three of the
            // tabs, refreshes the BlasterX product volume, and syncs the V2 radio buttons.
            if (CurrentPageIndex == AIndex)
                return;
            CurrentPageIndex = AIndex;
            CurrentTabPage = GetMB5MenuPage(AIndex, false);
            MenuFrame.Navigate(CurrentTabPage);
            try
            {
                switch (CurrentPageIndex)
                {
                    case MB5MenuTabIndex.Product:
                        CTGA.SendView(CTGA.strGAHomeView);
                        break;
                    case MB5MenuTabIndex.CrystalVoice:
                        CTGA.SendView(CTGA.strGAClarityView);
                        break;
                     case MB5MenuTabIndex.VoiceFX:
                        CTGA.SendView(CTGA.strGAFXView);
                        break;
                }

            }
            catch
            {
            }
            // indicate page is going on.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
            {
                if (CurrentPageIndex == MB5MenuTabIndex.Product)
                {
                    // The volume controls refresh only when the product page reports its UI as
                    // initiated.
                    if ((CurrentTabPage as ProductMenuPage).bUIInitiated == true)
                    {
                        (CurrentTabPage as ProductMenuPage).UpdateBXMasterVolumeControls(true);
                    }
                }
            }

            // Needed when the tab changes by code rather than by a click.
            UpdateRadioButtonCheck();
        }

        /// <summary>
        /// Update the radio button status (if the page tab is switched not by user clicking the radio button, such as double selected a device name
        /// </summary>
        private void UpdateRadioButtonCheck()
        {
            btnTabProductV2.IsChecked = (CurrentPageIndex == MB5MenuTabIndex.Product);
            btnTabProfileV2.IsChecked = (CurrentPageIndex == MB5MenuTabIndex.Profile);
            btnTabSBXV2.IsChecked = (CurrentPageIndex == MB5MenuTabIndex.SBX);
            btnTabEQV2.IsChecked = (CurrentPageIndex == MB5MenuTabIndex.EQ);
            btnTabScoutV2.IsChecked = (CurrentPageIndex == MB5MenuTabIndex.Scout);
            btnTabVoiceV2.IsChecked = (CurrentPageIndex == MB5MenuTabIndex.VoiceFX);
            btnTabCrystalVoiceV2.IsChecked = (CurrentPageIndex == MB5MenuTabIndex.CrystalVoice);
            btnTabSettingsV2.IsChecked = (CurrentPageIndex == MB5MenuTabIndex.Settings);
        }

        /// <summary>
        /// Get Meltazo MB5 Menu Page
        /// </summary>
        private Page GetMB5MenuPage(MB5MenuTabIndex AID, bool ANullable)
        {
            // Returns the cached page, or builds it when the slot is empty and ANullable is false.
            // Pages receive the managers current at creation, so a page built before
            // InitializeDevice replaced them keeps the old ones until its slot is cleared.
            if ((MB5MenuPageList[(int)AID] != null) || ANullable)
                return MB5MenuPageList[(int)AID];
            else
            {
                switch (AID)
                {
                    case MB5MenuTabIndex.Profile:
                        if (ProductInfo.SupportHybridProfileUI())
                        {
                            // Hybrid products get the combined app and FW profile page; the others
                            // get the ProfileMgr page.
                            MB5MenuPageList[(int)AID] = new HybridProfileMenuPage(AppSavedProfileMgr, FWSavedProfileMgr, CTAudLib, MeltazoCtrl);
                        }
                        else
                        {
                            MB5MenuPageList[(int)AID] = new ProfileMenuPage(ProfileMgr, CTAudLib, MeltazoCtrl);
                        }
                        break;
                    case MB5MenuTabIndex.SBX:
                        MB5MenuPageList[(int)AID] = new SBXMenuPage(AppSavedProfileMgr, MeltazoCtrl, CTAudLib);
                        break;
                    case MB5MenuTabIndex.Scout:
                        if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
                        {
                            // BlasterX gets no profile manager for the Scout page.
                            MB5MenuPageList[(int)AID] = new ScoutMenuPage(MeltazoCtrl, null);
                        }
                        else
                        {
                            MB5MenuPageList[(int)AID] = new ScoutMenuPage(MeltazoCtrl, ProfileMgr);
                        }
                        break;
                    case MB5MenuTabIndex.VoiceFX:
                        MB5MenuPageList[(int)AID] = new VoiceFXMenuPage(MeltazoCtrl, CTAudLib);
                        break;
                    case MB5MenuTabIndex.CrystalVoice:
                        MB5MenuPageList[(int)AID] = new CrystalVoiceMenuPage(MeltazoCtrl, CTAudLib);
                        break;
                    case MB5MenuTabIndex.EQ:
                        MB5MenuPageList[(int)AID] = new EQMenuPage(MeltazoCtrl);
                        break;
                    case MB5MenuTabIndex.Settings:
                        // Settings and Product pages also receive the current hardware ID once, at
                        // creation.
                        MB5MenuPageList[(int)AID] = new SettingsMenuPage(MeltazoCtrl, ctSpeakers, this, CTAudLib);
                        (MB5MenuPageList[(int)AID] as SettingsMenuPage).strHWID = CTAudLib.HardwareID;
                        break;             
                    case MB5MenuTabIndex.Product:
						MB5MenuPageList[(int)AID] = new ProductMenuPage(CTAudLib, MeltazoCtrl, this);
                        (MB5MenuPageList[(int)AID] as ProductMenuPage).strHWID = CTAudLib.HardwareID;
                        break;
                }
                return MB5MenuPageList[(int)AID];
            }
        }

        /// <summary>
        /// Handles the Option button click event
        /// </summary>
        private void ButtonOption(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;
            (sender as Button).ContextMenu.PlacementTarget = (sender as Button);
            (sender as Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
            // The firmware submenu is rebuilt on every open: one item for each firmware ID whose
            // version query succeeds, and the menu is disabled when none succeeds.
            miFWUpdateMB5.Items.Clear();
            bool bHasFWUpdate = false;
            foreach (string fw in FWUpdateList)
            {
                if (AddFWUpdateMenuItem(fw))
                {
                    bHasFWUpdate = true;
                }
            }
            miFWUpdateMB5.IsEnabled = bHasFWUpdate;
        }
       #endregion
#region GoogleAnalytic
        private bool AddFWUpdateMenuItem(string AFWID)
        {
            // Adds a menu item that carries the firmware ID in Tag and the device name as header,
            // and returns whether it was added.
            bool bResult = false;
            string Version = "0.0.0";
            string DeviceName = "";
            string SerialNumber = "";
            if (GetFirmwareVersion(AFWID, ref Version, ref DeviceName, ref SerialNumber))
            {
                MenuItem miFW = new MenuItem();
                miFW.Tag = AFWID;
                miFW.Header = DeviceName;
                miFW.Style = MeltazoUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
                miFW.Click += new RoutedEventHandler(MB5BaseFWUpdate);
                miFWUpdateMB5.Items.Add(miFW);

                bResult = true;
            }
            return bResult;
        }

        public string GetGoogleAnalyticTrackerID()
        {
            // A debug tracker ID overrides the product ones. Otherwise a fixed ID is chosen per
            // product and hardware, or an empty string when none applies.
            string DebugTracker = CTGA.GetDebugTrackerID();
            if (DebugTracker != "")
                return DebugTracker;
            
            switch (ProductInfo.GetMeltazoProductID())
            {
                case MeltazoProductID.BlasterX:
                    if ("USB_VID_041E_PID_409B".CompareTo(CTAudLib.HardwareID) == 0)
                    {
                        return "UA-XXXXXXXX-2";// Xtreme card
                    }
                    else 
                        return "";
                case MeltazoProductID.Ace:
                    return "UA-XXXXXXXX-3";
                default:
                    return "";
            }  
        }
#endregion
        private void MB5BaseFWUpdate(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag carries the firmware ID and its Header the device name; the
            // query below can replace the name.
            string FWID=(string)(sender as MenuItem).Tag;
            string DeviceName = (sender as MenuItem).Header.ToString();
            string Version = "";
            string SerialNumber = "";
            if (GetFirmwareVersion(FWID, ref Version, ref DeviceName,ref SerialNumber))
            {
                Util.PrintDebug("Current FW version= " + Version);
                FWUpdateManager.SetFirmwareID(FWID);
                FWUpdateManager.SetDeviceName(DeviceName);
                FWUpdateManager.SetSerialNumber(SerialNumber);

                // The check result picks the message: none when an update is available (the
                // package reports it), an error, or up to date for the named device.
                UpdateCheckStatus Result = FWUpdateManager.CheckFirmwareUpdate(Version, false);
                if (Result == UpdateCheckStatus.UpdateIsAvailable)
                {
                    // The update package tells the user which version it found.
                }
                else if (Result == UpdateCheckStatus.FailToCheck)
                {
                    MeltazoUtil.ShowMessageBox(MeltazoUtil.GetResourceString("resStrMsgFailToCheckUpdate"), App.AppTitle, MessageBoxButton.OK);
                }
                else if (Result == UpdateCheckStatus.NoUpdateIsAvailable)
                {
                    MeltazoUtil.ShowMessageBox(string.Format(MeltazoUtil.GetResourceString("resStrFirmwareIsUpToDate"), DeviceName), App.AppTitle, MessageBoxButton.OK);
                }
            }
        }

        private bool GetFirmwareVersion(string strFWID,ref string strVersion, ref string strDeviceName, ref string strSerialNumber)
        {
            // Fills the request with fixed vendor and product values chosen by firmware ID,
            // queries the device, and cuts the version at its first space. A failure or an empty
            // version gives "0.0.0". Example: "1.2.3 beta" becomes "1.2.3".
            bool bResult = false;
            strVersion = "0.0.0";
            strDeviceName = "";
            strSerialNumber = "";
            stFirmwareVersionStringEx fwStructVersion = new stFirmwareVersionStringEx();
            switch (strFWID)
            {
                case FWG5:
                    fwStructVersion.dwVendorID = 0x41E;
                    fwStructVersion.dwProductID = 0x3243;
                    break;
                case FWG1:
                    fwStructVersion.dwVendorID = 0x41E;
                    fwStructVersion.dwProductID = 0x3245;
                    break;
                case FWG1PS4:
                    fwStructVersion.dwVendorID = 0x41E;
                    fwStructVersion.dwProductID = 0x3249;
                    break;
                case FWH7:
                    fwStructVersion.dwVendorID = 0x41E;
                    fwStructVersion.dwProductID = 0x3242;
                    break;
                case FWH7PS4:
                    fwStructVersion.dwVendorID = 0x41E;
                    fwStructVersion.dwProductID = 0x3248;
                    break;
                case FWMEGAZORD:
                    fwStructVersion.dwVendorID = 0x41E;
                    fwStructVersion.dwProductID = 0x409B;
                    break;
                default:
                    fwStructVersion.dwVendorID = 0x41E;
                    fwStructVersion.dwProductID = 0x00;
                    break;
            }
            
            if (MeltazoCtrl.GetFirmwareVersionStringEx(ref fwStructVersion))
            {
                strVersion = ConvertCharArrayToStr(fwStructVersion.szFirmwareVersionString);
                strDeviceName = ConvertCharArrayToStr(fwStructVersion.szDeviceDisplayName);
                strSerialNumber = ConvertCharArrayToStr(fwStructVersion.szSerialNumberString);
                bResult = true;
            }
            else
            {
                strVersion = "0.0.0";
            }
            // idx > 0 keeps a leading space from producing an empty version, and the empty check
            // below catches any that remain.
            int idx = strVersion.IndexOf(" ");
            if (idx > 0)
                strVersion = strVersion.Substring(0, idx);
            if (string.IsNullOrEmpty(strVersion))
                strVersion = "0.0.0";
            return bResult;
        }

        private string ConvertCharArrayToStr(char[] ACharArray)
        {
            // Reads characters up to the first NUL and then trims. Example: ['1', '.', '0', ' ',
            // '\0', 'x'] gives "1.0".
            string strResult = "";
            foreach (char temp in ACharArray)
            {
                if (temp == 0x00)
                {
                    break;
                }
                strResult = strResult + temp; 
            }
            return strResult.Trim();
        }
    
    }
}
