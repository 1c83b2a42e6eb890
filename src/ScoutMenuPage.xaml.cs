/*
 * Shows the scout-mode toggle and lists the hot keys assigned to scout mode, SBX, VoiceFx and
 * three profile slots. The bFirstLaunch flag gates setup: the first Loaded event, or
 * ResetPage(true), runs InitializePage, and until then UpdateFeature leaves the toggle alone.
 * Every Loaded event, and every HotKeyMgr status change for the controller's current playback or
 * recording endpoint, rebuilds the hot-key labels from HotKeyMgr and the saved profiles. Clicking
 * the toggle writes the value straight to MeltazoControl. The change-hot-key button opens a
 * HotKeyDialog owned by the main window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltazo
{
	/// <summary>
    /// Interaction logic for ScoutMenuPage.xaml
    /// </summary>
	public partial class ScoutMenuPage : MeltazoPage
	{
		/// <summary>
		/// True until InitializePage has run; ResetPage(false) sets it back so the next Loaded
		/// event initializes again, and while it is true UpdateFeature skips the scout-mode
		/// refresh.
		/// </summary>
		private bool bFirstLaunch = true;
		private MeltazoControl MalCtrl;

        /// <summary>
        /// May stay null, in which case both the dialog path and the label refresh skip their
        /// profile lookups.
        /// </summary>
        private MeltazoAppSavedProfile MalProfileMgr = null;

		#region Initialization
        public ScoutMenuPage( MeltazoControl ACtrl, MeltazoAppSavedProfile AProfileMgr )
		{
			InitializeComponent();
			this.MalCtrl = ACtrl;

            this.MalProfileMgr = AProfileMgr;

            // Added once per instance, so this page refreshes its hot-key labels whenever
            // HotKeyMgr reports a status change that matches one of its controller's endpoints.
            HotKeyMgr.HotKeyStatusChanged += OnHotKeyStatusChangeCallback;

            this.tboxScoutTitle.Text = this.tboxScoutTitle.Text.ToUpper();
		}

		/// <summary>
		/// With true the page is set up immediately; with false setup waits for the next Loaded
		/// event.
		/// </summary>
		public override void ResetPage( bool AUpdateNow )
		{
			if( AUpdateNow )
			{
				bFirstLaunch = false;
				this.InitializePage();
			}
			else
				bFirstLaunch = true;
		}
		#endregion // Initialization

		#region Event Handler
		// When the feature is updated
		public override void UpdateFeature( MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow )
		{
			// Only ScoutModeOnOff is acted on; other control IDs, the group ID and AUpdateNow are
			// ignored here.
			switch( AID )
			{
			case MeltazoControlID.ScoutModeOnOff:
				// Before setup there is nothing to refresh, because InitializePage reads the
				// current value itself when it runs.
				if( bFirstLaunch )
				{
					Util.PrintDebug("ScoutModePage: Do not need to update");
				}
				else
				{
					switch( AID )
					{
					case MeltazoControlID.ScoutModeOnOff:
						this.UpdateScoutMode();
						break;
                    }
                }
		        break;
            }
        }
				
		/// <summary>
		/// ValidateControl is applied to gridScoutCtrls first, and UpdateScoutMode then writes the
		/// toggle only if that grid is enabled, so the order matters.
		/// </summary>
		private void InitializePage()
		{
			this.InitializeControls();
			this.UpdateControls();
		}

		private void InitializeControls()
		{
			this.InitializeScoutMode();
		}
	
		private void UpdateControls()
		{
			this.UpdateScoutMode();
		}

		/// <summary>
		/// Setup happens once, but the hot-key labels are rebuilt on every load so changes made
		/// while the page was not shown appear.
		/// </summary>
		private void ScoutModePg_Loaded( object sender, RoutedEventArgs e )
		{
			if( bFirstLaunch )
			{
				bFirstLaunch = false;
				this.InitializePage();
            }

            this.UpdateScoutHotKey();
		}		
		#endregion // Event Handler

		#region Initialize Controls
		private void InitializeScoutMode()
		{
			MeltazoUtil.ValidateControl( MeltazoControlID.ScoutModeOnOff, this.gridScoutCtrls );
		}
        #endregion // Initialize Controls

		#region Update Controls
		private void UpdateScoutMode()
		{
			// When the grid is disabled the toggle keeps whatever state it last had.
			if( this.gridScoutCtrls.IsEnabled )
			{
				MeltazoUtil.UpdateToggleButtonValue( MeltazoControlID.ScoutModeOnOff, this.btnScoutMode );
			}
		}
		#endregion // Update Controls

		#region UI Event Callback

		/// <summary>
		/// Refreshes HotKeyInfo.ProfileList before the dialog opens, so the dialog can offer the current
		/// profiles. Any exception from the dialog is swallowed and reported as false.
		/// </summary>
		private bool ConfigureScoutHotKey()
		{
			bool bSuccess = false;

			if (MalProfileMgr != null)
			{
				HotKeyInfo.ProfileList = MalProfileMgr.GetProfileList();
			}

			// The dialog is created outside the try block, so only failures from setting the owner
			// onward are caught.
			HotKeyDialog hkDlg = new HotKeyDialog(MalProfileMgr);
			try
			{
				hkDlg.Owner = Application.Current.MainWindow;
				hkDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

				// The dialog gets both current endpoints; its bool result is returned, though the
				// button handler discards it.
				bSuccess = hkDlg.UpdateHotKey(MalCtrl.GetCurrentPlaybackEndpointID(), MalCtrl.GetCurrentRecordingEndpointID());
			}
			catch
			{

			}

			return bSuccess;
		}


        /// <summary>
        /// Maps a registration status to a brush: S_OK gives the normal font, S_FALSE the disabled
        /// font, and any other value the alert colour.
        /// </summary>
        public static SolidColorBrush GetHotKeyTextColor(uint ARegistered)
        {
            if (ARegistered == MalConst.S_OK)
                return MeltazoUtil.GetResourceSolidColorBrush("MainFontBrush");
            else if (ARegistered == MalConst.S_FALSE)
                return MeltazoUtil.GetResourceSolidColorBrush("MainFontDisableBrush");
            else
                return MeltazoUtil.GetAlertTextColor();
        }

        /// <summary>
        /// Every label and profile text is blanked first, so a task missing from the new list, or a
        /// failed GetHotKeyList call, leaves its row empty.
        /// </summary>
        private void UpdateScoutHotKey()
        {
            lblScoutEnableKey.Content = "";
            lblSBXKey.Content = "";
            lblVoiceFXKey.Content = "";
            lblProfile1Key.Content = "";
            lblProfile2Key.Content = "";
            lblProfile3Key.Content = "";

            txtProfile1Selection.Text = "";
            txtProfile2Selection.Text = "";
            txtProfile3Selection.Text = "";

            List<HotKeyInfo> HKList = new List<HotKeyInfo>();
            int[] ConflictIDList = null;
            List<MeltazoAppSavedProfileInfo> profileList = null;

            if (MalProfileMgr != null)
            {
                profileList = MalProfileMgr.GetProfileList();
            }

            // Each returned entry fills the row for its TaskID; if two entries share a TaskID, the
            // later one wins.
            if ( HotKeyMgr.GetHotKeyList( MalCtrl.GetCurrentPlaybackEndpointID(), MalCtrl.GetCurrentRecordingEndpointID(), HKList, ref ConflictIDList ) )
            {
                for( int I = 0; I < HKList.Count; I++ )
                {
                    if ( HKList[I].TaskID == HotKeyTask.ScoutModeOn )
                    {
                        lblScoutEnableKey.Content = HKList[I].KeySequence;
                        lblScoutEnableKey.Foreground = GetHotKeyTextColor( HKList[I].IsRegistered );
                    }
                    else if ( HKList[I].TaskID == HotKeyTask.SBX )
                    {
                        lblSBXKey.Content = HKList[I].KeySequence;
                        lblSBXKey.Foreground = GetHotKeyTextColor( HKList[I].IsRegistered );
                    }
                    else if ( HKList[I].TaskID == HotKeyTask.VoiceFx )
                    {
                        lblVoiceFXKey.Content = HKList[I].KeySequence;
                        lblVoiceFXKey.Foreground = GetHotKeyTextColor( HKList[I].IsRegistered );
                    }
                    else if ( HKList[I].TaskID == HotKeyTask.Profile1 )
                    {
                        lblProfile1Key.Content = HKList[I].KeySequence;
                        lblProfile1Key.Foreground = GetHotKeyTextColor( HKList[I].IsRegistered );

                        // The profile bound to this slot is read from the current user's registry
                        // under SubKey_SettingMenu, keyed by the task ID's string form, with an
                        // empty default.
                        string tempProfilename = MeltazoUtil.GetCurrentUserRegistryKey(MalConst.SubKey_SettingMenu, HKList[I].TaskID.ToString(), string.Empty);
                        if (profileList != null && tempProfilename != "")
                        {
                            // The name is shown only if it matches a DisplayName in the current
                            // profile list, so a stored name that is no longer in the list shows
                            // blank. Example: stored "Game" with profiles [Music, Game] gives " :
                            // Game".
                            for (int j = 0; j < profileList.Count; j++)
                            {
                                if (tempProfilename == profileList[j].DisplayName)
                                {
                                    // The " : " prefix is what txtProfileSelection_MouseEnter
                                    // detects and strips for the tooltip.
                                    txtProfile1Selection.Text = " : " + profileList[j].DisplayName;
                                    break;
                                }
                                else
                                {
                                    txtProfile1Selection.Text = "";
                                }
                            }
                        }
                        else
                        {
                            txtProfile1Selection.Text = "";
                        }
                    }
                    else if (HKList[I].TaskID == HotKeyTask.Profile2)
                    {
                        lblProfile2Key.Content = HKList[I].KeySequence;
                        lblProfile2Key.Foreground = GetHotKeyTextColor(HKList[I].IsRegistered);

                        string tempProfilename = MeltazoUtil.GetCurrentUserRegistryKey(MalConst.SubKey_SettingMenu, HKList[I].TaskID.ToString(), string.Empty);
                        if (profileList != null && tempProfilename != "")
                        {
                            for (int j = 0; j < profileList.Count; j++)
                            {
                                if (tempProfilename == profileList[j].DisplayName)
                                {
                                    txtProfile2Selection.Text = " : " + profileList[j].DisplayName;
                                    break;
                                }
                                else
                                {
                                    txtProfile2Selection.Text = "";
                                }
                            }
                        }
                        else
                        {
                            txtProfile2Selection.Text = "";
                        }
                    }
                    else if (HKList[I].TaskID == HotKeyTask.Profile3)
                    {
                        lblProfile3Key.Content = HKList[I].KeySequence;
                        lblProfile3Key.Foreground = GetHotKeyTextColor(HKList[I].IsRegistered);

                        string tempProfilename = MeltazoUtil.GetCurrentUserRegistryKey(MalConst.SubKey_SettingMenu, HKList[I].TaskID.ToString(), string.Empty);
                        if (profileList != null && tempProfilename != "")
                        {
                            for (int j = 0; j < profileList.Count; j++)
                            {
                                if (tempProfilename == profileList[j].DisplayName)
                                {
                                    txtProfile3Selection.Text = " : " + profileList[j].DisplayName;
                                    break;
                                }
                                else
                                {
                                    txtProfile3Selection.Text = "";
                                }
                            }
                        }
                        else
                        {
                            txtProfile3Selection.Text = "";
                        }
                    }
                }
            }
 
            // The whole hot-key grid is collapsed only when all six key labels are empty after the
            // rebuild.
            if ( ( ( string)lblScoutEnableKey.Content == "" ) && ((string)lblSBXKey.Content == "") && ((string)lblVoiceFXKey.Content == "")
                 && ((string)lblProfile1Key.Content == "") && ((string)lblProfile2Key.Content == "") && ((string)lblProfile3Key.Content == "") )
            {
                gridHotKeyList.Visibility = Visibility.Collapsed;
            }
            else
                gridHotKeyList.Visibility = Visibility.Visible;

            // For BlasterX the SBX row gets a different title from resources and all three profile
            // rows are hidden; nothing here makes them visible again.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
            {
                lblSBXTitle.Content = MeltazoUtil.GetResourceString("resStrAcousticEngine");
                lblProfile1Title.Visibility = Visibility.Collapsed;
                txtProfile1Selection.Visibility = Visibility.Collapsed;
                lblProfile1Key.Visibility = Visibility.Collapsed;
                lblProfile2Title.Visibility = Visibility.Collapsed;
                txtProfile2Selection.Visibility = Visibility.Collapsed;
                lblProfile2Key.Visibility = Visibility.Collapsed;
                lblProfile3Title.Visibility = Visibility.Collapsed;
                txtProfile3Selection.Visibility = Visibility.Collapsed;
                lblProfile3Key.Visibility = Visibility.Collapsed;
            }
        }

		private void ckboxScoutMode_Click( object sender, RoutedEventArgs e )
		{
			// IsChecked is nullable, and comparing with true maps null to false.
			MalCtrl.SetParamBool( MeltazoControlID.ScoutModeOnOff, this.btnScoutMode.IsChecked == true );
		}

		private void btnScoutChangeHotKey_Click( object sender, RoutedEventArgs e )
		{
			this.ConfigureScoutHotKey();
		}

		private void OnHotKeyStatusChangeCallback( string AEndpointID )
		{
			// Events for other endpoints are ignored, so only hot keys relevant to this controller
			// trigger a rebuild.
			if( AEndpointID == MalCtrl.GetCurrentPlaybackEndpointID() || AEndpointID == MalCtrl.GetCurrentRecordingEndpointID() )
				this.UpdateScoutHotKey();
        }

        private void txtProfileSelection_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Profile text is either empty or " : " plus a name, so a non-empty text always has at
            // least three characters; checking index 1 for ':' and removing three characters turns
            // " : Game" into a tooltip of "Game". All three tooltips are refreshed whichever text
            // block raised the event.
            txtProfile1Selection.ToolTip = (txtProfile1Selection.Text != "" && txtProfile1Selection.Text[1] == ':') ? txtProfile1Selection.Text.Remove(0, 3) : txtProfile1Selection.Text;
            txtProfile2Selection.ToolTip = (txtProfile2Selection.Text != "" && txtProfile2Selection.Text[1] == ':') ? txtProfile2Selection.Text.Remove(0, 3) : txtProfile2Selection.Text;
            txtProfile3Selection.ToolTip = (txtProfile3Selection.Text != "" && txtProfile3Selection.Text[1] == ':') ? txtProfile3Selection.Text.Remove(0, 3) : txtProfile3Selection.Text;
        }
		#endregion // UI Event Callback
    }
}
