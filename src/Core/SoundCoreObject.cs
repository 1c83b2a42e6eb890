/*
 * Binds one endpoint to a VellaZaDevice and translates between MeltazoControlID values and the
 * device's feature/parameter pairs. Bind opens the device, attaches the Changed and ControlTaken
 * handlers and loads the feature table; Release undoes all three. Every read and write goes
 * through Find, which needs both a map entry in MeltazoControl and the feature in FeatureList. A
 * call made before Bind, after Release or for an unsupported control therefore returns false
 * without touching Device. Reads return a double plus its _etParamType, which the typed getters
 * convert, and writes pass this object so the device can check who holds control.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using VellaZa;

namespace Meltazo
{
    /// <summary>
    /// One audio endpoint bound to the device-control component. A control ID is turned into the
    /// device's feature and parameter by MeltazoControl's map, and the value into the type the
    /// caller asks for. Changing the device needs device-control permission; reading does not.
    /// </summary>
    public class SoundCoreObject
    {
        private readonly string EndpointID;
        private VellaZaDevice Device;
        /// <summary>
        /// FeatureList is empty whenever Device is null, because Release clears it and
        /// RefreshContext rebuilds it empty. Methods that call Device right after a HasFeatureID or
        /// Find check rely on this to avoid a null dereference.
        /// </summary>
        private List<_etFeature> FeatureList = new List<_etFeature>();

        public event MeltazoCallbackHandler MeltazoCallback;

        public SoundCoreObject(string AEndpointID)
        {
            EndpointID = AEndpointID;
        }

        public string GetEndpointID
        {
            get { return EndpointID; }
        }

        public bool DeviceControlPermitted
        {
            // When Device is null the result is false and HasControl is never called.
            get { return (Device != null) && Device.HasControl(this); }
        }

        internal MalCtrlInitResult Bind(string ACLSID, bool ARecording)
        {
            // If Open returns null, the method returns BindHardwareFail before any handler is
            // attached.
            Device = VellaZaDevice.Open(ACLSID, EndpointID, ARecording);
            if (Device == null)
                return MalCtrlInitResult.BindHardwareFail;
            Device.Changed += OnDeviceChanged;
            Device.ControlTaken += OnControlTaken;
            // Success also needs at least one feature in the present context. On GetContextFail
            // the device stays open and the handlers stay attached.
            return RefreshContext() ? MalCtrlInitResult.Success : MalCtrlInitResult.GetContextFail;
        }

        /// <summary>
        /// Gives back device control and leaves the device.
        /// </summary>
        internal void Release()
        {
            if (Device != null)
            {
                // The handlers are removed before Device is set to null, so later device events no
                // longer reach this object.
                Device.RequestControl(this, false);
                Device.Changed -= OnDeviceChanged;
                Device.ControlTaken -= OnControlTaken;
                Device = null;
            }
            // Clearing the list makes every later Find fail, which keeps the other methods away
            // from the now-null Device.
            FeatureList.Clear();
        }

        private void OnDeviceChanged(_etEventMask AEventMask, _etFeature AFeature, uint AParamID, uint AValue)
        {
            // The device's feature and parameter are mapped back to a control ID before listeners
            // see them. AValue is passed on as the raw uint.
            if (MeltazoCallback != null)
                MeltazoCallback(AEventMask, MeltazoControl.GetMeltazoControlID((uint)AFeature, AParamID), AValue, EndpointID);
        }

        private void OnControlTaken(object AHolder)
        {
            // Only a change aimed at this object is reported, as eEvent_External with value 0.
            // Listeners read DeviceControlPermitted to learn the resulting state.
            if ((AHolder == this) && (MeltazoCallback != null))
                MeltazoCallback(_etEventMask.eEvent_External, MeltazoControlID.DeviceControlPermissionState, 0, EndpointID);
        }

        /// <summary>
        /// Reloads the feature table of the device's present context; false when none is there.
        /// </summary>
        internal bool RefreshContext()
        {
            // The old list is replaced by a fresh copy rather than edited in place. With no device
            // the list ends up empty and the method returns false.
            FeatureList = (Device != null) ? new List<_etFeature>(Device.GetFeatures()) : new List<_etFeature>();
            return FeatureList.Count > 0;
        }

        internal bool ChangeContext(uint AContext)
        {
            // FeatureList is not reloaded here and keeps describing the previous context until
            // RefreshContext is called.
            return (Device != null) && Device.ChangeContext(this, AContext);
        }

        internal bool SetDeviceControlPermissionState(bool APermit)
        {
            return (Device != null) && Device.RequestControl(this, APermit);
        }

        internal bool RestoreDefault()
        {
            return (Device != null) && Device.RestoreDefaults(this);
        }

        internal bool SetWaveTest(uint AValue)
        {
            // Because FeatureList is empty whenever Device is null, a true HasFeatureID guarantees
            // Device is set for the SetParam call.
            return HasFeatureID(_etFeature.eFeature_System_WaveTest) &&
                Device.SetParam(this, _etFeature.eFeature_System_WaveTest, (uint)_etParamWaveTest.eParamWaveTest_SpeakerWhiteNoiseTest, AValue);
        }

        public bool HasFeatureID(_etFeature AFeatureID)
        {
            return FeatureList.Contains(AFeatureID);
        }

        private bool Find(MeltazoControlID AID, out _etFeature AFeature, out uint AParamID)
        {
            // Returns false when the control has no map entry or when its feature is absent from
            // the present context.
            return MeltazoControl.GetDeviceParam(AID, out AFeature, out AParamID) && HasFeatureID(AFeature);
        }

        public bool HasMeltazoControlID(MeltazoControlID AID)
        {
            _etFeature feature;
            uint param;
            return Find(AID, out feature, out param);
        }

        public bool ValidateParamInfo(MeltazoControlID AID)
        {
            _etFeature feature;
            uint param;
            // This goes one step beyond HasMeltazoControlID by also asking the device whether that
            // parameter exists on the feature.
            return Find(AID, out feature, out param) && Device.HasParam(feature, param);
        }

        private bool Read(MeltazoControlID AID, out double AValue, out _etParamType AType)
        {
            _etFeature feature;
            uint param;
            // The out values are defined even on failure. VarSize matches neither the Bool branch
            // nor the Float branch used by the string getters.
            AValue = 0;
            AType = _etParamType.eParamType_VarSize;
            return Find(AID, out feature, out param) && Device.GetParam(feature, param, out AValue, out AType);
        }

        private bool Write(MeltazoControlID AID, double AValue)
        {
            _etFeature feature;
            uint param;
            return Find(AID, out feature, out param) && Device.SetParam(this, feature, param, AValue);
        }

        public bool GetParamBool(MeltazoControlID AID, out bool AValue)
        {
            double value;
            _etParamType type;
            bool ret = Read(AID, out value, out type);
            // Any non-zero reading counts as true, so 0.5 gives true. A failed read always gives
            // false.
            AValue = ret && (value != 0);
            return ret;
        }

        public bool GetParamInt(MeltazoControlID AID, out uint AValue)
        {
            double value;
            _etParamType type;
            bool ret = Read(AID, out value, out type);
            // Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5 gives 4. A
            // failed read gives 0.
            AValue = ret ? (uint)Math.Round(value) : 0;
            return ret;
        }

        internal bool GetParamDouble(MeltazoControlID AID, out double AValue)
        {
            _etParamType type;
            return Read(AID, out AValue, out type);
        }

        /// <summary>
        /// The value as a profile file keeps it: "true"/"false", an integer, or an invariant float.
        /// </summary>
        internal bool GetParamAsString(MeltazoControlID AID, out string AValue)
        {
            double value;
            _etParamType type;
            bool ret = Read(AID, out value, out type);
            // Floats are narrowed to float and printed with the invariant culture, so 0.5 becomes
            // "0.5" in every locale. Other types are truncated by the cast rather than rounded, so
            // 2.7 becomes "2".
            if (!ret)
                AValue = "";
            else if (type == _etParamType.eParamType_Bool)
                AValue = (value != 0) ? "true" : "false";
            else if (type == _etParamType.eParamType_Float)
                AValue = ((float)value).ToString(CultureInfo.InvariantCulture);
            else
                AValue = ((uint)value).ToString();
            return ret;
        }

        /// <summary>
        /// The value as a firmware profile shows it (FWSavedProfileObject): an integer for bool and
        /// dword values, an invariant float otherwise.
        /// </summary>
        public bool GetParamAsHWProfileString(MeltazoControlID AID, out string AValue)
        {
            double value;
            _etParamType type;
            // Bool and dword values are printed as signed integers, so true becomes "1" and
            // 4294967295 becomes "-1" after the uint-to-int cast.
            bool ret = Read(AID, out value, out type);
            if (!ret)
                AValue = "";
            else if (type == _etParamType.eParamType_Float)
                AValue = ((float)value).ToString(CultureInfo.InvariantCulture);
            else
                AValue = ((int)(uint)value).ToString();
            return ret;
        }

        public bool GetActivePresetAsString(MeltazoControlID AID, out string AValue)
        {
            uint value;
            bool ret = GetParamInt(AID, out value);
            // The string is the rounded integer from GetParamInt in decimal, or empty when the
            // read fails.
            AValue = ret ? value.ToString() : "";
            return ret;
        }

        /// <summary>
        /// Out values: the present value, the minimum, the maximum, the step and the _etParamType.
        /// </summary>
        internal bool GetParamInfoRange(MeltazoControlID AID, out double AValue, out double AMin, out double AMax, out double AStepSize, out uint AParamType)
        {
            _etFeature feature;
            uint param;
            _etParamType type = _etParamType.eParamType_VarSize;
            AValue = AMin = AMax = AStepSize = 0;
            // The range is read before the value. If the range read fails, GetParam is skipped and
            // AValue stays 0. When both calls run, the type written by GetParam is the one
            // reported, and AParamType is set even when the method fails.
            bool ret = Find(AID, out feature, out param) && Device.GetParamRange(feature, param, out AMin, out AMax, out AStepSize, out type) &&
                Device.GetParam(feature, param, out AValue, out type);
            AParamType = (uint)type;
            return ret;
        }

        public bool SetParamInt(MeltazoControlID AID, uint AValue)
        {
            return Write(AID, AValue);
        }

        internal bool SetParamDouble(MeltazoControlID AID, double AValue)
        {
            return Write(AID, AValue);
        }

        /// <summary>
        /// The parameter type (_etParamType + 1) and source (feature, parameter) of a single
        /// firmware-profile command for AID; left unknown when the device has no such parameter.
        /// </summary>
        internal void GetMiscellaneousCommandParamType(MeltazoControlID AID, ref etMiscellaneousSingleCommandParamType AParamType, ref etMiscellaneousSingleCommandSourceID ASourceID)
        {
            _etFeature feature;
            uint param;
            double value;
            _etParamType type;
            // The ref arguments stay untouched on failure, so the values the caller passed in
            // remain.
            if (Find(AID, out feature, out param) && Device.GetParam(feature, param, out value, out type))
            {
                // The type is shifted up by one; SaveProfileDetail subtracts the one again.
                AParamType = (etMiscellaneousSingleCommandParamType)((uint)type + 1);
                // The feature goes in the high 16 bits and the parameter in the low 16, so feature
                // 3 with parameter 5 becomes 0x00030005. The parameter must fit in 16 bits for
                // SaveProfileDetail to split the value back apart.
                ASourceID = (etMiscellaneousSingleCommandSourceID)(((uint)feature << 16) | param);
            }
        }

        public bool GetActiveProfile(MeltazoControlID AID, ref stActiveProfile AActiveProfile)
        {
            uint index;
            if (!GetParamInt(AID, out index))
                return false;
            // Only ProfileIndex is written; the other fields of the caller's struct keep their
            // values.
            AActiveProfile.ProfileIndex = index;
            return true;
        }

        public bool GetProfileInfo(MeltazoControlID AID, ref stProfileInfo AProfileInfo)
        {
            return HasMeltazoControlID(AID) && Device.GetProfileInfo(ref AProfileInfo);
        }

        public bool GetProfileEffectList(MeltazoControlID AID, uint AProfileIndex, List<stEffectsParamDetail> AList)
        {
            return HasMeltazoControlID(AID) && Device.GetProfileDetail(AProfileIndex, AList);
        }

        internal bool SaveProfileInfo(ref stProfileInfo AProfileInfo)
        {
            return HasMeltazoControlID(MeltazoControlID.ProfileInfo) && Device.SaveProfileInfo(this, AProfileInfo);
        }

        /// <summary>
        /// Stores the commands as the detail of a firmware profile slot.
        /// </summary>
        internal bool SaveProfileDetail(uint ASlotIndex, List<stMiscellaneousSingleCommand> ACommandList)
        {
            if (!HasMeltazoControlID(MeltazoControlID.ProfileDetail))
                return false;
            List<stEffectsParamDetail> detail = new List<stEffectsParamDetail>();
            foreach (stMiscellaneousSingleCommand command in ACommandList)
            {
                // A single command of unknown type aborts the whole save before anything reaches
                // the device.
                if (command.paramType == (uint)etMiscellaneousSingleCommandParamType.ParamType_Unknown)
                    return false;
                uint type = command.paramType - 1;
                // The source ID is split back into feature and parameter. Float values are stored
                // as the four bytes of the float, while other types are rounded to uint first, so
                // 1.6 is stored as 2. BitConverter uses the machine's byte order.
                detail.Add(new stEffectsParamDetail
                {
                    ProfileEffectID = command.paramSrcID >> 16,
                    ProfileEffectParamID = command.paramSrcID & 0xFFFF,
                    ParamType = type,
                    ParamValue = (type == (uint)_etParamType.eParamType_Float) ? BitConverter.GetBytes(command.flValue) : BitConverter.GetBytes((uint)Math.Round(command.flValue))
                });
            }
            // The full list is built before this single device call, so a save either sends every
            // command or none of them.
            return Device.SaveProfileDetail(this, ASlotIndex, detail);
        }

        internal bool GetPresetList(MeltazoControlID AID, List<stEnumPresetData> AList)
        {
            _etFeature feature;
            uint param;
            // names is null when the control is unmapped or unsupported, or when the device
            // returns null. The output list is cleared in every case.
            List<string> names = Find(AID, out feature, out param) ? Device.GetPresetNames(feature) : null;
            AList.Clear();
            if (names == null)
                return false;
            foreach (string name in names)
            {
                stEnumPresetData preset = new stEnumPresetData();
                // The name buffer holds 64 UTF-16 units, and at most 63 characters are copied. The
                // last unit therefore always stays 0, and "Speaker" fills units 0 to 6 with zeros
                // after it.
                preset.presetInfo.presetName = new ushort[64];
                for (int i = 0; (i < name.Length) && (i < 63); i++)
                    preset.presetInfo.presetName[i] = name[i];
                AList.Add(preset);
            }
            return true;
        }

        internal bool SavePreset(MeltazoControlID AID, string AName)
        {
            _etFeature feature;
            uint param;
            // Only a positive return from SavePreset counts as success.
            return Find(AID, out feature, out param) && (Device.SavePreset(this, feature, AName) > 0);
        }

        /// <summary>
        /// The values of a list parameter (speaker configurations, multiplex outputs).
        /// </summary>
        internal uint[] GetListItems(MeltazoControlID AID)
        {
            _etFeature feature;
            uint param;
            // The result is null, not an empty array, when the control is not found.
            return Find(AID, out feature, out param) ? Device.GetItems(feature, param) : null;
        }

        internal bool GetSpkEnhancementList(MeltazoControlID AID, List<_stEnumSpeakerEnhancementPreset> AList, uint ASpeakerConfig)
        {
            // The list is cleared first, so a failed call leaves it empty.
            AList.Clear();
            if (!HasMeltazoControlID(AID))
                return false;
            AList.AddRange(Device.GetEnhancementPresets(ASpeakerConfig));
            return true;
        }

        internal bool GetParamSpkEnhancementPreset(MeltazoControlID AID, uint ASpeakerConfig, out uint APresetID)
        {
            // Because HasMeltazoControlID short-circuits the call, APresetID stays 0 when the
            // control is missing.
            APresetID = 0;
            return HasMeltazoControlID(AID) && Device.GetEnhancementPreset(ASpeakerConfig, out APresetID);
        }

        internal bool SetParamSpkEnhancementPreset(MeltazoControlID AID, uint APresetID, uint ASpeakerConfig)
        {
            return HasMeltazoControlID(AID) && Device.SetEnhancementPreset(this, ASpeakerConfig, APresetID);
        }

        internal bool GetBatteryInfo(MeltazoControlID AID, ref stBatteryInfo AInfo)
        {
            // When the control is missing, AInfo keeps the value the caller passed in.
            return HasMeltazoControlID(AID) && Device.GetBatteryInfo(out AInfo);
        }

        internal bool GetFirmwareVersionStringEx(ref stFirmwareVersionStringEx AVersion)
        {
            // The check always uses AdvFirmwareVersionStringEx, since the method takes no control
            // ID.
            return HasMeltazoControlID(MeltazoControlID.AdvFirmwareVersionStringEx) && Device.GetFirmwareVersion(ref AVersion);
        }
    }
}
