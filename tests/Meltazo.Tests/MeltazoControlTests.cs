/*
 * Exercises MeltazoControl against the stubbed endpoints of one device. Every test first calls
 * Bind, which binds and selects the playback endpoint and usually the recording one, claims device
 * control and restores defaults. The test then reads and writes parameters through typed Get/Set
 * calls keyed by MeltazoControlID. Getters return false for IDs the bound endpoints lack, and an
 * out-of-range write does not take effect. Device state is shared by every MeltazoControl in the
 * process, so a second object claiming control takes it from the first.
 */
using System;
using System.Collections.Generic;
using Meltazo;
using VellaZa;
using Xunit;

namespace Meltazo.Tests
{
    public class MeltazoControlTests
    {
        // The supported device's endpoints in stubs/AudioEndpoints.ini.
        private const string CLSID = "{E924EF03-EA47-460F-AA31-165B8FB0BC0C}";
        /// <summary>
        /// UnboundEndpointHasNoControls builds an ID with this same prefix and a fresh GUID to show
        /// that only the listed ID binds.
        /// </summary>
        private const string PlaybackID = "{0.0.0.00000000}.{16d85924-8b16-47ac-b759-ed2b4513f5b1}";
        private const string RecordingID = "{0.0.1.00000000}.{bbf014b2-810b-4a5c-b150-e3303a8930a0}";

        /// <summary>
        /// Binds, selects and claims control as MainWindow.InitializeDevice and
        /// CheckDeviceControlPermissionState do, then restores the defaults: the device of an
        /// endpoint lives as long as the process, so each test starts from them.
        /// </summary>
        private MeltazoControl Bind(bool AWithRecording = true)
        {
            MeltazoControl ctrl = new MeltazoControl();
            // Binding returns a result code instead of throwing; any value other than Success
            // fails the test here, so a broken stub stops every test at this point.
            Assert.Equal(MalCtrlInitResult.Success, ctrl.BindPlaybackEndpoint(CLSID, PlaybackID));
            ctrl.SelectPlaybackEndpoint(PlaybackID);
            // Bind(false) leaves the recording side unbound, so microphone IDs such as
            // MicEchoEnable then fail to read, as UnboundEndpointHasNoControls checks.
            if (AWithRecording)
            {
                Assert.Equal(MalCtrlInitResult.Success, ctrl.BindRecordingEndpoint(CLSID, RecordingID));
                ctrl.SelectRecordingEndpoint(RecordingID);
            }
            // The claim has to come before RestoreDefault and any setter:
            // ControlTakenByAnotherClientStopsChanges shows that setters return false without it.
            // Each Bind claims afresh, so the newest object holds the device.
            Assert.True(ctrl.SetDeviceControlPermissionState(true));
            // Restoring after the claim removes values left by earlier tests in the same process,
            // so a test may compare against the first values it reads.
            ctrl.RestoreDefault();
            return ctrl;
        }

        /// <summary>
        /// Each typed reader asserts that the getter succeeded before returning the out value, so a
        /// missing ID fails at the read instead of yielding false, 0 or 0.0.
        /// </summary>
        private static bool Bool(MeltazoControl ACtrl, MeltazoControlID AID)
        {
            bool value;
            Assert.True(ACtrl.GetParamBool(AID, out value));
            return value;
        }

        private static uint Int(MeltazoControl ACtrl, MeltazoControlID AID)
        {
            uint value;
            Assert.True(ACtrl.GetParamInt(AID, out value));
            return value;
        }

        /// <summary>
        /// Also reads parameters written with SetParamFloat, such as the equalizer bands, widened
        /// to double.
        /// </summary>
        private static double Double(MeltazoControl ACtrl, MeltazoControlID AID)
        {
            double value;
            Assert.True(ACtrl.GetParamDouble(AID, out value));
            return value;
        }

        /// <summary>
        /// Flips a switch and reads it back, so it works whatever the default is; it checks both
        /// that the setter reported success and that the new value stuck.
        /// </summary>
        private static void Toggle(MeltazoControl ACtrl, MeltazoControlID AID)
        {
            bool before = Bool(ACtrl, AID);
            Assert.True(ACtrl.SetParamBool(AID, !before));
            Assert.Equal(!before, Bool(ACtrl, AID));
        }

        [Fact]
        public void SBXMasterSwitchesOffAndOn()
        {
            MeltazoControl ctrl = Bind();
            Assert.True(ctrl.SetParamBool(MeltazoControlID.SBXMasterOnOff, false));
            Assert.False(Bool(ctrl, MeltazoControlID.SBXMasterOnOff));
            Assert.True(ctrl.SetParamBool(MeltazoControlID.SBXMasterOnOff, true));
            Assert.True(Bool(ctrl, MeltazoControlID.SBXMasterOnOff));
        }

        [Fact]
        public void SBXEffectsSwitchAndTakeTheirLevels()
        {
            MeltazoControl ctrl = Bind();
            MeltazoControlID[] effects = { MeltazoControlID.THXSurroundEnable, MeltazoControlID.THXCrystalEnable, MeltazoControlID.THXBassEnable,
                MeltazoControlID.THXSmrtVolEnable, MeltazoControlID.THXDlgPlusEnable };
            foreach (MeltazoControlID enable in effects)
            {
                Toggle(ctrl, enable);
                // The level follows its switch; SBXMenuPage sends a dial of 35 as 0.35.
                ctrl.SetParamDouble(enable + 1, 0.35);
                // Scaling by 100 and rounding absorbs float error: a stored 0.3499999 becomes
                // 34.99999, which rounds to 35.
                Assert.Equal(35, (int)Math.Round(Double(ctrl, enable + 1) * 100));
            }
            double value, min, max, step;
            uint type;
            // The call returns the current value, bounds, step and type at once; only max is
            // checked, showing the levels run up to 1 and not up to 100.
            Assert.True(ctrl.GetParamInfoRange(MeltazoControlID.THXBassValue, out value, out min, out max, out step, out type));
            Assert.Equal(1, max);
            // Unlike the 0-to-1 levels, the bass frequency takes a plain value such as 120.
            ctrl.SetParamDouble(MeltazoControlID.THXBassFreqValue, 120);
            Assert.Equal(120, Double(ctrl, MeltazoControlID.THXBassFreqValue));
            // The smart volume mode is a whole number written with SetParamInt.
            ctrl.SetParamInt(MeltazoControlID.THXSmrtVolMode, 2);
            Assert.Equal(2u, Int(ctrl, MeltazoControlID.THXSmrtVolMode));
        }

        [Fact]
        public void ScoutModeSwitches()
        {
            MeltazoControl ctrl = Bind();
            // HasMeltazoControlID only tells whether the ID belongs to a feature of the device;
            // IDTheDeviceLacksIsInvalid shows that it can be true where ValidateParamInfo is
            // false.
            Assert.True(ctrl.HasMeltazoControlID(MeltazoControlID.ScoutModeOnOff));
            Toggle(ctrl, MeltazoControlID.ScoutModeOnOff);
        }

        [Fact]
        public void CrystalVoiceSwitchesOnTheRecordingEndpoint()
        {
            MeltazoControl ctrl = Bind();
            foreach (MeltazoControlID id in new[] { MeltazoControlID.MicEchoEnable, MeltazoControlID.MicNoiseEnable, MeltazoControlID.MicVoiceFcsEnable })
            {
                // These IDs live on the recording endpoint; they validate here because Bind bound
                // it.
                Assert.True(ctrl.ValidateParamInfo(id));
                Toggle(ctrl, id);
            }
        }

        [Fact]
        public void EqualizerPresetSetsTheBandsUntilABandIsMoved()
        {
            MeltazoControl ctrl = Bind();
            Toggle(ctrl, MeltazoControlID.EqualizerEnable);
            List<stEnumPresetData> presets = new List<stEnumPresetData>();
            // GetPresetList fills the list passed in; the stub offers ten presets.
            ctrl.GetPresetList(MeltazoControlID.EqualizerEnumPreset, presets);
            Assert.Equal(10, presets.Count);

            ctrl.SetActivePreset(MeltazoControlID.EqualizerActivePreset, 3);
            uint preset;
            Assert.True(ctrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out preset));
            Assert.Equal(3u, preset);
            // Activating preset 3 writes its band values, which is why band 1 reads 6 right after.
            Assert.Equal(6, Double(ctrl, MeltazoControlID.EqualizerBand1));

            // Moving one band by hand means the bands no longer match a preset, so the active
            // preset falls back to 0.
            ctrl.SetParamFloat(MeltazoControlID.EqualizerBand1, 2.5f);
            Assert.Equal(2.5, Double(ctrl, MeltazoControlID.EqualizerBand1));
            Assert.True(ctrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out preset));
            Assert.Equal(0u, preset);
        }

        [Fact]
        public void SpeakerConfigurationIsChosenFromItsList()
        {
            MeltazoControl ctrl = Bind();
            List<_stEnumSpeakerConfigData> configs = new List<_stEnumSpeakerConfigData>();
            Assert.True(ctrl.GetSpkConfigList(MeltazoControlID.SpkEnumSpkConfig, configs));
            // Entries are matched by speaker mask; 0x3003 is 12291 in decimal, the value the
            // enhancement test passes.
            Assert.Contains(configs, c => c.speakerMask == 0x80000000);
            Assert.Contains(configs, c => c.speakerMask == 0x3003);
            // The mask is built by OR-ing the etMeltazoSpeakerConfig flags, one bit per speaker.
            uint surround51 = (uint)(etMeltazoSpeakerConfig.eSpeakerConfigFL | etMeltazoSpeakerConfig.eSpeakerConfigFR | etMeltazoSpeakerConfig.eSpeakerConfigC |
                etMeltazoSpeakerConfig.eSpeakerConfigSub | etMeltazoSpeakerConfig.eSpeakerConfigRL | etMeltazoSpeakerConfig.eSpeakerConfigRR);
            Assert.Contains(configs, c => c.speakerMask == surround51);

            // SpkConfig takes the mask itself, not an index into the list.
            ctrl.SetParamInt(MeltazoControlID.SpkConfig, 0x80000000);
            Assert.Equal(0x80000000, Int(ctrl, MeltazoControlID.SpkConfig));
        }

        [Fact]
        public void EnhancementPresetIsKeptPerSpeakerConfiguration()
        {
            MeltazoControl ctrl = Bind();
            List<_stEnumSpeakerEnhancementPreset> headphone = new List<_stEnumSpeakerEnhancementPreset>();
            List<_stEnumSpeakerEnhancementPreset> stereo = new List<_stEnumSpeakerEnhancementPreset>();
            // The last argument chooses the speaker configuration whose presets are listed; each
            // entry records it in SEPreset.speakerConfig, as the assertion on stereo checks.
            Assert.True(ctrl.GetSpkEnhancementList(MeltazoControlID.SpkEnumSpkEnhancementPreset, headphone, 0x80000000));
            Assert.True(ctrl.GetSpkEnhancementList(MeltazoControlID.SpkEnumSpkEnhancementPreset, stereo, 12291));
            Assert.Equal(3, headphone.Count);
            Assert.All(stereo, p => Assert.Equal(12291u, p.SEPreset.speakerConfig));

            uint presetId;
            // Nothing is chosen the first time, so the pages write preset 0.
            Assert.False(ctrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0x80000000, out presetId));
            // headphone[2] carries index 2, and presets are stored per mask: writing 1 for 12291
            // afterwards must not replace the 2 kept for 0x80000000.
            ctrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, headphone[2].SEPreset.index, 0x80000000);
            ctrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 1, 12291);
            Assert.True(ctrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0x80000000, out presetId));
            Assert.Equal(2u, presetId);
            Assert.True(ctrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 12291, out presetId));
            Assert.Equal(1u, presetId);
        }

        [Fact]
        public void DirectModeAndPassThroughAreSetAsOneOrZero()
        {
            MeltazoControl ctrl = Bind();
            foreach (MeltazoControlID id in new[] { MeltazoControlID.SpkDirectMode, MeltazoControlID.SpkSPDIFInPassThrough, MeltazoControlID.SpkSPDIFOutPassThrough })
            {
                // These switches are integers, so the tests write 1 and 0 and not true and false.
                ctrl.SetParamInt(id, 1);
                Assert.Equal(1u, Int(ctrl, id));
                ctrl.SetParamInt(id, 0);
                Assert.Equal(0u, Int(ctrl, id));
            }
        }

        [Fact]
        public void HeadphoneGainAndItsRetainSwitch()
        {
            MeltazoControl ctrl = Bind();
            // Validated first to show the device exposes the headphone gain parameter before it is
            // written.
            Assert.True(ctrl.ValidateParamInfo(MeltazoControlID.SpkHpLoadSettings));
            ctrl.SetParamInt(MeltazoControlID.SpkHpLoadSettings, 1);
            Assert.Equal(1u, Int(ctrl, MeltazoControlID.SpkHpLoadSettings));
            Toggle(ctrl, MeltazoControlID.SpkRetainHpLoadSettings);
        }

        [Fact]
        public void LedModeIntensityAndPulsation()
        {
            MeltazoControl ctrl = Bind();
            // All three values are written before any is read, so a write that disturbed another
            // LED value would show up.
            ctrl.SetParamInt(MeltazoControlID.AdvLEDMode, 2);
            ctrl.SetParamInt(MeltazoControlID.AdvLEDIntensity, 1);
            ctrl.SetParamInt(MeltazoControlID.AdvLEDPulsation, 3);
            Assert.Equal(2u, Int(ctrl, MeltazoControlID.AdvLEDMode));
            Assert.Equal(1u, Int(ctrl, MeltazoControlID.AdvLEDIntensity));
            Assert.Equal(3u, Int(ctrl, MeltazoControlID.AdvLEDPulsation));
        }

        [Fact]
        public void BatteryLevelLiesInTheBatteryInfoRange()
        {
            MeltazoControl ctrl = Bind();
            stBatteryInfo info = new stBatteryInfo();
            // The range and step come back through the ref struct.
            Assert.True(ctrl.GetBatteryInfo(MeltazoControlID.BatteryInfo, ref info));
            uint level = Int(ctrl, MeltazoControlID.BatteryLevel);
            // The level is cast to int so that InRange compares it with the bounds as ints.
            Assert.InRange((int)level, info.MinLevel, info.MaxLevel);
            Assert.True(info.StepSize > 0);
            // The device reports its level; it cannot be set.
            ctrl.SetParamInt(MeltazoControlID.BatteryLevel, level == 0 ? 10u : 0u);
            Assert.Equal(level, Int(ctrl, MeltazoControlID.BatteryLevel));
        }

        [Fact]
        public void FirmwareVersionIsAnsweredForTheDevicesOwnIDOnly()
        {
            // As MainWindow.GetFirmwareVersion asks for the G5's and the G1's firmware.
            MeltazoControl ctrl = Bind(false);
            // The query is keyed by the vendor and product IDs in the ref struct, and the answer
            // comes back in its fixed-length char arrays.
            stFirmwareVersionStringEx version = new stFirmwareVersionStringEx { dwVendorID = 0x41E, dwProductID = 0x3243 };
            Assert.True(ctrl.GetFirmwareVersionStringEx(ref version));
            // The char arrays are padded with NULs, which are trimmed before comparing.
            Assert.Equal("1.2.0", new string(version.szFirmwareVersionString).TrimEnd('\0'));
            Assert.Equal("BlasterX G5", new string(version.szDeviceDisplayName).TrimEnd('\0'));
            version = new stFirmwareVersionStringEx { dwVendorID = 0x41E, dwProductID = 0x3245 };
            // A product ID that is not the bound device's own returns false.
            Assert.False(ctrl.GetFirmwareVersionStringEx(ref version));
        }

        [Fact]
        public void FirmwareProfileSlots()
        {
            MeltazoControl ctrl = Bind();
            // The playback sound core object is used directly, so profile calls are tested on it
            // as well as through MeltazoControl.
            SoundCoreObject sc = ctrl.GetCurrentPlaybackSoundcoreObject();
            // Profile slots need the effects-profile feature and the control claim made by Bind.
            Assert.True(sc.HasFeatureID(_etFeature.eFeature_EffectsProfile) && sc.DeviceControlPermitted);
            uint count;
            Assert.True(sc.GetParamInt(MeltazoControlID.ProfileNum, out count));
            // At least three slots are needed, since slots 1 and 2 are used below.
            Assert.True(count > 2);
            stProfileInfo info = new stProfileInfo { ProfileIndex = 1 };
            Assert.True(sc.GetProfileInfo(MeltazoControlID.ProfileInfo, ref info));
            // Slot 1 starts as a default profile; slot 2 loses that flag once its info is saved.
            Assert.True(info.IsDefault);

            // Load: the slot becomes active and its settings are applied.
            List<stEffectsParamDetail> detail = new List<stEffectsParamDetail>();
            // The slot's effects are read before the load, so the expected text comes from the
            // slot and not from the live value.
            Assert.True(sc.GetProfileEffectList(MeltazoControlID.ProfileDetail, 1, detail));
            // Flipping the live switch before the load means the comparison does not rest on the
            // value RestoreDefault left.
            ctrl.SetParamBool(MeltazoControlID.THXCrystalEnable, !Bool(ctrl, MeltazoControlID.THXCrystalEnable));
            Assert.True(sc.SetParamInt(MeltazoControlID.ProfileLoad, 1));
            stActiveProfile active = new stActiveProfile();
            Assert.True(ctrl.GetActiveProfile(MeltazoControlID.ProfileActive, ref active));
            Assert.Equal(1u, active.ProfileIndex);
            string text;
            // The live value is turned into the same text form that FWSavedProfileObject gives
            // stored bytes, which is what makes the two strings comparable.
            Assert.True(sc.GetParamAsHWProfileString(MeltazoControlID.THXCrystalEnable, out text));
            FWSavedProfileObject slot = new FWSavedProfileObject();
            foreach (stEffectsParamDetail d in detail)
                slot.AddFWSavedProfileEffect(MeltazoControl.GetMeltazoControlID(d.ProfileEffectID, d.ProfileEffectParamID), d);
            string saved = "";
            Assert.True(slot.GetFWSavedProfileEffectValueAsString(MeltazoControlID.THXCrystalEnable, ref saved));
            Assert.Equal(saved, text);

            // Save detail and info as MeltazoAppSavedProfile.SaveProfileDetailToFirmware does.
            etMiscellaneousSingleCommandParamType type = etMiscellaneousSingleCommandParamType.ParamType_Unknown;
            etMiscellaneousSingleCommandSourceID source = etMiscellaneousSingleCommandSourceID.SourceID_Unknown;
            // Turns the control ID into the parameter type and source ID that a firmware command
            // carries; both ref arguments start as Unknown.
            ctrl.GetMiscellaneousCommandParamType(MeltazoControlID.THXSurroundValue, ref type, ref source);
            List<stMiscellaneousSingleCommand> commands = new List<stMiscellaneousSingleCommand>
            {
                new stMiscellaneousSingleCommand { paramType = (uint)type, paramSrcID = (uint)source, flValue = 0.25f }
            };
            Assert.True(ctrl.SaveProfileDetailToFirmware(2, ref commands));
            // detail still holds slot 1's entries here, so Single passing shows that
            // GetProfileEffectList replaces the list's contents instead of appending to them.
            Assert.True(ctrl.GetProfileEffectList(MeltazoControlID.ProfileDetail, 2, detail));
            Assert.Single(detail);
            Assert.Equal(MeltazoControlID.THXSurroundValue, MeltazoControl.GetMeltazoControlID(detail[0].ProfileEffectID, detail[0].ProfileEffectParamID));
            // flValue travels as four float bytes, which BitConverter.ToSingle reads back.
            Assert.Equal(0.25f, BitConverter.ToSingle(detail[0].ParamValue, 0));
            // Only the index and main ID are set; saving this info is what clears IsDefault on
            // slot 2.
            stProfileInfo category = new stProfileInfo { ProfileIndex = 2, ProfileMainID = 127 };
            Assert.True(ctrl.SaveProfileInfoToFirmware(ref category));
            info = new stProfileInfo { ProfileIndex = 2 };
            Assert.True(sc.GetProfileInfo(MeltazoControlID.ProfileInfo, ref info));
            Assert.Equal(127u, info.ProfileMainID);
            Assert.False(info.IsDefault);
        }

        [Fact]
        public void RestoreDefaultPutsBackTheFirstValues()
        {
            MeltazoControl ctrl = Bind();
            double surround = Double(ctrl, MeltazoControlID.THXSurroundValue);
            uint led = Int(ctrl, MeltazoControlID.AdvLEDIntensity);
            bool echo = Bool(ctrl, MeltazoControlID.MicEchoEnable);
            ctrl.SetParamDouble(MeltazoControlID.THXSurroundValue, 0.1);
            ctrl.SetParamInt(MeltazoControlID.AdvLEDIntensity, 0);
            ctrl.SetParamBool(MeltazoControlID.MicEchoEnable, !echo);
            // One call puts back values on both endpoints, including the recording-side
            // MicEchoEnable.
            ctrl.RestoreDefault();
            Assert.Equal(surround, Double(ctrl, MeltazoControlID.THXSurroundValue));
            Assert.Equal(led, Int(ctrl, MeltazoControlID.AdvLEDIntensity));
            Assert.Equal(echo, Bool(ctrl, MeltazoControlID.MicEchoEnable));
        }

        [Fact]
        public void ChangeRaisesTheCallbackWithItsControlID()
        {
            MeltazoControl ctrl = Bind();
            List<string> events = new List<string>();
            // The handler keeps mask, ID and value as text and reduces the endpoint to whether it
            // is the recording one, so each event shows which side a change came from.
            ctrl.MeltazoCallback += (mask, id, value, endpoint) => events.Add(mask + " " + id + " " + value + " " + (endpoint == RecordingID));
            ctrl.SetParamBool(MeltazoControlID.MicNoiseEnable, !Bool(ctrl, MeltazoControlID.MicNoiseEnable));
            ctrl.SetParamInt(MeltazoControlID.AdvLEDPulsation, 2);
            // Each successful change raises exactly one event: the first on the recording endpoint
            // (True) and the second on playback (False).
            Assert.Equal(2, events.Count);
            // The value text depends on the default that was flipped, so only the start and the
            // end are checked.
            Assert.StartsWith("eEvent_ParamChange MicNoiseEnable ", events[0]);
            Assert.EndsWith(" True", events[0]);
            Assert.Equal("eEvent_ParamChange AdvLEDPulsation 2 False", events[1]);
        }

        [Fact]
        public void IDTheDeviceLacksIsInvalid()
        {
            MeltazoControl ctrl = Bind();
            bool value;
            // The device lacks EAXEnvEnable, so validation, lookup, get and set all report false.
            Assert.False(ctrl.ValidateParamInfo(MeltazoControlID.EAXEnvEnable));
            Assert.False(ctrl.HasMeltazoControlID(MeltazoControlID.EAXEnvEnable));
            Assert.False(ctrl.GetParamBool(MeltazoControlID.EAXEnvEnable, out value));
            Assert.False(ctrl.SetParamBool(MeltazoControlID.EAXEnvEnable, true));
            // Avatar IDs belong to the profile feature, but this device has no such parameter.
            Assert.True(ctrl.HasMeltazoControlID(MeltazoControlID.ProfileAvatarID));
            Assert.False(ctrl.ValidateParamInfo(MeltazoControlID.ProfileAvatarID));
        }

        [Fact]
        public void ValueOutsideTheRangeIsRefused()
        {
            MeltazoControl ctrl = Bind();
            double surround = Double(ctrl, MeltazoControlID.THXSurroundValue);
            // 35 is a dial value outside the 0-to-1 level range; the write is dropped and the old
            // value stays.
            ctrl.SetParamDouble(MeltazoControlID.THXSurroundValue, 35);
            Assert.Equal(surround, Double(ctrl, MeltazoControlID.THXSurroundValue));
            ctrl.SetParamInt(MeltazoControlID.AdvLEDIntensity, 4);
            Assert.Equal(3u, Int(ctrl, MeltazoControlID.AdvLEDIntensity));
            uint config = Int(ctrl, MeltazoControlID.SpkConfig);
            // 0x7 is refused as a speaker configuration, so SpkConfig keeps its earlier mask.
            ctrl.SetParamInt(MeltazoControlID.SpkConfig, 0x7);
            Assert.Equal(config, Int(ctrl, MeltazoControlID.SpkConfig));
        }

        [Fact]
        public void UnboundEndpointHasNoControls()
        {
            MeltazoControl ctrl = Bind(false);
            bool value;
            // An unbound endpoint reads as an empty ID string, not as null.
            Assert.Equal("", ctrl.GetCurrentRecordingEndpointID());
            Assert.False(ctrl.GetParamBool(MeltazoControlID.MicEchoEnable, out value));
            // An empty CLSID fails with BindHardwareFail instead of throwing.
            Assert.Equal(MalCtrlInitResult.BindHardwareFail, ctrl.BindRecordingEndpoint("", RecordingID));
            // Only an endpoint of the endpoint data that names this CLSID is bound.
            Assert.Equal(MalCtrlInitResult.BindHardwareFail, ctrl.BindRecordingEndpoint("{" + Guid.NewGuid() + "}", RecordingID));
            Assert.Equal(MalCtrlInitResult.BindHardwareFail, ctrl.BindPlaybackEndpoint(CLSID, "{0.0.0.00000000}." + Guid.NewGuid().ToString("B")));

            // Removing the playback endpoint clears its ID and sound core object and drops the
            // control permission, so playback IDs stop working too.
            ctrl.RemovePlaybackEndpoint(PlaybackID);
            Assert.Equal("", ctrl.GetCurrentPlaybackEndpointID());
            Assert.Null(ctrl.GetCurrentPlaybackSoundcoreObject());
            Assert.False(ctrl.GetParamBool(MeltazoControlID.SBXMasterOnOff, out value));
            Assert.False(ctrl.GetDeviceControlPermitted());
        }

        [Fact]
        public void ControlTakenByAnotherClientStopsChanges()
        {
            MeltazoControl ctrl = Bind();
            List<MeltazoControlID> events = new List<MeltazoControlID>();
            ctrl.MeltazoCallback += (mask, id, value, endpoint) => events.Add(id);
            Assert.True(ctrl.GetDeviceControlPermitted());

            // A second Bind on the same device claims control and raises
            // DeviceControlPermissionState through the first object's callback.
            MeltazoControl other = Bind();
            Assert.Contains(MeltazoControlID.DeviceControlPermissionState, events);
            Assert.False(ctrl.GetDeviceControlPermitted());
            bool before = Bool(ctrl, MeltazoControlID.THXCrystalEnable);
            Assert.False(ctrl.SetParamBool(MeltazoControlID.THXCrystalEnable, !before));
            // The refused write leaves the shared device value unchanged, as seen through the
            // other object.
            Assert.Equal(before, Bool(other, MeltazoControlID.THXCrystalEnable));

            // Revoking from the object that already lost control leaves the holder's claim in
            // place.
            ctrl.RevokeDeviceControlPermissionState();
            Assert.True(other.GetDeviceControlPermitted());
            Assert.True(other.SetParamBool(MeltazoControlID.THXCrystalEnable, !before));
        }
    }
}
