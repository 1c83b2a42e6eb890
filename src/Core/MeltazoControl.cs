/*
 * Maps the application's MeltazoControlID values to device feature and parameter numbers, and
 * routes every read and write to one of two bound SoundCoreObject instances. Two static
 * dictionaries, filled once by the static constructor, translate in both directions through a
 * packed key: the feature sits in the upper 16 bits and the parameter in the lower 16. An instance
 * keeps every endpoint bound so far, keyed by endpoint ID, plus a current playback object and a
 * current recording object. Callers must bind an endpoint and then select it. Each parameter
 * method picks the current object by ID range and returns false or does nothing while that object
 * is null. Device events from every bound object are forwarded unchanged through MeltazoCallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VellaZa;

namespace Meltazo
{
    /// <summary>
    /// Reports the state of an effect when the application closes (TrackFinalEvents).
    /// </summary>
    public delegate void MeltazoTrackEventHandler(MeltazoControlID AID, bool AEnabled);

    /// <summary>
    /// The device-control facade: binds the playback and recording endpoints (one SoundCoreObject
    /// each), sends every control ID to its endpoint (microphone IDs, from group 101 on, to the
    /// recording one) and passes the device's events on through MeltazoCallback.
    /// </summary>
    public class MeltazoControl
    {
        /// <summary>
        /// Forward map from control ID to packed key. For a feature numbered 5 and parameter 0x102,
        /// the key is 0x00050102.
        /// </summary>
        private static readonly Dictionary<MeltazoControlID, uint> ParamMap = new Dictionary<MeltazoControlID, uint>();
        /// <summary>
        /// Reverse map used for device events. Where several IDs share a key, it keeps the first
        /// one mapped.
        /// </summary>
        private static readonly Dictionary<uint, MeltazoControlID> ControlIDMap = new Dictionary<uint, MeltazoControlID>();

        /// <summary>
        /// Every bound playback endpoint, keyed by endpoint ID. Objects stay here until they are
        /// removed, whether they are selected or not.
        /// </summary>
        private readonly Dictionary<string, SoundCoreObject> PlaybackObjects = new Dictionary<string, SoundCoreObject>();
        private readonly Dictionary<string, SoundCoreObject> RecordingObjects = new Dictionary<string, SoundCoreObject>();
        /// <summary>
        /// Null until SelectPlaybackEndpoint names a bound endpoint, and null again after that
        /// endpoint is removed.
        /// </summary>
        private SoundCoreObject CurrentPlayback;
        private SoundCoreObject CurrentRecording;

        public event MeltazoCallbackHandler MeltazoCallback;
        /// <summary>
        /// Raised once per effect by TrackFinalEvents, but not for effects whose state cannot be
        /// read.
        /// </summary>
        public event MeltazoTrackEventHandler FinalEventTracked;

        /// <summary>
        /// Runs once, before the class is first used. The order of the calls matters for the
        /// reverse map only: there the first ID given for a key wins, while a later call for the
        /// same ID overwrites that ID's forward key.
        /// </summary>
        static MeltazoControl()
        {
            // Each control ID (or run of IDs) and the device feature and parameter it stands for.
            MapIDs(MeltazoControlID.SBXMasterOnOff, 1, _etFeature.eFeature_EffectsProfile, 9);
            // Same key as SBXMasterOnOff above. A device event for that parameter therefore comes
            // back as SBXMasterOnOff, while both IDs still write it.
            MapIDs(MeltazoControlID.THXMasterOnOff, 1, _etFeature.eFeature_EffectsProfile, 9);
            MapIDs(MeltazoControlID.THXSurroundEnable, 2, _etFeature.eFeature_Effects_CMSS3D, 0);
            MapIDs(MeltazoControlID.THXSimpleSurroundEnable, 2, _etFeature.eFeature_Effects_SimpleSurround, (uint)_etParamSimpleSurround.eParamSimpleSurround_Enable);
            MapIDs(MeltazoControlID.THXCrystalEnable, 2, _etFeature.eFeature_Effects_Crystalizer, 0);
            MapIDs(MeltazoControlID.THXBassEnable, 3, _etFeature.eFeature_Effects_XBass, (uint)_etParamXBass.eParamXBass_Enable);
            MapIDs(MeltazoControlID.THXDlgPlusEnable, 2, _etFeature.eFeature_Effects_DialogPlus, 0);
            MapIDs(MeltazoControlID.THXSmrtVolEnable, 3, _etFeature.eFeature_Effects_SmartVolume, (uint)_etParamSmartVolume.eParamSmartVolume_Enable);
            MapIDs(MeltazoControlID.SpkSwfMgtEnable, 3, _etFeature.eFeature_Effects_BassManagement, 0);
            MapIDs(MeltazoControlID.SpkConfig, 4, _etFeature.eFeature_System_ProcessingControl, (uint)_etParamProcessingControl.eParamProcessingControl_SpeakerConfig);
            MapIDs(MeltazoControlID.SpkEnhancementPreset, 1, _etFeature.eFeature_Effects_SpeakerEnhancement, (uint)_etParamSpeakerEnhancement.eParamSpeakerEnhancement_Preset);
            MapIDs(MeltazoControlID.SpkEnumSpkEnhancementPreset, 1, _etFeature.eFeature_Effects_SpeakerEnhancement, (uint)_etParamSpeakerEnhancement.eParamSpeakerEnhancement_EnumPreset);
            MapIDs(MeltazoControlID.SpkEnumMultiplexOutputs, 4, _etFeature.eFeature_System_DeviceControl, (uint)_etParamMeltazoDeviceControl.eParamMeltazoDeviceControl_EnumMultiplexOutputs);
            MapIDs(MeltazoControlID.SpkDirectMode, 5, _etFeature.eFeature_System_ProcessingControl, (uint)_etParamProcessingControl.eParamProcessingControl_DirectMode);
            MapIDs(MeltazoControlID.SpkHRTFMode, 1, _etFeature.eFeature_System_ProcessingControl, (uint)_etParamProcessingControl.eParamProcessingControl_SpeakersHRTFMode);
            // Twenty-seven consecutive IDs, starting at CenterEQ, cover 27 consecutive parameters
            // of the calibrator feature.
            MapIDs(MeltazoControlID.SpkCalibratorCenterEQ, 27, _etFeature.eFeature_Effects_SpeakerCalibrator, (uint)_etParamSpeakerCalibrator.eParamSpeakerCalibrator_CenterEQ);
            MapIDs(MeltazoControlID.SpkCalibratorMaxSpeakerDistance, 1, _etFeature.eFeature_Effects_SpeakerCalibrator, (uint)_etParamSpeakerCalibrator.eParamSpeakerCalibrator_MaxSpeakerDistance);
            MapIDs(MeltazoControlID.MixerEnumMultiplexInputs, 2, _etFeature.eFeature_System_DeviceControl, (uint)_etParamMeltazoDeviceControl.eParamMeltazoDeviceControl_EnumMultiplexInputs);
            MapPresets(MeltazoControlID.EqualizerEnable, MeltazoControlID.EqualizerActivePreset, _etFeature.eFeature_Effects_GraphicEQ);
            MapIDs(MeltazoControlID.EqualizerPreamp, 11, _etFeature.eFeature_Effects_GraphicEQ, (uint)_etParamGraphicEQ.eParamGraphicEQ_PreampGain);
            MapIDs(MeltazoControlID.AdvLEDOnOff, 4, _etFeature.eFeature_System_LEDControl, (uint)_etParamLEDControl.eParamLEDControl_OnOff);
            MapIDs(MeltazoControlID.AdvMiscellaneousSingleCommand, 4, _etFeature.eFeature_System_Miscellaneous, (uint)_etParamMiscellaneous.eParamMiscellaneous_SingleCommand);
            MapIDs(MeltazoControlID.AdvFirmwareVersionStringEx, 1, _etFeature.eFeature_System_DeviceControl, (uint)_etParamMeltazoDeviceControl.eParamMeltazoDeviceControl_FirmwareVersionStringEx);
            MapIDs(MeltazoControlID.EAXEnvEnable, 2, _etFeature.eFeature_Effects_EAXEnvironment, 0);
            MapIDs(MeltazoControlID.EAX3ActivePreset, 1, _etFeature.eFeature_Effects_EAX3, 0x102);
            MapIDs(MeltazoControlID.EAX3EnumPreset, 1, _etFeature.eFeature_Effects_EAX3, 0x100);
            MapIDs(MeltazoControlID.ScoutModeOnOff, 1, _etFeature.eFeature_Effects_ScoutMode, 0);
            // Nine IDs take parameters 0 to 8 of the profile feature, just below parameter 9,
            // which the master switches use.
            MapIDs(MeltazoControlID.ProfileNum, 9, _etFeature.eFeature_EffectsProfile, 0);
            MapIDs(MeltazoControlID.BatteryInfo, 3, _etFeature.eFeature_System_Battery, 0);
            MapPresets(MeltazoControlID.MicVoiceFXEnable, MeltazoControlID.MicVoiceFXActivePreset, _etFeature.eFeature_Effects_VIP_VoiceFX);
            MapIDs(MeltazoControlID.MicVoiceFXPitch, 1, _etFeature.eFeature_Effects_VIP_VoiceFX, (uint)_etParamVIP_VoiceFX.eParamVIP_VoiceFX_PitchMod);
            MapIDs(MeltazoControlID.MicVoiceFXFormants, 1, _etFeature.eFeature_Effects_VIP_VoiceFX, (uint)_etParamVIP_VoiceFX.eParamVIP_VoiceFX_EnvelopeMod);
            MapIDs(MeltazoControlID.MicVoiceFXF1, 3, _etFeature.eFeature_Effects_VIP_VoiceFX, (uint)_etParamVIP_VoiceFX.eParamVIP_VoiceFX_FormantFreq1);
            MapIDs(MeltazoControlID.MicVoiceFXQuiver, 1, _etFeature.eFeature_Effects_VIP_VoiceFX, (uint)_etParamVIP_VoiceFX.eParamVIP_VoiceFX_QuiverDepth);
            MapIDs(MeltazoControlID.MicVoiceFXModulation, 1, _etFeature.eFeature_Effects_VIP_VoiceFX, (uint)_etParamVIP_VoiceFX.eParamVIP_VoiceFX_ContourDepth);
            MapIDs(MeltazoControlID.MicVoiceFXVariability, 1, _etFeature.eFeature_Effects_VIP_VoiceFX, (uint)_etParamVIP_VoiceFX.eParamVIP_VoiceFX_PitchVariability);
            MapIDs(MeltazoControlID.MicSmrtVolEnable, 2, _etFeature.eFeature_Effects_VIP_MicSmartVolume, (uint)_etParamVIP_MicSmartVolume.eParamVIP_MicSmartVolume_Enable);
            MapPresets(MeltazoControlID.MicEQEnable, MeltazoControlID.MicEQActivePreset, _etFeature.eFeature_Effects_VIP_MicEQ);
            MapIDs(MeltazoControlID.MicEQPreampGain, 9, _etFeature.eFeature_Effects_VIP_MicEQ, (uint)_etParamVIP_MicEQ.eParamVIP_MicEQ_PreampGain);
            MapIDs(MeltazoControlID.MicNoiseEnable, 2, _etFeature.eFeature_Effects_VIP_NoiseReduction, (uint)_etParamVIP_NoiseReduction.eParamVIP_NoiseReduction_Enable);
            MapIDs(MeltazoControlID.MicEchoEnable, 1, _etFeature.eFeature_Effects_VIP_AEC, (uint)_etParamVIP_AEC.eParamVIP_AEC_Enable);
            MapIDs(MeltazoControlID.MicVoiceFcsEnable, 1, _etFeature.eFeature_Effects_VIP_MicArray, (uint)_etParamVIP_MicArray.eParamVIP_MicArray_Enable);
            MapIDs(MeltazoControlID.MicVoiceFcsValue, 1, _etFeature.eFeature_Effects_VIP_MicArray, (uint)_etParamVIP_MicArray.eParamVIP_MicArray_WedgeAngle);
            MapIDs(MeltazoControlID.MicEnumVIPSource, 1, _etFeature.eFeature_System_ProcessingControl, (uint)_etParamProcessingControl.eParamProcessingControl_EnumVIPSource);
            MapIDs(MeltazoControlID.MicVIPSourceSelect, 1, _etFeature.eFeature_System_ProcessingControl, (uint)_etParamProcessingControl.eParamProcessingControl_VIPSourceSelect);
        }

        /// <summary>
        /// ACount consecutive control IDs onto consecutive parameters of one feature. The reverse
        /// map keeps the first ID given for a parameter.
        /// </summary>
        private static void MapIDs(MeltazoControlID AFirstID, int ACount, _etFeature AFeature, uint AFirstParamID)
        {
            // An ACount of zero or less maps nothing.
            for (int i = 0; i < ACount; i++)
            {
                // AFirstParamID + i must stay below 0x10000. Otherwise it spills into the feature
                // bits, and the key names another feature's parameter.
                uint key = ((uint)AFeature << 16) | (AFirstParamID + (uint)i);
                // AFirstID + i counts along the enum, so the IDs of a run must be declared
                // consecutively in MeltazoControlID.
                ParamMap[AFirstID + i] = key;
                if (!ControlIDMap.ContainsKey(key))
                    ControlIDMap[key] = AFirstID + i;
            }
        }

        /// <summary>
        /// Enable, then active, enumerate, save and remove preset (IDs in that order).
        /// </summary>
        private static void MapPresets(MeltazoControlID AEnableID, MeltazoControlID AActivePresetID, _etFeature AFeature)
        {
            // For example, with EqualizerEnable and EqualizerActivePreset, parameter 0 is the
            // enable and 0x102 the active preset. 0x100 is the enumeration, and the two IDs after
            // it take 0x103 and 0x104 for save and remove.
            MapIDs(AEnableID, 1, AFeature, 0);
            MapIDs(AActivePresetID, 1, AFeature, 0x102);
            MapIDs(AActivePresetID + 1, 1, AFeature, 0x100);
            MapIDs(AActivePresetID + 2, 2, AFeature, 0x103);
        }

        internal static bool GetDeviceParam(MeltazoControlID AID, out _etFeature AFeature, out uint AParamID)
        {
            uint key;
            // On a miss, key stays 0, so both outputs come back as 0. Callers must check the
            // return value rather than the outputs.
            bool ret = ParamMap.TryGetValue(AID, out key);
            AFeature = (_etFeature)(key >> 16);
            AParamID = key & 0xFFFF;
            return ret;
        }

        /// <summary>
        /// The control ID of a device feature and parameter; Invalid when none stands for it.
        /// </summary>
        public static MeltazoControlID GetMeltazoControlID(uint AFeatureID, uint AParamID)
        {
            MeltazoControlID id;
            // Both numbers are checked against 16 bits first. Without this check, a parameter of
            // 0x10000 would be ORed into the feature bits and could hit an unrelated key.
            if ((AFeatureID <= 0xFFFF) && (AParamID <= 0xFFFF) && ControlIDMap.TryGetValue((AFeatureID << 16) | AParamID, out id))
                return id;
            return MeltazoControlID.Invalid;
        }

        public MeltazoControl()
        {
        }

        #region Endpoints

        public MalCtrlInitResult BindPlaybackEndpoint(string ACLSID, string AEndpointID)
        {
            return BindEndpoint(PlaybackObjects, ACLSID, AEndpointID, false);
        }

        public MalCtrlInitResult BindRecordingEndpoint(string ACLSID, string AEndpointID)
        {
            return BindEndpoint(RecordingObjects, ACLSID, AEndpointID, true);
        }

        private MalCtrlInitResult BindEndpoint(Dictionary<string, SoundCoreObject> AObjects, string ACLSID, string AEndpointID, bool ARecording)
        {
            // A null ID fails before any object is created.
            if (AEndpointID == null)
                return MalCtrlInitResult.BindHardwareFail;
            // Binding the same endpoint twice keeps the first object and reports Success without
            // binding again.
            if (AObjects.ContainsKey(AEndpointID))
                return MalCtrlInitResult.Success;
            SoundCoreObject scObject = new SoundCoreObject(AEndpointID);
            MalCtrlInitResult result = scObject.Bind(ACLSID, ARecording);
            // Only a successful object is kept and subscribed. A failed one is released at once,
            // and the caller receives the same result code.
            if (result == MalCtrlInitResult.Success)
            {
                scObject.MeltazoCallback += OnSoundCoreCallback;
                AObjects[AEndpointID] = scObject;
            }
            else
                scObject.Release();
            return result;
        }

        public void SelectPlaybackEndpoint(string AEndpointID)
        {
            SoundCoreObject scObject;
            // An unknown or null ID leaves the current selection unchanged and reports nothing.
            // Binding alone never selects an endpoint.
            if ((AEndpointID != null) && PlaybackObjects.TryGetValue(AEndpointID, out scObject))
                CurrentPlayback = scObject;
        }

        public void SelectRecordingEndpoint(string AEndpointID)
        {
            SoundCoreObject scObject;
            if ((AEndpointID != null) && RecordingObjects.TryGetValue(AEndpointID, out scObject))
                CurrentRecording = scObject;
        }

        public void RemovePlaybackEndpoint(string AEndpointID)
        {
            // RemoveEndpoint returns null for an unbound ID. If nothing is current either, null
            // equals null and the field is set to null again, which changes nothing.
            if (RemoveEndpoint(PlaybackObjects, AEndpointID) == CurrentPlayback)
                CurrentPlayback = null;
        }

        public void RemoveRecordingEndpoint(string AEndpointID)
        {
            if (RemoveEndpoint(RecordingObjects, AEndpointID) == CurrentRecording)
                CurrentRecording = null;
        }

        /// <summary>
        /// Returns the removed object, null when the endpoint was not bound.
        /// </summary>
        private SoundCoreObject RemoveEndpoint(Dictionary<string, SoundCoreObject> AObjects, string AEndpointID)
        {
            SoundCoreObject scObject;
            if ((AEndpointID == null) || !AObjects.TryGetValue(AEndpointID, out scObject))
                return null;
            // Unsubscribed before Release, so the released object can no longer reach
            // MeltazoCallback through this class.
            scObject.MeltazoCallback -= OnSoundCoreCallback;
            scObject.Release();
            AObjects.Remove(AEndpointID);
            return scObject;
        }

        public void ClearAllEndpoints()
        {
            // The keys are copied with ToList because removing entries while enumerating the
            // dictionary itself would throw InvalidOperationException.
            foreach (string id in PlaybackObjects.Keys.ToList())
                RemovePlaybackEndpoint(id);
            foreach (string id in RecordingObjects.Keys.ToList())
                RemoveRecordingEndpoint(id);
        }

        public string GetCurrentPlaybackEndpointID()
        {
            // Returns an empty string, not null, when nothing is selected.
            return (CurrentPlayback != null) ? CurrentPlayback.GetEndpointID : "";
        }

        public string GetCurrentRecordingEndpointID()
        {
            return (CurrentRecording != null) ? CurrentRecording.GetEndpointID : "";
        }

        public SoundCoreObject GetCurrentPlaybackSoundcoreObject()
        {
            return CurrentPlayback;
        }

        public SoundCoreObject GetCurrentRecordingSoundcoreObject()
        {
            return CurrentRecording;
        }

        private IEnumerable<SoundCoreObject> CurrentObjects()
        {
            // Playback comes first. Null slots are dropped, so the sequence may hold zero, one or
            // two objects.
            return new SoundCoreObject[] { CurrentPlayback, CurrentRecording }.Where(o => o != null);
        }

        private void OnSoundCoreCallback(_etEventMask AEventMask, MeltazoControlID AID, uint AParam, string AEndpointID)
        {
            // The endpoint ID is passed along so that listeners can tell which object raised the
            // event. Events from bound but unselected endpoints arrive here too.
            if (MeltazoCallback != null)
                MeltazoCallback(AEventMask, AID, AParam, AEndpointID);
        }

        #endregion

        #region Context and permission

        public bool RefreshContext()
        {
            bool ret = false;
            foreach (SoundCoreObject scObject in CurrentObjects().ToList())
                ret = RefreshContext(scObject) || ret;
            return ret;
        }

        public bool RefreshContext(SoundCoreObject AObject)
        {
            return (AObject != null) && AObject.RefreshContext();
        }

        /// <summary>
        /// Switches the playback device's context; MainWindow refreshes on the ContextChange
        /// event, or ARefresh does it at once.
        /// </summary>
        public void ChangeContext(_etContext AContext, bool ARefresh)
        {
            // The refresh happens only when a playback object exists, its context change succeeded
            // and ARefresh is true. The recording object is never switched here.
            if ((CurrentPlayback != null) && CurrentPlayback.ChangeContext((uint)AContext) && ARefresh)
                RefreshContext(CurrentPlayback);
        }

        /// <summary>
        /// True when an endpoint is bound and control of every bound one is held.
        /// </summary>
        public bool GetDeviceControlPermitted()
        {
            // Any() is required because All() on an empty sequence is true, which would report
            // permission with nothing selected.
            return CurrentObjects().Any() && CurrentObjects().All(o => o.DeviceControlPermitted);
        }

        public bool SetDeviceControlPermissionState(bool APermit)
        {
            bool ret = true;
            foreach (SoundCoreObject scObject in CurrentObjects().ToList())
                ret = SetDeviceControlPermissionState(scObject, APermit) && ret;
            return ret;
        }

        public bool SetDeviceControlPermissionState(SoundCoreObject AObject, bool APermit)
        {
            return (AObject != null) && AObject.SetDeviceControlPermissionState(APermit);
        }

        /// <summary>
        /// Gives up device control after it was taken away, so that nothing is written any more.
        /// </summary>
        public void RevokeDeviceControlPermissionState()
        {
            // Acts on both current objects and drops the combined result.
            SetDeviceControlPermissionState(false);
        }

        public void RestoreDefault()
        {
            foreach (SoundCoreObject scObject in CurrentObjects().ToList())
                scObject.RestoreDefault();
        }

        /// <summary>
        /// Reports the final state of the playback effects through FinalEventTracked.
        /// </summary>
        public void TrackFinalEvents()
        {
            // The four states are read in this order. With no handler attached, nothing is read at
            // all.
            foreach (MeltazoControlID id in new MeltazoControlID[] { MeltazoControlID.THXSurroundEnable, MeltazoControlID.THXDlgPlusEnable, MeltazoControlID.THXSmrtVolEnable, MeltazoControlID.EqualizerEnable })
            {
                bool bEnabled;
                if ((FinalEventTracked != null) && GetParamBool(id, out bEnabled))
                    FinalEventTracked(id, bEnabled);
            }
        }

        #endregion

        #region Parameters

        private SoundCoreObject GetSoundCoreObject(MeltazoControlID AID)
        {
            // IDs at or above MicrophoneLineIn times 100 go to the recording object and all others
            // to playback; for a group value g, the cut is at 100·g. The chosen object may be
            // null, which every caller checks.
            return ((int)AID >= (int)MeltazoGroupID.MicrophoneLineIn * 100) ? CurrentRecording : CurrentPlayback;
        }

        public bool HasFeatureID(_etFeature AFeatureID)
        {
            return CurrentObjects().Any(o => o.HasFeatureID(AFeatureID));
        }

        public bool HasMeltazoControlID(MeltazoControlID AID)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            return (scObject != null) && scObject.HasMeltazoControlID(AID);
        }

        public bool ValidateParamInfo(MeltazoControlID AID)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            return (scObject != null) && scObject.ValidateParamInfo(AID);
        }

        /// <summary>
        /// Out values: the present value, the minimum, the maximum (1 for a 0..1 fraction), the
        /// step and the _etParamType.
        /// </summary>
        public bool GetParamInfoRange(MeltazoControlID AID, out double AValue, out double AMin, out double AMax, out double AStepSize, out uint AParamType)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            // The outputs are zeroed first, so they hold 0 when no object is selected.
            AValue = AMin = AMax = AStepSize = 0;
            AParamType = 0;
            return (scObject != null) && scObject.GetParamInfoRange(AID, out AValue, out AMin, out AMax, out AStepSize, out AParamType);
        }

        public bool GetParamBool(MeltazoControlID AID, out bool AValue)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            AValue = false;
            return (scObject != null) && scObject.GetParamBool(AID, out AValue);
        }

        public bool GetParamInt(MeltazoControlID AID, out uint AValue)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            AValue = 0;
            return (scObject != null) && scObject.GetParamInt(AID, out AValue);
        }

        public bool GetParamDouble(MeltazoControlID AID, out double AValue)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            AValue = 0;
            return (scObject != null) && scObject.GetParamDouble(AID, out AValue);
        }

        public bool GetParamFloat(MeltazoControlID AID, out float AValue)
        {
            double value;
            bool ret = GetParamDouble(AID, out value);
            // Narrowing to float may lose precision. On failure the value is 0.
            AValue = (float)value;
            return ret;
        }

        public bool GetParamAsString(MeltazoControlID AID, out string AValue)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            AValue = "";
            return (scObject != null) && scObject.GetParamAsString(AID, out AValue);
        }

        public bool SetParamBool(MeltazoControlID AID, bool AValue)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            // A bool is written as 1 or 0 through the double setter. Unlike SetParamInt and the
            // other setters, this one returns whether the write succeeded.
            return (scObject != null) && scObject.SetParamDouble(AID, AValue ? 1 : 0);
        }

        public void SetParamInt(MeltazoControlID AID, uint AValue)
        {
            // The value is widened to double, and the outcome of the write is not reported.
            SetParamDouble(AID, AValue);
        }

        public void SetParamFloat(MeltazoControlID AID, float AValue)
        {
            SetParamDouble(AID, AValue);
        }

        public void SetParamDouble(MeltazoControlID AID, double AValue)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            // Without an object for this ID, the write is silently skipped.
            if (scObject != null)
                scObject.SetParamDouble(AID, AValue);
        }

        /// <summary>
        /// Preset IDs count from 1 in the order of GetPresetList; 0 is the custom setting.
        /// </summary>
        public bool GetActivePreset(MeltazoControlID AID, out uint APresetID)
        {
            return GetParamInt(AID, out APresetID);
        }

        public void SetActivePreset(MeltazoControlID AID, uint APresetID)
        {
            SetParamInt(AID, APresetID);
        }

        public void GetPresetList(MeltazoControlID AID, List<stEnumPresetData> AList)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            // Without an object, the list is emptied, so callers never keep entries from an
            // earlier device.
            if (scObject != null)
                scObject.GetPresetList(AID, AList);
            else
                AList.Clear();
        }

        /// <summary>
        /// Saves the present values as a user preset named AName (AID is a *SavePreset ID) and
        /// makes it active. A user preset is removed with SetParamInt(*RemovePreset, presetID).
        /// </summary>
        public bool SavePreset(MeltazoControlID AID, string AName)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            return (scObject != null) && scObject.SavePreset(AID, AName);
        }

        public bool GetSpkConfigList(MeltazoControlID AID, List<_stEnumSpeakerConfigData> AList)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            uint[] items = (scObject != null) ? scObject.GetListItems(AID) : null;
            // The list is cleared before the null check, so a failure leaves an empty list rather
            // than the previous one. Each entry's index is its position, counting from 0.
            AList.Clear();
            if (items == null)
                return false;
            for (int i = 0; i < items.Length; i++)
                AList.Add(new _stEnumSpeakerConfigData { index = i, speakerMask = items[i] });
            return true;
        }

        public bool GetMultiplexOutputsList(MeltazoControlID AID, List<_stEnumMultiplexOutputsItemsData> AList)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            uint[] items = (scObject != null) ? scObject.GetListItems(AID) : null;
            // Same pattern as GetSpkConfigList, with the raw item stored as dwItem.
            AList.Clear();
            if (items == null)
                return false;
            for (int i = 0; i < items.Length; i++)
                AList.Add(new _stEnumMultiplexOutputsItemsData { index = i, dwItem = items[i] });
            return true;
        }

        /// <summary>
        /// The enhancement presets of one speaker configuration (0x80000000 headphones, 0x3003
        /// stereo); a preset ID is its index in this list.
        /// </summary>
        public bool GetSpkEnhancementList(MeltazoControlID AID, List<_stEnumSpeakerEnhancementPreset> AList, uint ASpeakerConfig)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            if (scObject != null)
                return scObject.GetSpkEnhancementList(AID, AList, ASpeakerConfig);
            // Returns an empty list and false when no object handles this ID.
            AList.Clear();
            return false;
        }

        public bool GetParamSpkEnhancementPreset(MeltazoControlID AID, uint ASpeakerConfig, out uint APresetID)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            // The preset stays 0 when no object is selected.
            APresetID = 0;
            return (scObject != null) && scObject.GetParamSpkEnhancementPreset(AID, ASpeakerConfig, out APresetID);
        }

        public void SetParamSpkEnhancementPreset(MeltazoControlID AID, uint APresetID, uint ASpeakerConfig)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            if (scObject != null)
                scObject.SetParamSpkEnhancementPreset(AID, APresetID, ASpeakerConfig);
        }

        public bool GetBatteryInfo(MeltazoControlID AID, ref stBatteryInfo AInfo)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            return (scObject != null) && scObject.GetBatteryInfo(AID, ref AInfo);
        }

        public bool GetFirmwareVersionStringEx(ref stFirmwareVersionStringEx AVersion)
        {
            // Always asks the playback object, whatever the ID ranges would choose.
            return (CurrentPlayback != null) && CurrentPlayback.GetFirmwareVersionStringEx(ref AVersion);
        }

        /// <summary>
        /// White noise on one speaker channel of the playback device (0 front left ... 7 side
        /// right), until StopSpeakerWaveTest.
        /// </summary>
        public bool StartSpeakerWaveTest(uint AChannel)
        {
            // Channels 0 to 7 are sent as 1 to 8 because 0 means stop; for example, channel 3 is
            // sent as 4. Channel 8 or above returns false without calling the device.
            return (CurrentPlayback != null) && (AChannel < 8) && CurrentPlayback.SetWaveTest(AChannel + 1);
        }

        public bool StopSpeakerWaveTest()
        {
            // Sending 0 stops the test.
            return (CurrentPlayback != null) && CurrentPlayback.SetWaveTest(0);
        }

        #endregion

        #region Firmware profiles

        public bool GetActiveProfile(MeltazoControlID AID, ref stActiveProfile AActiveProfile)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            return (scObject != null) && scObject.GetActiveProfile(AID, ref AActiveProfile);
        }

        public bool GetProfileEffectList(MeltazoControlID AID, uint AProfileIndex, List<stEffectsParamDetail> AList)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            return (scObject != null) && scObject.GetProfileEffectList(AID, AProfileIndex, AList);
        }

        public void GetMiscellaneousCommandParamType(MeltazoControlID AID, ref etMiscellaneousSingleCommandParamType AParamType, ref etMiscellaneousSingleCommandSourceID ASourceID)
        {
            SoundCoreObject scObject = GetSoundCoreObject(AID);
            // When no object is selected, the ref values stay as the caller passed them.
            if (scObject != null)
                scObject.GetMiscellaneousCommandParamType(AID, ref AParamType, ref ASourceID);
        }

        public bool SaveProfileDetailToFirmware(uint ASlotIndex, ref List<stMiscellaneousSingleCommand> ACommandList)
        {
            // Firmware profile writes always go to the playback object.
            return (CurrentPlayback != null) && CurrentPlayback.SaveProfileDetail(ASlotIndex, ACommandList);
        }

        public bool SaveProfileInfoToFirmware(ref stProfileInfo AProfileInfo)
        {
            return (CurrentPlayback != null) && CurrentPlayback.SaveProfileInfo(ref AProfileInfo);
        }

        #endregion
    }
}
