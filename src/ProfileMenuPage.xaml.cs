/*
 * Drives a WPF page that lists the saved audio profiles, switches among them, saves, deletes,
 * imports, exports and makes desktop shortcuts for them, and shows a summary of the current effect
 * settings. The constructor picks one of three layouts by product ID: HunterAnalog gets five
 * radio-button slots, a headphone EQ combo box and a master volume slider; HunterUSB and every
 * other product get a list box, with HunterUSB bound to the V2 controls. Data comes from the
 * MeltazoAppSavedProfile manager: GetProfileList fills the controls, user picks go back through
 * SetProfileIndex, and the manager's status events come back through OnMeltazoProfileStatusChanged
 * to refresh the page. The manager counts profiles from 1 while the controls count from 0, which
 * is why indexes move by one in each direction. The shared bUpdateUI flag is raised whenever the
 * page writes to its own controls, so the change handlers this sets off do not write back to the
 * manager, Windows volume or hardware.
 */
using VellaZa;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.ComponentModel;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for ProfileMenuPage.xaml
    /// </summary>
    public partial class ProfileMenuPage : MeltazoPage
    {
        /// <summary>
        /// True while the page itself is writing to controls. The selection, radio, slider, mute
        /// and combo handlers check it and skip their write-back, so a refresh cannot feed back
        /// into the manager or device.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// When true, the next Loaded event runs the full setup. ResetPage(false) sets it again so
        /// a reset waits until the page is shown.
        /// </summary>
        private bool bFirstLaunch = true;
        /// <summary>
        /// List row that last had its "_over.png" avatar swapped in, so that avatar can be put back
        /// when another row is picked. -1 means no row.
        /// </summary>
        private int lastSelected = -1;
        /// <summary>
        /// Zero-based radio slot of the current profile on the HunterAnalog layout, or -1 for none.
        /// </summary>
        private int selectedProfileIndex = -1;
        /// <summary>
        /// Reloaded from the manager just before each indexed use, so it matches what the manager
        /// holds at that moment.
        /// </summary>
        private List<MeltazoAppSavedProfileInfo> CurrentProfileList = null;
        private MeltazoAppSavedProfile MalProfileMgr;
        private MeltazoControl MalCtrl;
        private CTAudioLibrary AudioLibrary;
        /// <summary>
        /// lbProfiles, txtCurrentProfileName, imgProfileAvatar, btnProfileSave and btnProfileDelete
        /// are aliases. They point at the V1 controls by default and at the V2 controls for
        /// HunterUSB, so the shared list code works on either layout.
        /// </summary>
        private ListBox lbProfiles = null;
        private TextBlock txtCurrentProfileName = null;
        private Image imgProfileAvatar = null;
        private Button btnProfileSave = null;
        private Button btnProfileDelete = null;
        /// <summary>
        /// True while InitializeColorTheme sets IsChecked, so ckboxColorTheme_Checked does not load
        /// a theme or mark the profile modified during that setup.
        /// </summary>
        private bool InitColorTheme = false;

        /// <summary>
        /// Set only for HunterAnalog: five slots, with slot i showing manager profile i+1. For
        /// other products it stays null, so the HA-only methods must not run there.
        /// </summary>
        private RadioButton[] rbtnProfile;
        private TextBlock[] txtProfile;

        /// <summary>
        /// Filled by GetSpkEnhancementList. Combo box item i is built from element i, and the
        /// selection handler uses the combo position to index this list.
        /// </summary>
        private List<VellaZa._stEnumSpeakerEnhancementPreset> mSpkEnhancementList = new List<VellaZa._stEnumSpeakerEnhancementPreset>();
        private int cboxSelectionInInteger;

        /// <summary>
        /// Subscribes to the manager's status events, keeps the helpers and chooses the layout.
        /// Nothing is filled in here; that happens on Loaded or through ResetPage(true).
        /// </summary>
        public ProfileMenuPage(MeltazoAppSavedProfile AProfileMgr, CTAudioLibrary AudioLib, MeltazoControl ACtrl)
        {
            InitializeComponent();

            MalProfileMgr = AProfileMgr;
            MalProfileMgr.MeltazoAppSavedProfileStatusChanged += new MeltazoAppSavedProfileStatusChangedEventHandler<MeltazoAppSavedProfileStatusID>(OnMeltazoProfileStatusChanged);

            AudioLibrary = AudioLib;

            MalCtrl = ACtrl;

            // Default wiring to the V1 list layout. The HunterUSB branch below replaces it, and
            // HunterAnalog keeps it but does not use the list.
            lbProfiles = lbAudioProfileV1;
            txtCurrentProfileName = txtCurrentAudioProfileNameV1;
            imgProfileAvatar = imgCurrentProfileAvatarV1;
            btnProfileSave = btnProfileSaveV1;
            btnProfileDelete = btnProfileDeleteV1;

            // HunterAnalog hides the MB5 grid and uses fixed slots. HunterUSB hides it and
            // retargets the aliases. Any other product keeps the MB5 grid with the V1 aliases.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
            {
                gridProfileMB5.Visibility = Visibility.Collapsed;
                gridProfileHA.Visibility = Visibility.Visible;

                // The array order fixes the mapping: rbtnProfile1 is slot 0 and stands for manager
                // profile 1.
                rbtnProfile = new RadioButton[] { rbtnProfile1, rbtnProfile2, rbtnProfile3, rbtnProfile4, rbtnProfile5 };
                txtProfile = new TextBlock[] { txtProfile1, txtProfile2, txtProfile3, txtProfile4, txtProfile5 };
            }
            else if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
            {
                gridProfileMB5.Visibility = Visibility.Collapsed;
                gridProfileV2.Visibility = Visibility.Visible;

                lbProfiles = lbAudioProfileV2;
                txtCurrentProfileName = txtCurrentAudioProfileNameV2;
                imgProfileAvatar = imgCurrentProfileAvatarV2;
                btnProfileSave = btnAudioProfileSave;
                btnProfileDelete = btnAudioProfileDelete;
            }
        }

        /// <summary>
        /// With true, rebuilds at once through InitializePage, the list-box path rather than
        /// InitializeControlsHA. With false, only arms bFirstLaunch so the rebuild runs on the next
        /// Loaded event.
        /// </summary>
        public override void ResetPage(bool AUpdateNow)
        {
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
            {
                bFirstLaunch = true;
            }
        }

        /// <summary>
        /// Handles the manager's status events. bUpdateUI stays raised for the whole handler, so
        /// the control changes made here do not call SetProfileIndex back. A manager index of 0
        /// gives -1, which leaves no slot or row chosen.
        /// </summary>
        private void OnMeltazoProfileStatusChanged(MeltazoAppSavedProfileStatusID AID)
        {
            bUpdateUI = true;
            switch (AID)
            {
                case MeltazoAppSavedProfileStatusID.ProfileChanged:
                    if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
                    {
                        // The manager index is 1-based. For example, an index of 3 checks the
                        // third radio button, slot 2.
                        selectedProfileIndex = MalProfileMgr.GetProfileIndex() - 1;
                        if (selectedProfileIndex >= 0)
                        {
                            CurrentProfileList = MalProfileMgr.GetProfileList();

                            // to prevent index out of range problem
                            if (selectedProfileIndex < CurrentProfileList.Count)
                            {
                                // Checking the slot fires ProfileRadioBtn_Checked, which returns
                                // at once because bUpdateUI is set. The summary is then read from
                                // the manager's saved values.
                                rbtnProfile[selectedProfileIndex].IsChecked = true;
                                GetProfileSBXProInfo();
                            }
                        }
                    }
                    else if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
                    {
                        // On HunterUSB the effect summary is read again from the device before the
                        // selection is shown.
                        InitializeCurrentProfileInfo();

                        // Setting SelectedIndex fires lbProfiles_SelectionChanged, which updates
                        // the avatar and buttons but returns before queuing ProfileSelected while
                        // bUpdateUI is set.
                        lbProfiles.SelectedIndex = MalProfileMgr.GetProfileIndex() - 1;
                        if (lbProfiles.SelectedIndex < 0)
                        {
                            // With no row chosen, the name shown comes from the manager rather
                            // than from a list row.
                            txtCurrentProfileName.Text = MalProfileMgr.GetProfileDisplayName();
                        }
                        else
                        {
                            txtCurrentProfileName.Text = (lbProfiles.SelectedItem as ProfileInfo).ProfileName;
                        }
                        RefreshAvatarImage();
                    }
                    else
                    {
                        lbProfiles.SelectedIndex = MalProfileMgr.GetProfileIndex() - 1;
                        if (lbProfiles.SelectedIndex < 0)
                        {
                            txtCurrentProfileName.Text = MalProfileMgr.GetProfileDisplayName();
                        }
                        else
                        {
                            txtCurrentProfileName.Text = (lbProfiles.SelectedItem as ProfileInfo).ProfileName;
                        }
                        RefreshAvatarImage();
                    }
                    break;

                // A deletion is reported on its own and rebuilds the list as well.
                case MeltazoAppSavedProfileStatusID.ProfileListChanged:
                case MeltazoAppSavedProfileStatusID.ProfileItemDeleted:
                    // Both events rebuild the profile controls: the radio slots on HunterAnalog
                    // and the list box on every other product.
                    if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
                        InitializeProfileListHA();
                    else
                        InitializeProfileList();
                    break;
            }
            bUpdateUI = false;
        }

        /// <summary>
        /// Runs setup only while bFirstLaunch is set and clears the flag first. Later Loaded
        /// events, such as a return to the page, do nothing until ResetPage(false) arms it again.
        /// </summary>
        private void ProfilePg_Loaded(object sender, RoutedEventArgs e)
        {
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterAnalog)
                    InitializeControlsHA();
                else
                    InitializePage();
            }
        }

        /// <summary>
        /// Setup for the list-box layouts. UpdateControls runs after InitializeControls.
        /// </summary>
        private void InitializePage()
        {
            InitializeControls();
            UpdateControls();
        }

        /// <summary>
        /// Fills the list, shows the import/export grid only when ProductInfo allows it, and syncs
        /// the theme buttons and the effect summary from the device. All of this runs under
        /// bUpdateUI so the control changes send nothing back.
        /// </summary>
        private void InitializeControls()
        {
            bUpdateUI = true;
            InitializeProfileList();

            if (ProductInfo.AllowImportExportProfile())
            {
                gridProfileShare.Visibility = Visibility.Visible;
            }
            else
            {
                gridProfileShare.Visibility = Visibility.Collapsed;
            }

            InitializeColorTheme();
            InitializeCurrentProfileInfo();

            bUpdateUI = false;
        }

        private void UpdateControls()
        {
        }

        /// <summary>
        /// Initialize profile list box.
        /// </summary>
        private void InitializeProfileList()
        {
            // Clearing the selection first runs the no-selection branch of
            // lbProfiles_SelectionChanged, which puts back any hover avatars and disables Delete
            // before the rows are removed.
            lbProfiles.SelectedIndex = -1;
            lbProfiles.Items.Clear();
            btnProfileDelete.IsEnabled = false;

            // Rows are added in manager order, so row i stands for manager profile i+1.
            // lbProfiles_SelectionChanged depends on this when it indexes ProfileList by the row.
            List<MeltazoAppSavedProfileInfo> ProfileList = MalProfileMgr.GetProfileList();

            for (int i = 0; i < ProfileList.Count; i++)
            {
                string AvtFile = ProfileList[i].AvatarFileName;
                ProfileInfo pInfo = new ProfileInfo();
                pInfo.ProfileName = ProfileList[i].DisplayName;
                // A null or empty avatar name falls back to the resource image. Any other value
                // goes to new Uri, which takes an absolute path or URI, and OnLoad reads the whole
                // image at creation.
                if ((AvtFile != null) && (AvtFile != ""))
                {
                    pInfo.AvtImage.Source = BitmapFrame.Create(new Uri(AvtFile),
                    BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                else
                {
                    pInfo.AvtImage.Source = MeltazoUtil.GetResourceImageBrush("ImageAvatarBkgnd");
                }

                // Standard profiles count as factory presets. lbProfiles_SelectionChanged disables
                // Delete for them.
                if (ProfileList[i].ProfileType == MeltazoAppSavedProfileType.ProfileTypeStandard)
                {
                    pInfo.IsFactoryPreset = true;
                }
                else
                {
                    pInfo.IsFactoryPreset = false;
                }

                lbProfiles.Items.Add(pInfo);
            }

            // Selects the manager's current profile and resets lastSelected to it, so the
            // hover-avatar logic does not point at a row from the old list.
            lbProfiles.SelectedIndex = MalProfileMgr.GetProfileIndex() - 1;
            lastSelected = lbProfiles.SelectedIndex;
            if (lbProfiles.SelectedIndex < 0)
            {
                txtCurrentProfileName.Text = MalProfileMgr.GetProfileDisplayName();
            }
            else
            {
                txtCurrentProfileName.Text = (lbProfiles.SelectedItem as ProfileInfo).ProfileName;
            }
            RefreshAvatarImage();

            // Save is enabled only when no row is selected.
            btnProfileSave.IsEnabled = (lbProfiles.SelectedIndex == -1);
        }

        /// <summary>
        /// Shows the manager's current avatar and prefers a hover variant next to it. For example,
        /// C:\av\knight.png becomes C:\av\knight_over.png when that file exists. Replace changes
        /// every ".png" in the path. Errors from a bad path are swallowed and the previous image
        /// stays.
        /// </summary>
        private void RefreshAvatarImage()
        {
            if (MalProfileMgr.Avatar != "")
            {
                try
                {
                    String AvtPath = MalProfileMgr.Avatar;
                    String newAvtPath = AvtPath.Replace(".png", "_over.png");

                    if (File.Exists(newAvtPath))
                        AvtPath = newAvtPath;

                    imgProfileAvatar.Source = BitmapFrame.Create(new Uri(AvtPath),
                    BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                catch
                {
                }
            }
            else
            {
                imgProfileAvatar.Source = MeltazoUtil.GetResourceImageBrush("ImageAvatarBkgnd");
            }
        }

        /// <summary>
        /// Works out the screen position for the name dialog so it sits centered over the main
        /// page. Each offset is (page size - dialog size) / 2; for example, widths 800 and 400 give
        /// 200. The page's offset inside the main window and the window's Left/Top are then added
        /// to turn it into screen coordinates.
        /// </summary>
        private void btnProfileSave_Click(object sender, RoutedEventArgs e)
        {
            string ANewName = "";

            double posX = (MeltazoUtil.GetResourceDouble("MainPageWidth") - MeltazoUtil.GetResourceDouble("SavePresetDialogWidth")) / 2;
            double posY = (MeltazoUtil.GetResourceDouble("MainPageHeight") - MeltazoUtil.GetResourceDouble("SavePresetDialogHeight")) / 2;

            Point Apoint = this.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
            Apoint.X += Application.Current.MainWindow.Left + posX;
            Apoint.Y += Application.Current.MainWindow.Top + posY;

            // The profile is saved only when the dialog returns true with a name that passed the
            // MeltazoUtil.InvalidNameChars check.
            if (MeltazoUtil.GetPresetSaveName(Apoint.X, Apoint.Y, 0, MeltazoUtil.InvalidNameChars, ref ANewName))
            {
                // This page stores no firmware slot: -1 names none.
                MalProfileMgr.SaveAsProfile(-1, ANewName);
            }
        }

        private void btnProfileDelete_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation text puts the current profile name into the resource format string.
            // Only a Yes answer deletes.
            if (MessageBox.Show(string.Format(MeltazoUtil.GetResourceString("resStrAreYouSure"),
                txtCurrentProfileName.Text),
                App.AppTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Moves the 0-based row to the manager's 1-based index. For example, row 2 deletes
                // profile 3.
                MalProfileMgr.DeleteProfileIndex(lbProfiles.SelectedIndex + 1);
            }
        }

        /// <summary>
        /// On a confirmed pick, stores the new avatar path and shows it. On cancel or failure,
        /// clears the stored avatar only if its file is gone; File.Exists is false for null or
        /// empty, and the empty value makes RefreshAvatarImage show the resource image.
        /// </summary>
        private void btnProfileAvatar_Click(object sender, RoutedEventArgs e)
        {
            string ANewName = "";

            if (GetAvatarFilename(ref ANewName))
            {
                MalProfileMgr.Avatar = ANewName;
                RefreshAvatarImage();
            }
            else
            {   // We may restore the default avatar, check old file, if not found, set to blank for default
                if (!File.Exists(MalProfileMgr.Avatar))
                {
                    MalProfileMgr.Avatar = "";
                    RefreshAvatarImage();
                }
            }
        }

        /// <summary>
        /// Opens AvatarDialog modally, centered on the main window. Any exception is swallowed and
        /// gives false, leaving ANewName as the dialog last set it or as it was passed in.
        /// </summary>
        public bool GetAvatarFilename(ref string ANewName)
        {
            bool result = false;

            AvatarDialog AAvatarDialog = new AvatarDialog();

            try
            {
                AAvatarDialog.Owner = Application.Current.MainWindow;
                AAvatarDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                result = AAvatarDialog.GetAvatarFilename(ref ANewName);
            }
            catch
            {
            }

            return result;
        }

        private void btnProfileImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog AOpenFileDlg = new OpenFileDialog();

            // Set filter for file extension and default file extension 
            AOpenFileDlg.DefaultExt = ".xml";
            AOpenFileDlg.Title = MeltazoUtil.GetResourceString("resStrImport");
            AOpenFileDlg.Filter = "XML File (.xml)|*.xml";

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = AOpenFileDlg.ShowDialog();

            // ShowDialog returns a nullable bool. Only an explicit true imports; false and null do
            // nothing.
            if (result == true)
            {
                MalProfileMgr.ImportProfile(AOpenFileDlg.FileName);
            }
        }

        private void btnProfileExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog ASaveFileDlg = new SaveFileDialog();

            // Set filter for file extension and default file extension 
            ASaveFileDlg.DefaultExt = ".xml";
            ASaveFileDlg.Title = MeltazoUtil.GetResourceString("resStrExport");
            ASaveFileDlg.Filter = "XML File (.xml)|*.xml";

            // Display SaveFileDialog by calling ShowDialog method 
            Nullable<bool> result = ASaveFileDlg.ShowDialog();

            // As with import, only an explicit true from the dialog writes the export file.
            if (result == true)
            {
                MalProfileMgr.ExportProfile(ASaveFileDlg.FileName);
            }
        }

        /// <summary>
        /// Makes a desktop .LNK that runs the helper executable in the application folder with the
        /// current hardware ID and this profile's file. Nothing happens while the manager has no
        /// current profile (index 0 or less).
        /// </summary>
        private void btnCreateDesktopShortcut_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = MalProfileMgr.GetProfileIndex() - 1;
            if (selectedIndex >= 0)
            {
                CurrentProfileList = MalProfileMgr.GetProfileList();
                // Characters not allowed in file names become '_'. For example, "Game: FPS"
                // becomes "Game_ FPS.LNK".
                string lnkname = CurrentProfileList[selectedIndex].DisplayName;

                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    lnkname = lnkname.Replace(c, '_');
                }
                lnkname += ".LNK";

                // The empty file written next lets the shell's Desktop folder return an item with
                // this name. Its link object is then filled in and saved over the file.
                // File.Delete does not throw when the file is missing. If the shell finds no item,
                // the empty file is left as it is.
                string shortcut = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Desktop), lnkname);

                // delete the same filename first
                File.Delete(shortcut);
                // create a shorcut file
                File.WriteAllBytes(shortcut, new byte[] { });

                Shell32.Shell shell = new Shell32.Shell();
                Shell32.Folder ADF = shell.NameSpace(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                Shell32.FolderItem FI = ADF.Items().Item(lnkname);

                if (FI != null)
                {
                    Shell32.ShellLinkObject link = (Shell32.ShellLinkObject)FI.GetLink;
                    // The profile path is wrapped in quotes so a path with spaces reaches the
                    // helper as one argument, for example: /ProductID=<id> "C:\p\My Profile.xml".
                    link.Arguments = "/ProductID=" + MalProfileMgr.GetCurrentHardwareID() + " \"" + CurrentProfileList[selectedIndex].ProfileFileName + "\"";
                    link.Description = CurrentProfileList[selectedIndex].DisplayName;
                    
                    link.SetIconLocation(AppDomain.CurrentDomain.BaseDirectory + "\\" + ProductInfo.GetShortcutIconFilename(), 0);
                    link.Path = AppDomain.CurrentDomain.BaseDirectory + "\\CTSetPrf.exe";
                    link.Save(shortcut);
                }
            }
        }

        /// <summary>
        /// Keeps the buttons and hover avatars in step with the list. The chosen row shows its
        /// "_over.png" file when one exists, and the row in lastSelected gets its plain file back.
        /// Moving from row 1 to row 3, for example, swaps row 3 to its hover image, restores row 1
        /// and sets lastSelected to 3. Only user changes, when bUpdateUI is clear, reach the
        /// manager.
        /// </summary>
        private void lbProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((lbProfiles.SelectedIndex >= 0) && (lbProfiles.SelectedItem is ProfileInfo))
            {
                btnProfileDelete.IsEnabled = !(lbProfiles.SelectedItem as ProfileInfo).IsFactoryPreset;
                List<MeltazoAppSavedProfileInfo> ProfileList = MalProfileMgr.GetProfileList();

                // Indexes the manager list by the list row, which relies on the row order set by
                // InitializeProfileList. A null avatar path stays null, and File.Exists(null) is
                // false, so such rows keep their current image.
                var newAvtPath = ProfileList[lbProfiles.SelectedIndex].AvatarFileName;
                if (newAvtPath != null)
                    newAvtPath = newAvtPath.Replace(".png", "_over.png");
                if (File.Exists(newAvtPath))
                    (lbProfiles.SelectedItem as ProfileInfo).AvtImage.Source = BitmapFrame.Create(new Uri(newAvtPath),
                    BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

                // When lastSelected is -1 or no longer inside the list, for example after the list
                // got shorter, it is just reset to the current row with nothing to restore.
                if ((lastSelected == -1) || (lastSelected >= lbProfiles.Items.Count))
                {
                    lastSelected = lbProfiles.SelectedIndex;
                }
                else
                {
                    if (lastSelected != lbProfiles.SelectedIndex)
                    {
                        var oldAvtPath = ProfileList[lastSelected].AvatarFileName;
                        if (File.Exists(oldAvtPath))
                            (lbProfiles.Items[lastSelected] as ProfileInfo).AvtImage.Source = BitmapFrame.Create(new Uri(oldAvtPath),
                            BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

                        lastSelected = lbProfiles.SelectedIndex;
                    }
                }
            }
            else
            {
                // With nothing selected, every row whose image source text contains "over" is
                // turned back into its plain file. "_over.png" becomes ".png", the text is parsed
                // as a URI and its LocalPath is checked on disk before loading.
                for (int i = 0; i < lbProfiles.Items.Count; i++)
                {
                    var oldAvtPath = (lbProfiles.Items[i] as ProfileInfo).AvtImage.Source.ToString();
                    if (oldAvtPath.Contains("over"))
                    {
                        oldAvtPath = oldAvtPath.Replace("_over.png", ".png");
                        Uri uri = new Uri(oldAvtPath);
                        oldAvtPath = uri.LocalPath;
                        if (File.Exists(oldAvtPath))
                            (lbProfiles.Items[i] as ProfileInfo).AvtImage.Source = BitmapFrame.Create(new Uri(oldAvtPath),
                            BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    }
                }

                btnProfileDelete.IsEnabled = false;
            }

            // Save is enabled only while no row is selected.
            btnProfileSave.IsEnabled = (lbProfiles.SelectedIndex == -1);

            if (bUpdateUI)
                return;

            // The manager call is queued at Render priority, so it runs after this handler and the
            // list's own selection work have finished.
            Dispatcher.BeginInvoke(DispatcherPriority.Render,
                new RoutedEventHandler(ProfileSelected), sender, new object[] { e });
        }

        /// <summary>
        /// Sends the chosen row to the manager as a 1-based index, where a cleared selection sends
        /// 0, then re-syncs the theme buttons with the theme now in use.
        /// </summary>
        private void ProfileSelected(object sender, RoutedEventArgs e)
        {
            MalProfileMgr.SetProfileIndex(lbProfiles.SelectedIndex + 1);

            InitializeColorTheme();
        }

        /// <summary>
        /// Asks the manager to reload the current profile. The page is refreshed later through the
        /// manager's status events.
        /// </summary>
        public void OnProfileChange()
        {
            MalProfileMgr.ReloadProfile();
        }

        /// <summary>
        /// Matches the sender's XAML Name to a theme constant. An unknown name leaves ATheme empty
        /// and nothing happens. The profile is flagged as modified only when LoadTheme succeeds.
        /// The whole handler is skipped while InitializeColorTheme is running.
        /// </summary>
        private void ckboxColorTheme_Checked(Object sender, RoutedEventArgs e)
        {
            if (!InitColorTheme)
            {
                string AName = (sender as RadioButton).Name;
                string ATheme = "";

                if (AName == "btnCyanTheme")
                    ATheme = MeltazoUtil.MalThemeZetaCyan;
                else if (AName == "btnBlueTheme")
                    ATheme = MeltazoUtil.MalThemeZetaBlue;
                else if (AName == "btnGreenTheme")
                    ATheme = MeltazoUtil.MalThemeZetaGreen;
                else if (AName == "btnRedTheme")
                    ATheme = MeltazoUtil.MalThemeZetaRed;
                else if (AName == "btnYellowTheme")
                    ATheme = MeltazoUtil.MalThemeZetaYellow;
                else if (AName == "btnPurpleTheme")
                    ATheme = MeltazoUtil.MalThemeZetaPurple;

                if (ATheme != "")
                {
                    if (MeltazoUtil.LoadTheme(ATheme))
                        MalProfileMgr.SetProfileModified(true);
                }
            }
        }

        /// <summary>
        /// Enables each theme button only if that theme is available, then checks the button for
        /// the current theme. An empty current theme leaves every check as it was. InitColorTheme
        /// stays raised throughout so these checks do not reload the theme.
        /// </summary>
        private void InitializeColorTheme()
        {
            InitColorTheme = true;

            btnCyanTheme.IsEnabled = MeltazoUtil.CheckThemeAvailability(MeltazoUtil.MalThemeZetaCyan);
            btnBlueTheme.IsEnabled = MeltazoUtil.CheckThemeAvailability(MeltazoUtil.MalThemeZetaBlue);
            btnGreenTheme.IsEnabled = MeltazoUtil.CheckThemeAvailability(MeltazoUtil.MalThemeZetaGreen);
            btnRedTheme.IsEnabled = MeltazoUtil.CheckThemeAvailability(MeltazoUtil.MalThemeZetaRed);
            btnYellowTheme.IsEnabled = MeltazoUtil.CheckThemeAvailability(MeltazoUtil.MalThemeZetaYellow);
            btnPurpleTheme.IsEnabled = MeltazoUtil.CheckThemeAvailability(MeltazoUtil.MalThemeZetaPurple);

            string ATheme = MeltazoUtil.GetCurrentColorThemeStr();
            if (ATheme != "")
            {
                if (ATheme == MeltazoUtil.MalThemeZetaCyan)
                    btnCyanTheme.IsChecked = true;
                if (ATheme == MeltazoUtil.MalThemeZetaBlue)
                    btnBlueTheme.IsChecked = true;
                if (ATheme == MeltazoUtil.MalThemeZetaGreen)
                    btnGreenTheme.IsChecked = true;
                if (ATheme == MeltazoUtil.MalThemeZetaRed)
                    btnRedTheme.IsChecked = true;
                if (ATheme == MeltazoUtil.MalThemeZetaYellow)
                    btnYellowTheme.IsChecked = true;
                if (ATheme == MeltazoUtil.MalThemeZetaPurple)
                    btnPurpleTheme.IsChecked = true;
            }

            InitColorTheme = false;
        }

        /// <summary>
        /// Disabling a profile list clears its rows and shows its overlay image. Enabling it again
        /// only hides the overlay; the rows come back only when InitializeProfileList runs again.
        /// </summary>
        private void lbProfiles_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == lbAudioProfileV1)
            {
                if (!lbAudioProfileV1.IsEnabled)
                {
                    lbAudioProfileV1.Items.Clear();
                    imgListBoxDisableBkgn.Visibility = Visibility.Visible;
                }
                else
                    imgListBoxDisableBkgn.Visibility = Visibility.Collapsed;
            }
            else if (sender == lbAudioProfileV2)
            {
                if (!lbAudioProfileV2.IsEnabled)
                {
                    lbAudioProfileV2.Items.Clear();
                    imgAudioProfileListBoxDisableBkgn.Visibility = Visibility.Visible;
                }
                else
                    imgAudioProfileListBoxDisableBkgn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Setup for HunterAnalog: the radio slots, the slider loaded from the Windows playback
        /// volume, and the headphone EQ combo. All of it runs under bUpdateUI so the handlers send
        /// nothing back.
        /// </summary>
        private void InitializeControlsHA()
        {
            bUpdateUI = true;
            InitializeProfileListHA();
            UpdateBXMasterVolumeControls(true);
            InitializeHpEQList();
            bUpdateUI = false;
        }

        /// <summary>
        /// Rebuilds the headphone EQ combo from the device's preset list. If the list call fails,
        /// the combo stays empty; if it returns no presets, the combo, picture and label are
        /// hidden. Otherwise the device's current preset picks the picture and the selection. When
        /// that read fails, preset 0 is written to the device and shown.
        /// </summary>
        private void InitializeHpEQList()
        {
            cboxHpEQ.Items.Clear();
            cboxHpEQ.SelectedIndex = 0;
            if (MalCtrl.GetSpkEnhancementList(MeltazoControlID.SpkEnumSpkEnhancementPreset, mSpkEnhancementList, 0x80000000))
            {
                if (mSpkEnhancementList.Count == 0)
                {
                    cboxHpEQ.Visibility = Visibility.Collapsed;
                    imgHeadphones.Visibility = Visibility.Collapsed;
                    lblHpEQ.Visibility = Visibility.Collapsed;
                }
                else
                {
                    int i = 0;
                    Byte[] bytes;
                    string str;
                    int strEndIndex;

                    for (; i < mSpkEnhancementList.Count; i++)
                    {
                        // displayName holds two bytes per element. It is decoded as UTF-16 and cut
                        // at the first NUL, if any, which drops the unused tail of the fixed buffer.
                        bytes = new Byte[mSpkEnhancementList[i].displayName.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[i].displayName, 0, bytes, 0, bytes.Length);
                        str = System.Text.Encoding.Unicode.GetString(bytes);
                        strEndIndex = str.IndexOf('\0');
                        if (strEndIndex >= 0)
                            str = str.Substring(0, strEndIndex);

                        // The item's Tag keeps the preset's speakerConfig, and its position
                        // matches element i of mSpkEnhancementList.
                        AddComboBoxItem(cboxHpEQ, mSpkEnhancementList[i].SEPreset.speakerConfig, str);
                    }

                    uint index;

                    // set UI to HW value
                    if (MalCtrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0x80000000, out index))
                    {
                        // The device index is used directly as the list position. imageFile is
                        // turned into text like displayName, but Trim drops NULs only at the two
                        // ends. For example, "C:\h.png" followed by NULs becomes "C:\h.png".
                        bytes = new Byte[mSpkEnhancementList[Convert.ToInt32(index)].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[Convert.ToInt32(index)].imageFile, 0, bytes, 0, bytes.Length);
                        string imgPath = System.Text.Encoding.Unicode.GetString(bytes);
                        char[] charsToTrim = { '\0' };
                        str = imgPath.Trim(charsToTrim);

                        try
                        {
                            // A path that is not absolute, or one that cannot be read, goes to the
                            // catch and leaves no picture.
                            imgHeadphones.Source = new BitmapImage(new Uri(str));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }

                        // When called under bUpdateUI, setting the combo selection does not reach
                        // cboxHpEQ_SelectionChanged's write to the device.
                        cboxHpEQ.SelectedIndex = Convert.ToInt32(index);
                    }
                    // first time the APP is used, speakerconfig does not exist. Set UI and HW
                    else
                    {
                        MalCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0, 0x80000000);

                        // Same decoding as above, for entry 0, which matches the preset just
                        // written to the device.
                        bytes = new Byte[mSpkEnhancementList[0].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[0].imageFile, 0, bytes, 0, bytes.Length);
                        string imgPath = System.Text.Encoding.Unicode.GetString(bytes);
                        char[] charsToTrim = { '\0' };
                        str = imgPath.Trim(charsToTrim);

                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new Uri(str));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }

                        cboxHpEQ.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one combo entry. The shown text is the content, the Tag stores the speaker-config
        /// ID, and the foreground is the shared combo text color.
        /// </summary>
        void AddComboBoxItem(ComboBox AComboBox, uint ASpkConfigID, string AContent)
        {
            ComboBoxItem AItem = new ComboBoxItem();
            AItem.Foreground = MeltazoUtil.GetComboboxTextColor();
            AItem.Content = AContent;
            AItem.Tag = ASpkConfigID;

            AComboBox.Items.Add(AItem);
        }

        /// <summary>
        /// Fills up to five radio slots from the manager list and ignores any profiles past the
        /// fifth. Each slot's style comes from the "info_avatar" value in that profile's content
        /// list. A name outside the five known ones leaves that slot's style and visibility as they
        /// were. Slots past the profile count are not changed.
        /// </summary>
        private void InitializeProfileListHA()
        {
            CurrentProfileList = MalProfileMgr.GetProfileList();

            for (int i = 0; i < CurrentProfileList.Count; i++)
            {
                if (i >= txtProfile.Length)
                    break;

                txtProfile[i].Text = CurrentProfileList[i].DisplayName;
                String AvatarFileName = CurrentProfileList[i].ContentXMLList["info_avatar"].ToString();

                switch (AvatarFileName)
                {
                    case "avatar_sword.jpg":
                        rbtnProfile[i].Style = (this.FindResource("ActNAdvProfileRadioButtonStyle") as Style);
                        rbtnProfile[i].Visibility = Visibility.Visible;
                        txtProfile[i].Visibility = Visibility.Visible;
                        break;
                    case "avatar_wheel.jpg":
                        rbtnProfile[i].Style = (this.FindResource("DriveProfileRadioButtonStyle") as Style);
                        rbtnProfile[i].Visibility = Visibility.Visible;
                        txtProfile[i].Visibility = Visibility.Visible;
                        break;
                    case "avatar_sniper.jpg":
                        rbtnProfile[i].Style = (this.FindResource("FPSProfileRadioButtonStyle") as Style);
                        rbtnProfile[i].Visibility = Visibility.Visible;
                        txtProfile[i].Visibility = Visibility.Visible;
                        break;
                    case "avatar_default.jpg":
                        rbtnProfile[i].Style = (this.FindResource("DefaultProfileRadioButtonStyle") as Style);
                        rbtnProfile[i].Visibility = Visibility.Visible;
                        txtProfile[i].Visibility = Visibility.Visible;
                        break;
                    case "avatar_map.jpg":
                        rbtnProfile[i].Style = (this.FindResource("RTSProfileRadioButtonStyle") as Style);
                        rbtnProfile[i].Visibility = Visibility.Visible;
                        txtProfile[i].Visibility = Visibility.Visible;
                        break;
                }
            }

            selectedProfileIndex = MalProfileMgr.GetProfileIndex() - 1;
            // The bounds check guards against an index reported by the manager that is beyond the
            // current profile list or the five slots.
            if (selectedProfileIndex >= 0 && selectedProfileIndex < CurrentProfileList.Count && selectedProfileIndex < rbtnProfile.Length)
            {
                // Checking the slot fires ProfileRadioBtn_Checked, which returns early because
                // both callers have bUpdateUI set. The effect summary then comes from the
                // manager's saved values.
                rbtnProfile[selectedProfileIndex].IsChecked = true;
                GetProfileSBXProInfo();
            }
        }

        /// <summary>
        /// Case-insensitive: "True" or "TRUE" gives true, and any other text gives false. A null
        /// argument throws from ToLower.
        /// </summary>
        private bool StringToBool(string AValue)
        {
            return ((AValue.ToLower() == "true") ? true : false);
        }

        /// <summary>
        /// Reads five effect settings live from the device. A disabled effect shows the "Off"
        /// resource string. An enabled one shows its value as a rounded integer, scaled by 100, so
        /// 0.42 shows as 42. A failed read leaves that text as it was. The EQ preset name is then
        /// refreshed.
        /// </summary>
        private void InitializeCurrentProfileInfo()
        {
            double value = 0;
            int editValue = 0;
            bool enabled = false;

            if (MalCtrl.GetParamBool(MeltazoControlID.THXSurroundEnable, out enabled))
            {
                if (enabled)
                {
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXSurroundValue, out value))
                    {
                        editValue = (int)Math.Round(value * 100);
                        txtInfoSurroundValue.Text = editValue.ToString();
                    }
                }
                else
                    txtInfoSurroundValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }

            if (MalCtrl.GetParamBool(MeltazoControlID.THXCrystalEnable, out enabled))
            {
                if (enabled)
                {
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXCrystalValue, out value))
                    {
                        editValue = (int)Math.Round(value * 100);
                        txtInfoCrystallizerValue.Text = editValue.ToString();
                    }
                }
                else
                    txtInfoCrystallizerValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }

            if (MalCtrl.GetParamBool(MeltazoControlID.THXBassEnable, out enabled))
            {
                if (enabled)
                {
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXBassValue, out value))
                    {
                        // Bass is shown at its raw scale: 7.6 rounds to 8.
                        editValue = (int)Math.Round(value * 1);
                        txtInfoBassValue.Text = editValue.ToString();
                    }
                }
                else
                    txtInfoBassValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }

            if (MalCtrl.GetParamBool(MeltazoControlID.THXSmrtVolEnable, out enabled))
            {
                if (enabled)
                {
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXSmrtVolValue, out value))
                    {
                        editValue = (int)Math.Round(value * 100);
                        txtInfoSmtVolValue.Text = editValue.ToString();
                    }
                }
                else
                    txtInfoSmtVolValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }

            if (MalCtrl.GetParamBool(MeltazoControlID.THXDlgPlusEnable, out enabled))
            {
                if (enabled)
                {
                    if (MalCtrl.GetParamDouble(MeltazoControlID.THXDlgPlusValue, out value))
                    {
                        editValue = (int)Math.Round(value * 100);
                        txtInfoDlgPlusValue.Text = editValue.ToString();
                    }
                }
                else
                    txtInfoDlgPlusValue.Text = MeltazoUtil.GetResourceString("resStrOff");
            }

            UpdateCurrentEQPresetName();
        }

        /// <summary>
        /// Shows "Off" when the EQ is disabled. Otherwise it shows the active preset: ID 0 gives
        /// the custom-preset name, and ID n gives the name of enumerated preset n-1, so ID 2 shows
        /// the second entry. If the active-preset read fails, the text is left as it was.
        /// </summary>
        private void UpdateCurrentEQPresetName()
        {
            bool enabled = false;

            if (MalCtrl.GetParamBool(MeltazoControlID.EqualizerEnable, out enabled))
            {
                if (enabled)
                {
                    List<stEnumPresetData> PresetList = new List<stEnumPresetData>();
                    MalCtrl.GetPresetList(MeltazoControlID.EqualizerEnumPreset, PresetList);
                    uint APresetID;

                    if (MalCtrl.GetActivePreset(MeltazoControlID.EqualizerActivePreset, out APresetID))
                    {
                        if (APresetID == 0)
                        {
                            txtInfoEQValue.Text = MeltazoUtil.GetCustomPresetName();
                        }
                        else
                        {
                            txtInfoEQValue.Text = Util.ConvertToUnicodeString(PresetList[(int)APresetID - 1].presetInfo.presetName);
                        }
                    }
                }
                else
                    txtInfoEQValue.Text = MeltazoUtil.GetResourceString("resStrOff");

            }
        }

        /// <summary>
        /// Reacts only to speaker/headphone changes on HunterAnalog and EQ changes on HunterUSB;
        /// every other group or product returns before bUpdateUI is touched. A SpkConfig change
        /// rebuilds the headphone EQ list, and the four EQ preset IDs refresh the EQ name.
        /// </summary>
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            if ((AGroupID != MeltazoGroupID.Equalizer) && (AGroupID != MeltazoGroupID.SpeakerHeadphone))
                return;

            if (AGroupID == MeltazoGroupID.SpeakerHeadphone)
            {
                if (ProductInfo.GetMeltazoProductID() != MeltazoProductID.HunterAnalog)
                    return;

                bUpdateUI = true;
                switch (AID)
                {
                    case MeltazoControlID.SpkConfig:
                        InitializeHpEQList();
                        break;
                }
            }
            else if (AGroupID == MeltazoGroupID.Equalizer)
            {
                if (ProductInfo.GetMeltazoProductID() != MeltazoProductID.HunterUSB)
                    return;

                bUpdateUI = true;
                switch (AID)
                {
                    case MeltazoControlID.EqualizerActivePreset:
                    case MeltazoControlID.EqualizerEnumPreset:
                    case MeltazoControlID.EqualizerSavePreset:
                    case MeltazoControlID.EqualizerRemovePreset:
                        UpdateCurrentEQPresetName();
                        break;
                }
            }
            bUpdateUI = false;
        }

        /// <summary>
        /// HunterAnalog version of the effect summary. It reads the manager's current-profile
        /// table, keyed by control ID with string values, instead of the device. A missing Enable
        /// key leaves that text unchanged. Each value is parsed with Util.ConvertStringToFloat and
        /// shown times 100, rounded, so "0.3" shows as 30.
        /// </summary>
        private void GetProfileSBXProInfo()
        {
            Hashtable ReturnResult = MalProfileMgr.GetCurrentProfileInfoList();
            bool enable = false;
            double value = 0;
            string strResult = null;

            if (ReturnResult.ContainsKey(MeltazoControlID.THXSurroundEnable))
            {
                strResult = (string)ReturnResult[MeltazoControlID.THXSurroundEnable];
                enable = StringToBool(strResult);
                if (enable)
                {
                    if (ReturnResult.ContainsKey(MeltazoControlID.THXSurroundValue))
                    {
                        strResult = (string)ReturnResult[MeltazoControlID.THXSurroundValue];
                        value = Util.ConvertStringToFloat(strResult);
                        txtSurroundValue.Text = ((int)Math.Round(value * 100)).ToString();
                    }
                }
                else
                {
                    txtSurroundValue.Text = MeltazoUtil.GetResourceString("resStrOff");
                }
            }

            if (ReturnResult.ContainsKey(MeltazoControlID.THXCrystalEnable))
            {
                strResult = (string)ReturnResult[MeltazoControlID.THXCrystalEnable];
                enable = StringToBool(strResult);
                if (enable)
                {
                    if (ReturnResult.ContainsKey(MeltazoControlID.THXCrystalValue))
                    {
                        strResult = (string)ReturnResult[MeltazoControlID.THXCrystalValue];
                        value = Util.ConvertStringToFloat(strResult);
                        txtCrystallizerValue.Text = ((int)Math.Round(value * 100)).ToString();
                    }
                }
                else
                {
                    txtCrystallizerValue.Text = MeltazoUtil.GetResourceString("resStrOff");
                }
            }

            if (ReturnResult.ContainsKey(MeltazoControlID.THXBassEnable))
            {
                strResult = (string)ReturnResult[MeltazoControlID.THXBassEnable];
                enable = StringToBool(strResult);
                if (enable)
                {
                    if (ReturnResult.ContainsKey(MeltazoControlID.THXBassValue))
                    {
                        strResult = (string)ReturnResult[MeltazoControlID.THXBassValue];
                        value = Util.ConvertStringToFloat(strResult);
                        txtBassValue.Text = ((int)Math.Round(value * 100)).ToString();
                    }
                }
                else
                {
                    txtBassValue.Text = MeltazoUtil.GetResourceString("resStrOff");
                }
            }

            if (ReturnResult.ContainsKey(MeltazoControlID.THXSmrtVolEnable))
            {
                strResult = (string)ReturnResult[MeltazoControlID.THXSmrtVolEnable];
                enable = StringToBool(strResult);
                if (enable)
                {
                    if (ReturnResult.ContainsKey(MeltazoControlID.THXSmrtVolValue))
                    {
                        strResult = (string)ReturnResult[MeltazoControlID.THXSmrtVolValue];
                        value = Util.ConvertStringToFloat(strResult);
                        txtSmtVolValue.Text = ((int)Math.Round(value * 100)).ToString();
                    }
                }
                else
                {
                    txtSmtVolValue.Text = MeltazoUtil.GetResourceString("resStrOff");
                }
            }

            if (ReturnResult.ContainsKey(MeltazoControlID.THXDlgPlusEnable))
            {
                strResult = (string)ReturnResult[MeltazoControlID.THXDlgPlusEnable];
                enable = StringToBool(strResult);
                if (enable)
                {
                    if (ReturnResult.ContainsKey(MeltazoControlID.THXDlgPlusValue))
                    {
                        strResult = (string)ReturnResult[MeltazoControlID.THXDlgPlusValue];
                        value = Util.ConvertStringToFloat(strResult);
                        txtDlgPlusValue.Text = ((int)Math.Round(value * 100)).ToString();
                    }
                }
                else
                {
                    txtDlgPlusValue.Text = MeltazoUtil.GetResourceString("resStrOff");
                }
            }
        }

        /// <summary>
        /// Finds which slot was checked and sends it to the manager as a 1-based index. For
        /// example, the fourth button sends 4. If the sender matches no slot, the previous
        /// selectedProfileIndex is used. The call is skipped when that index is outside the current
        /// profile list.
        /// </summary>
        private void ProfileRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (bUpdateUI)
                return;

            for (int i = 0; i < rbtnProfile.Length; i++)
            {
                if ((sender as RadioButton) == rbtnProfile[i])
                {
                    selectedProfileIndex = i;
                    break;
                }
            }

            CurrentProfileList = MalProfileMgr.GetProfileList();

            if (selectedProfileIndex >= 0 && selectedProfileIndex < CurrentProfileList.Count)
                MalProfileMgr.SetProfileIndex(selectedProfileIndex + 1);
        }

        /// <summary>
        /// Writes the slider's value to the Windows playback volume. It is skipped under bUpdateUI,
        /// for example while HandleAudLibVolumeCallback shows a change made elsewhere.
        /// </summary>
        private void sldrVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;

            if (sender is CTVolumeSlider)
            {
                AudioLibrary.SetWindowsPlaybackVolume((sender as CTVolumeSlider).VolumeValue);
            }
        }

        /// <summary>
        /// Only a CTVolumeSlider sender is acted on, and its IsMute state becomes the Windows
        /// playback mute. Any other sender does nothing.
        /// </summary>
        private void btnVolMute_Click(object sender, RoutedEventArgs e)
        {
            if (bUpdateUI)
                return;

            if (sender is CTVolumeSlider)
            {
                AudioLibrary.SetWindowsPlaybackMute((sender as CTVolumeSlider).IsMute);
            }
        }

        /// <summary>
        /// With true, loads the current Windows playback volume and mute into the slider. With
        /// false, hides the volume grid unless MeltazoUtil reports an internal test run.
        /// </summary>
        public void UpdateBXMasterVolumeControls(bool AEnable)
        {
            if (AEnable)
            {
                sldrVolume.VolumeValue = AudioLibrary.GetWindowsPlaybackVolume();
                sldrVolume.IsMute = AudioLibrary.GetWindowsPlaybackMute();
            }
            else
            {
                if (!MeltazoUtil.IsInternalTest())
                    gridVolume.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows a volume or mute change from the audio library. The raised flag keeps the slider
        /// handlers from writing the same values back.
        /// </summary>
        public void HandleAudLibVolumeCallback(double AVolume, bool AMute)
        {
            bUpdateUI = true;
            sldrVolume.VolumeValue = AVolume;
            sldrVolume.IsMute = AMute;
            bUpdateUI = false;
        }

        /// <summary>
        /// This and the three handlers below open a fixed web page through
        /// MeltazoUtil.ProcessStart.
        /// </summary>
        private void btnSoundBlaster_Click(object sender, RoutedEventArgs e)
        {
            string AUrl = "http://www.vendor-site.example";
            MeltazoUtil.ProcessStart(AUrl);
        }

        private void btnYoutube_Click(object sender, RoutedEventArgs e)
        {
            string AUrl = "http://www.youtube.com/examplevendor";
            MeltazoUtil.ProcessStart(AUrl);
        }

        private void btnFacebook_Click(object sender, RoutedEventArgs e)
        {
            string AUrl = "http://www.facebook.com/examplevendor";
            MeltazoUtil.ProcessStart(AUrl);
        }

        private void btnTwitter_Click(object sender, RoutedEventArgs e)
        {
            string AUrl = "http://www.twitter.com/examplevendor";
            MeltazoUtil.ProcessStart(AUrl);
        }

        private void btnPlayDemo_Click(object sender, RoutedEventArgs e)
        {
            // Runs the demo through MeltazoUtil.
            MeltazoUtil.RunDemoAppDialog();
        }

        /// <summary>
        /// Applies a user's headphone EQ pick. The combo position selects the list entry, whose
        /// image becomes the headphones picture and whose SEPreset.index is sent to the device. It
        /// is skipped under bUpdateUI or when the combo shows no text. An out-of-range position
        /// such as -1 throws inside the try and is swallowed, so nothing changes.
        /// </summary>
        private void cboxHpEQ_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bUpdateUI)
                return;

            if (cboxHpEQ.Text != "")
            {
                cboxSelectionInInteger = cboxHpEQ.SelectedIndex;
                try
                {
                    Byte[] bytes = new Byte[mSpkEnhancementList[cboxSelectionInInteger].imageFile.Length * 2];
                    Buffer.BlockCopy(mSpkEnhancementList[cboxSelectionInInteger].imageFile, 0, bytes, 0, bytes.Length);
                    string imgPath = System.Text.Encoding.Unicode.GetString(bytes);
                    string str;
                    char[] charsToTrim = { '\0' };
                    str = imgPath.Trim(charsToTrim);

                    try
                    {
                        imgHeadphones.Source = new BitmapImage(new Uri(str));
                    }
                    catch
                    {
                        imgHeadphones.Source = null;
                    }

                    MalCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset,
                        mSpkEnhancementList[cboxSelectionInInteger].SEPreset.index,
                        0x80000000);
                }
                catch
                {
                    ;
                }

            }
        }

        private void txtBlock_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The text color follows the enabled state, using the main font brush or its disabled
            // version.
            if ((sender as TextBlock).IsEnabled)
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                (sender as TextBlock).Foreground = MeltazoUtil.GetResourceSolidColorBrush("MainFontDisableBrush");
            }
        }

        private void rbtnProfile_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //Microsoft bug : make sure the IsCheck is false if the IsEnabled is false, 
            //or the IsChecked property may becomes true in background when the RadioButton becomes enable 
            //and its GroupName has been checked
            if (!(sender as RadioButton).IsEnabled)
            {
                (sender as RadioButton).IsChecked = false;
            }
        }

        /// <summary>
        /// One row of the profile list box. Both 72x72 Image elements are made in the constructor,
        /// so callers only set their Source. IsFactoryPreset decides whether Delete is enabled for
        /// the row.
        /// </summary>
        public class ProfileInfo
        {
            public string AvtFilename;
            private string _ProfileName;
            private Image _AvtImage;
            private Image _OverAvtImage;
            private bool _IsFactoryPreset = false;
            private bool _IsFactoryAvatar = false;

            public ProfileInfo()
            {
                _AvtImage = new Image();
                _AvtImage.Width = 72;
                _AvtImage.Height = 72;
                _ProfileName = "";
                _OverAvtImage = new Image();
                _OverAvtImage.Width = 72;
                _OverAvtImage.Height = 72;
            }

            public string ProfileName
            {
                get { return _ProfileName; }
                set { _ProfileName = value; }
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
        }
    }
}
