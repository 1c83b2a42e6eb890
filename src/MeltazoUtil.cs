/*
 * Gathers static helpers shared by the pages: command-line test switches, values under the
 * application's registry key, application resource lookups, colour-theme loading, device-backed
 * control setup, the device list, message boxes, program launching and a name prompt. Device
 * helpers go through the MeltazoControl stored by SetMeltazoControl; until it is set, they fall
 * back to hidden, unchecked or untouched controls. Theme state lives both in CurrentTheme and in
 * the HKCU Theme value, and only a successful LoadTheme writes them. The test flags read false
 * until SetInternalTest and SetThemeTest run. WindowUtil holds the page offset used to centre the
 * name prompt, and ProductUtil starts a patch program for one product.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// Application resources, the application's registry key, colour themes, dialogs and the
    /// helpers that set a control from the device through the MeltazoControl of the main window.
    /// </summary>
    public static class MeltazoUtil
    {
        // Theme names: each is a ResourceDictionary at Themes/<name>.xaml.
        public const string MalThemeBlue = "Blue";
        public const string MalThemeRed = "Red";
        public const string MalThemeGamma = "Gamma";
        public const string MalThemeEpsilon = "Epsilon";
        public const string MalThemeDigamma = "Digamma";
        public const string MalThemeEtaX = "EtaX";
        public const string MalThemeZetaBlue = "ZetaBlue";
        public const string MalThemeZetaCyan = "ZetaCyan";
        public const string MalThemeZetaGreen = "ZetaGreen";
        public const string MalThemeZetaPurple = "ZetaPurple";
        public const string MalThemeZetaRed = "ZetaRed";
        public const string MalThemeZetaYellow = "ZetaYellow";

        /// <summary>
        /// The colour family that CheckThemeAvailability treats as interchangeable.
        /// </summary>
        static readonly string[] ZetaThemes = { MalThemeZetaBlue, MalThemeZetaCyan, MalThemeZetaGreen, MalThemeZetaPurple, MalThemeZetaRed, MalThemeZetaYellow };
        /// <summary>
        /// Used both to build a theme's URI and to recognise the theme dictionaries LoadTheme
        /// removes, so the two stay in step.
        /// </summary>
        const string ThemeFolder = "/Themes/";
        const string RegValueTheme = "Theme";
        const string RegValueDoNotShowJackConfigDlg = "DoNotShowJackConfigDlg";
        /// <summary>
        /// Looked up in the executable's folder by RunProgramBesideExe.
        /// </summary>
        const string DemoAppFilename = "DemoApp.exe";
        const string ActivationMgrFilename = "ActivationMgr.exe";
        // Speaker configurations: bit 31 tags headphones, bit 30 the built-in speakers, the low
        // 12 bits are the channel mask (stereo 0x3, quadraphonic 0x33, 5.1 0x3F or 0x60F, 7.1 0xFF
        // or 0x63F).
        const uint SpkConfigHeadphones = 0x80000000;
        /// <summary>
        /// Compared by exact value only, in GetSpeakerConfigStr and IsBuiltInSpeakers.
        /// </summary>
        const uint SpkConfigBuiltInSpeakers = 0x40000000;

        // Characters a profile name cannot hold: it also names the desktop shortcut file.
        static readonly char[] _InvalidNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// Null until SetMeltazoControl runs; every device helper checks it first.
        /// </summary>
        static MeltazoControl MalCtrl = null;
        /// <summary>
        /// Stays "" until a LoadTheme call succeeds.
        /// </summary>
        static string CurrentTheme = "";
        static bool bInternalTest = false;
        static bool bThemeTest = false;
        /// <summary>
        /// An empty DeviceID counts as no current device in GetSupportedDeviceList.
        /// </summary>
        static StDeviceInfo CurrentDevice = new StDeviceInfo() { DeviceID = "", DisplayName = "" };

        public static char[] InvalidNameChars
        {
            // Hands out the shared array itself, not a copy.
            get { return _InvalidNameChars; }
        }

        #region Test switches

        static bool HasCmdlineSwitch(string ASwitch)
        {
            string[] args = Environment.GetCommandLineArgs();
            // Starts at 1 because element 0 is the program path. Matching is whole-argument and
            // case-insensitive, so "/internaltest" counts but "/InternalTest=1" does not.
            for (int i = 1; i < args.Length; i++)
            {
                if (string.Equals(args[i], ASwitch, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// "/InternalTest" on the command line: the controls stay usable without a device.
        /// </summary>
        public static void SetInternalTest()
        {
            // Read once here; IsInternalTest returns the stored flag until this is called again.
            bInternalTest = HasCmdlineSwitch("/InternalTest");
        }

        public static bool IsInternalTest()
        {
            return bInternalTest;
        }

        /// <summary>
        /// "/ThemeTest" on the command line: every colour theme is offered.
        /// </summary>
        public static void SetThemeTest()
        {
            bThemeTest = HasCmdlineSwitch("/ThemeTest");
        }

        /// <summary>
        /// "/UIGeneration2" on the command line forces the generation-2 UI on any product.
        /// </summary>
        public static bool SupportUIGeneration2()
        {
            // Unlike the other switches, the command line is read again on every call.
            return HasCmdlineSwitch("/UIGeneration2");
        }

        /// <summary>
        /// The installer marks a machine that also carries the card's control panel.
        /// </summary>
        public static bool AddMeltazoMORBCard()
        {
            // Only the exact string "1" counts; an absent value reads as "".
            return GetHKLMAppRegistryKey("AddMORBCard") == "1";
        }

        #endregion

        #region Registry

        static string GetAppRegistryPath(string ASubKey)
        {
            string strPath = Util.RegAppKeyRoot + App.AppID;
            // Appends the sub-key after a backslash: "Settings\X" gives the application key
            // followed by \Settings\X.
            return (ASubKey != "") ? strPath + @"\" + ASubKey : strPath;
        }

        /// <summary>
        /// A value under the application's key in HKCU; ASubKey "" is the key itself.
        /// </summary>
        public static string GetCurrentUserRegistryKey(string ASubKey, string AValueName, string ADefault)
        {
            // Opened read-only; a missing key gives null and so the default.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GetAppRegistryPath(ASubKey)))
            {
                object value = (key != null) ? key.GetValue(AValueName) : null;
                // Any stored type is turned into text, so a DWORD 5 reads as "5".
                return (value != null) ? value.ToString() : ADefault;
            }
        }

        public static long GetCurrentUserRegistryKey(string ASubKey, string AValueName, long ADefault)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GetAppRegistryPath(ASubKey)))
            {
                object value = (key != null) ? key.GetValue(AValueName) : null;
                try
                {
                    // Convert.ToInt64 accepts numeric values and numeric strings; a value such as
                    // "abc" throws FormatException and yields the default.
                    return (value != null) ? Convert.ToInt64(value) : ADefault;
                }
                catch (Exception)
                {
                    return ADefault;
                }
            }
        }

        public static void SetCurrentUserRegistryKey(string ASubKey, string AValueName, string AValue)
        {
            // CreateSubKey opens the key writable, creating any missing part of the path first.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GetAppRegistryPath(ASubKey)))
            {
                key.SetValue(AValueName, AValue, RegistryValueKind.String);
            }
        }

        public static void SetCurrentUserRegistryKey(string ASubKey, string AValueName, long AValue)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GetAppRegistryPath(ASubKey)))
            {
                // Stored as QWORD so the full 64-bit value survives and reads back through the
                // long overload.
                key.SetValue(AValueName, AValue, RegistryValueKind.QWord);
            }
        }

        public static void DeleteCurrentUserRegistryKey(string ASubKey, string AValueName)
        {
            // Opened writable because deleting needs it. A missing key or value is ignored, since
            // DeleteValue is told not to throw.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GetAppRegistryPath(ASubKey), true))
            {
                if (key != null)
                    key.DeleteValue(AValueName, false);
            }
        }

        /// <summary>
        /// A value the installer wrote under the application's key in HKLM, "" when absent.
        /// </summary>
        public static string GetHKLMAppRegistryKey(string AValueName)
        {
            return Util.GetHKLMRegistryKey(GetAppRegistryPath(""), AValueName);
        }

        /// <summary>
        /// The sub-key of a device's settings, as the application profiles keep theirs.
        /// </summary>
        public static string GetRegistrySettingsPath(string AHardwareID)
        {
            // Gives "Settings\" followed by the hardware ID; GetCurrentUserRegistryKey then places
            // it under the application key.
            return @"Settings\" + AHardwareID;
        }

        /// <summary>
        /// The setup wizard shows its jack configuration tips again.
        /// </summary>
        public static void RestoreShowJackConfigDlg()
        {
            // Removes the value from the application key itself (sub-key "").
            DeleteCurrentUserRegistryKey("", RegValueDoNotShowJackConfigDlg);
        }

        #endregion

        #region Resources

        static object FindAppResource(string AKey)
        {
            // Returns null for an unknown key instead of throwing. It also searches the merged
            // theme dictionary, so results follow the loaded theme.
            return Application.Current.TryFindResource(AKey);
        }

        public static string GetResourceString(string AKey)
        {
            // Returns "" when the key is missing or its resource is not a string.
            return (FindAppResource(AKey) as string) ?? "";
        }

        public static ImageSource GetResourceImageBrush(string AKey)
        {
            return FindAppResource(AKey) as ImageSource;
        }

        public static SolidColorBrush GetResourceSolidColorBrush(string AKey)
        {
            return FindAppResource(AKey) as SolidColorBrush;
        }

        public static Style GetResourceStyle(string AKey)
        {
            return FindAppResource(AKey) as Style;
        }

        public static double GetResourceDouble(string AKey)
        {
            object value = FindAppResource(AKey);
            // Only a boxed double passes; an integer resource or a missing key gives 0.
            return (value is double) ? (double)value : 0;
        }

        public static Brush GetMainPageFontColor()
        {
            return GetResourceSolidColorBrush("MainFontBrush");
        }

        public static Brush GetMainPageDisabledFontColor()
        {
            return GetResourceSolidColorBrush("MainFontDisableBrush");
        }

        public static Brush GetComboboxTextColor()
        {
            return GetResourceSolidColorBrush("ComboboxTextBrush");
        }

        public static Brush GetStandardPresetTextColor()
        {
            return GetResourceSolidColorBrush("StandardPresetTextBrush");
        }

        public static SolidColorBrush GetAlertTextColor()
        {
            return GetResourceSolidColorBrush("AlertTextBrush");
        }

        /// <summary>
        /// The name shown for settings that match no saved preset or profile.
        /// </summary>
        public static string GetCustomPresetName()
        {
            return GetResourceString("resStrCustom");
        }

        public static string GetMenuTextRunAtStartup()
        {
            string strText = GetResourceString("resStrRunAtStartup");
            return ProductInfo.IsUseUpperCaseForMenuText() ? strText.ToUpper() : strText;
        }

        /// <summary>
        /// The name of a speaker configuration (see SpkConfig*), "" for one that is not offered.
        /// </summary>
        public static string GetSpeakerConfigStr(uint ASpkConfig)
        {
            // The bare tags are tested first because their low 12 bits are 0 and would otherwise
            // match no case.
            if (ASpkConfig == SpkConfigBuiltInSpeakers)
                return GetResourceString("resStrBuildInSpeakers");
            if (ASpkConfig == SpkConfigHeadphones)
                return GetResourceString("resStrHeadphones");
            // Tagged values fall through to their channel mask: 0x80000003 gives headphones,
            // 0x40000003 stereo, and 0x8000003F 5.1, since the headphone bit matters only for 0x3.
            switch (ASpkConfig & 0xFFF)
            {
                case 0x3:
                    return GetResourceString(((ASpkConfig & SpkConfigHeadphones) != 0) ? "resStrHeadphones" : "resStrStereo");
                case 0x33:
                    return GetResourceString("resStrQuadraphonic");
                case 0x3F:
                case 0x60F:
                    return GetResourceString("resStr51Surround");
                case 0xFF:
                case 0x63F:
                    return GetResourceString("resStr71Surround");
            }
            // Any other mask, such as 0x7, gets "".
            return "";
        }

        public static bool IsBuiltInSpeakers(uint ASpkConfig)
        {
            // The built-in tag combined with channel bits, such as 0x40000003, does not count as
            // built-in speakers here.
            return ASpkConfig == SpkConfigBuiltInSpeakers;
        }

        #endregion

        #region Themes

        static ResourceDictionary LoadThemeDictionary(string ATheme)
        {
            try
            {
                // Setting Source loads the XAML at once, so a missing or broken theme throws here
                // and becomes null; "Blue" resolves to /Meltazo;component/Themes/Blue.xaml.
                return new ResourceDictionary() { Source = new Uri("/Meltazo;component" + ThemeFolder + ATheme + ".xaml", UriKind.Relative) };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces the theme dictionary in the application resources and remembers the choice.
        /// False for a theme the product does not offer or that cannot be loaded.
        /// </summary>
        public static bool LoadTheme(string ATheme)
        {
            // An unavailable theme is refused before anything is loaded.
            if (string.IsNullOrEmpty(ATheme) || !CheckThemeAvailability(ATheme))
                return false;
            ResourceDictionary theme = LoadThemeDictionary(ATheme);
            // Failure returns before the current theme is removed, so the old look stays.
            if (theme == null)
                return false;
            Collection<ResourceDictionary> dictionaries = Application.Current.Resources.MergedDictionaries;
            // Walks backwards so RemoveAt does not skip the entry that slides into the removed
            // slot. Every merged dictionary from the theme folder is removed, not just the one
            // loaded last.
            for (int i = dictionaries.Count - 1; i >= 0; i--)
            {
                if ((dictionaries[i].Source != null) && dictionaries[i].Source.OriginalString.Contains(ThemeFolder))
                    dictionaries.RemoveAt(i);
            }
            // Added last, so among the merged dictionaries its keys take precedence.
            dictionaries.Add(theme);
            CurrentTheme = ATheme;
            // Persisted so that GetRegTheme can read it on a later start.
            SetCurrentUserRegistryKey("", RegValueTheme, ATheme);
            return true;
        }

        public static void LoadDefaultTheme()
        {
            // The default always passes CheckThemeAvailability, so only an empty default or a load
            // failure leaves the theme unchanged; the result is ignored.
            LoadTheme(ProductInfo.GetDefaultTheme());
        }

        public static string GetCurrentColorThemeStr()
        {
            return CurrentTheme;
        }

        public static string GetRegTheme()
        {
            return GetCurrentUserRegistryKey("", RegValueTheme, "");
        }

        /// <summary>
        /// A product offers its default theme; a product whose default is a Zeta colour offers
        /// every Zeta colour. The theme test offers all.
        /// </summary>
        public static bool CheckThemeAvailability(string ATheme)
        {
            if (bThemeTest)
                return true;
            string strDefault = ProductInfo.GetDefaultTheme();
            if (ATheme == strDefault)
                return true;
            // For example, with default ZetaRed, ZetaCyan is offered but Blue is not; with default
            // Blue, only Blue is.
            return (Array.IndexOf(ZetaThemes, strDefault) >= 0) && (Array.IndexOf(ZetaThemes, ATheme) >= 0);
        }

        #endregion

        #region Device controls

        public static void SetMeltazoControl(MeltazoControl ACtrl)
        {
            // Binds the control that every device helper below reads; passing null returns them to
            // their fallbacks.
            MalCtrl = ACtrl;
        }

        public static MeltazoControlID GetEffectMeltazoID(uint AFeatureID, uint AParamID)
        {
            // Maps a feature and parameter pair through MeltazoControl without needing a bound
            // control.
            return MeltazoControl.GetMeltazoControlID(AFeatureID, AParamID);
        }

        /// <summary>
        /// True when the bound device has the control.
        /// </summary>
        public static bool ValidateFeature(MeltazoControlID AID)
        {
            // False while no MeltazoControl is bound.
            return (MalCtrl != null) && MalCtrl.ValidateParamInfo(AID);
        }

        /// <summary>
        /// Shows and enables the element when the device has the control, else collapses and
        /// disables it.
        /// </summary>
        public static void ValidateControl(MeltazoControlID AID, UIElement AElement)
        {
            bool bValid = ValidateFeature(AID);
            // Collapsed, unlike Hidden, frees the layout space.
            AElement.Visibility = bValid ? Visibility.Visible : Visibility.Collapsed;
            AElement.IsEnabled = bValid;
        }

        /// <summary>
        /// The dial shows whole numbers: a 0..1 fraction is shown in hundredths.
        /// </summary>
        public static void InitializeSlider(MeltazoControlID AID, CircularSliderControl ASlider)
        {
            double dValue, dMin, dMax, dStep;
            uint nType;
            // When the range cannot be read, the slider keeps its current limits.
            if ((MalCtrl != null) && MalCtrl.GetParamInfoRange(AID, out dValue, out dMin, out dMax, out dStep, out nType))
            {
                // Only dMax decides the scale: 0..1 becomes 0..100 and -1..1 becomes -100..100,
                // while -12..12 stays as it is.
                double dScale = (dMax <= 1) ? 100 : 1;
                // Math.Round picks the nearest whole number before the cast, with halves going to
                // even: 0.125 x 100 = 12.5 becomes 12.
                ASlider.Minimum = (int)Math.Round(dMin * dScale);
                ASlider.Maximum = (int)Math.Round(dMax * dScale);
            }
        }

        public static void InitializeSlider(MeltazoControlID AID, CTSlider ASlider)
        {
            // CTSlider and CTHSlider both go to the RangeBase version, which applies the range
            // unscaled.
            InitializeRangeSlider(AID, ASlider);
        }

        public static void InitializeSlider(MeltazoControlID AID, CTHSlider ASlider)
        {
            InitializeRangeSlider(AID, ASlider);
        }

        static void InitializeRangeSlider(MeltazoControlID AID, RangeBase ASlider)
        {
            double dValue, dMin, dMax, dStep;
            uint nType;
            if ((MalCtrl != null) && MalCtrl.GetParamInfoRange(AID, out dValue, out dMin, out dMax, out dStep, out nType))
            {
                ASlider.Minimum = dMin;
                ASlider.Maximum = dMax;
                // A step of 0 or less leaves the slider's own SmallChange and LargeChange.
                if (dStep > 0)
                {
                    ASlider.SmallChange = dStep;
                    ASlider.LargeChange = dStep;
                }
            }
        }

        public static void UpdateToggleButtonValue(MeltazoControlID AID, ToggleButton AButton)
        {
            bool bValue;
            // No device or a failed read shows the switch as off.
            if ((MalCtrl != null) && MalCtrl.GetParamBool(AID, out bValue))
                AButton.IsChecked = bValue;
            else
                AButton.IsChecked = false;
        }

        public static void UpdateCheckboxValue(MeltazoControlID AID, CheckBox ACheckBox)
        {
            // CheckBox derives from ToggleButton, so the same read serves both.
            UpdateToggleButtonValue(AID, ACheckBox);
        }

        /// <summary>
        /// The slider is usable only while the feature's switch is on.
        /// </summary>
        public static void UpdateFeatureValue(MeltazoControlID AID, CTHSlider ASlider)
        {
            bool bEnable;
            // No device or a failed read disables the slider.
            if ((MalCtrl == null) || !MalCtrl.GetParamBool(AID, out bEnable))
                bEnable = false;
            ASlider.IsEnabled = bEnable;
            // Setting IsHitTestVisible to false also stops mouse input from reaching the slider.
            ASlider.IsHitTestVisible = bEnable;
        }

        public static bool HasBatterySupport()
        {
            return ValidateFeature(MeltazoControlID.BatteryInfo);
        }

        static bool ValidateAnyFeature(params MeltazoControlID[] AIDs)
        {
            // Stops at the first control the device has; an empty list gives false.
            foreach (MeltazoControlID id in AIDs)
            {
                if (ValidateFeature(id))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the bound device (or the product) has what the page controls.
        /// </summary>
        public static bool HasFeaturesPage(MeltazoFeaturesID AID)
        {
            SoundCoreObject scObject;
            switch (AID)
            {
                // A feature page and its demo page both appear when any one of the listed switches
                // exists.
                case MeltazoFeaturesID.THXTruStudioPro:
                case MeltazoFeaturesID.THXDemoPage:
                    return ValidateAnyFeature(MeltazoControlID.THXSurroundEnable, MeltazoControlID.THXSimpleSurroundEnable, MeltazoControlID.THXCrystalEnable,
                        MeltazoControlID.THXBassEnable, MeltazoControlID.THXDlgPlusEnable, MeltazoControlID.THXSmrtVolEnable);
                case MeltazoFeaturesID.MicLineIn:
                case MeltazoFeaturesID.CrystalVoiceDemoPage:
                    return ValidateAnyFeature(MeltazoControlID.MicNoiseEnable, MeltazoControlID.MicEchoEnable, MeltazoControlID.MicVoiceFcsEnable,
                        MeltazoControlID.MicSmrtVolEnable, MeltazoControlID.MicVoiceFXEnable);
                case MeltazoFeaturesID.ScoutMode:
                    return ValidateFeature(MeltazoControlID.ScoutModeOnOff);
                case MeltazoFeaturesID.SpeakerHeadphone:
                    return ValidateFeature(MeltazoControlID.SpkConfig);
                case MeltazoFeaturesID.Cinematic:
                    return ValidateAnyFeature(MeltazoControlID.CineEncDDLEnable, MeltazoControlID.CineEncDTSEnable, MeltazoControlID.CineDecDRCMode);
                case MeltazoFeaturesID.Mixer:
                    return ValidateAnyFeature(MeltazoControlID.MixerEnumMultiplexInputs, MeltazoControlID.MixerEnumDirectMonitorSource);
                case MeltazoFeaturesID.Equalizer:
                case MeltazoFeaturesID.SBXEqualizer:
                    return ValidateFeature(MeltazoControlID.EqualizerEnable);
                case MeltazoFeaturesID.Karaoke:
                    return ValidateFeature(MeltazoControlID.PitchShiftFactor);
                case MeltazoFeaturesID.JackSetup:
                    return ValidateFeature(MeltazoControlID.JackDeviceConfig);
                case MeltazoFeaturesID.EAXReverb:
                    return ValidateFeature(MeltazoControlID.EAXEnvEnable);
                case MeltazoFeaturesID.AdvanceFeatures:
                    return ValidateAnyFeature(MeltazoControlID.AdvBitMatch, MeltazoControlID.AdvSpdifOutSource, MeltazoControlID.AdvUSBPowerOverdrive,
                        MeltazoControlID.AdvBluetoothAutoConnect, MeltazoControlID.AdvLEDMode, MeltazoControlID.SpkDirectMode);
                case MeltazoFeaturesID.SBGamingPage:
                    return ProductInfo.SupportSBGamingPage();
                case MeltazoFeaturesID.HWSpkProfile:
                    // Profile pages ask the current playback or recording sound-core object, not
                    // the bound control, and a missing object means no page.
                    scObject = (MalCtrl != null) ? MalCtrl.GetCurrentPlaybackSoundcoreObject() : null;
                    return (scObject != null) && scObject.ValidateParamInfo(MeltazoControlID.ProfileNum);
                case MeltazoFeaturesID.HWMicProfile:
                    scObject = (MalCtrl != null) ? MalCtrl.GetCurrentRecordingSoundcoreObject() : null;
                    return (scObject != null) && scObject.ValidateParamInfo(MeltazoControlID.ProfileNum);
                case MeltazoFeaturesID.ProductPage:
                    return ProductInfo.ShowProductPage();
                case MeltazoFeaturesID.Profile:
                    return ProductInfo.SupportAppProfile();
            }
            // Any page ID not listed is treated as absent.
            return false;
        }

        #endregion

        #region Devices

        /// <summary>
        /// Every supported adapter the audio-endpoint library finds, and with AIncludeCurrent the
        /// device in use as well. False when the list stays empty.
        /// </summary>
        public static bool GetSupportedDeviceList(List<StDeviceInfo> AList, bool AIncludeCurrent)
        {
            // AList is appended to, not cleared, so the return value also counts entries it held
            // before the call.
            if (AIncludeCurrent && !string.IsNullOrEmpty(CurrentDevice.DeviceID))
                AList.Add(CurrentDevice);
            foreach (string strAdapterName in MalLgcyLib.GetSupportedAdapterNames())
            {
                // With AIncludeCurrent, the current device is added once, ahead of the adapters,
                // and skipped among them. Without it, every adapter is added, the current one
                // included.
                if (strAdapterName != CurrentDevice.DeviceID || !AIncludeCurrent)
                    AList.Add(new StDeviceInfo() { DeviceID = strAdapterName, DisplayName = strAdapterName });
            }
            return AList.Count > 0;
        }

        public static StDeviceInfo GetCurrentDevice()
        {
            return CurrentDevice;
        }

        public static void InitializeCurrentDevice(StDeviceInfo ADevice)
        {
            // Stored as given; GetCurrentDevice and GetSupportedDeviceList read it back.
            CurrentDevice = ADevice;
        }

        #endregion

        #region Dialogs and programs

        public static MessageBoxResult ShowMessageBox(string AText, string ACaption, MessageBoxButton AButton)
        {
            return MessageBox.Show(AText, ACaption, AButton);
        }

        public static MessageBoxResult ShowMessageBoxWithOwner(string AText, string ACaption, Window AOwner, MessageBoxButton AButton)
        {
            // Without an owner, the box is shown on its own.
            if (AOwner == null)
                return MessageBox.Show(AText, ACaption, AButton);
            return MessageBox.Show(AOwner, AText, ACaption, AButton);
        }

        /// <summary>
        /// Opens a web address or a file with the program Windows has for it.
        /// </summary>
        public static void ProcessStart(string ATarget)
        {
            try
            {
                // Shell execute lets a web address or a document open with its associated program,
                // which a direct process start cannot do.
                Process.Start(new ProcessStartInfo(ATarget) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                // A failure is only logged; the caller is not told.
                Util.PrintDebug("Fail to open " + ATarget + ": " + e.Message);
            }
        }

        static void RunProgramBesideExe(string AFilename)
        {
            // BaseDirectory is the application's folder, independent of the working directory.
            string strProgram = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AFilename);
            // Checked first so that a missing program logs a short note instead of a launch error.
            if (File.Exists(strProgram))
                ProcessStart(strProgram);
            else
                Util.PrintDebug(AFilename + " is not installed");
        }

        public static void RunDemoAppDialog()
        {
            RunProgramBesideExe(DemoAppFilename);
        }

        /// <summary>
        /// Starts the product's activation program; the licence stays with it.
        /// </summary>
        public static void RunActivationMgrDialog()
        {
            RunProgramBesideExe(ActivationMgrFilename);
        }

        /// <summary>
        /// Asks for a name in a small dialog at the screen position (centred over the main page
        /// when both are 0). OK stays disabled while the name is empty or holds one of
        /// AInvalidChars; AMaxLength 0 means no limit. True with the trimmed name in AName on OK.
        /// </summary>
        public static bool GetPresetSaveName(double AScreenX, double AScreenY, int AMaxLength, char[] AInvalidChars, ref string AName)
        {
            Window dlg = new Window();
            dlg.Title = App.AppTitle;
            // Both sizes come from theme resources, and GetResourceDouble gives 0 when one is
            // missing.
            dlg.Width = GetResourceDouble("SavePresetDialogWidth");
            dlg.Height = GetResourceDouble("SavePresetDialogHeight");
            dlg.ResizeMode = ResizeMode.NoResize;
            dlg.WindowStyle = WindowStyle.ToolWindow;
            dlg.ShowInTaskbar = false;
            // A hidden main window gets no owner, so a 0, 0 request then leaves the dialog at the
            // screen's top-left corner.
            if ((Application.Current.MainWindow != null) && Application.Current.MainWindow.IsVisible)
                dlg.Owner = Application.Current.MainWindow;
            // For example, owner Left 100, page offset 20, MainPageWidth 400 and dialog width 200
            // put Left at 100 + 20 + (400 - 200) / 2 = 220.
            if ((AScreenX == 0) && (AScreenY == 0) && (dlg.Owner != null))
            {
                // Centred over the main page, as ProfileMenuPage places it.
                AScreenX = dlg.Owner.Left + WindowUtil.PagePosition.X + (GetResourceDouble("MainPageWidth") - dlg.Width) / 2;
                AScreenY = dlg.Owner.Top + WindowUtil.PagePosition.Y + (GetResourceDouble("MainPageHeight") - dlg.Height) / 2;
            }
            // Manual placement is needed for Left and Top to take effect.
            dlg.WindowStartupLocation = WindowStartupLocation.Manual;
            dlg.Left = AScreenX;
            dlg.Top = AScreenY;

            // A null AName starts the box empty.
            TextBox txtName = new TextBox() { Text = AName ?? "", MaxLength = AMaxLength, Margin = new Thickness(12) };
            Button btnOK = new Button() { Content = GetResourceString("resStrOK"), IsDefault = true, MinWidth = 80, Margin = new Thickness(12, 0, 12, 12), HorizontalAlignment = HorizontalAlignment.Right };
            txtName.TextChanged += (s, e) =>
            {
                string strName = txtName.Text.Trim();
                // Checked on every edit; trimming means a name made only of spaces keeps OK
                // disabled.
                btnOK.IsEnabled = (strName != "") && (strName.IndexOfAny(AInvalidChars) < 0);
            };
            // Sets the starting state for the suggested name, since TextChanged has not fired yet.
            btnOK.IsEnabled = (txtName.Text.Trim() != "") && (txtName.Text.IndexOfAny(AInvalidChars) < 0);
            // Setting DialogResult closes the dialog; IsDefault lets Enter do the same.
            btnOK.Click += (s, e) => dlg.DialogResult = true;
            dlg.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                    dlg.DialogResult = false;
            };
            StackPanel panel = new StackPanel();
            panel.Children.Add(txtName);
            panel.Children.Add(btnOK);
            dlg.Content = panel;
            dlg.Loaded += (s, e) =>
            {
                txtName.Focus();
                // Selecting all lets typing replace the suggested name at once.
                txtName.SelectAll();
            };

            // The close button also gives a non-true result, handled like Escape.
            if (dlg.ShowDialog() == true)
            {
                // Only a confirmed dialog writes AName, trimmed of surrounding spaces.
                AName = txtName.Text.Trim();
                return true;
            }
            return false;
        }

        #endregion
    }

    public static class WindowUtil
    {
        /// <summary>
        /// Stays (0, 0) until SetPagePosition is called.
        /// </summary>
        static Point _PagePosition = new Point(0, 0);

        /// <summary>
        /// Where the pages sit inside the main window.
        /// </summary>
        public static Point PagePosition
        {
            get { return _PagePosition; }
        }

        public static void SetPagePosition(Point APosition)
        {
            // Read by GetPresetSaveName when it centres the prompt over the main page.
            _PagePosition = APosition;
        }
    }

    public static class ProductUtil
    {
        const string UokePatchFilename = "UokePatch.exe";

        /// <summary>
        /// For the Uoke product, runs the patch program installed beside the executable on the
        /// playback endpoint being initialised.
        /// </summary>
        public static void RunUokePatch(string APlaybackEndpointID)
        {
            // Only one product ID with a non-empty endpoint ID goes on; a missing program is
            // skipped silently.
            if ((ProductInfo.GetMeltazoProductID() != MeltazoProductID.Uoke) || string.IsNullOrEmpty(APlaybackEndpointID))
                return;
            string strPatch = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UokePatchFilename);
            if (!File.Exists(strPatch))
                return;
            try
            {
                // The endpoint ID is quoted so it reaches the program as one argument; the program
                // runs without a window and is not waited for.
                Process.Start(new ProcessStartInfo(strPatch, "\"" + APlaybackEndpointID + "\"") { UseShellExecute = false, CreateNoWindow = true });
            }
            catch (Exception e)
            {
                Util.PrintDebug("Fail to run " + UokePatchFilename + ": " + e.Message);
            }
        }
    }
}
