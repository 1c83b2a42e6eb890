/*
 * Works out which audio product this build of the application serves, then answers feature,
 * branding and layout questions for that product from static state. LoadProductInfo reads a
 * product GUID from an INI-style .dat file named after the executable and maps it to a
 * MeltazoProductID. It also sets App.AppID and builds a supported-software bit mask.
 * SetApplicationVariables then caches category flags derived from the same product ID. Almost
 * every other method is a lookup on MalProductID, on those cached flags, or on a caller-supplied
 * hardware ID string compared with the MalHWID constants. Because all of it is static, the last
 * successful load decides every later answer in the process.
 */
using System;
using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// A class to get information of the active product
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// Returned only by GetLicenseID, and only when the product is HunterAnalog; every other
        /// product gets an empty string.
        /// </summary>
        const string HALicenseID = "LICENSE_ID_PLACEHOLDER";
        /// <summary>
        /// GUID strings that a .dat file may name. Each one is a case label in LoadProductInfo, so
        /// they must stay compile-time constants with distinct values, because C# rejects duplicate
        /// case labels. Matching is an exact, case-sensitive string comparison. A .dat value that
        /// differs only in letter case, for example in the lowercase characters of MalAppGUIDMB5 or
        /// MalAppGUIDHunterAnalog, is not recognized, and LoadProductInfo returns false.
        /// </summary>
        const string MalAppGUIDMORB = "B5596D00-E342-4957-9FED-74DD5308B433";
        const string MalAppGUIDSaturn = "53ACE671-9A2A-44B3-A00F-061B5D2F7895";
        const string MalAppGUIDSaturnSBX = "818682E3-C06D-407B-A420-30D852995962";
        const string MalAppGUIDMercury = "CE445A55-295B-406C-B311-E61CEA2E270A";
        const string MalAppGUIDSBReconi = "71D14FC8-1DE4-4AEF-8C3A-5D66C3A6B6CE";
        const string MalAppGUIDSBReconiSBX = "5EA2C4D8-8CAF-4367-B9ED-29A8E53223BD";
        const string MalAppGUIDMars = "5D33F534-CD33-42BD-A875-394DE7396FA0";
        const string MalAppGUIDIronman = "7D98469B-250A-44D0-9B26-CD30A1EEC80B";
        const string MalAppGUIDIronmanSBX = "E3C8D1FF-9532-45D2-8BBC-689C3680623C";
        const string MalAppGUIDSW20 = "BCE5E480-6036-4A82-978C-683C764562B8";
        const string MalAppGUIDZeta = "BB5C7E6E-D2D2-4A6C-9E54-118201456D0C";
        const string MalAppGUIDU2 = "E7D71418-3AF6-4848-8803-2082AC65E82A";
        const string MalAppGUIDUoke = "C2576D4A-A62B-452A-A8C8-D735EDA77C17";
        const string MalAppGUIDC4 = "C4E42121-9F98-4B2F-823B-D3A65CA80972";
        const string MalAppGUIDESeries = "E9172A92-D19B-4015-A821-02A9619F742F";
        const string MalAppGUIDRSeries = "2C2011FA-F8ED-459D-BED9-A9FC988343DB";
        const string MalAppGUIDBlasterX = "FF5D627E-8012-4ECF-9F98-E587EC857AAE";
        const string MalAppGUIDAce = "A7A0EC67-3448-4500-BA52-C980E2BE6D86";
        const string MalAppGUIDU1 = "3A56C354-1FCF-4064-B429-B4D59B33F911";
        const string MalAppGUIDSBX50 = "DE599F96-0004-43DE-9E42-C1CAE20954BF";
        const string MalAppGUIDVortex = "EF9A00F8-B52A-4CCB-92A6-76F020A923B8";
        const string MalAppGUIDZxRi = "E1911E91-1876-4AFF-BB37-918E88A39B85";
        const string MalAppGUIDMB5 = "2C6FE110-DD6B-43fe-B9C0-D0352401FE6F";
        const string MalAppGUIDHunterAnalog = "69A95BEB-D546-4cf8-BDA4-57C396745987";
        const string MalAppGUIDHunterUSB = "69820E50-D662-451F-B477-EEF3A0807E06";
        const string MalAppGUIDApollo8 = "3E430A04-F545-4F3D-BCB4-400F8525FC1D";
        const string MalAppGUIDApollo18 = "4E6AA291-AB2B-48CC-BDD5-051C7534DDD7";
        const string MalAppGUIDApollo28 = "DC2544CA-5537-4DF3-8BAD-C4B3A7751698";
        const string MalAppGUIDMeltazo = "A6FEC909-56E7-42E9-A066-B795CB7D1D3C";

        /// <summary>
        /// Display names returned by GetAppID and stored in App.AppID; GetAppDataFolderName also
        /// turns them into a folder name. Unlike the GUIDs, these are not case labels, so two may
        /// share text. MalAppIDMORB and MalAppIDMeltazo do, which gives both products the same
        /// name.
        /// </summary>
        const string MalAppIDMORB = "Meltazo Audio Control Panel";
        const string MalAppIDSaturn = "Sound Blaster Recon3D PCIe Control Panel";
        const string MalAppIDSaturnSBX = "Sound Blaster Recon3D PCIe SBX Control Panel";
        const string MalAppIDMercury = "Sound Blaster Z-Series Control Panel";
        const string MalAppIDSBReconi = "Sound Blaster Recon3Di Control Panel";
        const string MalAppIDSBReconiSBX = "Sound Blaster Recon3Di SBX Control Panel";
        const string MalAppIDMars = "Sound Blaster Audigy Fx Control Panel";
        const string MalAppIDIronman = "Sound Blaster Recon3D Control Panel";
        const string MalAppIDIronmanSBX = "Sound Blaster Recon3D SBX Control Panel";
        const string MalAppIDSW20 = "Sound BlasterAxx Control Panel";
        const string MalAppIDZeta = "Sound Blaster EVO Control Panel";
        const string MalAppIDU2 = "Sound Blaster Omni Control Panel";
        const string MalAppIDUoke = "Sound Blaster R3/A6U Control Panel";
        const string MalAppIDC4 = "Sound Blaster Play! 2 Control Panel";
        const string MalAppIDESeries = "Sound Blaster E-Series Control Panel";
        const string MalAppIDRSeries = "Sound Blaster R-Series Control Panel";
        const string MalAppIDBlasterX = "BlasterX Acoustic Engine Pro";
        const string MalAppIDAce = "Sound Blaster Control Panel";
        const string MalAppIDU1 = "Sound Blaster X7 Control Panel";
        const string MalAppIDSBX50 = "Sound Blaster FRee Control Panel";
        const string MalAppIDVortex = "Sound Blaster JAM Control Panel";
        const string MalAppIDZxRi = "Sound Blaster ZxRi Control Panel";
        const string MalAppIDMB5 = "Sound Blaster X-Fi MB5";
        const string MalAppIDHunterAnalog = "BlasterX Acoustic Engine";
        const string MalAppIDHunterUSB = "BlasterX USB Acoustic Engine";
        const string MalAppIDApollo8 = "THX TruStudio Control Panel";
        const string MalAppIDApollo18 = "THX TruStudio Pro Control Panel";
        const string MalAppIDApollo28 = "Sound Blaster X-Fi MB 3 Control Panel";
        const string MalAppIDMeltazo = "Meltazo Audio Control Panel";

        /// <summary>
        /// Product in effect. It starts as Apollo18, and LoadProductInfo changes it only when it
        /// finds a known GUID, so without a successful load every lookup below answers as it would
        /// for Apollo18.
        /// </summary>
        private static MeltazoProductID MalProductID = MeltazoProductID.Apollo18;
        /// <summary>
        /// Set together with MalProductID, and only on a successful load; until then GetAppGUID
        /// returns an empty string.
        /// </summary>
        private static string CurrentAppGUID = "";
        /// <summary>
        /// Bit mask built from CTGetPdtLibrary constants. SetSupportedSoftwareFlag rebuilds it from
        /// scratch on every successful load, so no bits carry over from an earlier product.
        /// </summary>
        private static ulong SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_None;
        /// <summary>
        /// Hardware ID strings compared by exact equality with the AHardwareID arguments of the
        /// per-device methods. Several are case labels in GetProductLogo, GetDeviceLogo and
        /// GetDeviceImageSource, so they must stay constants with distinct values.
        /// </summary>
        const string MalHWIDSW20 = "USB_VID_041E_PID_30C2";
        const string MalHWIDSW10 = "USB_VID_041E_PID_30C5";
        const string MalHWIDSW8 = "USB_VID_041E_PID_30C4";     
        const string MalHWIDSW15 = "USB_VID_041E_PID_30C6";      
        const string MalHWIDSW12 = "USB_VID_041E_PID_30C7";
        const string MalHWIDSilverbolt = "USB_VID_041E_PID_3229";
        const string MalHWIDZetaWireless = "USB_VID_041E_PID_322A";
        const string MalHWIDZetaWirelessLite = "USB_VID_041E_PID_3228";
        const string MalHWIDZetaUSB = "USB_VID_041E_PID_3227";
        const string MalHWIDU2 = "USB_VID_041E_PID_322C";
        const string MalHWIDUoke = "USB_VID_041E_PID_322B";
        const string MalHWIDC4 = "USB_VID_041E_PID_323D";
        const string MalHWIDU3A = "USB_VID_041E_PID_323B";
        const string MalHWIDU3B = "USB_VID_041E_PID_323E";
        const string MalHWIDU3C = "USB_VID_041E_PID_323C";
        const string MalHWIDUMic = "USB_VID_041E_PID_323F";
        const string MalHWIDU1 = "USB_VID_041E_PID_323A";
        const string MalHWIDVortex = "USB_VID_041E_PID_3241"; 
        /// <summary>
        /// Public, unlike the hardware IDs above, so other classes can compare against them as
        /// well. In this class they drive the per-device answers for XPlus mode, hybrid profiles,
        /// recording-only devices, master on/off control and product logos.
        /// </summary>
        public const string MalHWIDH7 = "USB_VID_041E_PID_3242";
        public const string MalHWIDH7PS4 = "USB_VID_041E_PID_3248";
        public const string MalHWIDG5 = "USB_VID_041E_PID_3243";
        public const string MalHWIDG1 = "USB_VID_041E_PID_3245";
        public const string MalHWIDG1PS4 = "USB_VID_041E_PID_3249";
        public const string MalHWIDMegazord = "USB_VID_041E_PID_409B";
        public const string MalHWIDKratos1 = "USB_VID_0D8C_PID_0043";
        public const string MalHWIDKratos2 = "USB_VID_0D8C_PID_0014";
        public const string MalHWIDMars = "HDAUDIO_VEN_10EC_DEV_0899_SUBSYS_11020041";
        public const string GA_Megazord = @"UA-XXXXXXXX-X";
        /// <summary>
        /// Cached category flags, written only by SetApplicationVariables. Until it runs, each
        /// keeps its initializer. The getters that simply return one of them therefore report
        /// false, except SupportWindowsMasterVolumeControl, which reports true.
        /// </summary>
        private static bool VarHostBasedProduct = false;
        private static bool VarUSBProduct = false;
        private static bool VarMeltazoCardProduct = false;
        private static bool VarHeadsetProduct = false;
        private static bool VarAdapterCentric = false;
        private static bool VarUIGeneration2 = false;
        private static bool VarUIGeneration3 = false;
        private static bool VarShowXFiBrand = false;
        private static bool VarShowWindowsMasterVolume = true;

        /// <summary>
        /// Loads the product from disk. The path is the executable's name without extension plus
        /// ".dat", inside the application base directory; for example, an executable named X.exe
        /// reads X.dat next to it. Returns false and changes nothing when the file is absent, when
        /// the key under Settings is missing or empty, or when the GUID matches no case. It does
        /// not call SetApplicationVariables, so the caller must run that afterwards for the cached
        /// flags to match the new product.
        /// </summary>
        public static bool LoadProductInfo()
        {
            string appExeNameDat = Util.GetAppExeNameWithoutExt() + @".dat";
            string appexeDat = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, appExeNameDat);
            if (System.IO.File.Exists(appexeDat))
            {
                // With an empty default, a missing key and an empty value take the same path: the
                // test below fails and the method falls through to return false.
                string defString = "";
                string strGUID = Util.GetIniFileString(appexeDat, @"Settings", @"6B18CF79-E415-44AF-A908-3641FB1A314E", defString);
                if (strGUID != "")
                {
                    // An unrecognized GUID leaves through the default case before any assignment
                    // after the switch. MalProductID, App.AppID, CurrentAppGUID and the flag mask
                    // therefore keep their previous values.
                    switch (strGUID)
                    {
                        case MalAppGUIDMORB:
                            MalProductID = MeltazoProductID.MORB;
                            break;

                        case MalAppGUIDSaturn:
                            MalProductID = MeltazoProductID.Saturn;
                            break;

                        case MalAppGUIDSaturnSBX:
                            MalProductID = MeltazoProductID.SaturnSBX;
                            break;

                        case MalAppGUIDMercury:
                            MalProductID = MeltazoProductID.Mercury;
                            break;

                        case MalAppGUIDSBReconi:
                            MalProductID = MeltazoProductID.SBReconi;
                            break;

                        case MalAppGUIDSBReconiSBX:
                            MalProductID = MeltazoProductID.SBReconiSBX;
                            break;

                        case MalAppGUIDMars:
                            MalProductID = MeltazoProductID.Mars;
                            break;

                        case MalAppGUIDIronman:
                            MalProductID = MeltazoProductID.Ironman;
                            break;

                        case MalAppGUIDIronmanSBX:
                            MalProductID = MeltazoProductID.IronmanSBX;
                            break;

                        case MalAppGUIDSW20:
                            MalProductID = MeltazoProductID.SW20;
                            break;

                        case MalAppGUIDZeta:
                            MalProductID = MeltazoProductID.Zeta;
                            break;

                        case MalAppGUIDU2:
                            MalProductID = MeltazoProductID.U2;
                            break;

                        case MalAppGUIDUoke:
                            MalProductID = MeltazoProductID.Uoke;
                            break;

                        case MalAppGUIDC4:
                            MalProductID = MeltazoProductID.C4;
                            break;

                        case MalAppGUIDESeries:
                            MalProductID = MeltazoProductID.ESeries;
                            break;

                        case MalAppGUIDRSeries:
                            MalProductID = MeltazoProductID.RSeries;
                            break;

                        case MalAppGUIDBlasterX:
                            MalProductID = MeltazoProductID.BlasterX;
                            break;

                        case MalAppGUIDAce:
                            MalProductID = MeltazoProductID.Ace;
                            break;

                        case MalAppGUIDU1:
                            MalProductID = MeltazoProductID.U1;
                            break;

                        case MalAppGUIDSBX50:
                            MalProductID = MeltazoProductID.SBX50;
                            break;

                        case MalAppGUIDVortex:
                            MalProductID = MeltazoProductID.Vortex;
                            break;

                        case MalAppGUIDZxRi:
                            MalProductID = MeltazoProductID.ZxRi;
                            break;

                        case MalAppGUIDMB5:
                            MalProductID = MeltazoProductID.MB5;
                            break;

                        case MalAppGUIDHunterAnalog:
                            MalProductID = MeltazoProductID.HunterAnalog;
                            break;

                        case MalAppGUIDHunterUSB:
                            MalProductID = MeltazoProductID.HunterUSB;
                            break;

                        case MalAppGUIDApollo28:
                            MalProductID = MeltazoProductID.Apollo28;
                            break;

                        case MalAppGUIDApollo18:
                            MalProductID = MeltazoProductID.Apollo18;
                            break;

                        case MalAppGUIDApollo8:
                            MalProductID = MeltazoProductID.Apollo8;
                            break;

                        case MalAppGUIDMeltazo:
                            MalProductID = MeltazoProductID.Meltazo;
                            break;
                        default:
                            return false;
                    }
                    // Order matters here. The switch has just set MalProductID, and both GetAppID
                    // and SetSupportedSoftwareFlag read it, so both calls must come after the
                    // switch.
                    App.AppID = GetAppID();
                    // Stored only after a match, so CurrentAppGUID always holds one of the
                    // MalAppGUID constants or stays empty.
                    CurrentAppGUID = strGUID;
                    SetSupportedSoftwareFlag();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a folder name from App.AppID by replacing each forward slash with an underscore.
        /// MalAppIDUoke is the one display name in this class that contains a slash; the
        /// replacement makes it a single path segment instead of a nested folder. All other
        /// characters pass through unchanged.
        /// </summary>
        public static string GetAppDataFolderName()
        {
            return App.AppID.Replace(@"/", @"_");
        }

        public static MeltazoProductID GetMeltazoProductID()
        {
            return MalProductID;
        }

        public static string GetAppGUID()
        {
            return CurrentAppGUID;
        }

        /// <summary>
        /// Reads the SoftwareID key from the General section of the same .dat file that
        /// LoadProductInfo uses, re-reading the file on every call rather than caching. It returns
        /// an empty string both when the file is missing and when the key is absent, so callers
        /// cannot tell those cases apart. It does not depend on LoadProductInfo having run.
        /// </summary>
        public static string GetSoftwareID()
        {
            string appExeNameDat = Util.GetAppExeNameWithoutExt() + @".dat";
            string appexeDat = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, appExeNameDat);
            if (System.IO.File.Exists(appexeDat))
            {
                string defString = "";
                return Util.GetIniFileString(appexeDat, @"General", @"SoftwareID", defString);
            }
            return "";
        }

        /// <summary>
        /// Returns the mask last built by SetSupportedSoftwareFlag; before any successful load,
        /// that is CTSSF_None.
        /// </summary>
        public static ulong GetSupportedSoftwareFlag()
        {
            return SupportedSoftwareFlag;
        }

        /// <summary>
        /// Maps the loaded product to its display name. Any product without a case, including
        /// Meltazo itself, falls through to MalAppIDMeltazo.
        /// </summary>
        private static string GetAppID()
        {
            switch (MalProductID)
            {
                case MeltazoProductID.MORB:
                    return MalAppIDMORB;

                case MeltazoProductID.Saturn:
                    return MalAppIDSaturn;

                case MeltazoProductID.SaturnSBX:
                    return MalAppIDSaturnSBX;

                case MeltazoProductID.Mercury:
                    return MalAppIDMercury;

                case MeltazoProductID.SBReconi:
                    return MalAppIDSBReconi;

                case MeltazoProductID.SBReconiSBX:
                    return MalAppIDSBReconiSBX;

                case MeltazoProductID.Mars:
                    return MalAppIDMars;

                case MeltazoProductID.ZxRi:
                    return MalAppIDZxRi;

                case MeltazoProductID.MB5:
                    return MalAppIDMB5;

                case MeltazoProductID.HunterAnalog:
                    return MalAppIDHunterAnalog;

                case MeltazoProductID.HunterUSB:
                    return MalAppIDHunterUSB;

                case MeltazoProductID.Ironman:
                    return MalAppIDIronman;

                case MeltazoProductID.IronmanSBX:
                    return MalAppIDIronmanSBX;

                case MeltazoProductID.SW20:
                    return MalAppIDSW20;

                case MeltazoProductID.Zeta:
                    return MalAppIDZeta;

                case MeltazoProductID.U2:
                    return MalAppIDU2;

                case MeltazoProductID.Uoke:
                    return MalAppIDUoke;

                case MeltazoProductID.C4:
                    return MalAppIDC4;

                case MeltazoProductID.ESeries:
                    return MalAppIDESeries;

                case MeltazoProductID.RSeries:
                    return MalAppIDRSeries;

                case MeltazoProductID.BlasterX:
                    return MalAppIDBlasterX;

                case MeltazoProductID.Ace:
                    return MalAppIDAce;

                case MeltazoProductID.U1:
                    return MalAppIDU1;

                case MeltazoProductID.SBX50:
                    return MalAppIDSBX50;

                case MeltazoProductID.Vortex:
                    return MalAppIDVortex;

                case MeltazoProductID.Apollo8:
                    return MalAppIDApollo8;

                case MeltazoProductID.Apollo18:
                    return MalAppIDApollo18;

                case MeltazoProductID.Apollo28:
                    return MalAppIDApollo28;
                default:
                    return MalAppIDMeltazo;
            }
        }

        /// <summary>
        /// Rebuilds SupportedSoftwareFlag for the current product. It clears the mask, picks
        /// exactly one CTGetPdtLibrary constant per product (CTSSF_None for any product without a
        /// case), then may OR in the MORB bit. For example, Mercury with
        /// MeltazoUtil.AddMeltazoMORBCard returning true ends with CTSSF_SBZSeriesControlPanel |
        /// CTSSF_SBMORBControlPanel. Apollo28 with the same result ends with
        /// CTSSF_SBXFiMB3ControlPanel | CTSSF_SBMORBControlPanel.
        /// </summary>
        private static void SetSupportedSoftwareFlag()
        {
            SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_None;
            switch (GetMeltazoProductID())
            {
                case MeltazoProductID.SBReconi:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DiControlPanel;
                    break;

                case MeltazoProductID.SBReconiSBX:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DiSBXControlPanel;
                    break;

                case MeltazoProductID.Saturn:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DPCIeControlPanel;
                    break;

                case MeltazoProductID.SaturnSBX:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DPCIeSBXControlPanel;
                    break;

                case MeltazoProductID.Mercury:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBZSeriesControlPanel;
                    break;

                case MeltazoProductID.Mars:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBAudigyFXControlPanel;
                    break;

                case MeltazoProductID.MORB:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBMORBControlPanel;
                    break;

                case MeltazoProductID.Ironman:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DControlPanel;
                    break;

                case MeltazoProductID.IronmanSBX:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRecon3DSBXControlPanel;
                    break;

                case MeltazoProductID.SW20:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBAxxControlPanel;
                    break;

                case MeltazoProductID.Zeta:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBZetaSeriesControlPanel;
                    break;

                case MeltazoProductID.U2:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBU2ControlPanel;
                    break;

                case MeltazoProductID.Uoke:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBUoKeControlPanel;
                    break;

                case MeltazoProductID.C4:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBC4ControlPanel;
                    break;

                case MeltazoProductID.ESeries:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBESeriesControlPanel;
                    break;

                case MeltazoProductID.RSeries:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBRSeriesControlPanel;
                    break;

                case MeltazoProductID.BlasterX:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_BlasterXAcousticEngineProControlPanel;
                    break;

                case MeltazoProductID.Ace:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBACESeriesControlPanel;
                    break;

                case MeltazoProductID.U1:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBX7ControlPanel;
                    break;

                case MeltazoProductID.SBX50:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBX50ControlPanel;
                    break;

                case MeltazoProductID.Vortex:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBVortexControlPanel;
                    break;

                case MeltazoProductID.ZxRi:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBZxRiControlPanel;
                    break;

                case MeltazoProductID.MB5:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBXFiMB5ControlPanel;
                    break;

                case MeltazoProductID.HunterAnalog:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBHunterAnalogControlPanel;
                    break;

                case MeltazoProductID.HunterUSB:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBHunterUSBControlPanel;
                    break;

                case MeltazoProductID.Apollo28:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_SBXFiMB3ControlPanel;
                    break;

                case MeltazoProductID.Apollo18:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_THXTruStudioProControlPanel;
                    break;

                case MeltazoProductID.Apollo8:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_THXTruStudioControlPanel;
                    break;

                case MeltazoProductID.Meltazo:
                    // The Meltazo product claims every software flag, unlike the single-product
                    // cases above.
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_All;
                    break;

                default:
                    SupportedSoftwareFlag = CTGetPdtLibrary.CTSSF_None;
                    break;
            }
            // The MORB bit is added on top of whatever the product set, so a product can end up
            // supporting two control panels. For Meltazo the bit is already inside CTSSF_All.
            if (MeltazoUtil.AddMeltazoMORBCard())
                SupportedSoftwareFlag |= CTGetPdtLibrary.CTSSF_SBMORBControlPanel;
        }

        /// <summary>
        /// Caches category flags from MalProductID. Call it after LoadProductInfo, and again after
        /// any later load, because nothing else updates these fields. The categories overlap. ZxRi,
        /// for instance, comes out as a card product, adapter-centric and generation 3, while
        /// Meltazo itself is none of host-based, USB or card. Only the generation-2 flag also
        /// depends on MeltazoUtil.
        /// </summary>
        public static void SetApplicationVariables()
        {
            // Host-based products are the three Apollo values, MB5 and the two Hunter values.
            // SaveHostProfile, AllowEndpointFollowWindowsDefault and ShowMainWindowTitle return
            // this flag directly, and AllowImportExportProfile negates it.
            VarHostBasedProduct = (MalProductID == MeltazoProductID.Apollo8) || (MalProductID == MeltazoProductID.Apollo18) || (MalProductID == MeltazoProductID.Apollo28) || 
                (MalProductID == MeltazoProductID.MB5) || (MalProductID == MeltazoProductID.HunterAnalog) || (MalProductID == MeltazoProductID.HunterUSB);
            // Fourteen products count as USB. Together with the card flag, this decides
            // IsCreativeProduct and most of SupportMixerPage.
            VarUSBProduct = (MalProductID == MeltazoProductID.Ironman) || (MalProductID == MeltazoProductID.IronmanSBX) || (MalProductID == MeltazoProductID.SW20) ||
                (MalProductID == MeltazoProductID.Zeta) || (MalProductID == MeltazoProductID.U2) || (MalProductID == MeltazoProductID.Uoke) || (MalProductID == MeltazoProductID.C4) ||
                (MalProductID == MeltazoProductID.ESeries) || (MalProductID == MeltazoProductID.RSeries) || (MalProductID == MeltazoProductID.BlasterX) || (MalProductID == MeltazoProductID.Ace) ||
                (MalProductID == MeltazoProductID.U1) || (MalProductID == MeltazoProductID.SBX50) || (MalProductID == MeltazoProductID.Vortex);
            // Seven products are listed here and the next statement adds MORB, giving eight card
            // products; the two steps act as one longer expression.
            VarMeltazoCardProduct = (MalProductID == MeltazoProductID.Mercury) || (MalProductID == MeltazoProductID.ZxRi) || (MalProductID == MeltazoProductID.Saturn) || 
                (MalProductID == MeltazoProductID.SaturnSBX) || (MalProductID == MeltazoProductID.SBReconi) || (MalProductID == MeltazoProductID.SBReconiSBX) || (MalProductID == MeltazoProductID.Mars);
            VarMeltazoCardProduct = VarMeltazoCardProduct || (MalProductID == MeltazoProductID.MORB);

            // Headset overlaps other categories. Zeta and Vortex are also USB, while the two
            // Hunter values are also host-based.
            VarHeadsetProduct = (MalProductID == MeltazoProductID.Zeta) || (MalProductID == MeltazoProductID.Vortex) ||
                (MalProductID == MeltazoProductID.HunterAnalog) || (MalProductID == MeltazoProductID.HunterUSB);

            // Adapter-centric spans two categories: card products (Mercury, ZxRi) and USB products
            // (RSeries, BlasterX).
            VarAdapterCentric = (MalProductID == MeltazoProductID.Mercury) || (MalProductID == MeltazoProductID.ZxRi) || (MalProductID == MeltazoProductID.RSeries) || (MalProductID == MeltazoProductID.BlasterX);
            VarUIGeneration2 = (MalProductID == MeltazoProductID.SW20) || (MalProductID == MeltazoProductID.Zeta) || (MalProductID == MeltazoProductID.Ace) ||
                (MalProductID == MeltazoProductID.SBX50) || (MalProductID == MeltazoProductID.Vortex);
            // MeltazoUtil can force generation 2 for any product, including generation-3 ones.
            // Code that checks both generations tests generation 3 first for that reason.
            if(MeltazoUtil.SupportUIGeneration2())
                VarUIGeneration2 = true;
            // Computed after the override above and never touched by it, so ESeries, for example,
            // can have both generation flags true at once.
            VarUIGeneration3 = (MalProductID == MeltazoProductID.ESeries) || (MalProductID == MeltazoProductID.RSeries) || (MalProductID == MeltazoProductID.ZxRi) || (MalProductID == MeltazoProductID.U1);
            // True for every product except Saturn, SBReconi and Ironman. Their SBX variants are
            // not excluded and get true, as does Meltazo.
            VarShowXFiBrand = (MalProductID != MeltazoProductID.Saturn) && 
                (MalProductID != MeltazoProductID.SBReconi) &&
                (MalProductID != MeltazoProductID.Ironman);
            // Ace is the only product that hides the Windows master volume control, and this is
            // the only cached flag whose initializer is true.
            VarShowWindowsMasterVolume = (MalProductID != MeltazoProductID.Ace);
        }   // SetApplicationVariables()

        /// <summary>
        /// True for USB and card products. Host-based products and Meltazo itself return false.
        /// </summary>
        public static bool IsCreativeProduct()
        {
            return VarUSBProduct || VarMeltazoCardProduct;
        }

        public static bool IsMeltazoCardProduct()
        {
            return VarMeltazoCardProduct;
        }

        public static bool IsUSBProduct()
        {
            return VarUSBProduct;
        }

        /// <summary>
        /// Decided purely by the hardware ID, not by the loaded product. True for exactly three
        /// IDs, and false for null, an empty string or any other value.
        /// </summary>
        public static bool IsU3B20Device(string AHardwareID)
        {
            return (AHardwareID == MalHWIDU2) || (AHardwareID == MalHWIDU1) || (AHardwareID == MalHWIDU3C);
        }//IsU3B20Device

        public static bool IsHeadsetProduct()
        {
            return VarHeadsetProduct;
        }

        public static bool IsAdapterCentric()
        {
            return VarAdapterCentric;
        }

        /// <summary>
        /// Reads MalProductID directly rather than a cached flag, so unlike IsHeadsetProduct it
        /// gives the right answer even before SetApplicationVariables runs.
        /// </summary>
        public static bool IsRecordingCentric()
        {
            return (MalProductID == MeltazoProductID.Uoke) || (MalProductID == MeltazoProductID.RSeries);
        }

        /// <summary>
        /// A subset of the adapter-centric products: Mercury and ZxRi, but not RSeries or BlasterX.
        /// </summary>
        public static bool SupportDualEndpoint()
        {
            return MalProductID == MeltazoProductID.Mercury || MalProductID == MeltazoProductID.ZxRi;
        }

        /// <summary>
        /// Also gates GetSoundCoreCLSID, which returns a non-empty string only for these three
        /// products.
        /// </summary>
        public static bool SupportDriverlessMode()
        {
            return MalProductID == MeltazoProductID.ESeries || MalProductID == MeltazoProductID.BlasterX || MalProductID == MeltazoProductID.U1;
        }

        public static bool SaveHostProfile()
        {
            return VarHostBasedProduct;
        }

        /// <summary>
        /// The driverless-mode products minus U1, so U1 supports driverless mode without loading a
        /// factory profile by hardware ID.
        /// </summary>
        public static bool LoadFactoryProfileByHardwareID()
        {
            return MalProductID == MeltazoProductID.ESeries || MalProductID == MeltazoProductID.BlasterX;
        }

        /// <summary>
        /// Returns the same cached flag as SaveHostProfile and ShowMainWindowTitle, so the three
        /// always agree.
        /// </summary>
        public static bool AllowEndpointFollowWindowsDefault()
        {
            return VarHostBasedProduct;
        }

        public static bool IsUIGeneration2()
        {
            return VarUIGeneration2;
        }

        public static bool IsUIGeneration3()
        {
            return VarUIGeneration3;
        }

        /// <summary>
        /// Checks a fixed list and ignores the MeltazoUtil override, so it can be false while
        /// IsUIGeneration2 is true. All three products it names are also in the generation-2 list.
        /// </summary>
        public static bool IsProfileUIGeneration2()
        {
            return MalProductID == MeltazoProductID.Zeta || MalProductID == MeltazoProductID.Vortex || MalProductID == MeltazoProductID.SBX50;
        }

        public static bool ShowXFiBrand()
        {
            return VarShowXFiBrand;
        }

        /// <summary>
        /// Card products always get the mixer page. USB products get it unless they are Ace or
        /// SBX50. Meltazo gets it explicitly because it is in neither category.
        /// </summary>
        public static bool SupportMixerPage()
        {
            // For example, Ace is a USB product but excluded, and it is not Meltazo, so it gets
            // false. MORB is a card product, so it gets true. Host-based products such as MB5 are
            // in neither category, so they get false.
            return VarMeltazoCardProduct || (VarUSBProduct && (MalProductID != MeltazoProductID.Ace && MalProductID != MeltazoProductID.SBX50)) || MalProductID == MeltazoProductID.Meltazo;
        }

        /// <summary>
        /// Both IDs here also appear in IsU3B20Device, SupportHIDMicrophoneBoost and
        /// SupportAppProfileSync. A device with one of them gets true from all four checks.
        /// </summary>
        public static bool IsMixerControlOverflow(string AHardwareID)
        {
            return (AHardwareID == MalHWIDU1) || (AHardwareID == MalHWIDU3C);
        }

        /// <summary>
        /// Only MalHWIDMegazord qualifies. The same ID makes IsRecordingOnly true and
        /// ShowBlasterXDemo false, so these three per-device answers always move together.
        /// </summary>
        public static bool IsCrystalVoicePageSupported(string AHardwareID)
        {
            return (AHardwareID == MalHWIDMegazord);
        }

        /// <summary>
        /// Names MORB and Meltazo alongside five other card products. The card products SBReconi
        /// and SBReconiSBX are not included and get false.
        /// </summary>
        public static bool SupportSoftwareInputMonitoring()
        {
            return (MalProductID == MeltazoProductID.Mercury) || (MalProductID == MeltazoProductID.Saturn) || 
                (MalProductID == MeltazoProductID.SaturnSBX) || (MalProductID == MeltazoProductID.ZxRi) || (MalProductID == MeltazoProductID.Mars) ||
                (MalProductID == MeltazoProductID.MORB) || (MalProductID == MeltazoProductID.Meltazo);
        }

        /// <summary>
        /// Mercury only, a narrower set than software input monitoring, which also includes
        /// Mercury.
        /// </summary>
        public static bool SupportSoftwarePlayStereoMix()
        {
            return (MalProductID == MeltazoProductID.Mercury);
        }

        /// <summary>
        /// Per-device check. The two IDs shared with IsMixerControlOverflow plus MalHWIDG5 give
        /// true; any other ID, including an empty one, gives false.
        /// </summary>
        public static bool SupportHIDMicrophoneBoost(string AHardwareID)
        {
            return (AHardwareID == MalHWIDU1) || (AHardwareID == MalHWIDU3C) || (AHardwareID == MalHWIDG5);
        }

        /// <summary>
        /// Four hardware IDs qualify: the H7 and G1 constants and their PS4 variants. MalHWIDG5 is
        /// not among them.
        /// </summary>
        public static bool SupportXPlusMode(string AHardwareID)
        {
            return (AHardwareID == MalHWIDH7) || (AHardwareID == MalHWIDG1) ||
                (AHardwareID == MalHWIDH7PS4) || (AHardwareID == MalHWIDG1PS4);
        }

        /// <summary>
        /// Inverted test: every product except SW20 supports endpoint balance, including Meltazo
        /// and the Apollo18 default used before any load.
        /// </summary>
        public static bool SupportEndpointBalanceControl()
        {
            return (MalProductID != MeltazoProductID.SW20);
        }

        /// <summary>
        /// Also inverted. Only Zeta and U2 lack microphone balance; every other product, including
        /// ones never named in this class, gets true.
        /// </summary>
        public static bool SupportMicrophoneBalanceControl()
        {
            return ((MalProductID != MeltazoProductID.Zeta) && (MalProductID != MeltazoProductID.U2));
        }

        /// <summary>
        /// True for any hardware ID other than MalHWIDUMic, including an empty string. The same ID
        /// also selects the R1 logo for RSeries in GetProductLogo and disables the hardware
        /// overload of SupportAppProfile.
        /// </summary>
        public static bool SupportMicrophoneMuteControl(string AHardwareID)
        {
            return AHardwareID != MalHWIDUMic;
        }

        /// <summary>
        /// Reads the cached flag, so before SetApplicationVariables runs this is true even for Ace.
        /// </summary>
        public static bool SupportWindowsMasterVolumeControl()
        {
            return VarShowWindowsMasterVolume;
        }

        /// <summary>
        /// Ace and SBX50 are the same pair excluded from the mixer page among USB products.
        /// GetDeviceLogo also handles these two by product before looking at any hardware ID.
        /// </summary>
        public static bool ShowProductPage()
        {
            return (MalProductID != MeltazoProductID.Ace) && (MalProductID != MeltazoProductID.SBX50);
        }

        public static bool ShowMainWindowTitle()
        {
            return VarHostBasedProduct;
        }

        public static bool ShowNoiseReductionLogo()
        {
            return (MalProductID == MeltazoProductID.SW20) || (MalProductID == MeltazoProductID.Zeta);
        }

        public static bool ShowBlasterXDemo(string AHardwareID)
        {
            return AHardwareID != MalHWIDMegazord;
        }

        public static bool IsRecordingOnly(string AHardwareID)
        {
            return AHardwareID == MalHWIDMegazord;
        }

        /// <summary>
        /// Only Apollo8 and Apollo18, the two products that start in mini view, get a
        /// product-specific logo. Every other product gets the AppLogoSB resource, including
        /// Meltazo, which can toggle into mini view.
        /// </summary>
        public static System.Windows.Media.ImageSource GetMiniViewLogo()
        { 
            switch (MalProductID)
            {
                case MeltazoProductID.Apollo8:
                    return MeltazoUtil.GetResourceImageBrush("AppLogoTHX");

                case MeltazoProductID.Apollo18:
                    return MeltazoUtil.GetResourceImageBrush("AppLogoTHXPro");

                default:
                    return MeltazoUtil.GetResourceImageBrush("AppLogoSB");
            }
        }

        /// <summary>
        /// A switch with one case and no default; every other product leaves it and reaches the
        /// empty-string return.
        /// </summary>
        public static string GetLicenseID()
        {
            switch (MalProductID)
            {
                case MeltazoProductID.HunterAnalog:
                    return HALicenseID;
            }
            return "";
        }

        /// <summary>
        /// Returns resource name strings. Several products share one icon: Mercury, Mars and ZxRi
        /// get the same file, as do Saturn, SaturnSBX, SBReconi and SBReconiSBX. Products without a
        /// case, such as Meltazo, SW20 or Zeta, get an empty string rather than null.
        /// </summary>
        public static string GetNotifyIconFilename()
        {
            switch (MalProductID)
            {
                case MeltazoProductID.Mercury:
                case MeltazoProductID.Mars:
                case MeltazoProductID.ZxRi:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_SoundBlasterZ.ico";
                case MeltazoProductID.MB5:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_MB5.ico";
                case MeltazoProductID.HunterAnalog:
                    return "Meltazo.Skins.ProjectIcon.BlasterX.ico";
                case MeltazoProductID.HunterUSB:
                    return "Meltazo.Skins.ProjectIcon.BlasterX_AE_Pro.ico";
                case MeltazoProductID.Saturn:
                case MeltazoProductID.SaturnSBX:
                case MeltazoProductID.SBReconi:
                case MeltazoProductID.SBReconiSBX:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_SoundCore.ico";

                case MeltazoProductID.ESeries:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_ESeries.ico";

                case MeltazoProductID.RSeries:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_RSeries.ico";

                case MeltazoProductID.U1:
                    return "Meltazo.Skins.ProjectIcon.NotifyIcon_U1.ico";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Generation 3 is tested first because the generation-2 flag can also be set on
        /// generation-3 products by MeltazoUtil.SupportUIGeneration2.
        /// </summary>
        public static string GetAppTitleLogoStyleName()
        { 
            if (IsUIGeneration3())
            {
                // U1 is the only generation-3 product with its own title logo; ESeries, RSeries
                // and ZxRi share the Epsilon style.
                if (MalProductID == MeltazoProductID.U1)
                {
                    return "ImageStyleTitleLogoSBDigamma";
                }
                else
                {
                    return "ImageStyleTitleLogoSBEpsilon";
                }
            }
            else if (IsUIGeneration2())
            {
                // Within generation 2, only SW20 has its own style. Every other product, including
                // one made generation 2 by the MeltazoUtil override, gets the Gamma style.
                switch (MalProductID)
                {
                    case MeltazoProductID.SW20:
                        return "ImageStyleTitleLogoSW20";
                    default:
                        break;
                }
                return "ImageStyleTitleLogoSBGamma";
            }
            // Reached by products in neither generation, for example Mercury or MB5 when the
            // override is off.
            return "ImageStyleTitleLogoSB";
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins: generation 3, then MB5 and
        /// HunterAnalog, then HunterUSB and BlasterX, then generation 2, then the red list, then
        /// blue. Because the two named pairs come before the generation-2 test, BlasterX keeps
        /// MalThemeEtaX even when the MeltazoUtil override makes it generation 2. U2 normally gets
        /// MalThemeRed but gets MalThemeGamma under that override.
        /// </summary>
        public static string GetDefaultTheme()
        {
            if (IsUIGeneration3())
            {
                if (MalProductID == MeltazoProductID.U1)
                    return MeltazoUtil.MalThemeDigamma;
                else
                    return MeltazoUtil.MalThemeEpsilon;
            }
            else
            {
                if ((MalProductID == MeltazoProductID.MB5) || (MalProductID == MeltazoProductID.HunterAnalog))
                    return MeltazoUtil.MalThemeZetaRed;
                else if((MalProductID == MeltazoProductID.HunterUSB) || (MalProductID == MeltazoProductID.BlasterX))
                    return MeltazoUtil.MalThemeEtaX;
                else if(IsUIGeneration2())
                    return MeltazoUtil.MalThemeGamma;
                switch (MalProductID)
                {
                    case MeltazoProductID.Mercury:
                    case MeltazoProductID.Mars:
                    case MeltazoProductID.U2:
                    case MeltazoProductID.Uoke:
                    case MeltazoProductID.C4:
                        return MeltazoUtil.MalThemeRed;
                }
            }
            // Reached by every product not matched above. When the override is off, that includes
            // Saturn, the Apollo products and Meltazo.
            return MeltazoUtil.MalThemeBlue;
        }

        public static bool StartAppWithMiniView()
        {
            return (MalProductID == MeltazoProductID.Apollo18) || (MalProductID == MeltazoProductID.Apollo8);
        }

        /// <summary>
        /// Meltazo can toggle into mini view but, unlike Apollo8 and Apollo18, does not start in
        /// it.
        /// </summary>
        public static bool CanToggleToMiniView()
        {
            return (MalProductID == MeltazoProductID.Apollo18) || (MalProductID == MeltazoProductID.Apollo8) || (MalProductID == MeltazoProductID.Meltazo);
        }

        /// <summary>
        /// Like SupportSoftwareInputMonitoring and SupportJackSetupDialog, this names MORB and
        /// Meltazo together alongside a few card products.
        /// </summary>
        public static bool SupportEncoder()
        {
            return (MalProductID == MeltazoProductID.Mercury) || (MalProductID == MeltazoProductID.Saturn) || 
                (MalProductID == MeltazoProductID.SaturnSBX) || (MalProductID == MeltazoProductID.MORB) || (MalProductID == MeltazoProductID.Meltazo);
        }

        public static bool IncludeXAudioWorkaround()
        {
            return (MalProductID == MeltazoProductID.U2);
        }

        public static bool SupportJackSetupDialog()
        {
            // Includes SBReconi and SBReconiSBX, the two card products left out of software input
            // monitoring.
            return (MalProductID == MeltazoProductID.SBReconi) || (MalProductID == MeltazoProductID.SBReconiSBX) || (MalProductID == MeltazoProductID.ZxRi) ||
                (MalProductID == MeltazoProductID.MORB) || (MalProductID == MeltazoProductID.Meltazo);
        }

        public static bool LaunchSpeakerCalibrator()
        {
            return MalProductID == MeltazoProductID.Mercury;
        }

        public static bool SupportSBGamingPage()
        {
            // Apollo28 only, the one Apollo product that neither starts in nor toggles to mini
            // view.
            return (MalProductID == MeltazoProductID.Apollo28);
        }

        /// <summary>
        /// For example, Apollo8 is host-based and is not MB5, so it gets false. MB5 is host-based
        /// but named, so it gets true. Meltazo is in no category, so it gets true. Before
        /// SetApplicationVariables runs, the cached flag is false and every product gets true.
        /// </summary>
        public static bool AllowImportExportProfile()
        {
            return (!VarHostBasedProduct) || (MalProductID == MeltazoProductID.MB5);
        }

        /// <summary>
        /// Products that are generation 2, whether by list or by the MeltazoUtil override, never
        /// support app profiles, whatever the hardware overload below returns.
        /// </summary>
        public static bool SupportAppProfile()
        {
            return (MalProductID != MeltazoProductID.Uoke) && (!VarUIGeneration2);
        }

        /// <summary>
        /// Depends only on the hardware ID. The two overloads are independent, and neither calls
        /// the other.
        /// </summary>
        public static bool SupportAppProfile(string AHardwareID)
        {
            return (AHardwareID != MalHWIDUMic);
        }

        /// <summary>
        /// Same pair of IDs as IsMixerControlOverflow.
        /// </summary>
        public static bool SupportAppProfileSync(string AHardwareID)
        {
            return (AHardwareID == MalHWIDU1) || (AHardwareID == MalHWIDU3C);
        }

        public static bool SupportHybridProfileUI()
        {
            // The product-level check admits BlasterX only, and the device-level check below
            // admits MalHWIDG5 only. G5 is one of the hardware IDs that GetProductLogo handles
            // under BlasterX.
            return (MalProductID == MeltazoProductID.BlasterX);
        }

        public static bool SupportHybridProfile(string AHardwareID)
        {
            return (AHardwareID == MalHWIDG5);
        }

        /// <summary>
        /// MalHWIDG5 is the only device mapped to THXMasterOnOff. Every other value, including null
        /// or an empty string, gets SBXMasterOnOff.
        /// </summary>
        public static MeltazoControlID GetMasterOnOffControlID(string AHardwareID)
        {
            if (AHardwareID == MalHWIDG5)
            {
                return MeltazoControlID.THXMasterOnOff;
            }
            return MeltazoControlID.SBXMasterOnOff;
        }

        public static bool CheckMicTestTurnOffSBX()
        {
            return MalProductID == MeltazoProductID.Zeta;
        }

        /// <summary>
        /// The two mic-test checks differ in kind: SBX turn-off is decided by product (Zeta), while
        /// AEC turn-off is decided by two hardware IDs. MalHWIDZetaWireless is not one of them and
        /// gets false.
        /// </summary>
        public static bool CheckMicTestTurnOffAEC(string AHardwareID)
        {
            return (AHardwareID == MalHWIDZetaUSB) || (AHardwareID == MalHWIDZetaWirelessLite);
        }

        public static bool ShowActiveModeLabel()
        { 
            // Uoke is also the only product with a mode button style and the only one excluded by
            // product from app profiles, apart from generation 2.
            return MalProductID == MeltazoProductID.Uoke;
        }

        /// <summary>
        /// Returns null for every product except Uoke, so callers get no style rather than a
        /// default one.
        /// </summary>
        public static System.Windows.Style GetProductModeButtonStyle()
        {
            switch (MalProductID)
            {
                case MeltazoProductID.Uoke:
                    return MeltazoUtil.GetResourceStyle("ModeBigButtonStyle");
            }
            return null;
        }

        public static System.Windows.Media.ImageSource GetAboutBoxProductLogo(string AHardwareID)
        {
            // Only BlasterX gets an about-box logo; every other product reaches the null return.
            switch (MalProductID)
            {
                case MeltazoProductID.BlasterX:
                    return MeltazoUtil.GetResourceImageBrush("ImageLogoSBX");
            }
            return null;
        }

        /// <summary>
        /// Combines product and hardware ID, after writing the ID to the debug log. Uoke, Mars, C4
        /// and U1 return one logo whatever the ID. U2, ESeries, RSeries and BlasterX need a
        /// matching ID; otherwise they break out to the final null. For example, ESeries with
        /// MalHWIDU3B yields ImageProductE3, but ESeries with MalHWIDU1 yields null. The PS4
        /// variants of H7 and G1 reuse their base images.
        /// </summary>
        public static System.Windows.Media.ImageSource GetProductLogo(string AHardwareID)
        {
            Util.PrintDebug("Product Logo: " + AHardwareID);
            switch (MalProductID)
            {
                case MeltazoProductID.U2:
                    switch (AHardwareID)
                    {
                        case MalHWIDU2:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductU2");
                    }
                    break;

                case MeltazoProductID.Uoke:
                    return MeltazoUtil.GetResourceImageBrush("ImageProductUoke");

                case MeltazoProductID.Mars:
                    return MeltazoUtil.GetResourceImageBrush("ImageProductMars");                    

                case MeltazoProductID.ESeries:
                    switch (AHardwareID)
                    {
                        case MalHWIDU3A:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductE1");

                        case MalHWIDU3B:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductE3");

                        case MalHWIDU3C:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductE5");
                    }
                    break;

                case MeltazoProductID.RSeries:
                    switch (AHardwareID)
                    {
                        case MalHWIDUMic:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductR1");

                        default:
                            break;
                    }
                    break;

                case MeltazoProductID.BlasterX:
                    switch (AHardwareID)
                    {
                        case MalHWIDH7:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductH7");

                        case MalHWIDG1:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductG1");

                        case MalHWIDH7PS4:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductH7");

                        case MalHWIDG1PS4:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductG1");

                        case MalHWIDG5:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductG5");

                        case MalHWIDKratos1:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductKratos1");

                        case MalHWIDKratos2:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductKratos2");

                        case MalHWIDMegazord:
                            return MeltazoUtil.GetResourceImageBrush("ImageProductMegazord");
                    }
                    break;

                case MeltazoProductID.C4:
                    return MeltazoUtil.GetResourceImageBrush("ImageProductC4");

                case MeltazoProductID.U1:
                    return MeltazoUtil.GetResourceImageBrush("ImageProductU1");

                case MeltazoProductID.ZxRi:
                    // Returns the same null as the fall-through after the switch.
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Product checks come before the hardware ID. Ace always gets its image, SBX50 always gets
        /// null and Vortex always gets its image, whatever ID is passed. Only other products look
        /// the ID up. For example, Zeta with MalHWIDZetaUSB yields ImageProductZetaUSB, while SBX50
        /// with the same ID yields null.
        /// </summary>
        public static System.Windows.Media.ImageSource GetDeviceLogo(string AHardwareID)
        {
            Util.PrintDebug("Device Logo: " + AHardwareID);
            if (MalProductID == MeltazoProductID.Ace)
            {
                return MeltazoUtil.GetResourceImageBrush("ImageProductAce");
            }
            else if (MalProductID == MeltazoProductID.SBX50)
            {
                return null;
            }
            else if (MalProductID == MeltazoProductID.Vortex)
            {
                return MeltazoUtil.GetResourceImageBrush("ImageProductVortex");
            }
            else
            {
                switch (AHardwareID)
                {
                    case MalHWIDSW20:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW20");
                    case MalHWIDSW10:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW10");
                    case MalHWIDSW8:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW8");
                    case MalHWIDSW15:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW15");
                    case MalHWIDSW12:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSW12");

                    case MalHWIDZetaUSB:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductZetaUSB");
                    case MalHWIDZetaWirelessLite:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductZetaWirelessLite");
                    case MalHWIDZetaWireless:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductZetaWireless");

                    case MalHWIDSilverbolt:
                        return MeltazoUtil.GetResourceImageBrush("ImageProductSilverbolt");
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Decided by hardware ID alone, unlike GetDeviceLogo, so the result does not depend on the
        /// loaded product. MalHWIDVortex is matched here, while GetDeviceLogo handles Vortex by
        /// product instead.
        /// </summary>
        public static System.Windows.Media.ImageSource GetDeviceImageSource(string AHardwareID)
        {
            switch (AHardwareID)
            {
                case MalHWIDSW20:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW20");
                case MalHWIDSW10:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW10");
                case MalHWIDSW8:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW8");
                case MalHWIDSW15:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW15");
                case MalHWIDSW12:
                    return MeltazoUtil.GetResourceImageBrush("ImageSW12");
                case MalHWIDSilverbolt:
                    return MeltazoUtil.GetResourceImageBrush("ImageSilverbolt");
                case MalHWIDZetaWireless:
                    return MeltazoUtil.GetResourceImageBrush("ImageZetaWireless");
                case MalHWIDZetaWirelessLite:
                    return MeltazoUtil.GetResourceImageBrush("ImageZetaWirelessLite");
                case MalHWIDZetaUSB:
                    return MeltazoUtil.GetResourceImageBrush("ImageZetaUSB");
                case MalHWIDVortex:
                    return MeltazoUtil.GetResourceImageBrush("ImageVortex");
                default:
                    return null;
            }
        }   // GetDeviceImageSource

        /// <summary>
        /// Returns a fixed brace-wrapped CLSID string for the three driverless-mode products and an
        /// empty string for every other product.
        /// </summary>
        public static string GetSoundCoreCLSID()
        {
            if (SupportDriverlessMode())
                return "{495E4C24-85ED-4f19-885E-C2D01D7EA26C}";
            return "";
        }
        public static bool ShowSpeakerHeadphoneToggleOnMainWindow()
        {
            // U1 and ZxRi, both generation-3 products.
            return (MalProductID == MeltazoProductID.U1) || (MalProductID == MeltazoProductID.ZxRi);
        }

        /// <summary>
        /// This method and the next four each test only for U1. They read the product through
        /// GetMeltazoProductID, which returns MalProductID unchanged.
        /// </summary>
        public static bool AlwaysShowSpeakerSize()
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return true;
            }

            return false;
        }

        public static bool AlwaysShowOptionalSpeakers()
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return true;
            }

            return false;
        }

        public static bool SupportDesktopShortcut()
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return true;
            }

            return false;
        }

        public static string GetShortcutIconFilename()
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return "X7Profile.ico";
            }

            return "";
        }

        public static bool IsUseSetupWizard()
        {
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.U1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The same four-product set is repeated in IsUseUpperCaseForMenuText and IsUseMB5UIBase,
        /// and it matches the products that GetDefaultTheme sends to MalThemeZetaRed or
        /// MalThemeEtaX. Each method keeps its own copy, so editing one list leaves the others as
        /// they are.
        /// </summary>
        public static bool IsUsePngForProfileAvatar()
        {
            if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.MB5) || 
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog) ||
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) || 
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                return true;
            }
            return false;
        }

        public static bool IsUseUpperCaseForMenuText()
        {
            if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.MB5) ||
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog) ||
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) ||
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                return true;
            }
            return false;
        }

        public static bool IsUseMB5UIBase()
        {
            if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.MB5) ||
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog) ||
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) ||
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                return true;
            }
            return false;
        }

        public static bool IsSupportSoftwareUpdate()
        {
            // A subset of those four products: only HunterAnalog and BlasterX; MB5 and HunterUSB
            // get false.
            if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog) ||
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                return true;
            }
            return false;
        }


    }   // class ProductInfo
}
