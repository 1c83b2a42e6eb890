/*
 * Keeps the list of saved effect profiles for the current device and moves settings between XML
 * profile files, the device control object MalCtrl and firmware slots. LoadLastProfile picks the
 * device, builds both profile folders and loads the remembered profile into MalXMLList, comparing
 * it with live values cached in CurrentValueList. GetProfileList must then run once before the
 * index-based calls do anything, because they return early while HasInitialized is false. Saving
 * reads live values from MalCtrl into a settings element. Loading flattens a file to keys, renames
 * the known ones to MeltazoControlID values and writes them back through MalCtrl or into firmware
 * command lists. Changes are reported through the status event.
 */
using VellaZa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO;
using System.Xml;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Text;
using System.Globalization;

namespace Meltazo
{
    /// <summary>
    /// One instance serves one device at a time: LoadLastProfile and ClearAllProfiles switch or
    /// reset it, and every other member works on the hardware ID, folders and tables they set.
    /// </summary>
    public class MeltazoAppSavedProfile
    {
        /// <summary>
        /// Raised through CallMeltazoAppSavedProfileStatusChanged with ProfileChanged,
        /// ProfileListChanged or ProfileItemDeleted; handlers run synchronously before the raising
        /// method continues.
        /// </summary>
        public event MeltazoAppSavedProfileStatusChangedEventHandler<MeltazoAppSavedProfileStatusID> MeltazoAppSavedProfileStatusChanged;
        MeltazoControl MalCtrl;
        /// <summary>
        /// Read only for its HardwareID and PlaybackEndpointID, by ReloadProfile and
        /// GetMatchedProfileNameFromFWDetail.
        /// </summary>
        CTAudioLibrary AudioLibrary;
        /// <summary>
        /// Set by GetProfileList when it first builds the list, and cleared by LoadLastProfile and
        /// ClearAllProfiles. While it is false, the index-based methods, saving, importing and
        /// exporting return at once, so a caller must fetch the list again after each device
        /// change.
        /// </summary>
        bool HasInitialized = false;
        /// <summary>
        /// When true, GetProfileIndex returns 0 and GetProfileDisplayName falls back to the custom
        /// preset name. SetProfileModified raises ProfileChanged when the flag changes; the many
        /// direct assignments below raise nothing by themselves.
        /// </summary>
        bool HasModified = false;   //Modified manually by user
        /// <summary>
        /// Copied from ProductInfo in LoadLastProfile and passed by CheckValidProfileXML as the
        /// conversion flag, so list entries' ContentXMLList tables are keyed by control ID only
        /// when this is true.
        /// </summary>
        bool SupportProfileSync = false;
        /// <summary>
        /// Settings of the current profile as LoadProfileFromXML fills them. Info values stay under
        /// string keys such as info_avatar, known settings move to MeltazoControlID keys, and any
        /// other settings stay as strings such as settings_color_mode. CheckModified and
        /// CompareMeltazoSettings compare the device against this table.
        /// </summary>
        Hashtable MalXMLList = new Hashtable();
        /// <summary>
        /// Cache of live device values as text, keyed by control ID and filled lazily by
        /// GetCurrentValue. CheckModified drops an entry before comparing so the new value gets
        /// read, and LoadLastProfile clears the cache so no value from the previous device
        /// survives.
        /// </summary>
        Hashtable CurrentValueList = new Hashtable();

        /// <summary>
        /// Empty when no device is loaded or ProductInfo does not support profiles for it. While it
        /// is empty, the stored-value writes are skipped, saving and exporting return false, and
        /// ProfileSupported is false unless the internal test check passes.
        /// </summary>
        string CurrentHardwareID = "";
        /// <summary>
        /// Used only to form the stored-setting key when host profiles are saved, as
        /// GetRegistryProfileKey shows.
        /// </summary>
        string CurrentEndpointID = "";

        /// <summary>
        /// Per-user folder for custom profiles, built by SetProfileSaveFolder and created on demand
        /// by SaveAsProfile and ImportProfile.
        /// </summary>
        string ProfileSaveFolder;
        /// <summary>
        /// Folder of standard profiles and Profile.ini under the application base directory, built
        /// by SetProfileFactoryFolder.
        /// </summary>
        string ProfileFactoryFolder;

        /// <summary>
        /// Factory entries and saved ones, ordered as InitializeProfileList sets out. Public
        /// indexes into it are one-based, and 0 means no match.
        /// </summary>
        List<MeltazoAppSavedProfileInfo> MeltazoAppSavedProfileList;

        /// <summary>
        /// Avatar named in the current profile file, after SetAvatar's path resolution.
        /// CheckAvatarModified compares Avatar with it, ignoring case.
        /// </summary>
        string CurrentProfileAvatar = "";
        /// <summary>
        /// When false, CheckModified ignores changes to the surround enable and value IDs; it is
        /// set through the pause method below.
        /// </summary>
        bool UpdateCallbackForTHXSurround = true;
        /// <summary>
        /// Set from ProductInfo in the constructor. When true, equalizer preamp and band values are
        /// written, or placed in firmware commands, only if their text differs from the device's
        /// current value.
        /// </summary>
        bool CheckPresetValueBeforeApply = false;   //To fix problem for VIP

        public bool ProfileSupported
        {
            get
            {
                // True for any device with a supported hardware ID, and always true when
                // MeltazoUtil.IsInternalTest returns true. Example: after ClearAllProfiles it is
                // false unless that test check passes.
                return (CurrentHardwareID != "") || MeltazoUtil.IsInternalTest();
            }
        }

        string _CurrentProfileFullName = "";
        /// <summary>
        /// Full path of the current profile file. Assigning through the property also stores the
        /// path as the Profile value under GetRegistryProfileKey. Code that writes
        /// _CurrentProfileFullName directly, such as LoadLastProfile and ClearAllProfiles, changes
        /// only memory and leaves the stored value as it was.
        /// </summary>
        string CurrentProfileFullName
        {
            get
            {
                return _CurrentProfileFullName;
            }
            set
            {
                _CurrentProfileFullName = value;
                // Skipped with no device, since in hardware mode the key would then carry no
                // hardware ID.
                if( CurrentHardwareID != "" )
                    MeltazoUtil.SetCurrentUserRegistryKey(GetRegistryProfileKey(), "Profile", _CurrentProfileFullName);
            }
        }

        string _Avatar = "";
        /// <summary>
        /// A new value is resolved through SetAvatar, so the getter may afterwards return a full
        /// path or an empty string rather than the value given. If the result differs from the
        /// profile's avatar, the profile is marked modified. A match leaves the flag alone, because
        /// RevertProfileModified has no effect.
        /// </summary>
        public string Avatar
        {
            get
            {
                return _Avatar;
            }
            set
            {
                // Compared before resolution, so a bare name equal to an earlier full path still
                // counts as a change and is resolved again.
                if( value != _Avatar )
                {
                    SetAvatar(value);
                    if( CheckAvatarModified() )
                        SetProfileModified(true);
                    else
                        RevertProfileModified();
                }
            }
        }

        /// <summary>
        /// Resolves an avatar path and stores it without touching the modified flag. A name with no
        /// directory part, such as pic.png, is turned into a full name in the avatar folder, which
        /// is created first. An empty string, or any path whose file does not exist, leaves no
        /// avatar.
        /// </summary>
        private void SetAvatar(string ANewAvatar)
        {
            if( ANewAvatar != "" )
            {
                // Path.GetDirectoryName returns an empty string for a bare file name but null for
                // a root path, and a null result skips the conversion.
                if( Path.GetDirectoryName(ANewAvatar) == "" )
                {
                    AvatarDialog.CheckAndCreateAvatarFolder();
                    ANewAvatar = AvatarDialog.GetAvatarFullname(ANewAvatar);    //Convert to full name
                }
                if( System.IO.File.Exists(ANewAvatar) )
                {
                    _Avatar = ANewAvatar;   //Ensure new avatar always use avatar folder
                }
                else
                    _Avatar = "";
            }
            else
                _Avatar = "";
            // Stored under the same key as the profile path, so LoadLastProfile can restore the
            // avatar when no profile file loads.
            if( CurrentHardwareID != "" )
                MeltazoUtil.SetCurrentUserRegistryKey(GetRegistryProfileKey(), "Avatar", _Avatar);
        }

        /// <summary>
        /// Stores the collaborators and reads the product flag only. Folders, device IDs and the
        /// profile list stay unset until LoadLastProfile runs.
        /// </summary>
        public MeltazoAppSavedProfile(MeltazoControl ACtrl, CTAudioLibrary AudioLib, EncoderManager AEncoderMgr)
        {
            CheckPresetValueBeforeApply = ProductInfo.IsMeltazoCardProduct();

            MalCtrl = ACtrl;
            AudioLibrary = AudioLib;
            
            MeltazoAppSavedProfileList = new List<MeltazoAppSavedProfileInfo>();
        }

        /// <summary>
        /// Passing false makes CheckModified skip the surround enable and value IDs; passing true
        /// restores normal checking.
        /// </summary>
        public void PauseUpdateForTHXSurround(bool AEnable)
        {
            UpdateCallbackForTHXSurround = AEnable;
        }

        /// <summary>
        /// Picks one of three folder names under the application base directory. When host profiles
        /// are saved it is a braced host GUID folder; when factory profiles are kept per hardware
        /// it is a folder named by the hardware ID; otherwise it is plain profile. Example: with
        /// only the second flag set and ID X, the folder is the base directory, then profile, then
        /// X.
        /// </summary>
        void SetProfileFactoryFolder(string AHardwareID)
        {
            string StrProfileFactoryFolderName;
            
            if( ProductInfo.SaveHostProfile() )
            {
                StrProfileFactoryFolderName = "profile\\{" + MalLgcyLib.HostGuid.ToString() + @"}";     //Save as machine
            }
            else if( ProductInfo.LoadFactoryProfileByHardwareID() )
            {
                StrProfileFactoryFolderName = "profile\\" + AHardwareID;  //Save as hardware
            }
            else
            {
                StrProfileFactoryFolderName = "profile";
            }

            ProfileFactoryFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StrProfileFactoryFolderName);
        }

        /// <summary>
        /// Custom profiles go under the local application data folder: a fixed first folder, then
        /// the product's data folder name, then profile, then either the braced host GUID or the
        /// raw hardware ID. The raw ID is used even for an unsupported device, because
        /// LoadLastProfile passes it in unchanged.
        /// </summary>
        void SetProfileSaveFolder(string AHardwareID)
        {
            string StrProfileSaveFolderName;
            
            if( ProductInfo.SaveHostProfile() )
            {
                StrProfileSaveFolderName = @"Creative\" + ProductInfo.GetAppDataFolderName() + @"\profile\{" + MalLgcyLib.HostGuid.ToString() + "}"; //Save as machine
            }
            else
            {
                StrProfileSaveFolderName = @"Creative\" + ProductInfo.GetAppDataFolderName() + @"\profile\" + AHardwareID;  //Save as hardware
            }
            ProfileSaveFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), StrProfileSaveFolderName);
        }

        /// <summary>
        /// Names the key that holds the Profile, Avatar and Profile_SlotN values: Settings\ plus
        /// the endpoint ID in host mode, otherwise Settings\ plus the hardware ID. Example:
        /// hardware ID X gives Settings\X, so each device keeps its own remembered profile.
        /// </summary>
        public string GetRegistryProfileKey()
        {
            if( ProductInfo.SaveHostProfile() )
            {
                return @"Settings\" + CurrentEndpointID;
            }
            
            return @"Settings\" + CurrentHardwareID; //Save as hardware
        }

        /// <summary>
        /// Forgets the device. The list is emptied and must be rebuilt, and the IDs and current
        /// name are cleared in memory only, since the backing field is written directly.
        /// MalXMLList, CurrentValueList and the avatar keep their contents. Listeners receive
        /// ProfileChanged.
        /// </summary>
        public void ClearAllProfiles()
        {
            HasInitialized = false;
            MeltazoAppSavedProfileList.Clear();
            CurrentHardwareID = "";
            CurrentEndpointID = "";
            _CurrentProfileFullName = "";
            
            CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID.ProfileChanged);
        }

        /// <summary>
        /// Element, attribute and info names used to write files and, joined by underscores, to
        /// form the flat keys LoadProfileFromXML produces, such as info_profile_name or
        /// settings_graphic_eq_band0. Renaming one changes the file format and stops existing files
        /// from being read.
        /// </summary>
        static string strXMLHeader = "profile";
        static string strXMLInfo = "info";
        static string strXMLAvatar = "avatar";
        static string strXMLDeviceID = "device_id";
        static string strXMLProfileMainID = "profile_id";
        static string strXMLProfileSubID = "profile_sub_id";
        static string strXMLProfileName = "profile_name";
        static string strXMLVersion = "version";
        /// <summary>
        /// Written into every saved file, and used by CheckVersionCompatiblity as the highest
        /// version accepted on interactive import. Files of version 1.0 are read with the older
        /// element names in UpdateXMLListToMeltazoID.
        /// </summary>
        static string CurrentXMLVersion = "2.0";
        static string strXMLSettings = "settings";

        static string strXMLEnable = "enable";
        static string strXMLLevel = "level";
        static string strXMLCrossoverFreq = "cross_freq";
        static string strXMLMode = "mode";
        static string strXMLPreset = "preset";
        /// <summary>
        /// Band names start at band0 while the control IDs start at EqualizerBand1. So band0 pairs
        /// with EqualizerBand1 and band9 with EqualizerBand10, in both saving and loading.
        /// </summary>
        static string strXMLBand1 = "band0";
        static string strXMLBand2 = "band1";
        static string strXMLBand3 = "band2";
        static string strXMLBand4 = "band3";
        static string strXMLBand5 = "band4";
        static string strXMLBand6 = "band5";
        static string strXMLBand7 = "band6";
        static string strXMLBand8 = "band7";
        static string strXMLBand9 = "band8";
        static string strXMLBand10 = "band9";
        static string strXMLGain = "gain";
        static string strXMLPhySpkCfg = "phy_spk";
        static string strXMLSpkSize = "spk_sz";
        static string strXMLPreamp = "preamp";
        /// <summary>
        /// Boolean attributes are written as these exact words. StringToBool accepts true in any
        /// letter case, and CheckIDModified_FW and PrepareMiscellaneousSingleCommand map the two
        /// words to 1 and 0.
        /// </summary>
        static string strXMLTrue = "true";
        static string strXMLFalse = "false";

        /// <summary>
        /// Element names of version 1.0 files. UpdateXMLListToMeltazoID maps them to the same
        /// control IDs as the plain names that follow.
        /// </summary>
        static string strXMLTHXSurround = "thx_surround";
        static string strXMLTHXCrystalizer = "thx_crystalizer";
        static string strXMLTHXBass = "thx_bass";
        static string strXMLTHXSmartVolume = "thx_svm";
        static string strXMLTHXDialogPlus = "thx_dlgplus";

        static string strXMLSurround = "surround";
        static string strXMLCrystalizer = "crystalizer";
        static string strXMLBass = "bass";
        static string strXMLSmartVolume = "svm";
        static string strXMLDialogPlus = "dlgplus";
        static string strXMLSimpleSurround = "stereo_surround";
        static string strXMLVoiceFX = "voicefx";
        static string strXMLPitch = "pitch";
        static string strXMLFormants = "formants";
        static string strXMLF1 = "f1";
        static string strXMLF2 = "f2";
        static string strXMLF3 = "f3";
        static string strXMLQuiver = "quiver";
        static string strXMLModulation = "modulation";
        static string strXMLVariability = "variability";
        /// <summary>
        /// Written only by InsertColorThemeSettings. Its mode attribute becomes the
        /// settings_color_mode key, which ApplyColorThemeSettings reads by string.
        /// </summary>
        static string strXMLColorTheme = "color";
        static string strXMLScoutMode = "scout_mode";
        static string strXMLSpkCfg = "spkcfg";
        static string strXMLSwfMgt = "swf_mgt";
        static string strXMLEqualizer = "graphic_eq";
        static string strXMLEAXEnv = "eax_effects";

        /// <summary>
        /// Re-evaluates one control after its value changed. It runs only while a profile is
        /// current, and only for IDs the profile holds. The cached value is dropped first so
        /// GetCurrentValue reads the device again. A difference marks the profile modified, except
        /// for the two active-preset IDs: a change to those alone never marks it, since the
        /// separate band and parameter IDs are the ones compared.
        /// </summary>
        public void CheckModified(MeltazoControlID AID)
        {
            if (CurrentProfileFullName != "")
            {
                // While surround updates are paused, changes to these two IDs leave the modified
                // flag as it is.
                if (!UpdateCallbackForTHXSurround &&
                    (AID == MeltazoControlID.THXSurroundEnable ||
                    AID == MeltazoControlID.THXSurroundValue)) //Skip Meltazo THXSurround for old windreader driver
                    return;

                if (MalXMLList.ContainsKey(AID))
                {
                    // Without this removal the comparison would reuse the value cached before the
                    // change and could miss the change.
                    RemoveCurrentValue(AID);
                    if (!CheckIDModified(MalXMLList, AID))
                    {
                        RevertProfileModified(); //Back to unmodified status
                    }
                    else if (AID != MeltazoControlID.EqualizerActivePreset && AID != MeltazoControlID.MicVoiceFXActivePreset)
                    {
                        SetProfileModified(true);
                    }
                }
            }
        }

        void RevertProfileModified()
        {
            //Do nothing now, sometimes the profile will not correctly update by DVCLIENT
        }

        /// <summary>
        /// Letter case is ignored, so a path differing only in case counts as the same avatar. A
        /// mismatch is logged before returning true.
        /// </summary>
        bool CheckAvatarModified()
        {
            if (CurrentProfileAvatar.ToLower() == Avatar.ToLower())
            {
                return false;
            }
            Util.PrintDebug("Profile settings mismatch: Avatar P: " + CurrentProfileAvatar + " C: " + Avatar);
            return true;
        }

        /// <summary>
        /// Reports a difference only when the ID is in the table, the device value can be read, and
        /// the two texts differ. The comparison is plain string equality, so 0.5 and 0.50 count as
        /// different. An absent or unreadable value counts as unmodified.
        /// </summary>
        bool CheckIDModified(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string strVal;
                // Goes through the cache, so during one comparison pass each ID is read from the
                // device at most once, until CheckModified or LoadLastProfile drops it.
                if (GetCurrentValue(AID, out strVal))
                {
                    if ((string)AHashList[AID] != strVal)
                    {
                        Util.PrintDebug("Profile settings mismatch: " + AID + " P: " + AHashList[AID] + " C: " + strVal);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares one firmware parameter with a profile table keyed by control ID. The firmware's
        /// effect and parameter IDs are mapped to a control ID, and the firmware value is turned
        /// into text for the comparison. Example: a stored true matches a firmware value 1, and a
        /// stored 0.5 matches a float 0.5, which prints as 0.5 under the invariant culture.
        /// </summary>
        bool CheckIDModified_FW(Hashtable AHashList, stEffectsParamDetail AParamDetail)
        {
            MeltazoControlID AID = MeltazoUtil.GetEffectMeltazoID(AParamDetail.ProfileEffectID, AParamDetail.ProfileEffectParamID);
            // Active presets are not compared; the equalizer and voice parameters they set are
            // compared one by one instead.
            if (AID == MeltazoControlID.EqualizerActivePreset || AID == MeltazoControlID.MicVoiceFXActivePreset)
            {
                Util.PrintDebug("Work Around: Skip checking of ActivePreset, Since we check the individual param already.");
                return false;
            }
            // IDs absent from the table count as matching, including any the firmware reports that
            // the file never saved.
            if (AHashList.ContainsKey(AID))
            {
                string strVal = ConvertParamDetailToString(AParamDetail);
                string strSavedVal = (string)AHashList[AID];
                if (strSavedVal == "true" && strVal == "1")
                {
                    return false;
                }
                else if (strSavedVal == "false" && strVal == "0")
                {
                    return false;
                }
                else if ((string)AHashList[AID] != strVal)
                {
                    Util.PrintDebug("FW Profile settings mismatch: " + AID + " P: " + AHashList[AID] + " C: " + strVal);
                    return true;
                }
            }
            return false;
        }
        
        #region VFW Support
        /// <summary>
        /// Bool and unsigned parameters both go through ConvertBytesToInt and print as signed
        /// decimals. Floats print with the invariant culture, matching how files store them. Any
        /// other type gives 0.
        /// </summary>
        string ConvertParamDetailToString(stEffectsParamDetail AParamDetail)
        {
            switch (AParamDetail.ParamType)
            {
                case (uint)etCTSC_SDK_PARAMTYPE.CTSC_SDK_PARAMTYPE_Bool:
                    return Convert.ToString(ConvertBytesToInt(AParamDetail.ParamValue));
                case (uint)etCTSC_SDK_PARAMTYPE.CTSC_SDK_PARAMTYPE_UInt:
                    return Convert.ToString(ConvertBytesToInt(AParamDetail.ParamValue));
                case (uint)etCTSC_SDK_PARAMTYPE.CTSC_SDK_PARAMTYPE_Float:
                    return Convert.ToString(ConvertBytesToFloat(AParamDetail.ParamValue), CultureInfo.InvariantCulture);
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Needs at least four bytes in AByteArray. The first four go into UnionBytesEffect's byte
        /// fields and the value is read back through its float field, so the byte order is set by
        /// that struct's layout.
        /// </summary>
        System.Single ConvertBytesToFloat(Byte[] AByteArray)
        {
            UnionBytesEffect BytesToEffect = new UnionBytesEffect();
            BytesToEffect.EffectByte1 = AByteArray[0];
            BytesToEffect.EffectByte2 = AByteArray[1];
            BytesToEffect.EffectByte3 = AByteArray[2];
            BytesToEffect.EffectByte4 = AByteArray[3];
            return BytesToEffect.EffectFloat;
        }

        /// <summary>
        /// Same four-byte copy as ConvertBytesToFloat, with the value read back through the
        /// struct's int field.
        /// </summary>
        int ConvertBytesToInt(Byte[] AByteArray)
        {
            UnionBytesEffect BytesToEffect = new UnionBytesEffect();
            BytesToEffect.EffectByte1 = AByteArray[0];
            BytesToEffect.EffectByte2 = AByteArray[1];
            BytesToEffect.EffectByte3 = AByteArray[2];
            BytesToEffect.EffectByte4 = AByteArray[3];
            return BytesToEffect.EffectInt;
        }

        /// <summary>
        /// Reads the device only on a cache miss. On a failed read nothing is cached, AStrValue is
        /// set to empty and false is returned, so the next call tries the device again.
        /// </summary>
        bool GetCurrentValue(MeltazoControlID AID, out string AStrValue)
        {
            if (!CurrentValueList.ContainsKey(AID))
            {
                string strVal;
                if (MalCtrl.GetParamAsString(AID, out strVal))
                {
                    CurrentValueList.Add(AID, strVal);
                }
                else
                {
                    AStrValue = "";
                    return false;
                }
            }
            AStrValue = (string)CurrentValueList[AID];
            return true;
        }

        /// <summary>
        /// Returns whether an entry was there; CheckModified ignores the result.
        /// </summary>
        bool RemoveCurrentValue(MeltazoControlID AID)
        {
            if (CurrentValueList.ContainsKey(AID))
            {
                CurrentValueList.Remove(AID);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Raises ProfileChanged only when the flag actually changes, so repeated marks during a
        /// batch of writes notify listeners once.
        /// </summary>
        public void SetProfileModified(bool AModified)
        {
            if (HasModified != AModified)
            {
                HasModified = AModified;
                CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID.ProfileChanged);
            }
        }

        /// <summary>
        /// Reads DefaultProfile from the Settings section of Profile.ini in the factory folder and
        /// joins it to that folder. Example: DefaultProfile set to Game.xml gives the factory
        /// folder plus Game.xml. A missing ini file or an empty entry returns an empty string, and
        /// LoadLastProfile then treats that as having no default.
        /// </summary>
        string GetFactoryDefaultProfileName()
        {
            string result = "";

            string strIniFilename = Path.Combine(ProfileFactoryFolder, "Profile.ini");
            if (File.Exists(strIniFilename))
            {
                string selection = Util.GetIniFileString(strIniFilename, "Settings", "DefaultProfile", result);
                if (selection != "")
                {
                    return Path.Combine(ProfileFactoryFolder, selection);
                }
                return result;
            }
            return result;
        }

        /// <summary>
        /// Delegates to ProductInfo. A false result leaves CurrentHardwareID empty, which turns off
        /// ProfileSupported.
        /// </summary>
        bool CheckHardwareIDSupported(string AHardwareID)
        {
            return ProductInfo.SupportAppProfile(AHardwareID);
        }

        /// <summary>
        /// Switches to a device and decides which profile is current. The remembered profile, or
        /// the factory default if none is remembered, is loaded into MalXMLList and compared with
        /// the live device values. If the remembered profile differs from the device, the factory
        /// default is tried and, if it matches, becomes the remembered profile. If nothing loads,
        /// the state is marked modified and the stored avatar is used. HasInitialized is cleared,
        /// so GetProfileList rebuilds the list.
        /// </summary>
        public void LoadLastProfile(string AHardwareID, string AEndpointID)
        {
            HasInitialized = false;

            // An unsupported device keeps an empty CurrentHardwareID, while the folders below are
            // still built from AHardwareID as given.
            if( CheckHardwareIDSupported(AHardwareID) )
                CurrentHardwareID = AHardwareID;    //To enable the Profile panel
            else
                CurrentHardwareID = "";
            CurrentEndpointID = AEndpointID;

            SetProfileFactoryFolder(AHardwareID);
            SetProfileSaveFolder(AHardwareID);

            // The name and the value cache are reset before loading, so no path or device value
            // from the previous device reaches the comparison.
            bool bloaded = false;
            _CurrentProfileFullName = "";
            ClearCurrentValueList();
            SupportProfileSync = ProductInfo.SupportAppProfileSync(AHardwareID);
            if (ProductInfo.SupportHybridProfile(AHardwareID))
            {

            }
            else
            {
                // With no hardware ID nothing is loaded, and the block further down marks the
                // state modified.
                if( AHardwareID != "" )
                {
                    string strFilename = GetFactoryDefaultProfileName();
                    // The stored Profile value falls back to the factory default path when none
                    // was saved under this key.
                    string strFullFilename = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistryProfileKey(), "Profile", strFilename);
                    if( strFullFilename != "" && File.Exists(strFullFilename) )
                    {
                        // Loaded with no hardware check and with keys converted to control IDs, so
                        // that CompareMeltazoSettings can look them up.
                        if (LoadProfileFromXML(strFullFilename, MalXMLList, false, false, true))
                        {
                            _CurrentProfileFullName = strFullFilename;
                            // CompareMeltazoSettings returns true only when every saved control
                            // matches the device. So the file counts as current and unmodified
                            // only while the device still holds its settings.
                            if (CompareMeltazoSettings(MalXMLList))
                            {
                                HasModified = false;
                            }
                            else
                            {
                                HasModified = true;
                            }
                            bloaded = true;
                        }
                    }
                    // HasModified is not reset before this point. So when the remembered file was
                    // absent or failed to load, the value left from the earlier device decides
                    // whether the default is tried. Example: a remembered custom file loads but
                    // differs from the device, so the default is loaded next. If the default
                    // matches, it becomes the stored profile; if not, it stays current in memory
                    // with HasModified true.
                    if (HasModified && strFullFilename != strFilename)
                    {
                        bloaded = false;
                        strFullFilename = strFilename;
                        if (File.Exists(strFullFilename))
                        {
                            if (LoadProfileFromXML(strFullFilename, MalXMLList, false, false, true))
                            {
                                _CurrentProfileFullName = strFullFilename;
                                if (CompareMeltazoSettings(MalXMLList))
                                {
                                    // Only here is the name assigned through the property, so a
                                    // matching factory default replaces the remembered profile in
                                    // storage.
                                    CurrentProfileFullName = strFullFilename;
                                    HasModified = false;
                                }
                                else
                                {
                                    HasModified = true;
                                }
                                bloaded = true;
                            }
                        }
                    }

                }
                // Without a loaded file there is no profile to match, so the device state counts
                // as modified. The avatar comes from the stored Avatar value, which is read only
                // with a supported hardware ID.
                if (!bloaded)    //Default Profile Missing
                {
                    HasModified = true;
                    string strAvatarFile = "";
                    if (CurrentHardwareID != "")
                        strAvatarFile = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistryProfileKey(), "Avatar", "");
                    SetAvatar(strAvatarFile);
                }
                // Raised for both outcomes, so listeners refresh the displayed name and index.
                CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID.ProfileChanged);
            }
        }

        void ClearCurrentValueList()
        {
            CurrentValueList.Clear();
        }

        /// <summary>
        /// Makes the factory default current: its path is stored, its table replaces MalXMLList,
        /// its avatar is applied, and the state is marked unmodified. The settings are not written
        /// to the device here, yet HasModified is set false.
        /// </summary>
        public void RestoreDefault()
        {
            // Assigned through the property, so the default also becomes the remembered profile.
            CurrentProfileFullName = GetFactoryDefaultProfileName();
            LoadProfileFromXML(CurrentProfileFullName, MalXMLList, false, false, true);
            SetCurrentProfileAvatar();
            HasModified = false;
            CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID.ProfileChanged);
        }

        /// <summary>
        /// Takes info_avatar from MalXMLList, swaps jpg for png on products that use PNG avatars,
        /// and resolves the name through SetAvatar. The result is recorded as CurrentProfileAvatar,
        /// so the next Avatar comparison starts out equal. Example: room.jpg becomes room.png, then
        /// the full path in the avatar folder, or empty if that file does not exist.
        /// </summary>
        void SetCurrentProfileAvatar()
        {
            string ProfileAvatar = "";
            string Key = GetInfoKey(strXMLAvatar);
            // Info keys stay strings after conversion, so this key is looked up by text.
            if( MalXMLList.ContainsKey(Key) )
            {
                try
                {
                    ProfileAvatar = (string)MalXMLList[Key];
                    if (ProductInfo.IsUsePngForProfileAvatar())
                        ProfileAvatar = ProfileAvatar.Replace("jpg", "png");    //To handle the staic jpg in profile
                }
                catch
                {
                }
            }
            SetAvatar(ProfileAvatar);
            CurrentProfileAvatar = Avatar;
        }

        /// <summary>
        /// While the state is unmodified, returns the display name of the list entry whose path
        /// equals the current path, ignoring case. Every empty outcome ends in
        /// MeltazoUtil.GetCustomPresetName: the state is modified, no path is current, the list is
        /// not built yet, or the path is not in the list.
        /// </summary>
        public string GetProfileDisplayName()
        {
            string name = ""; //To exception the exception when dragging devices

            if (HasModified == false)
            {
                if (CurrentProfileFullName != "")
                {
                    string fullname = CurrentProfileFullName.ToLower();
                    for (int i = 0; i < MeltazoAppSavedProfileList.Count; i++)
                    {
                        if (MeltazoAppSavedProfileList[i].ProfileFileName.ToLower() == fullname)
                        {
                            name = MeltazoAppSavedProfileList[i].DisplayName;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (CurrentHardwareID == "")
                    name = "";  //For non meltazo
            }

            if( name == "" ) //Not in saved list
            {
                name = MeltazoUtil.GetCustomPresetName();
            }

            return name;
        }

        /// <summary>
        /// Puts standard profiles before custom ones, and within one type orders them by display
        /// name using culture-sensitive comparison. Example: a standard Movie sorts before a custom
        /// Alpha, and a custom Alpha before a custom Bravo.
        /// </summary>
        int ProfileComparisonFunction(MeltazoAppSavedProfileInfo p1, MeltazoAppSavedProfileInfo p2)
        {
            if (p1.ProfileType == p2.ProfileType)
                return p1.DisplayName.CompareTo(p2.DisplayName);

            if (p1.ProfileType == MeltazoAppSavedProfileType.ProfileTypeStandard)
                return -1;

            return 1;
        }

        /// <summary>
        /// Equal IDs compare as 0; the sort order of equal IDs is not stable.
        /// </summary>
        int ProfileIDComparisonFunction(MeltazoAppSavedProfileInfo p1, MeltazoAppSavedProfileInfo p2)
        {
            // Compares the info_profile_id values as integers, so 2 sorts before 10. Every entry
            // must hold that key with an integer text; otherwise int.Parse, or ToString on a null
            // value, throws and the sort fails. The key is looked up as a string, which works
            // because conversion leaves info keys alone.
            if (int.Parse(p1.ContentXMLList["info_profile_id"].ToString()) > int.Parse(p2.ContentXMLList["info_profile_id"].ToString()))
                return 1;
            if (int.Parse(p1.ContentXMLList["info_profile_id"].ToString()) == int.Parse(p2.ContentXMLList["info_profile_id"].ToString()))
                return 0;

            return -1;
        }

        /// <summary>
        /// Inserts before the first entry that ProfileComparisonFunction places after the new one,
        /// which keeps a type-and-name sorted list in order. Example: for a list Alpha, Cello and a
        /// new Bravo of the same type, the insert position is 1. Equal names go after the existing
        /// ones, and if no entry sorts later the new one is appended.
        /// </summary>
        void InsertProfileToProfileList(List<MeltazoAppSavedProfileInfo> AProfileList, MeltazoAppSavedProfileInfo AProfileInfo)
        {
            int i = AProfileList.Count;
            for (int j = 0; j < AProfileList.Count; j++)
            {
                if (ProfileComparisonFunction(AProfileList[j], AProfileInfo) > 0)
                {
                    i = j;
                    break;
                }
            }
            AProfileList.Insert(i, AProfileInfo);
        }

        /// <summary>
        /// Rebuilds the list from both folders, factory files first. For one product ID the list is
        /// sorted by numeric profile ID; for every other product it is sorted by type, then name.
        /// </summary>
        public void InitializeProfileList()
        {
            MeltazoAppSavedProfileList.Clear();
            LoadProfileList(ProfileFactoryFolder, MeltazoAppSavedProfileList, true);
            LoadProfileList(ProfileSaveFolder, MeltazoAppSavedProfileList, false);

            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                if (MeltazoAppSavedProfileList.Count > 0)
                {
                    MeltazoAppSavedProfileList.Sort(ProfileIDComparisonFunction);
                }
            }
            else
                MeltazoAppSavedProfileList.Sort(ProfileComparisonFunction);
        }

        /// <summary>
        /// Builds the list only on the first call after LoadLastProfile or ClearAllProfiles, and
        /// afterwards returns the same list object, so callers see later inserts and removals.
        /// </summary>
        public List<MeltazoAppSavedProfileInfo> GetProfileList()
        {
            if( !HasInitialized )
            {
                HasInitialized = true;
                InitializeProfileList();
            }
            return MeltazoAppSavedProfileList;
        }

        /// <summary>
        /// Adds one entry per valid .xml file, in the order Directory.GetFiles returns them.
        /// Factory files are marked standard and skip the device ID check, while saved files must
        /// match the device. Any exception ends the scan silently and keeps the entries added so
        /// far. A missing folder adds nothing.
        /// </summary>
        void LoadProfileList(string AProfileFolder, List<MeltazoAppSavedProfileInfo> AList, bool AFactory)
        {
            if (!Directory.Exists(AProfileFolder))
                return;
            
            try
            {
                string[] strProfilelist = Directory.GetFiles(AProfileFolder);
                for (int i = 0; i < strProfilelist.Length; i++)
                {
                    string strExt = Path.GetExtension(strProfilelist[i]);
                    // The extension test ignores case, so .XML counts too.
                    if (strExt.ToLower() == ".xml")
                    {
                        string strTitle = "";
                        string strAvatarFile = "";
                        Hashtable XmlList = new Hashtable();
                        if( CheckValidProfileXML(strProfilelist[i], XmlList, AFactory, false, ref strTitle, ref strAvatarFile) )
                        {
                            MeltazoAppSavedProfileInfo item;
                            item.ProfileFileName = strProfilelist[i];
                            item.DisplayName = strTitle;
                            item.ContentXMLList = XmlList;
                            item.AvatarFileName = strAvatarFile;
                            if (AFactory)
                                item.ProfileType = MeltazoAppSavedProfileType.ProfileTypeStandard;
                            else
                                item.ProfileType = MeltazoAppSavedProfileType.ProfileTypeCustom;
                            AList.Add(item);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads and checks one profile file and pulls out its display name and avatar. The file is
        /// valid only if it parses, passes the device check when one is asked for, and yields a
        /// non-empty name from GetProfileName. Errors go to a message box on interactive import and
        /// to the debug log otherwise.
        /// </summary>
        bool CheckValidProfileXML(string AFilename, Hashtable AHashList, bool AFactory, bool APromptError, ref string ADisplayName, ref string AAvatarFileName)
        {
            // Passing !AFactory turns on the device ID check for saved or imported files.
            // SupportProfileSync decides whether the keys become control IDs.
            if (LoadProfileFromXML(AFilename, AHashList, !AFactory, APromptError, SupportProfileSync))
            {
                AAvatarFileName = "";
                string Key = GetInfoKey(strXMLAvatar);
                if( AHashList.ContainsKey(Key) )
                {
                    AAvatarFileName = (string)AHashList[Key];
                    if( ProductInfo.IsUsePngForProfileAvatar() )
                    {
                        // Only the .jpg extension text is replaced here.
                        AAvatarFileName = AAvatarFileName.Replace(".jpg", ".png");
                    }
                    if( Path.GetDirectoryName(AAvatarFileName) == "" )
                    {
                        AvatarDialog.CheckAndCreateAvatarFolder();
                        AAvatarFileName = AvatarDialog.GetAvatarFullname(AAvatarFileName);    //Convert to full name
                    }
                    if( !File.Exists(AAvatarFileName) )
                    {
                        AAvatarFileName = "";
                    }
                }

                // An empty name is reported as a corrupted profile, even when the XML itself
                // loaded.
                ADisplayName = GetProfileName(AHashList);
                if (ADisplayName != "")
                    return true;

                if (APromptError)
                    MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted"), App.AppTitle);
                else
                    Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted") + ": " + AFilename);
            }
            return false;
        }

        /// <summary>
        /// Prefers the name MeltazoFWSavedProfileUtil gives for the file's category IDs, using main
        /// ID 127 and sub ID 0 when the file holds none. Otherwise it falls back to
        /// info_profile_name. An empty result makes CheckValidProfileXML reject the file.
        /// </summary>
        string GetProfileName(Hashtable AContentList)
        {
            string retName = "";

            #region VFW Support
            //VFW Support
            etProfileTypeID ATypeID = etProfileTypeID.PROFILETYPEID_Device;
            uint AMainIndex = 127;
            uint ASubIndex = 0;
            GetProfileCategoryID(AContentList, ref AMainIndex, ref ASubIndex);
            retName = MeltazoFWSavedProfileUtil.GetProfileNameByCategoryID(ATypeID, AMainIndex, ASubIndex);
            #endregion

            if (retName == string.Empty)
            {
                string Key = GetInfoKey(strXMLProfileName); //VFW, Get name from xml
                if (AContentList.ContainsKey(Key))
                {
                    try
                    {
                        retName = (string)AContentList[Key];
                    }
                    catch
                    {
                    }
                }
            }

            return retName;
        }

        /// <summary>
        /// Reads the main and sub category IDs from info_profile_id and info_profile_sub_id,
        /// defaulting to 127 and 0. The incoming ref values are ignored and always replaced. The
        /// sub ID is read only when the main ID parses. Example: main 3 with sub abc gives 3 and 0.
        /// Main -1 gives 127 and 0, because Convert.ToUInt32 throws and the catch keeps the
        /// defaults.
        /// </summary>
        void GetProfileCategoryID(Hashtable AContentList, ref UInt32 AMainID, ref UInt32 ASubID)
        {
            UInt32 iMainID = 127;
            UInt32 iSubID = 0;

            string Key = GetInfoKey(strXMLProfileMainID);
            if (AContentList.ContainsKey(Key))
            {
                try
                {
                    string strMainID = (string)AContentList[Key];
                    iMainID = Convert.ToUInt32(strMainID);

                    iSubID = 0;
                    Key = GetInfoKey(strXMLProfileSubID);
                    if (AContentList.ContainsKey(Key))
                    {
                        try
                        {
                            string strSubID = (string)AContentList[Key];
                            iSubID = Convert.ToUInt32(strSubID);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }

            AMainID = iMainID;
            ASubID = iSubID;
        }

        /// <summary>
        /// Forms the flat keys the loader produces; for example, avatar gives info_avatar.
        /// </summary>
        string GetInfoKey(string AKey)
        {
            return strXMLInfo + "_" + AKey;
        }

        /// <summary>
        /// Example: surround_enable gives settings_surround_enable, which the ReplaceHashListKey
        /// methods look for.
        /// </summary>
        string GetSettingsKey(string AKey)
        {
            return strXMLSettings + "_" + AKey;
        }

        /// <summary>
        /// One-based position of the current profile in the list. It is 0 when the list is not
        /// built, the state is modified, no path is current, or the path is not listed. Example: if
        /// the current file is the third entry, the result is 3.
        /// </summary>
        public int GetProfileIndex()
        {
            int retVal = 0;
            if (!HasInitialized)
                return retVal;
            if (HasModified == false)
            {
                if (CurrentProfileFullName != "")
                {
                    string fullname = CurrentProfileFullName.ToLower();
                    for (int i = 0; i < MeltazoAppSavedProfileList.Count; i++)
                    {
                        if (MeltazoAppSavedProfileList[i].ProfileFileName.ToLower() == fullname)
                        {
                            retVal = i + 1;
                            break;
                        }
                    }
                }
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// One-based index of the first entry whose display name matches, ignoring case. Whichever
        /// matching entry comes first in the list wins. The result is 0 when nothing matches or the
        /// list is not built yet.
        /// </summary>
        public int GetProfileIndex(string AStrProfileName)
        {
            int retVal = 0;
            if (!HasInitialized)
                return retVal;
            string pname = AStrProfileName.ToLower();
            for (int i = 0; i < MeltazoAppSavedProfileList.Count; i++)
            {
                if (MeltazoAppSavedProfileList[i].DisplayName.ToLower() == pname)
                {
                    retVal = i + 1;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Converts a one-based index. An index of 0, a negative index or one past the end gives an
        /// empty string, which callers treat as nothing to do.
        /// </summary>
        string GetProfileFileName(int AIndex)
        {
            AIndex--;
            if (AIndex < 0 || AIndex >= MeltazoAppSavedProfileList.Count)
                return "";
            return MeltazoAppSavedProfileList[AIndex].ProfileFileName;
        }

        /// <summary>
        /// Loads the chosen file into MalXMLList, writes its settings to the device, stores its
        /// path, and marks the state unmodified. ProfileChanged is raised even when the index was
        /// bad or the file failed to load.
        /// </summary>
        public void SetProfileIndex(int AIndex)
        {
            if (!HasInitialized)
                return;
            string strFileName = GetProfileFileName(AIndex);
            if (strFileName != "")
            {
                if (LoadProfileFromXML(strFileName, MalXMLList, false, false, true))
                {
                    // Set before applying so that the callbacks raised by ApplyMeltazoSettings see
                    // a modified state instead of toggling the flag.
                    HasModified = true;
                    ApplyMeltazoSettings(MalXMLList);
                    CurrentProfileFullName = strFileName;
                    HasModified = false;
                }
            }
            CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID.ProfileChanged);
        }
        
        /// <summary>
        /// The profile index is one-based into the list, and the slot is the firmware slot. An
        /// out-of-range index gives an empty name, and then nothing is written.
        /// </summary>
        public void SaveProfileDetailToFirmware(int AProfileIndex, int ASlotIndex)
        {
            if (!HasInitialized)
                return;
            string strFileName = GetProfileFileName(AProfileIndex);
            SaveProfileDetailToFirmware(strFileName, (uint)ASlotIndex);
        }

        /// <summary>
        /// Writes a profile file into a firmware slot in two steps: first the effect values as
        /// miscellaneous commands, then the slot's category IDs. Only when both steps succeed is
        /// the file remembered as Profile_SlotN. The file is read into its own table, so MalXMLList
        /// and the current path are untouched.
        /// </summary>
        public void SaveProfileDetailToFirmware(string AStrProfileFileName, uint ASlotIndex)
        {
            if (!HasInitialized)
                return;

            if (AStrProfileFileName != "")
            {
                Hashtable XmlList = new Hashtable();
                if (LoadProfileFromXML(AStrProfileFileName, XmlList, false, false, true))
                {
                    // Once the file loads, HasModified is forced true for the duration and set
                    // false at the end, whether or not the firmware writes succeeded.
                    HasModified = true;
                    bool bSave = false;

                    UInt32 ProfileMainID = 127;
                    UInt32 ProfileSubID = 0;
                    GetProfileCategoryID(XmlList, ref ProfileMainID, ref ProfileSubID);
                    List<stMiscellaneousSingleCommand> AMiscellaneousCommandList = new List<stMiscellaneousSingleCommand>();
                    PrepareMeltazoSettings_MiscellaneousCommand(XmlList, ref AMiscellaneousCommandList);
                    bSave = MalCtrl.SaveProfileDetailToFirmware(ASlotIndex, ref AMiscellaneousCommandList);
                    Util.PrintDebug("SaveProfileDetailToFirmware()");

                    if (bSave) //Pass effect settings to Meltazo-FW
                    {
                        stProfileInfo AProfileInfo = new stProfileInfo();
                        AProfileInfo.ProfileIndex = ASlotIndex;
                        AProfileInfo.ProfileMainID = ProfileMainID;
                        AProfileInfo.ProfileSubID = ProfileSubID;
                        bSave = MalCtrl.SaveProfileInfoToFirmware(ref AProfileInfo);
                        if (bSave)
                        {
                            // Example: slot 2 is remembered under Profile_Slot2, which
                            // GetMatchedProfileNameFromFWDetail reads back.
                            string AKeyName = "Profile_Slot" + ASlotIndex.ToString();
                            if( CurrentHardwareID != "" )
                                MeltazoUtil.SetCurrentUserRegistryKey(GetRegistryProfileKey(), AKeyName, AStrProfileFileName);
                        }
                    }
                    HasModified = false;
                }
            }
        }

        /// <summary>
        /// Finds the first listed profile whose file carries the given main and sub IDs, and writes
        /// it into the device's active firmware slot. Each file is re-read from disk rather than
        /// taken from ContentXMLList. A file that fails to load keeps IDs 0 and 0, so it can match
        /// only a request for 0 and 0. A file without IDs reads as 127 and 0.
        /// </summary>
        public void SetProfileByCategoryID(etProfileTypeID AProfileTypeID, uint AMainIndex, uint ASubIndex)
        {
            int IndexInProfileList = -1;
            // GetProfileList builds the list on first use, so this search works before any other
            // list call.
            for (int i = 0; i < GetProfileList().Count; i++)
            {
                uint ListMainID = 0;
                uint ListSubID = 0;

                String strFileName = MeltazoAppSavedProfileList[i].ProfileFileName;
                if (strFileName != "")
                {
                    Hashtable XmlList = new Hashtable();
                    if (LoadProfileFromXML(strFileName, XmlList, false, false, true))
                    {
                        GetProfileCategoryID(XmlList, ref ListMainID, ref ListSubID);
                    }
                }
                if (ListMainID == AMainIndex && ListSubID == ASubIndex)
                {
                    IndexInProfileList = i;
                    break;
                }
            }

            if (IndexInProfileList >= 0)
            {
                int slotIndex = -1;
                stActiveProfile stMalActiveProfile = new stActiveProfile();
                // The active slot is read from the device. If that read fails, slotIndex stays -1
                // and nothing is written.
                if (MalCtrl.GetActiveProfile(MeltazoControlID.ProfileActive, ref stMalActiveProfile))
                {
                    slotIndex = (int)stMalActiveProfile.ProfileIndex;
                }
                if (slotIndex >= 0)
                {
                    // Adding one converts the zero-based loop index into the one-based index that
                    // SaveProfileDetailToFirmware expects.
                    SaveProfileDetailToFirmware(IndexInProfileList+1, slotIndex);
                }
            }
        }

        /// <summary>
        /// Searches the cached ContentXMLList of each entry, so it finds nothing before the list is
        /// built. Entries whose main ID is 127 are skipped, which includes files without IDs.
        /// Returns the GetProfileName result for the first match, or an empty string.
        /// </summary>
        public string GetAppSavedProfileNameByCategoryID(etProfileTypeID AProfileTypeID, uint AMainIndex, uint ASubIndex)
        {
            string strName = "";
            for (int i = 0; i < MeltazoAppSavedProfileList.Count; i++)
            {
                Hashtable HashList = MeltazoAppSavedProfileList[i].ContentXMLList;
                if (HashList != null)
                {
                    uint ListMainID = 0;
                    uint ListSubID = 0;

                    GetProfileCategoryID(HashList, ref ListMainID, ref ListSubID);
                    if (ListMainID != 127)
                    {
                        if (ListMainID == AMainIndex && ListSubID == ASubIndex)
                        {
                            strName = GetProfileName(HashList);
                            break;
                        }
                    }
                }
            }
            Util.PrintDebug("xxxxx GetAppSavedProfileNameByCategoryID, strName = " + strName);
            return strName;
        }

        /// <summary>
        /// Reports which saved profile a firmware slot still holds. It loads the file remembered
        /// for the slot, or the factory default when none is remembered, and compares each effect
        /// parameter read from the slot with that file. The profile name is returned only if every
        /// parameter matches; any failed step returns an empty string.
        /// </summary>
        public string GetMatchedProfileNameFromFWDetail(UInt32 nFWProfileIndex)
        {
            string strMatch = "";
            // This guard uses the audio library's hardware ID rather than CurrentHardwareID, so it
            // does not depend on ProductInfo's profile support for the device.
            if (AudioLibrary.HardwareID != "")
            {
                //Get the Profile name from App profile save folder by slot index
                string AKeyName = "Profile_Slot" + nFWProfileIndex.ToString();
                string strFilename = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistryProfileKey(), AKeyName, GetFactoryDefaultProfileName());
                if (strFilename != "" && File.Exists(strFilename))
                {
                    Hashtable MalFWList = new Hashtable();
                    // Loaded into a fresh table with conversion. CompareFWProfileSettings converts
                    // again, but finds no known string keys left to move.
                    if (LoadProfileFromXML(strFilename, MalFWList, false, false, true))
                    {
                        List<stEffectsParamDetail> stDetailedEffectsInfo = new List<stEffectsParamDetail>();
                        // Fetches the slot's effect parameter list from the device; each element
                        // carries effect, parameter, type and raw value.
                        if (MalCtrl.GetProfileEffectList(MeltazoControlID.ProfileDetail, nFWProfileIndex, stDetailedEffectsInfo))  //Get the effects from FW by slot index
                        {
                            Util.PrintDebug("GetProfileEffectList AEffectParamList" + stDetailedEffectsInfo.Count.ToString());

                            //Compare the FW and App Profile
                            if (CompareFWProfileSettings(MalFWList, stDetailedEffectsInfo))
                            {
                                strMatch = GetProfileName(MalFWList);
                            }
                        }
                    }
                }
            }
            return strMatch;
        }

        /// <summary>
        /// Saves the device's present settings as a new custom profile under a GUID file name,
        /// makes it current and unmodified, and records it in firmware slot ASlotIndex. Returns
        /// false when the name check fails, the save fails, or the firmware write fails; in the
        /// last case the file is already saved and listed.
        /// </summary>
        public bool SaveAsProfile(int ASlotIndex, string AName)
        {
            bool bResult = false;
            if (!HasInitialized)
                return bResult;

            bool bOverWrite = true;
            // Because overwrite is allowed, a custom profile with the same name is deleted after
            // the user confirms. Declining returns false before anything is written.
            if (CheckDuplicatedProfileName(AName, bOverWrite))
            {
                if (!Directory.Exists(ProfileSaveFolder))
                    Directory.CreateDirectory(ProfileSaveFolder);
                string strFullSaveName = Util.GetSaveGuidFullName(ProfileSaveFolder, ".xml");
                if (SaveProfileToXML(strFullSaveName, AName, false))
                {
                    //Update the Info
                    Hashtable hash = new Hashtable();
                    // Re-reading the file gives the entry a table parsed from the saved file, with
                    // keys converted to control IDs.
                    LoadProfileFromXML(strFullSaveName, hash, false, false, true);
                    //Update to the list also
                    MeltazoAppSavedProfileInfo item;
                    item.ProfileFileName = strFullSaveName;
                    item.DisplayName = AName;
                    item.AvatarFileName = Avatar;
                    item.ProfileType = MeltazoAppSavedProfileType.ProfileTypeCustom;
                    // A shallow copy of the table, so adding or removing keys in one table does
                    // not affect the other.
                    item.ContentXMLList = new Hashtable(hash);
                    InsertProfileToProfileList(MeltazoAppSavedProfileList, item);
                    //Leave the current profile
                    CurrentProfileFullName = strFullSaveName;
                    CurrentProfileAvatar = Avatar;
                    HasModified = false;
                    bResult = true;

                    if (bResult)    //Save to FW also
                    {
                        // The slot gets main ID 127 and sub ID 0, the same defaults
                        // GetProfileCategoryID uses for a file without category IDs. Unlike
                        // SaveProfileDetailToFirmware, no effect commands are sent.
                        UInt32 ProfileMainID = 127;
                        UInt32 ProfileSubID = 0;
                        stProfileInfo AProfileInfo = new stProfileInfo();
                        AProfileInfo.ProfileIndex = (uint)ASlotIndex;
                        AProfileInfo.ProfileMainID = ProfileMainID;
                        AProfileInfo.ProfileSubID = ProfileSubID;
                        bResult = MalCtrl.SaveProfileInfoToFirmware(ref AProfileInfo);
                        if (bResult)
                        {
                            string AKeyName = "Profile_Slot" + ASlotIndex.ToString();
                            if( CurrentHardwareID != "" )
                                MeltazoUtil.SetCurrentUserRegistryKey(GetRegistryProfileKey(), AKeyName, strFullSaveName);
                        }
                    }

                    // Raised once the file is saved, even if the firmware write failed.
                    CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID.ProfileListChanged);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Deletes a custom profile by one-based index: the file is deleted, the entry is removed,
        /// and if it was current, the remembered path and avatar are cleared. Standard profiles and
        /// out-of-range indexes are ignored.
        /// </summary>
        public void DeleteProfileIndex(int AIndex)
        {
            if (!HasInitialized)
                return;
            AIndex--;
            if (AIndex >= 0 && AIndex < MeltazoAppSavedProfileList.Count)
            {
                if (MeltazoAppSavedProfileList[AIndex].ProfileType == MeltazoAppSavedProfileType.ProfileTypeStandard)
                    return;
                string strFileName = MeltazoAppSavedProfileList[AIndex].ProfileFileName;
                if (strFileName != "")
                {
                    // File.Delete does not throw for a file that is already gone, so such an entry
                    // is still removed from the list; other IO errors reach the caller.
                    File.Delete(strFileName);
                    MeltazoAppSavedProfileList.RemoveAt(AIndex);
                    if (CurrentProfileFullName.ToLower() == strFileName.ToLower())
                    {
                        CurrentProfileFullName = "";
                        // The profile avatar is cleared before Avatar, so the setter's comparison
                        // sees two empty values and does not mark the profile modified.
                        CurrentProfileAvatar = "";
                        Avatar = "";
                    }
                    CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID.ProfileItemDeleted);
                }
            }
        }

        /// <summary>
        /// Invokes the handlers synchronously on the calling thread; with no handler attached it
        /// does nothing.
        /// </summary>
        public void CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID AID)
        {
            if (null != MeltazoAppSavedProfileStatusChanged)
                MeltazoAppSavedProfileStatusChanged(AID);
        }
        
        /// <summary>
        /// Builds a random name of 32 lowercase hex digits, the GUID with its dashes removed, and
        /// draws again until no file of that name exists.
        /// </summary>
        string GetProfileSaveFullName()
        {
            string retFullFilename = Guid.NewGuid().ToString().ToLower().Replace("-", "");
            string strFullSaveName = ProfileSaveFolder + retFullFilename + ".xml";
            while( File.Exists(strFullSaveName) )
            {
                retFullFilename = Guid.NewGuid().ToString().ToLower().Replace("-", "");
                strFullSaveName = ProfileSaveFolder + retFullFilename + ".xml";
            }
            return strFullSaveName;
        }

        /// <summary>
        /// Copies an external file into the save folder under a fresh GUID name after an
        /// interactive check. The file must parse, match this device, be no newer than
        /// CurrentXMLVersion, and carry a name. A custom profile of the same name may be replaced
        /// after confirmation. The imported profile is listed but not made current or applied.
        /// </summary>
        public void ImportProfile(string AFilename)
        {
            if (!HasInitialized)
                return;
            
            string strTitle = "";
            string strAvatarFile = "";
            Hashtable hash = new Hashtable();
            if (CheckValidProfileXML(AFilename, hash, false, true, ref strTitle, ref strAvatarFile))
            {
                bool bOverWrite = true;
                if (CheckDuplicatedProfileName(strTitle, bOverWrite))
                {
                    if (!Directory.Exists(ProfileSaveFolder))
                        Directory.CreateDirectory(ProfileSaveFolder);

                    string strFullSaveName = Util.GetSaveGuidFullName(ProfileSaveFolder, ".xml");

                    // The file is copied as is, so its name, avatar and settings are kept exactly
                    // as in the source file.
                    File.Copy(AFilename, strFullSaveName, true);
                    if (File.Exists(strFullSaveName))
                    {
                        MeltazoAppSavedProfileInfo item;
                        item.ProfileFileName = strFullSaveName;
                        item.DisplayName = strTitle;
                        item.ProfileType = MeltazoAppSavedProfileType.ProfileTypeCustom;
                        item.ContentXMLList = hash;
                        item.AvatarFileName = strAvatarFile;
                        InsertProfileToProfileList(MeltazoAppSavedProfileList, item);
                        CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID.ProfileListChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Only custom profiles count, so a custom profile may share a standard profile's name.
        /// With overwrite allowed, a Yes deletes the existing entry before the caller writes its
        /// replacement and returns true, while No returns false. Without overwrite, an error is
        /// shown and false is returned. No match returns true.
        /// </summary>
        bool CheckDuplicatedProfileName(string ANewName, bool bCanOverWrite)
        {
            int iExisted = -1;
            for (int i = 0; i < MeltazoAppSavedProfileList.Count; i++)
            {
                if (MeltazoAppSavedProfileList[i].DisplayName.ToLower() == ANewName.ToLower()
                    &&
                    MeltazoAppSavedProfileList[i].ProfileType == MeltazoAppSavedProfileType.ProfileTypeCustom)
                {
                    iExisted = i;
                    break;
                }
            }
            if (iExisted >= 0)
            {
                if (bCanOverWrite)
                {
                    if (MessageBox.Show(MeltazoUtil.GetResourceString("resStrConfirmOverwriteProfile"), App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Adding one because DeleteProfileIndex takes a one-based index.
                        DeleteProfileIndex(iExisted+1);
                        return true;
                    }
                    return false;
                }
                else
                {
                    MessageBox.Show(MeltazoUtil.GetResourceString("resStrProfileSameNameErr"), App.AppTitle, MessageBoxButton.OK);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the device's present settings to any path, using the file name without its
        /// extension as the profile name; for Night.xml the name is Night. The avatar is included,
        /// since AExport is passed as false.
        /// </summary>
        public void ExportProfile(string AFilename)
        {
            if (!HasInitialized)
                return;

            SaveProfileToXML(AFilename, Path.GetFileNameWithoutExtension(AFilename), false);
        }

        /// <summary>
        /// Builds an element holding one text node. XmlDocument escapes the text when saving, so
        /// any profile name is kept verbatim.
        /// </summary>
        static XmlElement CreateChildTextNode(XmlDocument AxmlDoc, string ATitle, string AValue)
        {
            XmlElement pNode = AxmlDoc.CreateElement(ATitle);
            XmlText pText = AxmlDoc.CreateTextNode("");
            pText.Value = AValue;
            pNode.AppendChild(pText);
            return pNode;
        }

        /// <summary>
        /// 匯出已存在Profile Name 為AProfileName 的Meltazo設定至指定檔案
        /// </summary>
        /// <param name="AFilename">要匯出設定的目標檔名</param>
        /// <param name="AProfileName">Profile Name存在時, 則輸入AProfileName再行匯出; 否則就輸入""</param>
        public bool ExportProfileToXML(string AFilename, string AProfileName, bool AExport)
        {
            // Builds a fresh file at AFilename from the saved profile with the display name
            // AProfileName. It writes a new info element with this device's ID, the given name and
            // the current version, plus a deep copy of that profile's settings element. When no
            // saved profile has the name, the source document is empty, the outer catch logs and
            // false is returned, and only the skeleton file remains. With no device it returns
            // false at once.
            if( CurrentHardwareID == "" )
                return false;
            bool bResult = false;
            try
            {
                // Deleting first makes the Load below fail with FileNotFoundException, so the file
                // is always rebuilt from the skeleton written in the catch.
                if (File.Exists(AFilename))
                    File.Delete(AFilename);

                #region 找出存在檔名AFilename 的Profile Name
                string pname = AProfileName.ToLower();
                string strFileName = "";
                for (int i = 0; i < MeltazoAppSavedProfileList.Count; i++)
                {
                    if (MeltazoAppSavedProfileList[i].DisplayName.ToLower() == pname)
                    {
                        strFileName = MeltazoAppSavedProfileList[i].ProfileFileName;
                        break;
                    }
                }
                #endregion

                XmlDocument xmldoc = new XmlDocument();
                XmlDocument xmldocItem = new XmlDocument(); //Load存在之名稱ProfileName的Profile設定
                xmldocItem.XmlResolver = null;
                XmlTextWriter xmlWrite;
                try
                {
                    xmldoc.Load(AFilename);
                }
                catch (FileNotFoundException)
                {
                    // Writes a declaration and an empty profile root, then reloads so the document
                    // starts from that root.
                    xmlWrite = new XmlTextWriter(AFilename, Encoding.UTF8);
                    xmlWrite.Formatting = Formatting.Indented;
                    xmlWrite.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    xmlWrite.WriteStartElement(strXMLHeader);
                    xmlWrite.Close();
                    xmldoc.Load(AFilename);
                }

                try
                {
                    xmldocItem.Load(strFileName);
                }
                catch
                {
                }

                XmlNode xmlSource = xmldocItem.DocumentElement;
                XmlNode xmlRoot = xmldoc.DocumentElement; //即Profile節點

                //新增Info節點
                XmlElement xmlInfo = xmldoc.CreateElement(strXMLInfo);
                //Info移到root
                xmlRoot.AppendChild(xmlInfo);

                //新增Info子節點
                if (AExport)
                {
                }
                else
                {
                    // With AExport true the avatar is left out. Otherwise only its file name is
                    // written, which SetAvatar later resolves inside the avatar folder.
                    xmlInfo.AppendChild(CreateChildTextNode(xmldoc, strXMLAvatar, Path.GetFileName(Avatar)));
                }
                xmlInfo.AppendChild(CreateChildTextNode(xmldoc, strXMLDeviceID, CurrentHardwareID));
                xmlInfo.AppendChild(CreateChildTextNode(xmldoc, strXMLProfileName, AProfileName));
                xmlInfo.AppendChild(CreateChildTextNode(xmldoc, strXMLVersion, CurrentXMLVersion));

                XmlNode xmlNodeEffects = null;
                //複製存在之名稱ProfileName的Profile設定中settings節點及其底下數個影響產品之功能參數的子節點至新檔案
                xmlNodeEffects = xmlSource.SelectSingleNode("/profile/settings");
                XmlNode xmlNodeTarget;
                if (xmlNodeEffects != null)
                {
                    // A deep import copies the settings element together with all its effect
                    // children; a shallow import would bring only the empty element.
                    xmlNodeTarget = xmldoc.ImportNode(xmlNodeEffects, true);    //Must be set true
                    xmlRoot.AppendChild(xmlNodeTarget);
                }

                xmldoc.Save(AFilename); //Update the file  
                bResult = true;
            }
            catch
            {
                Util.PrintDebug("Error in exporting profile name: " + AFilename);
            }
            return bResult;
        }

        /// <summary>
        /// 儲存目前Meltazo設定至指定的檔案
        /// </summary>
        /// <param name="AFilename">要儲存Meltazo設定的檔名</param>
        /// <param name="AProfileName">場境名稱</param>
        public bool SaveProfileToXML(string AFilename, string AProfileName, bool AExport)
        {
            // Writes the device's present settings to AFilename as a profile. The info element
            // holds the avatar file name unless AExport is set, then the device ID, name and
            // version, and the settings element is filled by InsertMeltazoSettings. Any exception
            // is logged and false returned; with no device it returns false at once.
            if( CurrentHardwareID == "" )
                return false;
            bool bResult = false;
            try
            {
                if (File.Exists(AFilename))
                    File.Delete(AFilename);
                    //Note: Always recreate the file, to prevent the error of dirty data.
                XmlDocument xmldoc = new XmlDocument();
                XmlTextWriter xmlWrite;
                try
                {
                    xmldoc.Load(AFilename);
                }
                catch (FileNotFoundException)
                {
                    xmlWrite = new XmlTextWriter(AFilename, Encoding.UTF8);
                    xmlWrite.Formatting = Formatting.Indented;
                    xmlWrite.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                    xmlWrite.WriteStartElement(strXMLHeader);
                    xmlWrite.Close();
                    xmldoc.Load(AFilename);
                }

                XmlNode xmlRoot = xmldoc.DocumentElement; //即Profile節點

                //新增Info節點
                XmlElement xmlInfo = xmldoc.CreateElement(strXMLInfo);
                //Info移到root
                xmlRoot.AppendChild(xmlInfo);

                //新增Info子節點
                if (!AExport)
                    xmlInfo.AppendChild(CreateChildTextNode(xmldoc, strXMLAvatar, Path.GetFileName(Avatar)));
                xmlInfo.AppendChild(CreateChildTextNode(xmldoc, strXMLDeviceID, CurrentHardwareID));
                xmlInfo.AppendChild(CreateChildTextNode(xmldoc, strXMLProfileName, AProfileName));
                xmlInfo.AppendChild(CreateChildTextNode(xmldoc, strXMLVersion, CurrentXMLVersion));

                //新增settings節點及其底下數個影響產品之功能參數的子節點並存至新檔案
                XmlElement xmlEffectsSettings = xmldoc.CreateElement(strXMLSettings);
                //xmlEffectsSettings置於root節點中
                xmlRoot.AppendChild(xmlEffectsSettings);

                // Reads each supported effect from the device at this moment, so the file records
                // live values, not the contents of MalXMLList.
                InsertMeltazoSettings(xmldoc, xmlEffectsSettings);

                xmldoc.Save(AFilename); //Update the file            
                bResult = true;
            }
            catch
            {
                Util.PrintDebug("Error in saving profile name: " + AFilename);
            }
            return bResult;
        }

        /// <summary>
        /// Changes the profile_name text inside the file at the one-based index and rebuilds that
        /// entry in place, without re-sorting. A name equal apart from case returns true and
        /// changes nothing. A name already used by another custom profile shows an error and
        /// returns false. A file with no profile_name node is left unchanged and false is returned.
        /// </summary>
        public bool RenameProfile(int AIndex, string ANewName)
        {
            bool bResult = false;
            if (!HasInitialized)
                return bResult;

            int idx = AIndex - 1;
            if (idx < 0 || idx >= MeltazoAppSavedProfileList.Count)
                return bResult;
            string oldName = MeltazoAppSavedProfileList[idx].DisplayName;
            if (oldName.ToLower() == ANewName.ToLower())
            {
                Util.PrintDebug("xxxxx Same name, why to change?");
                return true;
            }
            bool bOverWrite = false;
            if (CheckDuplicatedProfileName(ANewName, bOverWrite))
            {
                string strCurrent = MeltazoAppSavedProfileList[idx].ProfileFileName;
                XmlDocument xmldoc = new XmlDocument();
                // A null resolver stops the loader from fetching external resources that the file
                // refers to.
                xmldoc.XmlResolver = null;
                try
                {
                    xmldoc.Load(strCurrent);
                }
                catch (FileNotFoundException)
                {
                }

                XmlNode xmlRoot = xmldoc.DocumentElement;
                // The XPath is absolute, so the file's root must be named profile, as
                // SaveProfileToXML writes it.
                XmlNode xmlInfoPName = xmlRoot.SelectSingleNode("/profile/info/profile_name");
                if (xmlInfoPName != null)
                {
                    xmlInfoPName.InnerText = ANewName;
                    xmldoc.Save(strCurrent);

                    Hashtable hash = new Hashtable();
                    // Re-reading the saved file gives the entry a fresh converted table. The entry
                    // is marked custom, and its avatar is left empty.
                    LoadProfileFromXML(strCurrent, hash, false, false, true);
                    MeltazoAppSavedProfileInfo item;
                    item.ProfileFileName = strCurrent;
                    item.DisplayName = ANewName;
                    item.AvatarFileName = "";
                    item.ProfileType = MeltazoAppSavedProfileType.ProfileTypeCustom;
                    item.ContentXMLList = new Hashtable(hash);
                    // RemoveAt followed by Insert at the same index replaces the entry without
                    // moving it.
                    MeltazoAppSavedProfileList.RemoveAt(idx);
                    MeltazoAppSavedProfileList.Insert(idx, item);

                    bResult = true;
                    CallMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID.ProfileListChanged);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Loads the file into AHashList as flat keys such as "info_version" or
        /// "settings_surround_enable". The file replaces what the table held, so MalXMLList passed
        /// here becomes the current profile. When AConvertToMeltazoID is set, the
        /// known settings keys are re-keyed to MeltazoControlID values, so later lookups must use
        /// the enum rather than the string. The device ID check is skipped entirely when host
        /// profiles are saved. The version is only checked when APromptError is true, which means
        /// an interactive import.
        /// </summary>
        bool LoadProfileFromXML(string AFilename, Hashtable AHashList, bool ACheckHardwareID, bool APromptError, bool AConvertToMeltazoID)
        {
            // A parse failure shows or logs a corrupted-profile message and returns false. An
            // incompatible device or version shows or logs an incompatible-profile message
            // instead. The device check needs info_device_id to be present.
            if (XmlParserUtil.LoadXmlFile(AFilename, AHashList))
            {
                if (ACheckHardwareID && !ProductInfo.SaveHostProfile())
                {
                    string AKey = GetInfoKey(strXMLDeviceID);
                    string BKey = GetInfoKey(strXMLVersion);
                    // Example: a saved file with no device_id fails, and so does one from another
                    // USB device. A version 3.0 file fails only on interactive import.
                    if (!AHashList.Contains(AKey) || (!CheckCompatiblity((string)AHashList[AKey])) ||
                         (APromptError && AHashList.Contains(BKey) && !CheckVersionCompatiblity((String)AHashList[BKey])))
                    {
                        if (APromptError)
                            MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileIncompatible"), App.AppTitle);
                        else
                            Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileIncompatible") + ": " + AFilename);
                        return false;
                    }
                }
                if (AConvertToMeltazoID)
                    UpdateXMLListToMeltazoID(AHashList);
                return true;
            }
            if (APromptError)
                MessageBox.Show(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted"), App.AppTitle);
            else
                Util.PrintDebug(MeltazoUtil.GetResourceString("resStrErrProfileCorrupted") + ": " + AFilename);
            return false;
        }

        /// <summary>
        /// USB IDs must match in full, ignoring case. HDAUDIO and PCI IDs are compared only up to
        /// the last SUBSYS_, so A&amp;SUBSYS_1 and A&amp;SUBSYS_2 both reduce to A&amp; and match.
        /// Both IDs then need to contain SUBSYS_, or Remove gets -1 and throws. The prefix test
        /// itself is case-sensitive.
        /// </summary>
        bool CheckCompatiblity(string ADeviceID)
        {
            if (ADeviceID.StartsWith("USB"))
                return (ADeviceID.ToUpper() == CurrentHardwareID.ToUpper());
            if (ADeviceID.StartsWith("HDAUDIO") || ADeviceID.StartsWith("PCI"))
            {
                string strNewID = ADeviceID.Remove(ADeviceID.LastIndexOf("SUBSYS_"));
                string strCurrentID = CurrentHardwareID.Remove(CurrentHardwareID.LastIndexOf("SUBSYS_"));
                return (strNewID.ToUpper() == strCurrentID.ToUpper());
            }
            return true;    //SupportAppProfile() has checked already, so no more custom check needed.
        }

        /// <summary>
        /// Accepts file versions up to CurrentXMLVersion, so 1.0 and 2.0 pass and 2.1 fails. The
        /// text must parse as a Version with at least major and minor parts, or the constructor
        /// throws.
        /// </summary>
        bool CheckVersionCompatiblity(string AVersion)
        {
            Version dVersion = new Version(AVersion);
            Version cVersion = new Version(CurrentXMLVersion);
            return (cVersion >= dVersion);
        }

        /// <summary>
        /// Moves a settings key to a control ID and rewrites the number in invariant form, so a
        /// value that parses to 0.5 is stored as 0.5 whatever the file's text was. Hashtable.Add
        /// throws if the control ID is already a key.
        /// </summary>
        void ReplaceHashListKeyWithDecimalCheck(Hashtable AHashList, string AOriginalKey, MeltazoControlID ANewKey)
        {
            AOriginalKey = GetSettingsKey(AOriginalKey);
            if (AHashList.ContainsKey(AOriginalKey))
            {
                String strVal = (String)AHashList[AOriginalKey];
                float fVal;
                fVal = Util.ConvertStringToFloat(strVal);
                AHashList.Add(ANewKey, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                AHashList.Remove(AOriginalKey);
            }
        }

        /// <summary>
        /// Like the decimal check, but a value above 1 is taken as a percentage and divided by 100:
        /// 75 becomes 0.75, while 0.75 and 1 stay as they are. The result is the fraction
        /// SetMeltazoValueAsPercentage expects.
        /// </summary>
        void ReplaceHashListKeyWithPercentageCheck(Hashtable AHashList, string AOriginalKey, MeltazoControlID ANewKey)
        {
            AOriginalKey = GetSettingsKey(AOriginalKey);
            if (AHashList.ContainsKey(AOriginalKey))
            {
                String strVal = (String)AHashList[AOriginalKey];
                float fVal;
                fVal = Util.ConvertStringToFloat(strVal);
                // Exactly 1 is kept as a whole fraction, not read as one percent.
                if (fVal > 1)
                    fVal /= 100;
                AHashList.Add(ANewKey, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                AHashList.Remove(AOriginalKey);
            }
        }

        /// <summary>
        /// Moves the raw text unchanged; used for booleans, modes and presets.
        /// </summary>
        void ReplaceHashListKey(Hashtable AHashList, string AOriginalKey, MeltazoControlID ANewKey)
        {
            AOriginalKey = GetSettingsKey(AOriginalKey);
            if (AHashList.ContainsKey(AOriginalKey))
            {
                AHashList.Add(ANewKey, (string)AHashList[AOriginalKey]);
                AHashList.Remove(AOriginalKey);
            }
        }

        /// <summary>
        /// Renames one settings string key to another; both names are given without the settings
        /// prefix.
        /// </summary>
        void ReplaceHashListKey(Hashtable AHashList, string AOriginalKey, string ANewKey)
        {
            AOriginalKey = GetSettingsKey(AOriginalKey);
            ANewKey = GetSettingsKey(ANewKey);
            if (AHashList.ContainsKey(AOriginalKey))
            {
                AHashList.Add(ANewKey, (string)AHashList[AOriginalKey]);
                AHashList.Remove(AOriginalKey);
            }
        }

        /// <summary>
        /// Re-keys the known settings of a loaded table to control IDs in place. Version 1.0 files
        /// use the older element names for the first effect group. Other files use the plain names,
        /// and only for them does the bass level go through the percentage check. Unknown keys stay
        /// strings. A second run finds no known string keys left and changes nothing.
        /// </summary>
        void UpdateXMLListToMeltazoID(Hashtable AHashList)
        {
            // A file with no version entry is treated as the newer format.
            if (AHashList.Contains(GetInfoKey(strXMLVersion)) &&
                (string)AHashList[GetInfoKey(strXMLVersion)] == "1.0" )
            {
                ReplaceHashListKey(AHashList, strXMLTHXSurround + "_" + strXMLEnable, MeltazoControlID.THXSurroundEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXSurround + "_" + strXMLLevel, MeltazoControlID.THXSurroundValue);
                ReplaceHashListKey(AHashList, strXMLTHXCrystalizer + "_" + strXMLEnable, MeltazoControlID.THXCrystalEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXCrystalizer + "_" + strXMLLevel, MeltazoControlID.THXCrystalValue);
                ReplaceHashListKey(AHashList, strXMLTHXBass + "_" + strXMLEnable, MeltazoControlID.THXBassEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXBass + "_" + strXMLLevel, MeltazoControlID.THXBassValue);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXBass + "_" + strXMLCrossoverFreq, MeltazoControlID.THXBassFreqValue);
                ReplaceHashListKey(AHashList, strXMLTHXSmartVolume + "_" + strXMLEnable, MeltazoControlID.THXSmrtVolEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXSmartVolume + "_" + strXMLLevel, MeltazoControlID.THXSmrtVolValue);
                ReplaceHashListKey(AHashList, strXMLTHXSmartVolume + "_" + strXMLMode, MeltazoControlID.THXSmrtVolMode);
                ReplaceHashListKey(AHashList, strXMLTHXDialogPlus + "_" + strXMLEnable, MeltazoControlID.THXDlgPlusEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLTHXDialogPlus + "_" + strXMLLevel, MeltazoControlID.THXDlgPlusValue);
            }
            else
            {
                ReplaceHashListKey(AHashList, strXMLSurround + "_" + strXMLEnable, MeltazoControlID.THXSurroundEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLSurround + "_" + strXMLLevel, MeltazoControlID.THXSurroundValue);
                ReplaceHashListKey(AHashList, strXMLCrystalizer + "_" + strXMLEnable, MeltazoControlID.THXCrystalEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLCrystalizer + "_" + strXMLLevel, MeltazoControlID.THXCrystalValue);
                ReplaceHashListKey(AHashList, strXMLBass + "_" + strXMLEnable, MeltazoControlID.THXBassEnable);
                ReplaceHashListKeyWithPercentageCheck(AHashList, strXMLBass + "_" + strXMLLevel, MeltazoControlID.THXBassValue);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLBass + "_" + strXMLCrossoverFreq, MeltazoControlID.THXBassFreqValue);
                ReplaceHashListKey(AHashList, strXMLSmartVolume + "_" + strXMLEnable, MeltazoControlID.THXSmrtVolEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLSmartVolume + "_" + strXMLLevel, MeltazoControlID.THXSmrtVolValue);
                ReplaceHashListKey(AHashList, strXMLSmartVolume + "_" + strXMLMode, MeltazoControlID.THXSmrtVolMode);
                ReplaceHashListKey(AHashList, strXMLDialogPlus + "_" + strXMLEnable, MeltazoControlID.THXDlgPlusEnable);
                ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLDialogPlus + "_" + strXMLLevel, MeltazoControlID.THXDlgPlusValue);
            }
            
            // This part is shared by all versions. band0 to band9 map to EqualizerBand1 to
            // EqualizerBand10.
            ReplaceHashListKey(AHashList, strXMLVoiceFX + "_" + strXMLEnable, MeltazoControlID.MicVoiceFXEnable);
            ReplaceHashListKey(AHashList, strXMLVoiceFX + "_" + strXMLPreset, MeltazoControlID.MicVoiceFXActivePreset);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLEnable, MeltazoControlID.EqualizerEnable);
            ReplaceHashListKey(AHashList, strXMLEqualizer + "_" + strXMLPreset, MeltazoControlID.EqualizerActivePreset);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLPreamp, MeltazoControlID.EqualizerPreamp);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand1, MeltazoControlID.EqualizerBand1);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand2, MeltazoControlID.EqualizerBand2);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand3, MeltazoControlID.EqualizerBand3);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand4, MeltazoControlID.EqualizerBand4);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand5, MeltazoControlID.EqualizerBand5);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand6, MeltazoControlID.EqualizerBand6);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand7, MeltazoControlID.EqualizerBand7);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand8, MeltazoControlID.EqualizerBand8);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand9, MeltazoControlID.EqualizerBand9);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEqualizer + "_" + strXMLBand10, MeltazoControlID.EqualizerBand10);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLPitch, MeltazoControlID.MicVoiceFXPitch);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLFormants, MeltazoControlID.MicVoiceFXFormants);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLF1, MeltazoControlID.MicVoiceFXF1);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLF2, MeltazoControlID.MicVoiceFXF2);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLF3, MeltazoControlID.MicVoiceFXF3);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLQuiver, MeltazoControlID.MicVoiceFXQuiver);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLModulation, MeltazoControlID.MicVoiceFXModulation);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLVoiceFX + "_" + strXMLVariability, MeltazoControlID.MicVoiceFXVariability);

            ReplaceHashListKey(AHashList, strXMLScoutMode + "_" + strXMLEnable, MeltazoControlID.ScoutModeOnOff);

            // Speaker entries are converted when a file holds them. ApplySpeakerSettings writes
            // the SpkSwf IDs, while SpkConfig is converted but not applied.
            ReplaceHashListKey(AHashList, strXMLSpkCfg + "_" + strXMLMode, MeltazoControlID.SpkConfig);
            ReplaceHashListKey(AHashList, strXMLSwfMgt + "_" + strXMLEnable, MeltazoControlID.SpkSwfMgtEnable);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLSwfMgt + "_" + strXMLCrossoverFreq, MeltazoControlID.SpkSwfMgtFreqValue);
            ReplaceHashListKey(AHashList, strXMLSwfMgt + "_" + strXMLGain, MeltazoControlID.SpkSwfBoostEnable);

            ReplaceHashListKey(AHashList, strXMLEAXEnv + "_" + strXMLEnable, MeltazoControlID.EAXEnvEnable);
            ReplaceHashListKeyWithDecimalCheck(AHashList, strXMLEAXEnv + "_" + strXMLLevel, MeltazoControlID.EAXEnvValue);
            ReplaceHashListKey(AHashList, strXMLEAXEnv + "_" + strXMLPreset, MeltazoControlID.EAX3ActivePreset);
        }

        /// <summary>
        /// Returns true when no listed control differs from the device. Groups are checked in
        /// order, stopping at the first difference. IDs the profile lacks, or the device cannot
        /// report, count as equal. Active presets and SpkConfig are not compared, so a profile
        /// differing only in those still matches.
        /// </summary>
        bool CompareMeltazoSettings(Hashtable AHashList)
        {
            if (CheckIDModified(AHashList, MeltazoControlID.THXSurroundEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXSurroundValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXCrystalEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXCrystalValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXBassEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXBassValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXBassFreqValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXSmrtVolEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXSmrtVolValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXSmrtVolMode)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXDlgPlusEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.THXDlgPlusValue)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXPitch)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXFormants)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXF1)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXF2)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXF3)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXQuiver)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXModulation)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.MicVoiceFXVariability)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerPreamp)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand1)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand2)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand3)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand4)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand5)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand6)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand7)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand8)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand9)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EqualizerBand10)) return false;

            // The table is keyed by control IDs after conversion. When the profile holds no scout
            // mode, the scout mode comparison is skipped.
            if (AHashList.ContainsKey(MeltazoControlID.ScoutModeOnOff))
            {
                if (CheckIDModified(AHashList, MeltazoControlID.ScoutModeOnOff)) return false;
            }

            if (CheckIDModified(AHashList, MeltazoControlID.SpkSwfMgtEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.SpkSwfMgtFreqValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.SpkSwfBoostEnable)) return false;

            if (CheckIDModified(AHashList, MeltazoControlID.EAXEnvEnable)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EAXEnvValue)) return false;
            if (CheckIDModified(AHashList, MeltazoControlID.EAX3ActivePreset)) return false;

            return true;
        }

        /// <summary>
        /// Converts the table's keys first, then compares every firmware parameter. An empty
        /// parameter list matches any table.
        /// </summary>
        bool CompareFWProfileSettings(Hashtable AHashList, List<stEffectsParamDetail> AEffectParamList)
        {
            UpdateXMLListToMeltazoID(AHashList);

            #region VFW / Meltazo-FW support
            int nCount = AEffectParamList.Count;
            for (int i = 0; i < nCount; i++ )
            {
                if (CheckIDModified_FW(AHashList, AEffectParamList[i])) return false;
            }
            return true;
            #endregion
        }

        /// <summary>
        /// Only true, in any letter case, gives true; 1, yes or an empty string give false.
        /// </summary>
        bool StringToBool(string AValue)
        {
            return (AValue.ToLower() == "true");
        }

        /// <summary>
        /// Non-numeric, negative or fractional text gives 0; -1 and 2.5 both do.
        /// </summary>
        uint StringToUInt(string AValue)
        {
            try
            {
                return Convert.ToUInt32(AValue);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Each SetMeltazoValueAs helper writes only when the table holds the ID, so a file without
        /// a control leaves the device's value alone.
        /// </summary>
        void SetMeltazoValueAsBool(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string strVal = (string)AHashList[AID];
                bool bVal = StringToBool(strVal);
                MalCtrl.SetParamBool(AID, bVal);
            }
        }

        void SetMeltazoValueAsInt(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string strVal = (string)AHashList[AID];
                uint nVal = StringToUInt(strVal);
                MalCtrl.SetParamInt(AID, nVal);
            }
        }

        /// <summary>
        /// Sets the active preset index rather than a parameter. Text that does not parse selects
        /// preset 0.
        /// </summary>
        void SetMeltazoValueAsPreset(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string strVal = (string)AHashList[AID];
                uint nVal = StringToUInt(strVal);
                MalCtrl.SetActivePreset(AID, nVal);
            }
        }

        void SetMeltazoValueAsFloat(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string strVal = (string) AHashList[AID];
                float fVal = Util.ConvertStringToFloat(strVal);
                MalCtrl.SetParamFloat(AID, fVal);
            }
        }

        /// <summary>
        /// The stored value is a fraction of the span from min to max. For example, with min
        /// 0, max 100 and a stored value 0.25, the device gets 25. Nothing is written if the range
        /// cannot be read.
        /// </summary>
        void SetMeltazoValueAsPercentage(Hashtable AHashList, MeltazoControlID AID)
        {
            // MinValue is not added back, so with min 10 and max 110 a stored 0.25 still gives 25.
            if (AHashList.ContainsKey(AID))
            {
                string strVal = (string)AHashList[AID];
                float fVal = Util.ConvertStringToFloat(strVal);
                double CurValue, MinValue, MaxValue, StepSize;
                UInt32 nParamType;
                if (MalCtrl.GetParamInfoRange(AID, out CurValue, out MinValue, out MaxValue, out StepSize, out nParamType))
                {
                    MalCtrl.SetParamFloat(AID, fVal * (float)(MaxValue - MinValue));
                }
            }
        }

        /// <summary>
        /// Writes only when the device's text differs from the stored text, so a value that is
        /// already equal is not written again. If the current value cannot be read, nothing is
        /// written.
        /// </summary>
        void CheckAndSetMeltazoValueAsFloat(Hashtable AHashList, MeltazoControlID AID)
        {
            if (AHashList.ContainsKey(AID))
            {
                string strVal = (string)AHashList[AID];
                string strCur;
                if (MalCtrl.GetParamAsString(AID, out strCur))
                {
                    if (strCur != strVal)
                    {
                        float fVal = Util.ConvertStringToFloat(strVal);
                        MalCtrl.SetParamFloat(AID, fVal);
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes the groups in a fixed order, and each group skips IDs the table lacks. Every
        /// write goes through MalCtrl, so any change callbacks it raises run while the caller's
        /// HasModified value is in effect.
        /// </summary>
        void ApplyMeltazoSettings(Hashtable AHashList)
        {
            ApplyTHXTruStudioSettings(AHashList);
            ApplyVIPSettings(AHashList);
            ApplyEqualizerSettings(AHashList);
            ApplyColorThemeSettings(AHashList);
            ApplyScoutModeSettings(AHashList);
            ApplyEAXReverbSettings(AHashList);
            ApplySpeakerSettings(AHashList);
        }
        
        /// <summary>
        /// Maps six known mode codes to theme names and loads that theme. Any other code, or no
        /// color entry at all, leaves the theme alone. The key is the unconverted string
        /// settings_color_mode.
        /// </summary>
        void ApplyColorThemeSettings(Hashtable AHashList)
        {
            if (AHashList.ContainsKey("settings_color_mode"))
            {
                string strTheme = "";
                string mode = "";
                mode = (string)AHashList["settings_color_mode"];
                if (mode == "ZetaC")
                    strTheme = MeltazoUtil.MalThemeZetaCyan;
                else if (mode == "ZetaB")
                    strTheme = MeltazoUtil.MalThemeZetaBlue;
                else if (mode == "ZetaG")
                    strTheme = MeltazoUtil.MalThemeZetaGreen;
                else if (mode == "ZetaR")
                    strTheme = MeltazoUtil.MalThemeZetaRed;
                else if (mode == "ZetaY")
                    strTheme = MeltazoUtil.MalThemeZetaYellow;
                else if (mode == "ZetaP")
                    strTheme = MeltazoUtil.MalThemeZetaPurple;
                if (strTheme != "")
                {
                    MeltazoUtil.LoadTheme(strTheme);
                }
            }
        }

        /// <summary>
        /// The bass level goes through the percentage path; the rest are written as booleans,
        /// floats or the integer mode.
        /// </summary>
        void ApplyTHXTruStudioSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXSurroundEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXSurroundValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXCrystalEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXCrystalValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXBassEnable);
            SetMeltazoValueAsPercentage(AHashList, MeltazoControlID.THXBassValue);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXBassFreqValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXSmrtVolEnable);
            SetMeltazoValueAsInt(AHashList, MeltazoControlID.THXSmrtVolMode);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXSmrtVolValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.THXDlgPlusEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.THXDlgPlusValue);
        }

        /// <summary>
        /// Voice effect enable, then the preset, then each parameter, so the stored parameters are
        /// written after the preset.
        /// </summary>
        void ApplyVIPSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.MicVoiceFXEnable);
            SetMeltazoValueAsPreset(AHashList, MeltazoControlID.MicVoiceFXActivePreset);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXPitch);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXFormants);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXF1);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXF2);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXF3);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXQuiver);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXModulation);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.MicVoiceFXVariability);
        }

        void ApplyScoutModeSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.ScoutModeOnOff);
        }

        void ApplySpeakerSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.SpkSwfMgtEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.SpkSwfMgtFreqValue);
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.SpkSwfBoostEnable);
        }

        /// <summary>
        /// The preset is chosen first and the preamp and bands after it, so the stored band values
        /// are the last ones written. With CheckPresetValueBeforeApply, a band is written only when
        /// it differs from what the preset left on the device.
        /// </summary>
        void ApplyEqualizerSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.EqualizerEnable);
            SetMeltazoValueAsPreset(AHashList, MeltazoControlID.EqualizerActivePreset);

            if (CheckPresetValueBeforeApply)    //When give PRESET value directly. Few broken.
            {
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerPreamp);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand1);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand2);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand3);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand4);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand5);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand6);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand7);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand8);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand9);
                CheckAndSetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand10);
            }
            else
            {
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerPreamp);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand1);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand2);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand3);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand4);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand5);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand6);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand7);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand8);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand9);
                SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EqualizerBand10);
            }
        }

        /// <summary>
        /// Environment enable, level, then preset, each only if the table holds it.
        /// </summary>
        void ApplyEAXReverbSettings(Hashtable AHashList)
        {
            SetMeltazoValueAsBool(AHashList, MeltazoControlID.EAXEnvEnable);
            SetMeltazoValueAsFloat(AHashList, MeltazoControlID.EAXEnvValue);
            SetMeltazoValueAsPreset(AHashList, MeltazoControlID.EAX3ActivePreset);
        }

        /// <summary>
        /// Appends one element per supported feature group, in this order. Each helper reads the
        /// live device values.
        /// </summary>
        void InsertMeltazoSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            InsertTHXTruStudioSettings(xmlDoc, xmlEle);
            InsertVIPSettings(xmlDoc, xmlEle);
            InsertEqualizerSettings(xmlDoc, xmlEle);
            InsertScoutModeSettings(xmlDoc, xmlEle);
            InsertEAXReverbSettings(xmlDoc, xmlEle);
        }

        /// <summary>
        /// The reverse of SetMeltazoValueAsPercentage: 25 over a span of 0 to 100 is saved as 0.25.
        /// A span of zero gives infinity or NaN.
        /// </summary>
        bool GetParamPercentage(MeltazoControlID AID, out float AValue)
        {
            // Returns false, with AValue 0, when either the value or its range cannot be read.
            AValue = 0;
            float value;
            if (MalCtrl.GetParamFloat(AID, out value))
            {
                double CurValue, MinValue, MaxValue, StepSize;
                UInt32 nParamType;
                if (MalCtrl.GetParamInfoRange(AID, out CurValue, out MinValue, out MaxValue, out StepSize, out nParamType))
                {
                    // Divides by the min-to-max span.
                    AValue = value / (float)(MaxValue - MinValue);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Not called by InsertMeltazoSettings.
        /// </summary>
        void InsertColorThemeSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            // Stores the current theme string as the mode attribute of a color element.
            XmlElement pNode = xmlDoc.CreateElement(strXMLColorTheme);
            string mode = MeltazoUtil.GetCurrentColorThemeStr();
            pNode.SetAttribute(strXMLMode, mode);
            xmlEle.AppendChild(pNode);
        }

        /// <summary>
        /// Each element is written only when the device has the feature, and each attribute only
        /// when its read succeeds, so a saved file can lack any value. The bass level is saved as a
        /// fraction through GetParamPercentage, so the loader's percentage check leaves it
        /// unchanged.
        /// </summary>
        void InsertTHXTruStudioSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            bool bVal;
            float fVal;
            uint nVal;
            XmlElement pNode;

            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_CMSS3D))
            {
                pNode = xmlDoc.CreateElement(strXMLSurround);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXSurroundEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXSurroundValue, out fVal))
                    pNode.SetAttribute(strXMLLevel, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                xmlEle.AppendChild(pNode);
            }

            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_SimpleSurround))
            {
                pNode = xmlDoc.CreateElement(strXMLSimpleSurround);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXSimpleSurroundEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXSimpleSurroundValue, out fVal))
                    pNode.SetAttribute(strXMLLevel, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                xmlEle.AppendChild(pNode);
            }
            
            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_Crystalizer))
            {
                pNode = xmlDoc.CreateElement(strXMLCrystalizer);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXCrystalEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXCrystalValue, out fVal))
                    pNode.SetAttribute(strXMLLevel, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                xmlEle.AppendChild(pNode);
            }

            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_XBass))
            {
                pNode = xmlDoc.CreateElement(strXMLBass);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXBassEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (GetParamPercentage(MeltazoControlID.THXBassValue, out fVal))
                    pNode.SetAttribute(strXMLLevel, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXBassFreqValue, out fVal))
                    pNode.SetAttribute(strXMLCrossoverFreq, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                xmlEle.AppendChild(pNode);
            }

            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_SmartVolume))
            {
                pNode = xmlDoc.CreateElement(strXMLSmartVolume);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXSmrtVolEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXSmrtVolValue, out fVal))
                    pNode.SetAttribute(strXMLLevel, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                // The mode is written as an unsigned integer and read back by
                // SetMeltazoValueAsInt.
                if (MalCtrl.GetParamInt(MeltazoControlID.THXSmrtVolMode, out nVal))
                    pNode.SetAttribute(strXMLMode, nVal.ToString());
                xmlEle.AppendChild(pNode);
            }

            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_DialogPlus))
            {
                pNode = xmlDoc.CreateElement(strXMLDialogPlus);
                if (MalCtrl.GetParamBool(MeltazoControlID.THXDlgPlusEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.THXDlgPlusValue, out fVal))
                    pNode.SetAttribute(strXMLLevel, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                xmlEle.AppendChild(pNode);
            }
        }

        void InsertVIPSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            // Written only when the device has the voice effect feature. The preset index is saved
            // alongside the individual parameters.
            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX))
            {
                bool bVal;
                float fVal;
                uint nVal;
                XmlElement pNode = xmlDoc.CreateElement(strXMLVoiceFX);
                if (MalCtrl.GetParamBool(MeltazoControlID.MicVoiceFXEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetActivePreset(MeltazoControlID.MicVoiceFXActivePreset, out nVal))
                    pNode.SetAttribute(strXMLPreset, Convert.ToString(nVal));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXPitch, out fVal))
                    pNode.SetAttribute(strXMLPitch, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXFormants, out fVal))
                    pNode.SetAttribute(strXMLFormants, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXF1, out fVal))
                    pNode.SetAttribute(strXMLF1, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXF2, out fVal))
                    pNode.SetAttribute(strXMLF2, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXF3, out fVal))
                    pNode.SetAttribute(strXMLF3, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXQuiver, out fVal))
                    pNode.SetAttribute(strXMLQuiver, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXModulation, out fVal))
                    pNode.SetAttribute(strXMLModulation, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.MicVoiceFXVariability, out fVal))
                    pNode.SetAttribute(strXMLVariability, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                xmlEle.AppendChild(pNode);
            }
        }

        void InsertScoutModeSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            // Unlike the other groups, this checks for the control ID rather than a feature. When
            // the read fails, no element is written at all.
            if (MalCtrl.HasMeltazoControlID(MeltazoControlID.ScoutModeOnOff))
            {
                bool bVal;
                if (MalCtrl.GetParamBool(MeltazoControlID.ScoutModeOnOff, out bVal))
                {
                    XmlElement pNode = xmlDoc.CreateElement(strXMLScoutMode);
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                    xmlEle.AppendChild(pNode);
                }
            }
        }

        /// <summary>
        /// Not called by InsertMeltazoSettings.
        /// </summary>
        void InsertSpeakerSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            // Writes SpkConfig as the spkcfg mode attribute, and the SpkSwf values as the swf_mgt
            // enable, crossover and gain attributes, the last of these as a boolean.
            bool bVal;
            float fVal;
            uint nVal;
            XmlElement pNode;
            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_System_ProcessingControl))
            {
                pNode = xmlDoc.CreateElement(strXMLSpkCfg);
                if (MalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out nVal))
                    pNode.SetAttribute(strXMLMode, Convert.ToString(nVal));
                xmlEle.AppendChild(pNode);
            }

            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_BassManagement))
            {
                pNode = xmlDoc.CreateElement(strXMLSwfMgt);
                if (MalCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.SpkSwfMgtFreqValue, out fVal))
                    pNode.SetAttribute(strXMLCrossoverFreq, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamBool(MeltazoControlID.SpkSwfBoostEnable, out bVal))
                    pNode.SetAttribute(strXMLGain, bVal ? strXMLTrue : strXMLFalse);
                xmlEle.AppendChild(pNode);
            }
        }

        void InsertCinematicSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
        }

        void InsertEqualizerSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            // Writes the preset index first, then the preamp and ten bands named band0 to band9.
            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_GraphicEQ))
            {
                bool bVal;
                float fVal;
                uint nVal;
                XmlElement pNode = xmlDoc.CreateElement(strXMLEqualizer);
                if (MalCtrl.GetParamBool(MeltazoControlID.EqualizerEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out nVal))
                    pNode.SetAttribute(strXMLPreset, Convert.ToString(nVal));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerPreamp, out fVal))
                    pNode.SetAttribute(strXMLPreamp, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand1, out fVal))
                    pNode.SetAttribute(strXMLBand1, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand2, out fVal))
                    pNode.SetAttribute(strXMLBand2, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand3, out fVal))
                    pNode.SetAttribute(strXMLBand3, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand4, out fVal))
                    pNode.SetAttribute(strXMLBand4, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand5, out fVal))
                    pNode.SetAttribute(strXMLBand5, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand6, out fVal))
                    pNode.SetAttribute(strXMLBand6, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand7, out fVal))
                    pNode.SetAttribute(strXMLBand7, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand8, out fVal))
                    pNode.SetAttribute(strXMLBand8, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand9, out fVal))
                    pNode.SetAttribute(strXMLBand9, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                if (MalCtrl.GetParamFloat(MeltazoControlID.EqualizerBand10, out fVal))
                    pNode.SetAttribute(strXMLBand10, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                xmlEle.AppendChild(pNode);
            }
        }

        void InsertEAXReverbSettings(XmlDocument xmlDoc, XmlElement xmlEle)
        {
            // The preset attribute needs a second feature check; without that feature only enable
            // and level are saved.
            if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_EAXEnvironment))
            {
                bool bVal;
                float fVal;
                uint nVal;
                XmlElement pNode = xmlDoc.CreateElement(strXMLEAXEnv);
                if (MalCtrl.GetParamBool(MeltazoControlID.EAXEnvEnable, out bVal))
                    pNode.SetAttribute(strXMLEnable, bVal ? strXMLTrue : strXMLFalse);
                if (MalCtrl.GetParamFloat(MeltazoControlID.EAXEnvValue, out fVal))
                    pNode.SetAttribute(strXMLLevel, Convert.ToString(fVal, CultureInfo.InvariantCulture));
                //For Eclipse Meltazo, no preset, only environment ON/OFF
                if (MalCtrl.HasFeatureID(VellaZa._etFeature.eFeature_Effects_EAX3))
                {
                    if (MalCtrl.GetActivePreset(MeltazoControlID.EAX3ActivePreset, out nVal))
                        pNode.SetAttribute(strXMLPreset, Convert.ToString(nVal));
                }
                xmlEle.AppendChild(pNode);
            }
        }

        public string GetCurrentHardwareID()
        {
            return CurrentHardwareID;
        }

        /// <summary>
        /// The settings of the current profile, keyed by control ID.
        /// </summary>
        public Hashtable GetCurrentProfileInfoList()
        {
            return MalXMLList;
        }

        /// <summary>
        /// Reloads from the audio library's current device and playback endpoint, then rebuilds the
        /// list that LoadLastProfile invalidated.
        /// </summary>
        public void ReloadProfile()
        {
            LoadLastProfile(AudioLibrary.HardwareID, AudioLibrary.PlaybackEndpointID);
            GetProfileList();
        }

        #region === Meltazo-FW support. ===

        // Get miscellaneous command vector for setting profile detail paramters
        // This is additionally implemented in Meltazo SDK for FW
        public void PrepareMeltazoSettings_MiscellaneousCommand(Hashtable AHashList, ref List<stMiscellaneousSingleCommand> AMiscellaneousCommandList)
        {
            // Turns a profile table keyed by control IDs into firmware commands, appending the
            // first effect group, then the voice settings, then the equalizer. IDs the table
            // lacks, and IDs whose command type is unknown, are left out, so the list can be
            // shorter than the number of IDs, or empty.
            PrepareTHXTruStudioSettings_MiscellaneousCommand(AHashList, ref AMiscellaneousCommandList);
            PrepareVIPSettings_MiscellaneousCommand(AHashList, ref AMiscellaneousCommandList);
            PrepareEqualizerSettings_MiscellaneousCommand(AHashList, ref AMiscellaneousCommandList);
        }

        private void PrepareTHXTruStudioSettings_MiscellaneousCommand(Hashtable AHashList, ref List<stMiscellaneousSingleCommand> AMiscellaneousCommandList)
        {
            // Same order as the device apply step for this group; only the bass level is scaled
            // from a fraction to the parameter's span.
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXSurroundEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXSurroundValue, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXCrystalEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXCrystalValue, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXBassEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand_AsPercentage(AHashList, MeltazoControlID.THXBassValue, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXBassFreqValue, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXSmrtVolEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXSmrtVolMode, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXSmrtVolValue, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXDlgPlusEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.THXDlgPlusValue, ref AMiscellaneousCommandList);
        }

        /// <summary>
        /// The Mic* IDs without VoiceFX are not produced by UpdateXMLListToMeltazoID, so they are
        /// sent only if the table holds them as control IDs.
        /// </summary>
        private void PrepareVIPSettings_MiscellaneousCommand(Hashtable AHashList, ref List<stMiscellaneousSingleCommand> AMiscellaneousCommandList)
        {
            // MicNoiseLevel is scaled as a percentage; the rest are sent as stored.
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicVoiceFXEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicVoiceFXF1, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicVoiceFXF2, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicVoiceFXF3, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicVoiceFXPitch, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicVoiceFXFormants, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicVoiceFXVariability, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicVoiceFXQuiver, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicVoiceFXModulation, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicSmrtVolEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicSmrtVolValue, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicNoiseEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand_AsPercentage(AHashList, MeltazoControlID.MicNoiseLevel, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEchoEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEQEnable, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEQBand1, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEQBand2, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEQBand3, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEQBand4, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEQBand5, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEQBand6, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEQBand7, ref AMiscellaneousCommandList);
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.MicEQBand8, ref AMiscellaneousCommandList);
        }

        private void PrepareEqualizerSettings_MiscellaneousCommand(Hashtable AHashList, ref List<stMiscellaneousSingleCommand> AMiscellaneousCommandList)
        {
            // The active preset is not sent, only the enable, preamp and bands. With
            // CheckPresetValueBeforeApply, a value equal to the live device's current text is left
            // out, so the slot receives only values that differ from what the device holds now.
            PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerEnable, ref AMiscellaneousCommandList);
            if (CheckPresetValueBeforeApply)    //When give PRESET value directly. Few broken.
            {
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerPreamp, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand1, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand2, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand3, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand4, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand5, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand6, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand7, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand8, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand9, ref AMiscellaneousCommandList);
                CheckAndPrepareMiscellaneousSingleCommand_AsFloat(AHashList, MeltazoControlID.EqualizerBand10, ref AMiscellaneousCommandList);
            }
            else
            {
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerPreamp, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand1, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand2, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand3, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand4, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand5, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand6, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand7, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand8, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand9, ref AMiscellaneousCommandList);
                PrepareMiscellaneousSingleCommand(AHashList, MeltazoControlID.EqualizerBand10, ref AMiscellaneousCommandList);
            }
        }

        /// <summary>
        /// Asks MalCtrl for the command type and source of a control ID, and appends one command
        /// holding them and the float. An unknown type is logged, nothing is added, and false is
        /// returned.
        /// </summary>
        public bool AddMiscellaneousSingleCommandToList(MeltazoControlID AID, float AFloat, ref List<stMiscellaneousSingleCommand> AMiscellaneousCommandList)
        {
            bool ret = false;
            etMiscellaneousSingleCommandParamType MiscellaneousParamType = etMiscellaneousSingleCommandParamType.ParamType_Unknown;
            etMiscellaneousSingleCommandSourceID MiscellaneousSourceID = etMiscellaneousSingleCommandSourceID.SourceID_Unknown;
            MalCtrl.GetMiscellaneousCommandParamType(AID, ref MiscellaneousParamType, ref MiscellaneousSourceID);
            if (MiscellaneousParamType == etMiscellaneousSingleCommandParamType.ParamType_Unknown)
            {
                Util.PrintDebug("GetMiscellaneousCommandParamType Failed");
            }
            else
            {
                stMiscellaneousSingleCommand stMiscellaneousCommand = new stMiscellaneousSingleCommand();
                stMiscellaneousCommand.paramType = (UInt32)MiscellaneousParamType;
                stMiscellaneousCommand.paramSrcID = (UInt32)MiscellaneousSourceID;
                stMiscellaneousCommand.flValue = AFloat;
                AMiscellaneousCommandList.Add(stMiscellaneousCommand);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Converts the stored text to a float: true gives 1 and false gives 0, in any letter case,
        /// and anything else is parsed, so 0.5 gives 0.5. Returns false when the ID is absent or
        /// its command type is unknown.
        /// </summary>
        public bool PrepareMiscellaneousSingleCommand(Hashtable AHashList, MeltazoControlID AID, ref List<stMiscellaneousSingleCommand> AMiscellaneousCommandList)
        {
            bool ret = false;
            float fVal = 0f;
            if (AHashList.ContainsKey(AID))
            {
                string strVal = (string)AHashList[AID];
                if (strVal.ToLower() == "true")
                {
                    fVal = 1.0f;
                }
                else if (strVal.ToLower() == "false")
                {
                    fVal = 0.0f;
                }
                else
                {
                    fVal = Util.ConvertStringToFloat(strVal);
                }
                ret = AddMiscellaneousSingleCommandToList(AID, fVal, ref AMiscellaneousCommandList);
            }
            else
            {
                fVal = 0f;
            }
            return ret;
        }

        /// <summary>
        /// Scales a stored fraction by the parameter's span, so 0.25 over 0 to 100 gives 25. If the
        /// range cannot be read, the command is still added, with value 0.
        /// </summary>
        private bool PrepareMiscellaneousSingleCommand_AsPercentage(Hashtable AHashList, MeltazoControlID AID, ref List<stMiscellaneousSingleCommand> AMiscellaneousCommandList)
        {
            bool ret = false;
            float fVal = 0f;
            if (AHashList.ContainsKey(AID))
            {
                string strVal = (string)AHashList[AID];
                float ScaleValue = Util.ConvertStringToFloat(strVal);
                double CurValue, MinValue, MaxValue, StepSize;
                UInt32 nParamType;

                if (MalCtrl.GetParamInfoRange(AID, out CurValue, out MinValue, out MaxValue, out StepSize, out nParamType))
                {
                    // Fraction times the min-to-max span.
                    fVal = ScaleValue * (float)(MaxValue - MinValue);
                }
                ret = AddMiscellaneousSingleCommandToList(AID, fVal, ref AMiscellaneousCommandList);
            }
            else
            {
                fVal = 0f;
            }
            return ret;
        }

        /// <summary>
        /// Adds the command only when the device's present text differs from the stored text. If
        /// the current value cannot be read, nothing is added.
        /// </summary>
        private bool CheckAndPrepareMiscellaneousSingleCommand_AsFloat(Hashtable AHashList, MeltazoControlID AID, ref List<stMiscellaneousSingleCommand> AMiscellaneousCommandList)
        {
            bool ret = false;
            if (AHashList.ContainsKey(AID))
            {
                string strVal = (string)AHashList[AID];
                string strCur;
                if (MalCtrl.GetParamAsString(AID, out strCur))
                {
                    if (strCur != strVal)
                    {
                        float fVal = Util.ConvertStringToFloat(strVal);
                        ret = AddMiscellaneousSingleCommandToList(AID, fVal, ref AMiscellaneousCommandList);
                    }
                }
            }
            return ret;
        }
        #endregion
    }
}
