/*
 * Keeps an in-memory copy of the profiles stored on an audio device, reached through a
 * SoundCoreObject, and tells listeners through one status event when the active profile, a
 * profile's info or detail, or a tracked effect value changes. InitializeProfileList builds the
 * list from the device and reads the active index. After that, UpdateFWSavedProfile routes device
 * notifications for the same endpoint to the matching refresh methods. A profile's effect details
 * are loaded on demand by InitializeFWSavedProfile and marked stale by clearing HasInitialized.
 * IsCurrentProfileModified compares those details with a cache of live device values, while load,
 * save and restore are requests sent to the device by profile index.
 */
using VellaZa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Meltazo
{
	public class MeltazoFWSavedProfile
	{
		/// <summary>
		/// Position i holds device profile i, because InitializeProfileList adds exactly one entry
		/// per device index. Other methods therefore use a list position and a device ProfileIndex
		/// interchangeably.
		/// </summary>
		private List<FWSavedProfileObject> FWSavedProfileList = null;

		private MeltazoAppSavedProfile MalAppProfileMgr = null;

		/// <summary>
		/// Stays null when the device lacks the effects-profile feature. In that case most methods
		/// do nothing or return false, and HandleFeatureRequery cannot rebuild the list.
		/// </summary>
		private SoundCoreObject SndCoreObject;

		public event MeltazoFWSavedProfileStatusChangedEventHandler MeltazoFWSavedProfileStatusChanged;

		private bool UpdateCallbackForTHXSurround = true;

		/// <summary>
		/// -1 means no active profile. Otherwise it is a position in FWSavedProfileList, though it
		/// is not checked against the list's length when written.
		/// </summary>
		private int _currentFWSavedProfileIndex = (-1);

		public FWSavedProfileObject CurrentFWSavedProfile
		{
			get
			{
				// Returns null both for -1 and for an index past the end, for example when the
				// device reports active index 5 while the list holds 3 entries.
				if (CurrentFWSavedProfileIndex >= 0 && CurrentFWSavedProfileIndex < FWSavedProfileList.Count)
					return FWSavedProfileList[CurrentFWSavedProfileIndex];
				else
					return null;
			}
		}

		/// <summary>
		/// Cached display name of the active profile, where an empty value means not yet resolved.
		/// Changing the active index does not clear it; only ResetCurrentFWSavedProfileProfileName
		/// does, or GetProfileNameByEnumIndex overwrites it.
		/// </summary>
		string strCurrentFWSavedProfileName = "";
		/// <summary>
		/// The list position is passed as the firmware profile index. The result is empty when no
		/// app profile manager has been set.
		/// </summary>
		public string GetAppSavedProfileNameMatchedWithFWDetail(UInt32 nFWSavedProfileIndex)
		{
			string sName = "";
			if (MalAppProfileMgr != null)
			{
				sName = MalAppProfileMgr.GetMatchedProfileNameFromFWDetail(nFWSavedProfileIndex);
			}
			return sName;
		}

		public System.Windows.Media.ImageSource CurrentFWSavedProfileAvatar
		{
			get
			{
				if (CurrentFWSavedProfileIndex >= 0 && CurrentFWSavedProfileIndex < FWSavedProfileList.Count)
					return MeltazoFWSavedProfileUtil.GetFWSavedProfileAvatarImageSource(FWSavedProfileList[CurrentFWSavedProfileIndex].AvatarID);
				else
					return null;
			}
		}

		/// <summary>
		/// The setter raises ProfileSelectedChanged with the detail flag false, and only on a real
		/// change. UpdateCurrentFWSavedProfileIndex writes the field directly instead, so it can
		/// raise the event even when the index is unchanged.
		/// </summary>
		private int CurrentFWSavedProfileIndex
		{
			get
			{
				return _currentFWSavedProfileIndex;
			}

			set
			{
				if (_currentFWSavedProfileIndex != value)
				{
					_currentFWSavedProfileIndex = value;
					CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID.ProfileSelectedChanged, false);
				}
			}
		}

		public int FWSavedProfileCount
		{
			get
			{
				return FWSavedProfileList.Count;
			}
		}

		public bool HasFWSavedProfile 
		{ 
			get 
			{ 
				return (FWSavedProfileList.Count > 0); 
			} 
		}

		/// <summary>
		/// Resolves the name lazily. If the lookup also yields an empty string (for example, index
		/// -1), nothing is cached and the lookup runs again on the next call.
		/// </summary>
		public string GetCurrentFWSavedProfileProfileName()
		{
			if (strCurrentFWSavedProfileName == "")
			{
				strCurrentFWSavedProfileName = GetProfileNameByEnumIndex(CurrentFWSavedProfileIndex);
			}
			return strCurrentFWSavedProfileName;
		}
		/// <summary>
		/// Passing true pins the cached name to the custom preset name, so the lookup chain in
		/// GetProfileNameByEnumIndex is skipped until the name is reset with false.
		/// </summary>
		public void ResetCurrentFWSavedProfileProfileName(bool bSetCustom = false)
		{
			if (bSetCustom)
			{
				strCurrentFWSavedProfileName = MeltazoUtil.GetCustomPresetName();
			}
			else
			{
				strCurrentFWSavedProfileName = "";
			}
			Util.PrintDebug("ResetCurrentFWSavedProfileProfileName");
		}

		public SoundCoreObject GetSoundCoreObject()
		{
			return SndCoreObject;
		}

		public void SetAppSavedProfileMgr(MeltazoAppSavedProfile AMalAppProfileMgr)
		{
			MalAppProfileMgr = AMalAppProfileMgr;
		}

		/// <summary>
		/// A busy cursor only makes sense if the device exposes ProfileLoadComplete, since that
		/// notification is what raises ProfileLoadCompleted and ends a load.
		/// </summary>
		public bool SupportShowBusyCursor()
		{
			if (SndCoreObject != null)
				return (SndCoreObject.ValidateParamInfo(MeltazoControlID.ProfileLoadComplete));
			else
				return false;
		}

		public MeltazoFWSavedProfile()
		{
			FWSavedProfileList = new List<FWSavedProfileObject>();
		}

		/// <summary>
		/// Clears the cached live values and the list first, so a re-initialisation after a requery
		/// starts from nothing. If control is not permitted, the list stays empty but the
		/// SoundCoreObject is still kept.
		/// </summary>
		public void InitializeProfileList(SoundCoreObject ASndCoreCtrl)
		{
			ClearCurrentValueList();
			FWSavedProfileList.Clear();

			if (ASndCoreCtrl != null && ASndCoreCtrl.HasFeatureID(VellaZa._etFeature.eFeature_EffectsProfile))
				SndCoreObject = ASndCoreCtrl;
			else
				SndCoreObject = null;

			if (SndCoreObject != null && SndCoreObject.DeviceControlPermitted)
			{
				UInt32 nCount = 0;
				// For example, a count of 3 queries indexes 0, 1 and 2 and adds exactly three
				// entries.
				if (SndCoreObject.GetParamInt(MeltazoControlID.ProfileNum, out nCount))
				{
					// A profile whose info query fails keeps its place with an empty entry, so
					// that list positions match device ProfileIndex values, which other methods
					// treat as one.
					for (int i = 0; i < nCount; i++)
					{
						VellaZa.stProfileInfo ProfileInfo = new VellaZa.stProfileInfo();
						ProfileInfo.ProfileIndex = (uint)i;
						if (SndCoreObject.GetProfileInfo(MeltazoControlID.ProfileInfo, ref ProfileInfo))
						{
							FWSavedProfileObject AFWSavedProfile = new FWSavedProfileObject();
							AFWSavedProfile.ProfileIndex = ProfileInfo.ProfileIndex;
							AFWSavedProfile.MainIndex = ProfileInfo.ProfileMainID;
							AFWSavedProfile.SubIndex = ProfileInfo.ProfileSubID;
							AFWSavedProfile.IsFactoryDefault = ProfileInfo.IsDefault;
							AFWSavedProfile.IsCustomizable = ProfileInfo.IsCustomizable;
							AFWSavedProfile.IsAutoSave = ProfileInfo.IsAutoSave;
							etProfileTypeID nProfileTypeID = etProfileTypeID.PROFILETYPEID_Device;
							AFWSavedProfile.AvatarID = (int)MeltazoFWSavedProfileUtil.GetFWSavedProfileAvatarIDFromProfileIndex(nProfileTypeID, AFWSavedProfile.MainIndex, AFWSavedProfile.SubIndex);

							FWSavedProfileList.Add(AFWSavedProfile);
						}
						else
							FWSavedProfileList.Add(new FWSavedProfileObject() { ProfileIndex = (uint)i });
					}

					// Reads the device's active profile and raises ProfileSelectedChanged with the
					// detail flag true. Listeners therefore see the new list and its selection
					// together.
					UpdateCurrentFWSavedProfileIndex(true);
				}
				else
				{
					// Goes through the property setter, so listeners hear about it only if the
					// index was not already -1.
					CurrentFWSavedProfileIndex = -1;
				}
			}
			else
			{
				CurrentFWSavedProfileIndex = -1;
			}
		}

		/// <summary>
		/// Any failure to read the active profile, or the absence of a device object, sets -1. The
		/// event is raised unconditionally afterwards.
		/// </summary>
		public void UpdateCurrentFWSavedProfileIndex(bool AUpdateProfileDetailNow)
		{
			if (SndCoreObject != null)
			{
				VellaZa.stActiveProfile ActiveProfile = new VellaZa.stActiveProfile();
				if (SndCoreObject.GetActiveProfile(MeltazoControlID.ProfileActive, ref ActiveProfile))
				{
					_currentFWSavedProfileIndex = (int)ActiveProfile.ProfileIndex;
				}
				else
					_currentFWSavedProfileIndex = -1;
			}
			else
				_currentFWSavedProfileIndex = -1;

			CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID.ProfileSelectedChanged, AUpdateProfileDetailNow);
		}

		/// <summary>
		/// Refreshes one entry in place rather than replacing the object, so references held by
		/// callers stay current. No event is raised if the index is out of range or the query
		/// fails.
		/// </summary>
		private void UpdateFWSavedProfileInfo(int AProfileIndex, bool AUpdateProfileDetailNow)
		{
			Util.PrintDebug("UpdateFWSavedProfileInfo(), AProfileIndex=" + AProfileIndex.ToString() + ", AUpdateProfileDetailNow=" + AUpdateProfileDetailNow.ToString());
			if ((AProfileIndex >= 0) && (AProfileIndex < FWSavedProfileList.Count))
			{
				if (SndCoreObject != null)
				{
					VellaZa.stProfileInfo ProfileInfo = new VellaZa.stProfileInfo();
					ProfileInfo.ProfileIndex = (uint)AProfileIndex;
					if (SndCoreObject.GetProfileInfo(MeltazoControlID.ProfileInfo, ref ProfileInfo))
					{
						FWSavedProfileList[AProfileIndex].ProfileIndex = ProfileInfo.ProfileIndex;
						FWSavedProfileList[AProfileIndex].MainIndex = ProfileInfo.ProfileMainID;
						FWSavedProfileList[AProfileIndex].SubIndex = ProfileInfo.ProfileSubID;
						FWSavedProfileList[AProfileIndex].IsFactoryDefault = ProfileInfo.IsDefault;
						FWSavedProfileList[AProfileIndex].IsCustomizable = ProfileInfo.IsCustomizable;
						FWSavedProfileList[AProfileIndex].IsAutoSave = ProfileInfo.IsAutoSave;
						etProfileTypeID nProfileTypeID = etProfileTypeID.PROFILETYPEID_Device;
						FWSavedProfileList[AProfileIndex].AvatarID = (int)MeltazoFWSavedProfileUtil.GetFWSavedProfileAvatarIDFromProfileIndex(nProfileTypeID, ProfileInfo.ProfileMainID, ProfileInfo.ProfileSubID);

						CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID.ProfileInfoChanged, AUpdateProfileDetailNow);
					}
				}
			}
		}

		/// <summary>
		/// Marks the profile's effect detail as stale so that the next InitializeFWSavedProfile
		/// call re-reads it from the device.
		/// </summary>
		private void ResetFWSavedProfileDetail(int AProfileIndex, bool AUpdateProfileDetailNow)
		{
			if ((AProfileIndex >= 0) && (AProfileIndex < FWSavedProfileList.Count))
			{
				FWSavedProfileList[AProfileIndex].HasInitialized = false;
				CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID.ProfileDetailChanged, AUpdateProfileDetailNow);
			}
		}

		/// <summary>
		/// Returns the same list instance this class mutates, so InitializeProfileList clears and
		/// refills it underneath callers.
		/// </summary>
		public List<FWSavedProfileObject> GetFWSavedProfileList()
		{
			return FWSavedProfileList;
		}

        /// <summary>
        /// Every notification in this class goes through this one event. The detail flag tells
        /// listeners whether to refresh profile detail immediately.
        /// </summary>
        private void CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID AID, bool AUpdateProfileDetailNow)
		{
			if (MeltazoFWSavedProfileStatusChanged != null)
				MeltazoFWSavedProfileStatusChanged(this, AID, AUpdateProfileDetailNow);
		}

		public void PauseUpdateForTHXSurround(bool AEnable)
		{
			UpdateCallbackForTHXSurround = AEnable;
		}

		/// <summary>
		/// HasInitialized is set before reading, so a failed or empty effect read still counts as
		/// loaded and is not retried until something clears the flag. Effects that map to
		/// MeltazoControlID.Invalid are dropped. The result is true for any non-null profile.
		/// </summary>
		public bool InitializeFWSavedProfile(FWSavedProfileObject AFWSavedProfile)
		{
			if (AFWSavedProfile == null)
				return false;
			else
			{
				if (AFWSavedProfile.HasInitialized == false)
				{
					AFWSavedProfile.HasInitialized = true;
					AFWSavedProfile.EffectItemList.Clear();
					if (SndCoreObject != null)
					{
						List<VellaZa.stEffectsParamDetail> EffectList = new List<VellaZa.stEffectsParamDetail>();
						SndCoreObject.GetProfileEffectList(MeltazoControlID.ProfileDetail, AFWSavedProfile.ProfileIndex, EffectList);

						for (int i = 0; i < EffectList.Count; i++)
						{
							MeltazoControlID AID = MeltazoUtil.GetEffectMeltazoID(EffectList[i].ProfileEffectID, EffectList[i].ProfileEffectParamID);
							if (AID != MeltazoControlID.Invalid)
								AFWSavedProfile.AddFWSavedProfileEffect(AID, EffectList[i]);
						}
					}
				}
				return (AFWSavedProfile.HasInitialized);
			}
		}

        public void HandleFeatureRequery(string AEndpointID)
		{
			if (SndCoreObject != null)
			{
				// Notifications for other endpoints are ignored. Without this check, a change on
				// another device would rebuild this device's list.
				if (SndCoreObject.GetEndpointID != AEndpointID)
					return;

                InitializeProfileList(SndCoreObject);
			}
		}

        /// <summary>
        /// Central dispatcher for device notifications. It ignores other endpoints, and any ID
        /// without its own case is treated as a possible change to a tracked live value.
        /// </summary>
        public void UpdateFWSavedProfile(MeltazoControlID AID, uint AProfileIndex, string AEndpointID, bool AUpdateProfileDetailNow)
		{
			if (SndCoreObject != null)
			{
				if (SndCoreObject.GetEndpointID != AEndpointID)
					return;

				switch (AID)
				{
					case MeltazoControlID.SBXMasterOnOff:
						UpdateCurrentAvatarMasterOnOff(AUpdateProfileDetailNow);
						break;

					case MeltazoControlID.EqualizerRemovePreset:
						UpdateFWSavedProfileForEqualizerRemovePreset();
						break;

					case MeltazoControlID.EqualizerSavePreset:
						UpdateFWSavedProfileForEqualizerSavePreset();
						break;

					case MeltazoControlID.ProfileActive:
						UpdateCurrentFWSavedProfileIndex(AUpdateProfileDetailNow);
						break;

					case MeltazoControlID.ProfileInfo:
						UpdateFWSavedProfileInfo((int)AProfileIndex, AUpdateProfileDetailNow);
						break;

					case MeltazoControlID.ProfileDetail:
					case MeltazoControlID.ProfileRestore:
                        // A restore changes stored values just as a detail change does, so both
                        // only invalidate the cached detail instead of re-reading it here.
                        ResetFWSavedProfileDetail((int)AProfileIndex, AUpdateProfileDetailNow);
						break;

					case MeltazoControlID.ProfileLoadComplete:
						CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID.ProfileLoadCompleted, false);
						break;

					default:
						// Only IDs already in CurrentValueList are refreshed. That cache stays
						// empty until IsCurrentProfileModified first runs, so before then this
						// branch raises no events.
						if (UpdateCurrentValue(AID))
						{
							CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID.MeltazoFeatureChanged, AUpdateProfileDetailNow);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Marks stale any loaded profile whose cached active equalizer preset parses above 10. For
		/// example, "12" is invalidated while "3" is kept.
		/// </summary>
		private void UpdateFWSavedProfileForEqualizerRemovePreset()
		{
			for (int i = 0; i < FWSavedProfileList.Count; i++)
			{
				if (FWSavedProfileList[i].HasInitialized == true)
				{
					string sValue = "";
					if (FWSavedProfileList[i].GetFWSavedProfileEffectValueAsString(MeltazoControlID.EqualizerActivePreset, ref sValue))
					{
						int nValue = Util.ConvertStringToInt(sValue);
						if (nValue > 10)
						{
							FWSavedProfileList[i].HasInitialized = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same as the remove case, but a preset value of 0 is also invalidated. For example, "0"
		/// and "12" are invalidated while "5" is kept.
		/// </summary>
		private void UpdateFWSavedProfileForEqualizerSavePreset()
		{
			for (int i = 0; i < FWSavedProfileList.Count; i++)
			{
				if (FWSavedProfileList[i].HasInitialized == true)
				{
					string sValue = "";
					if (FWSavedProfileList[i].GetFWSavedProfileEffectValueAsString(MeltazoControlID.EqualizerActivePreset, ref sValue))
					{
						int nValue = Util.ConvertStringToInt(sValue);
						if (nValue == 0 || nValue > 10)
						{
							FWSavedProfileList[i].HasInitialized = false;
						}
					}
				}
			}
		}

		private void UpdateCurrentAvatarMasterOnOff(bool AUpdateProfileDetailNow)
		{
			CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID.ProfileAvatarChanged, AUpdateProfileDetailNow);
		}

		/// <summary>
		/// ProfileLoadStarted is raised before the request is sent, so listeners see it even when
		/// SetParamInt fails.
		/// </summary>
		public bool SelectFWSavedProfile(FWSavedProfileObject AFWSavedProfile)
		{
			if (AFWSavedProfile == null)
				return false;
			else if (SndCoreObject != null)
			{
				CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID.ProfileLoadStarted, false);
				return SndCoreObject.SetParamInt(MeltazoControlID.ProfileLoad, AFWSavedProfile.ProfileIndex);
			}
			else
				return false;
		}

		/// <summary>
		/// An out-of-range position returns false without raising any event.
		/// </summary>
		public bool SelectFWSavedProfile(int AIndex)
		{
			bool ret = false;
			if ((AIndex >= 0) && (AIndex < FWSavedProfileList.Count))
			{
				if (SndCoreObject != null)
				{
					CallMeltazoFWSavedProfileStatusChanged(MeltazoFWSavedProfileStatusID.ProfileLoadStarted, false);
					return SndCoreObject.SetParamInt(MeltazoControlID.ProfileLoad, FWSavedProfileList[AIndex].ProfileIndex);
				}
			}
			return ret;
		}

		public bool SaveCurrentFWSavedProfile()
		{
			return SaveFWSavedProfile(CurrentFWSavedProfile);
		}

		/// <summary>
		/// Save and restore only send the request. The list is updated later by the resulting
		/// ProfileInfo, ProfileDetail or ProfileRestore notifications.
		/// </summary>
		private bool SaveFWSavedProfile(FWSavedProfileObject AFWSavedProfile)
		{
			if (AFWSavedProfile == null)
				return false;
			else if (SndCoreObject != null)
			{
				return SndCoreObject.SetParamInt(MeltazoControlID.ProfileSave, AFWSavedProfile.ProfileIndex);
			}
			else
				return false;
		}

		private bool RestoreFWSavedProfile(FWSavedProfileObject AFWSavedProfile)
		{
			if (AFWSavedProfile == null)
				return false;
			else if (SndCoreObject != null)
			{
				return SndCoreObject.SetParamInt(MeltazoControlID.ProfileRestore, AFWSavedProfile.ProfileIndex);
			}
			else
				return false;
		}

		/// <summary>
		/// Only an auto-save profile is restored, and only after the user presses OK in the
		/// confirmation box. In every other case the result is false.
		/// </summary>
		public bool ResetCurrentFWSavedProfile(bool IsProfileModified)
		{
			bool ret = false;
			FWSavedProfileObject AFWSavedProfile = CurrentFWSavedProfile;
			if (AFWSavedProfile != null)
			{
				int RequestToRestore = 0;

				if (AFWSavedProfile.IsAutoSave)
				{
					string strConfirmRestore;
					// A device with a single profile whose main index is at least 65 gets a
					// confirmation message that does not include the profile name.
					if (FWSavedProfileCount == 1 && AFWSavedProfile.MainIndex >= 65u)
						strConfirmRestore = MeltazoUtil.GetResourceString("resStrConfirmToRestoreCVProfile");
					else
					{
						string DisplayName = GetCurrentFWSavedProfileProfileName();
						strConfirmRestore = String.Format(MeltazoUtil.GetResourceString("resStrConfirmToRestoreProfile"), DisplayName);
					}
					if (System.Windows.MessageBox.Show(strConfirmRestore, App.AppTitle, System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
					{
						RequestToRestore = 2;
					}
				}

				if (RequestToRestore > 0)
				{
					if (RequestToRestore == 1)
					{
						ret = SelectFWSavedProfile(AFWSavedProfile);
					}
					else if (RequestToRestore == 2)
					{
						// The non-short-circuit & runs the select request even if the restore
						// request fails. The result is true only when both succeed.
						ret = RestoreFWSavedProfile(AFWSavedProfile) & SelectFWSavedProfile(AFWSavedProfile);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Defaults to true when the parameter is absent or cannot be read.
		/// </summary>
		private bool IsSBXMasterOn()
		{
			bool ret = true;
			if (SndCoreObject != null)
			{
				if (SndCoreObject.ValidateParamInfo(MeltazoControlID.SBXMasterOnOff))
				{
					bool bValue;
					if (SndCoreObject.GetParamBool(MeltazoControlID.SBXMasterOnOff, out bValue))
					{
						ret = bValue;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Maps MeltazoControlID to the device's live value as a string, in the form compared
		/// against profile ParamDetailString. It is built once per list initialisation.
		/// </summary>
		Hashtable CurrentValueList = new Hashtable();
		private void ClearCurrentValueList()
		{
			CurrentValueList.Clear();
		}

		/// <summary>
		/// Compares only IDs present both in the profile and in the live cache, skipping those
		/// reported as "Invalid". It returns true at the first mismatch, for example live "50"
		/// against stored "40".
		/// </summary>
		public bool IsCurrentProfileModified()
		{
			FWSavedProfileObject AFWSavedProfile = CurrentFWSavedProfile;
			if (InitializeFWSavedProfile(AFWSavedProfile))
			{
				InitializeCurrentValue();
				for (int i = 0; i < AFWSavedProfile.EffectItemList.Count; i++)
				{
					MeltazoControlID AID = AFWSavedProfile.EffectItemList[i].MalCtrlID;
					string sCurrent = GetCurrentValueAsString(AID);
					if (sCurrent != "Invalid")
					{
						string sProfileValue = AFWSavedProfile.EffectItemList[i].ParamDetailString;
						Util.PrintDebug("sProfileValue " + sProfileValue + ", sCurrent " + sCurrent);
						if (sCurrent != sProfileValue)
						{
							Util.PrintDebug("Profile has modified: " + AID.ToString() + " P: " + sProfileValue + " C: " + sCurrent);
							return true;  
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// AIndex is a list position. This returns the normal avatar image, while the _Selected
		/// variant below returns the selected-state image for the same avatar ID.
		/// </summary>
		public System.Windows.Media.ImageSource GetProfileAvatarByEnumIndex(int AIndex)
		{
			int nAvatarID = FWSavedProfileList[AIndex].AvatarID;
			return MeltazoFWSavedProfileUtil.GetFWSavedProfileAvatarImageSource(nAvatarID);
		}

		public System.Windows.Media.ImageSource GetProfileAvatarByEnumIndex_Selected(int AIndex)
		{
			int nAvatarID = FWSavedProfileList[AIndex].AvatarID;
			return MeltazoFWSavedProfileUtil.GetFWSavedProfileAvatarImageSource_Selected(nAvatarID);
		}

		public int GetEnumIndexOfCurrentActiveProfile()
		{
			return CurrentFWSavedProfileIndex;
		}

		/// <summary>
		/// Tries names in this order: the category name, the app manager's name for that category,
		/// an app profile matched by detail, and finally the custom preset name. An out-of-range
		/// index yields an empty string.
		/// </summary>
		public string GetProfileNameByEnumIndex(int AIndex)
		{
			if (AIndex == CurrentFWSavedProfileIndex && strCurrentFWSavedProfileName != "")
			{
				Util.PrintDebug("GetProfileNameByEnumIndex: existing " + strCurrentFWSavedProfileName);
				return strCurrentFWSavedProfileName;
			}
			Util.PrintDebug("GetProfileNameByEnumIndex: " + AIndex.ToString()) ;
			
			string sName = "";
			if ((AIndex >= 0) && (AIndex < FWSavedProfileList.Count))
			{
				UInt32 mIndex = FWSavedProfileList[AIndex].MainIndex;
				UInt32 sIndex = FWSavedProfileList[AIndex].SubIndex;
				etProfileTypeID nProfileTypeID = etProfileTypeID.PROFILETYPEID_Device;
				sName = MeltazoFWSavedProfileUtil.GetProfileNameByCategoryID(nProfileTypeID, mIndex, sIndex);
				Util.PrintDebug("mIndex=" + mIndex.ToString() + ", sIndex=" + sIndex.ToString() + ", strName=" + sName);
				if (sName == "")
				{
					if (MalAppProfileMgr != null)
					{
						sName = MalAppProfileMgr.GetAppSavedProfileNameByCategoryID(nProfileTypeID, mIndex, sIndex);
					}
				}
				if (sName == "")
				{
					sName = GetAppSavedProfileNameMatchedWithFWDetail((UInt32)AIndex);
				}
				if (sName == "")
				{
					sName = MeltazoUtil.GetCustomPresetName();
				}
			}

			// When the active profile is queried, the resolved name replaces the cache, keeping
			// GetCurrentFWSavedProfileProfileName in step.
			if (AIndex == CurrentFWSavedProfileIndex && strCurrentFWSavedProfileName != sName)
			{
				strCurrentFWSavedProfileName = sName;
			}
			
			return sName;
		}

		/// <summary>
		/// Returns the "Invalid" sentinel for untracked IDs, which IsCurrentProfileModified uses to
		/// skip them.
		/// </summary>
		private string GetCurrentValueAsString(MeltazoControlID AID)
		{
			if (CurrentValueList.ContainsKey(AID))
				return (string)CurrentValueList[AID];
			else
				return "Invalid";
		}

		/// <summary>
		/// Runs only while the cache is empty. Afterwards values are kept fresh solely by
		/// UpdateCurrentValue, and only the controls of features the device reports are tracked.
		/// </summary>
		private void InitializeCurrentValue()
		{
			if (CurrentValueList.Count == 0)
			{
				SoundCoreObject ScObject = GetSoundCoreObject();
				if (ScObject != null)
				{
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_CMSS3D))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXSurroundEnable);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXSurroundValue);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_Crystalizer))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXCrystalEnable);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXCrystalValue);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_XBass))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXBassEnable);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXBassValue);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXBassFreqValue);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_SmartVolume))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXSmrtVolEnable);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXSmrtVolValue);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXSmrtVolMode);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_DialogPlus))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXDlgPlusEnable);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.THXDlgPlusValue);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_GraphicEQ))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerEnable);
						AddCurrentValueListWithPresetString(ScObject, MeltazoControlID.EqualizerActivePreset);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerPreamp);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand1);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand2);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand3);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand4);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand5);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand6);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand7);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand8);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand9);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.EqualizerBand10);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.MicVoiceFXEnable);
						AddCurrentValueListWithPresetString(ScObject, MeltazoControlID.MicVoiceFXActivePreset);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_VIP_MicSmartVolume))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.MicSmrtVolEnable);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.MicSmrtVolValue);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_VIP_NoiseReduction))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.MicNoiseEnable);
						// The noise level is added only if the device has that control, unlike the
						// other values in this group.
						if (ScObject.HasMeltazoControlID(MeltazoControlID.MicNoiseLevel))
							AddCurrentValueListWithString(ScObject, MeltazoControlID.MicNoiseLevel);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_VIP_AEC))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.MicEchoEnable);
					}
					if (ScObject.HasFeatureID(VellaZa._etFeature.eFeature_Effects_VIP_MicArray))
					{
						AddCurrentValueListWithString(ScObject, MeltazoControlID.MicVoiceFcsEnable);
						AddCurrentValueListWithString(ScObject, MeltazoControlID.MicVoiceFcsValue);
					}
				}
			}
		}

		/// <summary>
		/// A failed read stores "0", so the ID is still tracked and compared. Hashtable.Add would
		/// throw on a duplicate ID, which the empty-cache check in InitializeCurrentValue prevents.
		/// </summary>
		private void AddCurrentValueListWithString(SoundCoreObject AScObject, MeltazoControlID AID)
		{
			string sValue;
			if (AScObject.GetParamAsHWProfileString(AID,out sValue))
				CurrentValueList.Add(AID, sValue);
			else
				CurrentValueList.Add(AID, "0");
		}

		/// <summary>
		/// Preset IDs are read through GetActivePresetAsString rather than as plain parameter
		/// strings, with the same "0" fallback.
		/// </summary>
		private void AddCurrentValueListWithPresetString(SoundCoreObject AScObject, MeltazoControlID AID)
		{
			string sValue;
			if (AScObject.GetActivePresetAsString(AID, out sValue))
				CurrentValueList.Add(AID, sValue);
			else
				CurrentValueList.Add(AID, "0");
		}

		/// <summary>
		/// Returns false for an untracked ID or a failed read, and in that case the previous cached
		/// value is kept. The two preset IDs use the preset reader, matching how they were first
		/// stored.
		/// </summary>
		private bool UpdateCurrentValue(MeltazoControlID AID)
		{
			if (CurrentValueList.ContainsKey(AID))
			{
				SoundCoreObject ScObject = GetSoundCoreObject();
				if (ScObject != null)
				{
					string sValue;
					if (AID == MeltazoControlID.EqualizerActivePreset ||
						AID == MeltazoControlID.MicVoiceFXActivePreset)
					{
						if (ScObject.GetActivePresetAsString(AID, out sValue))
						{
							CurrentValueList[AID] = sValue;
							return true;
						}
					}
					else if (ScObject.GetParamAsHWProfileString(AID, out sValue))
					{
						CurrentValueList[AID] = sValue;
						return true;
					}
				}
			}
			return false;
		}
	}
}
