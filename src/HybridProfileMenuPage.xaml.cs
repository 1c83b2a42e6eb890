/*
 * Code-behind for a WPF page that lists saved profiles in a ListBox, mirrors up to three hardware
 * profile slots in a row of labels and avatar images, and shows a read-only summary of the current
 * effect settings. Two managers feed it: an app-side profile manager, addressed with 1-based
 * indexes, and an optional firmware-slot manager. Their status events rebuild the list, move the
 * highlighted entry and refresh the summary. The bUpdateUI flag is raised around these refreshes
 * so that selections made by code are not taken as user picks, which would write a profile to a
 * firmware slot. Setup runs on the first Loaded event or on ResetPage(true), and UpdateFeature
 * later refreshes one summary row per changed control.
 */
using VellaZa;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;

using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for HybridProfileMenuPage.xaml
    /// </summary>
    public partial class HybridProfileMenuPage : MeltazoPage
    {
        /// <summary>
        /// The firmware slot manager is optional; every use of it is null-checked, and without it
        /// the page behaves as a single-profile device with no hardware slots.
        /// </summary>
        private MeltazoAppSavedProfile MalAppProfileMgr = null;
        private MeltazoFWSavedProfile MalFWProfileMgr = null;

        private MeltazoControl MalCtrl;
        private CTAudioLibrary AudioLibrary;

        /// <summary>
        /// While true, lbProfiles_SelectionChanged ignores selection changes. Refresh code sets
        /// SelectedIndex directly, and without this guard each such change would be queued as a
        /// user pick and copied into the active firmware slot.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// True until the first initialization has run; ResetPage(false) sets it again so the next
        /// Loaded event rebuilds the page.
        /// </summary>
        private bool bFirstLaunch = true;
        /// <summary>
        /// ListBox index of the entry currently showing its highlighted ("over") avatar, or -1.
        /// RefreshListBoxAvatarImage restores the plain avatar on this entry before it highlights
        /// the new one.
        /// </summary>
        private int lastSelected = -1;
        /// <summary>
        /// ListBox index the context-menu actions and SaveProfileDetailToFirmware act on. The arrow
        /// button sets it from its Tag, and ProfileSelected sets it to the selection for the
        /// duration of one firmware write and then resets it to -1.
        /// </summary>
        private int lastSelectedArrow = -1;
        private int selectedProfileIndex = -1;

        /// <summary>
        /// Upper bound of the bass parameter, read in InitializeControls. At 1.0 the bass value is
        /// shown as a percentage; otherwise it is shown as a raw number.
        /// </summary>
        private double flBassMax = 1.0;

        private List<MeltazoAppSavedProfileInfo> CurrentProfileList = null;
        private TextBlock txtCurrentProfileName = null;

        /// <summary>
        /// Both profile managers may be null and are subscribed to only when present. The slot
        /// count decides which header grid is shown: it stays 1 unless the product-ID check passes
        /// and a firmware manager exists, in which case it is the firmware list size capped at 3.
        /// </summary>
        public HybridProfileMenuPage(MeltazoAppSavedProfile AAppProfileMgr, MeltazoFWSavedProfile AFWProfileMgr, CTAudioLibrary AudioLib, MeltazoControl ACtrl)
        {
            InitializeComponent();
            
            MalAppProfileMgr = AAppProfileMgr;
            if (MalAppProfileMgr != null)
                MalAppProfileMgr.MeltazoAppSavedProfileStatusChanged += new MeltazoAppSavedProfileStatusChangedEventHandler<MeltazoAppSavedProfileStatusID>(OnMeltazoAppSavedProfileStatusChanged);

            MalFWProfileMgr = AFWProfileMgr;
            if (MalFWProfileMgr != null)
                MalFWProfileMgr.MeltazoFWSavedProfileStatusChanged += new MeltazoFWSavedProfileStatusChangedEventHandler(OnMeltazoFWSavedProfileStatusChanged);

            AudioLibrary = AudioLib;

            MalCtrl = ACtrl;

            // Worked cases: firmware list of 5 gives 3 and shows the hardware-slot grid; a list of
            // 1 gives 1 and shows the single-profile grid; a list of 0 or 2 leaves both grids
            // collapsed.
            int ANumSavedProfiles = 1;
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
            {
                gridProfile.Visibility = Visibility.Visible;
                if (MalFWProfileMgr != null)
                {
                    List<FWSavedProfileObject> FWProfileList = MalFWProfileMgr.GetFWSavedProfileList();
                    ANumSavedProfiles = (FWProfileList.Count > 3)? 3 : FWProfileList.Count;
                }
            }

            gridHWProfileInfo.Visibility = (ANumSavedProfiles == 3)? Visibility.Visible : Visibility.Collapsed;
            gridSingleProfileInfo.Visibility = (ANumSavedProfiles == 1)? Visibility.Visible : Visibility.Collapsed;
            
        }

        /// <summary>
        /// With AUpdateNow the page is rebuilt immediately and the pending first-load setup is
        /// cancelled. Without it, the rebuild is deferred to the next Loaded event by re-arming
        /// bFirstLaunch.
        /// </summary>
        public override void ResetPage(bool AUpdateNow)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else bFirstLaunch = true;
        }

        /// <summary>
        /// Runs when the app-side manager reports a change. bUpdateUI is held for the whole switch
        /// so the SelectedIndex writes below do not trigger a firmware save.
        /// </summary>
        private void OnMeltazoAppSavedProfileStatusChanged(MeltazoAppSavedProfileStatusID AID)
        {
            bUpdateUI = true;

            switch(AID)
            {
                case MeltazoAppSavedProfileStatusID.ProfileChanged:
                    if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
                    {
                        InitializeCurrentProfileInfo();
                        // The manager's index is 1-based: an index of 3 selects list item 2, and 0
                        // gives -1, which clears the selection.
                        lbProfiles.SelectedIndex = MalAppProfileMgr.GetProfileIndex() - 1;

                        // This runs after the selection is set, so the highlight follows the new
                        // profile, and RefreshSingleProfileInfo then copies that highlighted
                        // image.
                        RefreshListBoxAvatarImage();
                        RefreshSingleProfileInfo();
                    }
                    break;

                // A changed or shortened list is rebuilt in full. The slot labels are refreshed
                // too, because they show names that may have been renamed or deleted.
                case MeltazoAppSavedProfileStatusID.ProfileListChanged:
                case MeltazoAppSavedProfileStatusID.ProfileItemDeleted:
                    InitializeAppProfileList();
                    RefreshListBoxAvatarImage();
                    InitializeFWProfileList();
                    RefreshSingleProfileInfo();
                    break;
            }

            bUpdateUI = false;
        }

        /// <summary>
        /// Runs when the firmware manager reports a change. A slot switch needs new slot avatars
        /// (the active one uses its "selected" variant), a new list highlight and a new settings
        /// summary. Changed slot info also needs the slot names reloaded.
        /// </summary>
        private void OnMeltazoFWSavedProfileStatusChanged(object Sender, MeltazoFWSavedProfileStatusID AID, bool AUpdateProfileDetailNow)
        {
            bUpdateUI = true;

            switch(AID)
            {
                case MeltazoFWSavedProfileStatusID.ProfileSelectedChanged:
                    RefreshFWAvatarImage();
                    RefreshListBoxAvatarImage();
                    InitializeCurrentProfileInfo();
                    break;

                case MeltazoFWSavedProfileStatusID.ProfileInfoChanged:
                    InitializeFWProfileList();
                    RefreshListBoxAvatarImage();
                    InitializeCurrentProfileInfo();
                    break;

            }

            bUpdateUI = false;
        }

        /// <summary>
        /// Only the first Loaded event initializes the page, or the first one after
        /// ResetPage(false). Later reloads of the same page instance keep the current state.
        /// </summary>
        private void ProfilePg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                InitializePage();
            }
        }

        /// <summary>
        /// UpdateControls has an empty body, so InitializeControls does all the work here.
        /// </summary>
        private void InitializePage()
        {
            InitializeControls();
            UpdateControls();
        }

        /// <summary>
        /// Order matters: the list is built first because the avatar refresh indexes into
        /// lbProfiles.Items, and the summary goes last because it sets the Save button from the
        /// final selection. bUpdateUI is held throughout to silence selection events.
        /// </summary>
        private void InitializeControls()
        {
            bUpdateUI = true;

            InitializeProfileList();

            if (ProductInfo.AllowImportExportProfile())
            {
                gridAudioProfileShare.Visibility = Visibility.Visible;
            }
            else
            {
                gridAudioProfileShare.Visibility = Visibility.Collapsed;
            }

            double flValue;
            double flMax;
            double flMin;
            double flStepsize;
            uint AFlag;

            // If the range query fails, flBassMax keeps its previous value, 1.0 on a new page, and
            // bass stays displayed as a percentage.
            if (MalCtrl.GetParamInfoRange(MeltazoControlID.THXBassValue, out flValue, out flMin, out flMax, out flStepsize, out AFlag))
            {
                flBassMax = flMax;
            }

            RefreshListBoxAvatarImage();
            RefreshSingleProfileInfo();

            InitializeCurrentProfileInfo();

            bUpdateUI = false;
        }

        private void UpdateControls()
        {

        }

        /// <summary>
        /// Initialize Profile List
        /// </summary>
        private void InitializeAppProfileList()
        {
            // Rebuilds the ListBox from the app manager. Each entry's ProfileIndex is its 0-based
            // position, and the selection is restored from the manager's 1-based current index.
            Util.PrintDebug("InitializeAppProfileList()");
            lbProfiles.SelectedIndex = -1;

            lbProfiles.Items.Clear();


            List<MeltazoAppSavedProfileInfo> AProfileList = MalAppProfileMgr.GetProfileList();
            for (int i = 0; i < AProfileList.Count; i++)
            {
                string strAvatarFileName = AProfileList[i].AvatarFileName;

                ProfileInfo AInfo = new ProfileInfo();

                AInfo.ProfileName = AProfileList[i].DisplayName;

                // A profile with no avatar file, or one whose file is gone, gets the built-in
                // custom avatar image.
                if (strAvatarFileName != null && strAvatarFileName != "" && File.Exists(strAvatarFileName))
                {
                    // BitmapCacheOption.OnLoad decodes the whole image when the frame is created
                    // and releases the file, so the avatar file is not kept open by the list.
                    AInfo.AvtImage.Source = BitmapFrame.Create(new Uri(strAvatarFileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                else
                {
                    AInfo.AvtImage.Source = MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom");
                }

                // Standard-type profiles are marked as factory presets; the arrow context menu
                // disables Delete and Rename for them.
                if (AProfileList[i].ProfileType == MeltazoAppSavedProfileType.ProfileTypeStandard)
                {
                    AInfo.IsFactoryPreset = true;
                }
                else
                {
                    AInfo.IsFactoryPreset = false;
                }

                AInfo.ProfileIndex = i;
                lbProfiles.Items.Add(AInfo);
            }

            lbProfiles.SelectedIndex = MalAppProfileMgr.GetProfileIndex() - 1;

            // Records which entry is selected so RefreshListBoxAvatarImage knows which entry to
            // restore to its plain avatar later.
            lastSelected = lbProfiles.SelectedIndex;

        }

        /// <summary>
        /// Fills the three slot-name labels from the firmware list by position: entry 0 goes to
        /// label 0, and so on. Entries past index 2 change no label. Slot avatars are set
        /// afterwards by RefreshFWAvatarImage.
        /// </summary>
        private void InitializeFWProfileList()
        {
            if (MalFWProfileMgr == null) return;

            List<FWSavedProfileObject> AFWProfileList = MalFWProfileMgr.GetFWSavedProfileList();

            for (int i = 0; i < AFWProfileList.Count; i++)
            {
                string strAvatarFileName;

                ProfileInfo AInfo = new ProfileInfo();

                AInfo.ProfileName = MalFWProfileMgr.GetProfileNameByEnumIndex(i);

                // The avatar value is turned into text with ToString. An empty result falls back
                // to the built-in background image.
                strAvatarFileName = MalFWProfileMgr.GetProfileAvatarByEnumIndex(i).ToString();
                if (strAvatarFileName != null && strAvatarFileName != "")
                {
                    AInfo.AvtImage.Source = BitmapFrame.Create(new Uri(strAvatarFileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                else
                {
                    AInfo.AvtImage.Source = MeltazoUtil.GetResourceImageBrush("ImageAvatarBkgnd");
                }

                AInfo.IsFactoryPreset = AFWProfileList[i].IsFactoryDefault;
                if (i == 0)
                {
                    lblToplineProfile0Name.Content = AInfo.ProfileName;
                }
                else if (i == 1)
                {
                    lblToplineProfile1Name.Content = AInfo.ProfileName;
                }
                else if (i == 2)
                {
                    lblToplineProfile2Name.Content = AInfo.ProfileName;
                }

            }

            RefreshFWAvatarImage();

        }

        private void InitializeProfileList()
        {
            InitializeAppProfileList();
            InitializeFWProfileList();
        }

        /// <summary>
        /// Moves the highlighted ("over") avatar to the entry matching the current profile and
        /// selects it. First the previously highlighted entry gets its plain image back. Then, with
        /// a firmware manager, the match is found by name and factory flag of the active slot;
        /// without one, by the app manager's current index.
        /// </summary>
        private void RefreshListBoxAvatarImage()
        {

            List<MeltazoAppSavedProfileInfo> AProfileList = MalAppProfileMgr.GetProfileList();
            string strAvatarFileName;

            // Guarded against both the ListBox and the manager list, since the two can differ in
            // length while a rebuild is under way.
            if ((lastSelected >= 0) && (lastSelected < lbProfiles.Items.Count) && (lastSelected < AProfileList.Count))
            {
                strAvatarFileName = AProfileList[lastSelected].AvatarFileName;
                // A named avatar file that no longer exists leaves the entry's image as it was;
                // only an empty name falls back to the built-in image.
                if (strAvatarFileName != null && strAvatarFileName != "")
                {
                    if (File.Exists(strAvatarFileName))
                        (lbProfiles.Items[lastSelected] as ProfileInfo).AvtImage.Source = BitmapFrame.Create(new Uri(strAvatarFileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                else
                {
                    (lbProfiles.Items[lastSelected] as ProfileInfo).AvtImage.Source = MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom");
                }
            }

            if (MalFWProfileMgr != null)
            {
                uint AMainIndex = 0;
                bool AIsFactoryProfile = false;

                int AActiveSlot = MalFWProfileMgr.GetEnumIndexOfCurrentActiveProfile();
                List<FWSavedProfileObject> AFWProfileList = MalFWProfileMgr.GetFWSavedProfileList();
                Util.PrintDebug("xxxxx RefreshAppAvatarImage(), nSlotIndex=" + AActiveSlot + ", mFWList.Count=" + AFWProfileList.Count);
                // If the active slot is out of range, AMainIndex stays 0 and the code below treats
                // the slot as holding no app profile.
                if ((AActiveSlot >= 0) && (AActiveSlot < AFWProfileList.Count) )
                {
                    AMainIndex = AFWProfileList[AActiveSlot].MainIndex;
                    AIsFactoryProfile = MeltazoFWSavedProfileUtil.GetIsFactoryProfile(AMainIndex, AFWProfileList[AActiveSlot].SubIndex);
                }
                
                // A main index of 0 means the active slot is not tied to a saved app profile, so
                // nothing is highlighted and the Save button becomes usable.
                if (AMainIndex == 0)
                {
                    lbProfiles.SelectedIndex = -1;
                    lastSelected = -1;
                }
                else
                {
                    string strCurrentProfile = MalFWProfileMgr.GetCurrentFWSavedProfileProfileName();

                    // The name search below indexes lbProfiles.Items with manager positions, which
                    // is only valid when both lists are the same length; otherwise the selection
                    // is cleared.
                    if (AProfileList.Count != lbProfiles.Items.Count)
                    {
                        lbProfiles.SelectedIndex = -1;
                        lastSelected = -1;

                        Util.PrintDebug("xxxxx RefreshAppAvatarImage(), strCurrentProfile=" + strCurrentProfile + ", mAppList.Count=" + AProfileList.Count + ", lbProfiles.Items.Count=" + lbProfiles.Items.Count);
                        Util.PrintDebug("xxxxx RefreshAppAvatarImage() Error!");
                    }
                    else
                    {
                        for (int i = 0; i < AProfileList.Count; i++)
                        {
                            // A match needs the same display name and the same kind. A factory
                            // slot pairs only with a standard-type profile, so a custom profile
                            // that shares a factory profile's name is not picked. If nothing
                            // matches, the selection and lastSelected stay unchanged.
                            if (strCurrentProfile == AProfileList[i].DisplayName)
                            {
                                bool AIsStandardProfile = false;
                                AIsStandardProfile = AProfileList[i].ProfileType == MeltazoAppSavedProfileType.ProfileTypeStandard;
                                if (AIsFactoryProfile == AIsStandardProfile)
                                {
                                    lbProfiles.SelectedIndex = i;

                                    strAvatarFileName = AProfileList[i].AvatarFileName;
                                    // The highlight image sits next to the plain one with "_over"
                                    // before the extension. For example, "C:\p\red.png" becomes
                                    // "C:\p\red_over.png". A null name stays null and takes the
                                    // else branch.
                                    strAvatarFileName = strAvatarFileName?.Replace(".png", "_over.png");
                                    if (strAvatarFileName != null && strAvatarFileName != "")
                                    {
                                        if (File.Exists(strAvatarFileName))
                                            (lbProfiles.Items[i] as ProfileInfo).AvtImage.Source = BitmapFrame.Create(new Uri(strAvatarFileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                                    }
                                    else
                                    {
                                        (lbProfiles.Items[i] as ProfileInfo).AvtImage.Source = MeltazoUtil.GetResourceImageBrush("ImageAvatarCustomOver");
                                    }

                                    lastSelected = i;
                                    break;
                                }

                            }
                        }
                    }
                }
            }
            else if (MalAppProfileMgr != null)
            {
                // Without firmware slots, the current profile comes straight from the app
                // manager's 1-based index; for example, index 1 highlights list item 0.
                int AIndex = MalAppProfileMgr.GetProfileIndex() - 1;
                lbProfiles.SelectedIndex = AIndex;
                if ((AIndex >= 0) && (AIndex < AProfileList.Count))
                {
                    strAvatarFileName = AProfileList[AIndex].AvatarFileName;
                    strAvatarFileName = strAvatarFileName?.Replace(".png", "_over.png");
                    if (strAvatarFileName != null && strAvatarFileName != "")
                    {
                        if (File.Exists(strAvatarFileName))
                            (lbProfiles.Items[AIndex] as ProfileInfo).AvtImage.Source = BitmapFrame.Create(new Uri(strAvatarFileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    }
                    else
                    {
                        (lbProfiles.Items[AIndex] as ProfileInfo).AvtImage.Source = MeltazoUtil.GetResourceImageBrush("ImageAvatarCustomOver");
                    }
                }

                lastSelected = lbProfiles.SelectedIndex;
            }



        }

        /// <summary>
        /// Writes the active firmware profile's name into the label of the active slot. A slot
        /// outside 0 to 2 leaves all labels and the Save button unchanged.
        /// </summary>
        private void RefreshFWCurrentProfileName()
        {
            if (MalFWProfileMgr == null) return;

            int AActiveSlot = MalFWProfileMgr.GetEnumIndexOfCurrentActiveProfile();
            Label CurrtProfileLabel = null;

            if (AActiveSlot == 0)
            {
                CurrtProfileLabel = lblToplineProfile0Name;
            }
            else if (AActiveSlot == 1)
            {
                CurrtProfileLabel = lblToplineProfile1Name;
            }
            else if (AActiveSlot == 2)
            {
                CurrtProfileLabel = lblToplineProfile2Name;
            }

            if (CurrtProfileLabel != null)
            {
                string strActiveProfileName = MalFWProfileMgr.GetCurrentFWSavedProfileProfileName();
                CurrtProfileLabel.Content = strActiveProfileName;
                // Save is offered only when no saved profile is selected, that is, when the
                // current settings do not match a listed profile.
                btnProfileSave.IsEnabled = (lbProfiles.SelectedIndex == -1);
            }

        }

        /// <summary>
        /// Sets the three slot avatar images. The active slot takes the "selected" variant of its
        /// avatar and the others take the normal one.
        /// </summary>
        private void RefreshFWAvatarImage()
        {
            if (MalFWProfileMgr == null)
            {
                return;
            }

            // An exception from any slot ends the refresh there, leaving that slot and the slots
            // after it with their previous images; nothing is reported.
            try
            {

                int AActiveSlot = MalFWProfileMgr.GetEnumIndexOfCurrentActiveProfile();
                String strAvatarFileName = "";

                int AIndex = 0;

                //Slot 0
                if (AActiveSlot == AIndex)
                {
                    // The "_Selected" getter gives the active slot its highlighted look. The
                    // others use the normal avatar.
                    strAvatarFileName = MalFWProfileMgr.GetProfileAvatarByEnumIndex_Selected(AIndex).ToString();
                }
                else
                {
                    strAvatarFileName = MalFWProfileMgr.GetProfileAvatarByEnumIndex(AIndex).ToString();
                }

                imgToplineProfile0Avatar.Source = BitmapFrame.Create(new Uri(strAvatarFileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

                //Slot 1
                AIndex = 1;
                if (AActiveSlot == AIndex)
                {
                    strAvatarFileName = MalFWProfileMgr.GetProfileAvatarByEnumIndex_Selected(AIndex).ToString(); ;
                }
                else
                {
                    strAvatarFileName = MalFWProfileMgr.GetProfileAvatarByEnumIndex(AIndex).ToString();;
                }

                imgToplineProfile1Avatar.Source = BitmapFrame.Create(new Uri(strAvatarFileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

                //Slot 2
                AIndex = 2;
                if (AActiveSlot == AIndex)
                {
                    strAvatarFileName = MalFWProfileMgr.GetProfileAvatarByEnumIndex_Selected(AIndex).ToString(); ;
                }
                else
                {
                    strAvatarFileName = MalFWProfileMgr.GetProfileAvatarByEnumIndex(AIndex).ToString();;
                }

                imgToplineProfile2Avatar.Source = BitmapFrame.Create(new Uri(strAvatarFileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the single-profile header used when there are no hardware slots: the manager's
        /// display name, plus an avatar that reuses the selected list entry's current image source.
        /// </summary>
        private void RefreshSingleProfileInfo()
        {
            if (MalAppProfileMgr == null) return;

            lblSingleProfileName.Content = MalAppProfileMgr.GetProfileDisplayName();
            int ASelectedIndex = lbProfiles.SelectedIndex;
            btnProfileSave.IsEnabled = (ASelectedIndex == -1);
            if (ASelectedIndex == -1)
            {
                imgSingleProfileAvatar.Source = MeltazoUtil.GetResourceImageBrush("ImageAvatarCustom");
            }
            else
            {
                // This is whatever RefreshListBoxAvatarImage last set, so callers run that first
                // to show the highlighted variant here.
                imgSingleProfileAvatar.Source = (lbProfiles.Items[ASelectedIndex] as ProfileInfo).AvtImage.Source;
            }
        }

        private void btnProfileSave_Click(object sender, RoutedEventArgs e)
        {
            string AName = "";
            // GetPresetSaveName asks the user for a name and returns true only when one was
            // accepted; on cancel nothing is saved.
            if (MeltazoUtil.GetPresetSaveName(0, 0, 0, MeltazoUtil.InvalidNameChars, ref AName))
            {
                int AIndex = 0;
                // The new profile is tied to the active firmware slot, or to slot 0 when there are
                // no firmware slots.
                if (MalFWProfileMgr != null) AIndex = MalFWProfileMgr.GetEnumIndexOfCurrentActiveProfile();

                MalAppProfileMgr.SaveAsProfile(AIndex, AName);
            }
        }

        private void btnProfileImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Title = MeltazoUtil.GetResourceString("resStrImport");
            dlg.Filter = "XML File (.xml)|*.xml";

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                // Only the file path is handed over; the list is rebuilt when the manager raises
                // its list-changed event.
                MalAppProfileMgr.ImportProfile(dlg.FileName);
            }
        }

        /// <summary>
        /// User selections are not acted on here. ProfileSelected is queued on the dispatcher at
        /// Render priority and runs after this handler returns, so it reads the SelectedIndex the
        /// ListBox has settled on. The bUpdateUI check happens now, when the event fires, not when
        /// the queued call runs.
        /// </summary>
        private void lbProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Util.PrintDebug("lbProfiles_SelectionChanged");
            if (bUpdateUI == true) return;
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new RoutedEventHandler(ProfileSelected), sender, e);
        }

        /// <summary>
        /// Applies a user's list pick. With firmware slots, the picked profile is copied into the
        /// active slot. Without them, the app manager's current index is moved to the pick
        /// (1-based).
        /// </summary>
        private void ProfileSelected(object sender, RoutedEventArgs e)
        {
            if (MalFWProfileMgr != null)
            {
                int ASlotIndex = MalFWProfileMgr.GetEnumIndexOfCurrentActiveProfile();
                // SaveProfileDetailToFirmware reads lastSelectedArrow, so the selection is routed
                // through it. A cleared selection (-1) fails the range check and nothing is
                // written.
                lastSelectedArrow = lbProfiles.SelectedIndex;
                if ((lastSelectedArrow >= 0) && (lastSelectedArrow < lbProfiles.Items.Count))
                {
                    SaveProfileDetailToFirmware(ASlotIndex);
                }

            }
            else if (MalAppProfileMgr != null)
            {
                // A cleared selection (-1) passes 0 to the manager.
                MalAppProfileMgr.SetProfileIndex(lbProfiles.SelectedIndex + 1);
            }

            // Reset so a later context-menu action cannot reuse this index by accident.
            lastSelectedArrow = -1;

        }

        public void OnProfileChange()
        {
            MalAppProfileMgr.ReloadProfile();

        }

        /// <summary>
        /// Disabling the list empties it and shows a disabled background. Re-enabling only hides
        /// the background; the items come back on the next list rebuild.
        /// </summary>
        private void lbProfiles_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == lbProfiles)
            {
                if (lbProfiles.IsEnabled == false)
                {
                    lbProfiles.Items.Clear();
                    imgAudioProfileListBoxDisableBkgn.Visibility = Visibility.Visible;
                }
                else imgAudioProfileListBoxDisableBkgn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Case-insensitive: "True" and "TRUE" give true, and any other text gives false. A null
        /// argument throws from ToLower.
        /// </summary>
        private bool StringToBool(string AValue)
        {
            return (AValue.ToLower() == "true") ? true : false;
        }

        /// <summary>
        /// Refreshes every row of the settings summary from the live control values, then sets the
        /// Save button from the current selection.
        /// </summary>
        private void InitializeCurrentProfileInfo()
        {
            UpdateProfileInfoSurround();
            UpdateProfileInfoCrystalizer();
            UpdateProfileInfoBass();
            UpdateProfileInfoDialogPlus();
            UpdateProfileInfoSmartVolume();
            UpdateProfileInfoEQ();
            UpdateProfileInfoVoiceFx();

            btnProfileSave.IsEnabled = (lbProfiles.SelectedIndex == -1);
        }

        /// <summary>
        /// Every row follows the same rule. If the enable flag cannot be read, the feature is
        /// unavailable: the row is greyed and shows "--". If it reads as off, the row shows the
        /// localized "off" string. If it reads as on, the row shows the value.
        /// </summary>
        private void UpdateProfileInfoSurround()
        {
            double tempValue = 0;
            int nValue = 0;
            bool aEnable = false;

            // The bool result reports whether the parameter could be read; aEnable carries its
            // value.
            if (MalCtrl.GetParamBool(MeltazoControlID.THXSurroundEnable, out aEnable))
            {
                txtInfoSurround.IsEnabled = true;
                txtInfoSurroundValue.IsEnabled = true;
                if (aEnable == true)
                {
                    // If the value cannot be read, the text keeps whatever it showed before.
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXSurroundValue, out tempValue))
                    {
                        // The fraction is shown as a whole percent. For example, 0.674 shows "67".
                        // Math.Round rounds halves to even, so 0.625 gives 62.5 and shows "62".
                        nValue = (int)Math.Round(tempValue * 100);
                        txtInfoSurroundValue.Text = nValue.ToString();
                    }
                }
                else txtInfoSurroundValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }
            else
            {
                txtInfoSurround.IsEnabled = false;
                txtInfoSurroundValue.IsEnabled = false;
                txtInfoSurroundValue.Text = "--";
            }
        }

        /// <summary>
        /// Same availability, off and percent rules as the surround row, for the crystallizer
        /// parameters.
        /// </summary>
        private void UpdateProfileInfoCrystalizer()
        {
            double tempValue = 0;
            int nValue = 0;
            bool aEnable = false;

            if (MalCtrl.GetParamBool(MeltazoControlID.THXCrystalEnable, out aEnable))
            {
                txtInfoCrystallizer.IsEnabled = true;
                txtInfoCrystallizerValue.IsEnabled = true;
                if (aEnable == true)
                {
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXCrystalValue, out tempValue))
                    {
                        nValue = (int)Math.Round(tempValue * 100);
                        txtInfoCrystallizerValue.Text = nValue.ToString();
                    }
                }
                else txtInfoCrystallizerValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }
            else
            {
                txtInfoCrystallizer.IsEnabled = false;
                txtInfoCrystallizerValue.IsEnabled = false;
                txtInfoCrystallizerValue.Text = "--";
            }
        }

        /// <summary>
        /// Same rules as the surround row, except for the scale chosen from flBassMax.
        /// </summary>
        private void UpdateProfileInfoBass()
        {
            double tempValue = 0;
            int nValue = 0;
            bool aEnable = false;

            if (MalCtrl.GetParamBool(MeltazoControlID.THXBassEnable, out aEnable))
            {
                txtInfoBass.IsEnabled = true;
                txtInfoBassValue.IsEnabled = true;
                if (aEnable == true)
                {
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXBassValue, out tempValue))
                    {
                        // With a 0 to 1 range, 0.5 shows "50". With any other maximum, the raw
                        // value is rounded, so 50.4 shows "50".
                        if (flBassMax == 1.0)
                        {
                            nValue = (int)Math.Round(tempValue * 100);
                        }
                        else
                        {
                            nValue = (int)Math.Round(tempValue * 1);
                        }

                        txtInfoBassValue.Text = nValue.ToString();
                    }
                }
                else txtInfoBassValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }
            else
            {
                txtInfoBass.IsEnabled = false;
                txtInfoBassValue.IsEnabled = false;
                txtInfoBassValue.Text = "--";
            }
        }

        /// <summary>
        /// Same availability, off and percent rules as the surround row, for the dialog parameters.
        /// </summary>
        private void UpdateProfileInfoDialogPlus()
        {
            double tempValue = 0;
            int nValue = 0;
            bool aEnable = false;

            if (MalCtrl.GetParamBool(MeltazoControlID.THXDlgPlusEnable, out aEnable))
            {
                txtInfoDlgPlus.IsEnabled = true;
                txtInfoDlgPlusValue.IsEnabled = true;
                if (aEnable == true)
                {
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXDlgPlusValue, out tempValue))
                    {
                        nValue = (int)Math.Round(tempValue * 100);
                        txtInfoDlgPlusValue.Text = nValue.ToString();
                    }
                }
                else txtInfoDlgPlusValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }
            else
            {
                txtInfoDlgPlus.IsEnabled = false;
                txtInfoDlgPlusValue.IsEnabled = false;
                txtInfoDlgPlusValue.Text = "--";
            }
        }

        /// <summary>
        /// Same availability, off and percent rules as the surround row, for the smart-volume
        /// parameters.
        /// </summary>
        private void UpdateProfileInfoSmartVolume()
        {
            double tempValue = 0;
            int nValue = 0;
            bool aEnable = false;

            if (MalCtrl.GetParamBool(MeltazoControlID.THXSmrtVolEnable, out aEnable))
            {
                txtInfoSmtVol.IsEnabled = true;
                txtInfoSmtVolValue.IsEnabled = true;
                if (aEnable == true)
                {
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXSmrtVolValue, out tempValue))
                    {
                        nValue = (int)Math.Round(tempValue * 100);
                        txtInfoSmtVolValue.Text = nValue.ToString();
                    }
                }
                else txtInfoSmtVolValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }
            else
            {
                txtInfoSmtVol.IsEnabled = false;
                txtInfoSmtVolValue.IsEnabled = false;
                txtInfoSmtVolValue.Text = "--";
            }
        }

        /// <summary>
        /// Shows the active equalizer preset by name instead of a number: "custom" when no stored
        /// preset is active, otherwise that preset's name from the enumerated list.
        /// </summary>
        private void UpdateProfileInfoEQ()
        {
            bool aEnable = false;

            if (MalCtrl.GetParamBool(MeltazoControlID.EqualizerEnable, out aEnable))
            {
                txtInfoEQ.IsEnabled = true;
                txtInfoEQValue.IsEnabled = true;
                if (aEnable == true)
                {
                    List<stEnumPresetData> APresetList = new List<stEnumPresetData>();
                    MalCtrl.GetPresetList(MeltazoControlID.EqualizerEnumPreset, APresetList);

                    uint ActivePreset;
                    if (MalCtrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out ActivePreset))
                    {
                        // Preset 0 means the current settings are not a stored preset.
                        if (ActivePreset == 0)
                        {
                            txtInfoEQValue.Text = MeltazoUtil.GetCustomPresetName();
                        }
                        else
                        {
                            // Active presets are 1-based into the enumerated list: preset 2 reads
                            // APresetList[1]. The stored name is converted with
                            // ConvertToUnicodeString before display.
                            txtInfoEQValue.Text = Util.ConvertToUnicodeString(APresetList[(int)ActivePreset - 1].presetInfo.presetName);
                        }
                    }
                }
                else txtInfoEQValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }
            else
            {
                txtInfoEQ.IsEnabled = false;
                txtInfoEQValue.IsEnabled = false;
                txtInfoEQValue.Text = "--";
            }
        }

        /// <summary>
        /// Same preset-name logic as the equalizer row, applied to the microphone voice effect.
        /// </summary>
        private void UpdateProfileInfoVoiceFx()
        {
            bool aEnable = false;

            if (MalCtrl.GetParamBool(MeltazoControlID.MicVoiceFXEnable, out aEnable))
            {
                txtInfoVoiceFx.IsEnabled = true;
                txtInfoVoiceFxValue.IsEnabled = true;
                if (aEnable == true)
                {
                    List<stEnumPresetData> APresetList = new List<stEnumPresetData>();
                    MalCtrl.GetPresetList(MeltazoControlID.MicVoiceFXEnumPreset, APresetList);

                    uint ActivePreset;
                    if (MalCtrl.GetActivePreset(MeltazoControlID.MicVoiceFXActivePreset, out ActivePreset))
                    {
                        if (ActivePreset == 0)
                        {
                            txtInfoVoiceFxValue.Text = MeltazoUtil.GetCustomPresetName();
                        }
                        else
                        {
                            // 1-based like the equalizer: preset 1 reads APresetList[0].
                            txtInfoVoiceFxValue.Text = Util.ConvertToUnicodeString(APresetList[(int)ActivePreset - 1].presetInfo.presetName);
                        }
                    }
                }
                else txtInfoVoiceFxValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }
            else
            {
                txtInfoVoiceFx.IsEnabled = false;
                txtInfoVoiceFxValue.IsEnabled = false;
                txtInfoVoiceFxValue.Text = "--";
            }
        }

        /// <summary>
        /// Called when a control value changes. Only the four listed groups are handled, and only
        /// on the two product IDs tested below; each control maps to the one summary row it
        /// affects. AUpdateNow is not read.
        /// </summary>
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if ((AGroupID == MeltazoGroupID.Equalizer) ||
                (AGroupID == MeltazoGroupID.THXTruStudioPro) ||
                (AGroupID == MeltazoGroupID.MicrophoneLineIn) ||
                (AGroupID == MeltazoGroupID.EffectsProfile))
            {
                if ((ProductInfo.GetMeltazoProductID() != MeltazoProductID.HunterUSB) && 
                     (ProductInfo.GetMeltazoProductID() != MeltazoProductID.BlasterX)) 
                    return;

                // Raised so that selection changes caused by the refreshes below are ignored. The
                // reset after the if block runs on every call, including calls for groups that are
                // not handled.
                bUpdateUI = true;
                switch (AID)
                {
                    case MeltazoControlID.THXSurroundEnable:
                    case MeltazoControlID.THXSurroundValue:
                        UpdateProfileInfoSurround();
                        break;

                    case MeltazoControlID.THXCrystalEnable:
                    case MeltazoControlID.THXCrystalValue:
                        UpdateProfileInfoCrystalizer();
                        break;

                    case MeltazoControlID.THXBassEnable:
                    case MeltazoControlID.THXBassValue:
                    // The bass frequency has no row of its own, but a change to it refreshes the
                    // bass row.
                    case MeltazoControlID.THXBassFreqValue:
                        UpdateProfileInfoBass();
                        break;

                    case MeltazoControlID.THXDlgPlusEnable:
                    case MeltazoControlID.THXDlgPlusValue:
                        UpdateProfileInfoDialogPlus();
                        break;

                    case MeltazoControlID.THXSmrtVolEnable:
                    case MeltazoControlID.THXSmrtVolValue:
                    // The smart-volume mode also refreshes the smart-volume row, which shows only
                    // the level.
                    case MeltazoControlID.THXSmrtVolMode:
                        UpdateProfileInfoSmartVolume();
                        break;

                    case MeltazoControlID.EqualizerEnable:
                    case MeltazoControlID.EqualizerActivePreset:
                    case MeltazoControlID.EqualizerEnumPreset:
                    case MeltazoControlID.EqualizerSavePreset:
                    case MeltazoControlID.EqualizerRemovePreset:
                        UpdateProfileInfoEQ();
                        break;

                    case MeltazoControlID.MicVoiceFXEnable:
                    case MeltazoControlID.MicVoiceFXActivePreset:
                    case MeltazoControlID.MicVoiceFXEnumPreset:
                    case MeltazoControlID.MicVoiceFXSavePreset:
                    case MeltazoControlID.MicVoiceFXRemovePreset:
                        UpdateProfileInfoVoiceFx();
                        break;

                    // A profile-info change renames the active slot's label.
                    case MeltazoControlID.ProfileInfo:
                        RefreshFWCurrentProfileName();
                        break;
                }
            }

            bUpdateUI = false;
        }

        /// <summary>
        /// Opens a menu for one list entry. The button's Tag holds that entry's ListBox index,
        /// which is stored in lastSelectedArrow for the menu handlers. The Tag must be a boxed int,
        /// or the cast throws.
        /// </summary>
        private void btnProfileItemArrow_Click(object sender, RoutedEventArgs e)
        {
            lastSelectedArrow = (int)(sender as Button).Tag;
            if ((lastSelectedArrow < 0) || (lastSelectedArrow >= lbProfiles.Items.Count))
            {
                return;
            }
            else
            {
                // A new menu is built on each click and opened directly, since it is not attached
                // to any control.
                ContextMenu btnContextMenu = new ContextMenu();
                
                // "Save to slot" entries exist only when firmware slots are present. The menu text
                // counts from 1, while the handlers pass slot indexes 0 to 2.
                if (MalFWProfileMgr != null)
                {
                    MenuItem menuItemSaveToSlot0 = new MenuItem();
                    MenuItem menuItemSaveToSlot1 = new MenuItem();
                    MenuItem menuItemSaveToSlot2 = new MenuItem();

                    menuItemSaveToSlot0.Click += new RoutedEventHandler(menuItemSaveToSlot0_Click);
                    menuItemSaveToSlot1.Click += new RoutedEventHandler(menuItemSaveToSlot1_Click);
                    menuItemSaveToSlot2.Click += new RoutedEventHandler(menuItemSaveToSlot2_Click);

                    menuItemSaveToSlot0.Style = MeltazoUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
                    menuItemSaveToSlot1.Style = MeltazoUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
                    menuItemSaveToSlot2.Style = MeltazoUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
                    
                    menuItemSaveToSlot0.Header = MeltazoUtil.GetResourceString("resStrSaveToSlot1");
                    menuItemSaveToSlot1.Header = MeltazoUtil.GetResourceString("resStrSaveToSlot2");
                    menuItemSaveToSlot2.Header = MeltazoUtil.GetResourceString("resStrSaveToSlot3");

                    btnContextMenu.Items.Add(menuItemSaveToSlot0);
                    btnContextMenu.Items.Add(menuItemSaveToSlot1);
                    btnContextMenu.Items.Add(menuItemSaveToSlot2);
                }
                
                MenuItem menuItemExport = new MenuItem();
                MenuItem menuItemDelete = new MenuItem();
                MenuItem menuItemRename = new MenuItem();
                
                menuItemExport.Click += new RoutedEventHandler(menuItemExport_Click);
                menuItemDelete.Click += new RoutedEventHandler(menuItemDelete_Click);
                menuItemRename.Click += new RoutedEventHandler(menuItemRename_Click);
                
                menuItemExport.Style = MeltazoUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
                menuItemDelete.Style = MeltazoUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
                menuItemRename.Style = MeltazoUtil.GetResourceStyle("OptionComboBoxMenuItemStyle");
                
                menuItemExport.Header = MeltazoUtil.GetResourceString("resStrExport");
                menuItemDelete.Header = MeltazoUtil.GetResourceString("resStrDelete");
                menuItemRename.Header = MeltazoUtil.GetResourceString("resStrRename");

                btnContextMenu.Items.Add(menuItemExport);
                btnContextMenu.Items.Add(menuItemDelete);
                btnContextMenu.Items.Add(menuItemRename);

                // Factory presets can be exported but not deleted or renamed.
                bool AIsFactoryPreset = (lbProfiles.Items[lastSelectedArrow] as ProfileInfo).IsFactoryPreset;
                menuItemDelete.IsEnabled = !AIsFactoryPreset;
                menuItemRename.IsEnabled = !AIsFactoryPreset;

                btnContextMenu.IsOpen = true;
            }

        }

        /// <summary>
        /// Each slot menu item copies the entry whose arrow was clicked into a fixed slot, here
        /// slot 0.
        /// </summary>
        private void menuItemSaveToSlot0_Click(object sender, RoutedEventArgs e)
        {
            SaveProfileDetailToFirmware(0);
        }

        private void menuItemSaveToSlot1_Click(object sender, RoutedEventArgs e)
        {
            SaveProfileDetailToFirmware(1);
        }
        
        private void menuItemSaveToSlot2_Click(object sender, RoutedEventArgs e)
        {
            SaveProfileDetailToFirmware(2);
        }

        /// <summary>
        /// Copies the app profile at lastSelectedArrow into a firmware slot, then shows that slot's
        /// new name. Without a firmware manager, or for a slot outside 0 to 2, it does nothing.
        /// </summary>
        private void SaveProfileDetailToFirmware(int ASlotIndex)
        {
            if (MalFWProfileMgr == null) return;
            if ((ASlotIndex < 0) || (ASlotIndex > 2)) return;
            
            // lastSelectedArrow is a ListBox index and the app manager is 1-based; for example,
            // entry 0 becomes profile 1.
            MalAppProfileMgr.SaveProfileDetailToFirmware(lastSelectedArrow + 1, ASlotIndex);
            Label CurrtProfileLabel = null;

            if (ASlotIndex == 0)
            {
                CurrtProfileLabel = lblToplineProfile0Name;
            }
            else if (ASlotIndex == 1)
            {
                CurrtProfileLabel = lblToplineProfile1Name;
            }
            else if (ASlotIndex == 2)
            {
                CurrtProfileLabel = lblToplineProfile2Name;
            }


            // The name is read back from the firmware manager after the write, not taken from the
            // list entry.
            if (CurrtProfileLabel != null)
                CurrtProfileLabel.Content = MalFWProfileMgr.GetProfileNameByEnumIndex(ASlotIndex);

        }

        /// <summary>
        /// Exports the entry whose arrow was clicked to the chosen XML path, under that entry's
        /// display name.
        /// </summary>
        private void menuItemExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Title = MeltazoUtil.GetResourceString("resStrExport");
            dlg.Filter = "XML File (.xml)|*.xml";

            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                // Fallback name, used only when the stored index no longer points to a list entry.
                string strProfileName = "ExportedProfile";
                {
                    if ((lastSelectedArrow >= 0) && (lastSelectedArrow < lbProfiles.Items.Count))
                    {
                        strProfileName = (lbProfiles.Items[lastSelectedArrow] as ProfileInfo).ProfileName;
                    }
                }
                MalAppProfileMgr.ExportProfileToXML(dlg.FileName, strProfileName, true);
            }
        }

        /// <summary>
        /// Deletes the entry whose arrow was clicked. bUpdateUI is raised so that list changes
        /// during the delete are not taken as user picks; it is not lowered in this handler.
        /// </summary>
        private void menuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            bUpdateUI = true;
            // Deleting the highlighted entry removes the profile the active slot is tied to. The
            // slot's name is first reset as custom, and the label is then refreshed to show the
            // reset name.
            if (lastSelectedArrow == lastSelected)
            {
                if (MalFWProfileMgr != null)
                {
                    bool AIsCustom = true;
                    MalFWProfileMgr.ResetCurrentFWSavedProfileProfileName(AIsCustom);
                }
                MalAppProfileMgr.DeleteProfileIndex(lastSelectedArrow + 1);
                RefreshFWCurrentProfileName();

            }
            else
            {
                // Deleting any other entry leaves the firmware slots untouched; the manager index
                // is the ListBox index + 1.
                MalAppProfileMgr.DeleteProfileIndex(lastSelectedArrow + 1);
            }

        }


        /// <summary>
        /// Renames the clicked entry through the same name prompt used for saving; on cancel
        /// nothing changes.
        /// </summary>
        private void menuItemRename_Click(object sender, RoutedEventArgs e)
        {
            string strRenameProfile = "";

            if (MeltazoUtil.GetPresetSaveName(0, 0, 0, MeltazoUtil.InvalidNameChars, ref strRenameProfile))
            {

                MalAppProfileMgr.RenameProfile(lastSelectedArrow + 1, strRenameProfile);
            }
        }

        /// <summary>
        /// Keeps a summary text block's colour in step with its enabled state, which the
        /// UpdateProfileInfo methods toggle.
        /// </summary>
        private void txtBlock_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as TextBlock).IsEnabled == true)
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontDisableBrush");
            }
        }

        /// <summary>
        /// A radio button that becomes disabled is also unchecked, so a disabled choice never
        /// appears selected.
        /// </summary>
        private void rbtnProfile_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as RadioButton).IsEnabled == false)
            {
                (sender as RadioButton).IsChecked = false;
            }
        }



        /// <summary>
        /// Clicking a slot avatar only asks the firmware manager to switch slots. The page updates
        /// when the manager reports ProfileSelectedChanged.
        /// </summary>
        private void btnToplineProfile0Avatar_Click(object sender, RoutedEventArgs e)
        {
            if (MalFWProfileMgr != null)
                MalFWProfileMgr.SelectFWSavedProfile(0);
        }

        private void btnToplineProfile1Avatar_Click(object sender, RoutedEventArgs e)
        {
            if (MalFWProfileMgr != null)
                MalFWProfileMgr.SelectFWSavedProfile(1);
        }

        private void btnToplineProfile2Avatar_Click(object sender, RoutedEventArgs e)
        {
            if (MalFWProfileMgr != null)
                MalFWProfileMgr.SelectFWSavedProfile(2);
        }




        /// <summary>
        /// Item object held in lbProfiles. The list and its menus read the name, avatar image and
        /// factory flag from it.
        /// </summary>
        public class ProfileInfo
        {
            public string AvtFilename;
            private string _ProfileName;
            private int _ProfileIndex;
            private Image _AvtImage;
            private Image _OverAvtImage;
            private bool _IsFactoryPreset = false;
            private bool _IsFactoryAvatar = false;

            public string ProfileName
            {
                get { return _ProfileName; }
                set { _ProfileName = value; }
            }

            public int ProfileIndex
            {
                get { return _ProfileIndex; }
                set { _ProfileIndex = value; }
            }

            public Image AvtImage
            {
                get { return _AvtImage; }
                set { _AvtImage = value; }
            }

            public Image OverAvtImage
            {
                get { return _OverAvtImage; }
                set { _OverAvtImage = value; }
            }

            public bool IsFactoryPreset
            {
                get { return _IsFactoryPreset; }
                set { _IsFactoryPreset = value; }
            }

            public bool IsFactoryAvatar
            {
                get { return _IsFactoryAvatar; }
                set { _IsFactoryAvatar = value; }
            }


            /// <summary>
            /// Both Image controls are created here at 68 by 68, so AvtImage is never null on a new
            /// item and callers only assign its Source.
            /// </summary>
            public ProfileInfo()
            {
                _AvtImage = new Image();
                _AvtImage.Width = 68;
                _AvtImage.Height = 68;

                _ProfileName = "";

                _OverAvtImage = new Image();
                _OverAvtImage.Width = 68;
                _OverAvtImage.Height = 68;

            }



        }


    }
}
