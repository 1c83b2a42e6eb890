/*
 * Runs a modal dialog that edits the hot keys of the current playback and recording endpoints.
 * UpdateHotKey fetches the task list from HotKeyMgr, builds one grid row per task and shows the
 * window. After OK it compares each row with the task's stored key code, and with the profile name
 * kept in the registry under the task ID. KeyBoxList and ProfileBoxList stay index-aligned with
 * HKList, which the compare loop relies on. A closed WPF window cannot be shown again, so one
 * instance serves one call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meltazo
{
    /// <summary>
    /// Binds a key combination to each hot-key task of the current endpoints, and a profile to
    /// each profile task.
    /// </summary>
    public partial class HotKeyDialog : Window
    {
        private MeltazoAppSavedProfile MalProfileMgr;
        private List<HotKeyInfo> HKList = new List<HotKeyInfo>();
        /// <summary>
        /// One box per task; its Tag holds the key code shown.
        /// </summary>
        private List<TextBox> KeyBoxList = new List<TextBox>();
        /// <summary>
        /// The profile choice of each profile task, null for the others.
        /// </summary>
        private List<ComboBox> ProfileBoxList = new List<ComboBox>();

        public HotKeyDialog(MeltazoAppSavedProfile AProfileMgr)
        {
            InitializeComponent();
            MalProfileMgr = AProfileMgr;
        }

        /// <summary>
        /// Shows the dialog; true when OK changed a key or a profile binding.
        /// </summary>
        public bool UpdateHotKey(string APlaybackEndpointID, string ARecordingEndpointID)
        {
            int[] ConflictIDList = null;
            // Fills HKList; when this fails, the dialog is never shown.
            if (!HotKeyMgr.GetHotKeyList(APlaybackEndpointID, ARecordingEndpointID, HKList, ref ConflictIDList))
                return false;

            for (int i = 0; i < HKList.Count; i++)
                AddHotKeyRow(i, HKList[i]);

            // Cancel or the close button leaves the result false or null, and every edit made in
            // the boxes is then dropped.
            if (ShowDialog() != true)
                return false;

            bool bChanged = false;
            for (int i = 0; i < HKList.Count; i++)
            {
                // Tag holds the code last set by AddHotKeyRow or SetKeyCode; 0 means the task was
                // cleared.
                uint NewKeyCode = (uint)KeyBoxList[i].Tag;
                if (NewKeyCode != HKList[i].KeyCode)
                {
                    HKList[i].KeyCode = NewKeyCode;
                    bChanged = true;
                }
                if (ProfileBoxList[i] != null)
                {
                    string ProfileName = (ProfileBoxList[i].SelectedItem as string) ?? "";
                    // Compared with the stored name, not the one shown. When the stored profile no
                    // longer exists, the combo shows the empty entry, so OK deletes the stale
                    // value and counts that as a change.
                    if (ProfileName != MeltazoUtil.GetCurrentUserRegistryKey(MalConst.SubKey_SettingMenu, HKList[i].TaskID.ToString(), ""))
                    {
                        // The empty entry means no profile, so the value is removed rather than
                        // stored as an empty string.
                        if (ProfileName != "")
                            MeltazoUtil.SetCurrentUserRegistryKey(MalConst.SubKey_SettingMenu, HKList[i].TaskID.ToString(), ProfileName);
                        else
                            MeltazoUtil.DeleteCurrentUserRegistryKey(MalConst.SubKey_SettingMenu, HKList[i].TaskID.ToString());
                        bChanged = true;
                    }
                }
            }
            // One write covers all tasks and happens only when something changed; profile names
            // were already written above, yet they still trigger it.
            if (bChanged)
                HotKeyMgr.SetHotKeyList(HKList);
            return bChanged;
        }

        private void AddHotKeyRow(int ARow, HotKeyInfo AInfo)
        {
            // Adds one row definition per call. Rows are added in task order, so row ARow is the
            // one just created when the grid starts without rows.
            gridHotKey.RowDefinitions.Add(new RowDefinition());

            Label TaskLabel = new Label();
            TaskLabel.Content = GetTaskTitle(AInfo.TaskID);
            AddToGrid(TaskLabel, ARow, 0);

            TextBox KeyBox = new TextBox();
            // Read-only, so typed characters never enter the box; tboxKey_PreviewKeyDown sets the
            // text instead.
            KeyBox.IsReadOnly = true;
            KeyBox.Margin = new Thickness(4);
            KeyBox.Tag = AInfo.KeyCode;
            KeyBox.Text = AInfo.KeySequence;
            KeyBox.PreviewKeyDown += tboxKey_PreviewKeyDown;
            AddToGrid(KeyBox, ARow, 1);
            KeyBoxList.Add(KeyBox);

            ComboBox ProfileBox = null;
            // Relies on every profile task coming at or after Profile1 in HotKeyTask; without a
            // profile manager, no combo is built.
            if ((AInfo.TaskID >= HotKeyTask.Profile1) && (MalProfileMgr != null))
            {
                ProfileBox = new ComboBox();
                ProfileBox.Margin = new Thickness(4);
                ProfileBox.MinWidth = 160;
                ProfileBox.Items.Add("");
                string ProfileName = MeltazoUtil.GetCurrentUserRegistryKey(MalConst.SubKey_SettingMenu, AInfo.TaskID.ToString(), "");
                foreach (MeltazoAppSavedProfileInfo Profile in HotKeyInfo.ProfileList)
                    ProfileBox.Items.Add(Profile.DisplayName);
                // The leading empty entry stands for no profile, and a stored name missing from
                // the list falls back to it.
                ProfileBox.SelectedItem = ProfileBox.Items.Contains(ProfileName) ? ProfileName : "";
                AddToGrid(ProfileBox, ARow, 2);
            }
            // Null is added for tasks without a combo, so index i still matches HKList and
            // KeyBoxList.
            ProfileBoxList.Add(ProfileBox);
        }

        private void AddToGrid(UIElement AElement, int ARow, int AColumn)
        {
            Grid.SetRow(AElement, ARow);
            Grid.SetColumn(AElement, AColumn);
            gridHotKey.Children.Add(AElement);
        }

        private static string GetTaskTitle(HotKeyTask ATask)
        {
            switch (ATask)
            {
                case HotKeyTask.ScoutModeOn:
                    return "Scout Mode";
                case HotKeyTask.SBX:
                    return (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX) ? MeltazoUtil.GetResourceString("resStrAcousticEngine") : "SBX";
                case HotKeyTask.VoiceFx:
                    return "VoiceFX";
                default:
                    // Every task not named above is numbered from Profile1: Profile1 gives
                    // "Profile 1", and Profile1 + 2 gives "Profile 3".
                    return "Profile " + (ATask - HotKeyTask.Profile1 + 1).ToString();
            }
        }

        /// <summary>
        /// A key with a modifier becomes the task's combination and leaves any other task that had
        /// it; Backspace or Delete alone clears the task. Other keys keep their usual meaning.
        /// </summary>
        private void tboxKey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox KeyBox = sender as TextBox;
            // Alt combinations arrive as Key.System, with the real key in SystemKey.
            Key PressedKey = (e.Key == Key.System) ? e.SystemKey : e.Key;
            // Backspace or Delete pressed with a modifier fall to the next branch and become a
            // combination like any other key. Other keys pressed alone stay unhandled.
            if ((Keyboard.Modifiers == ModifierKeys.None) && ((PressedKey == Key.Back) || (PressedKey == Key.Delete)))
            {
                SetKeyCode(KeyBox, 0);
                e.Handled = true;
            }
            else if ((Keyboard.Modifiers != ModifierKeys.None) && !IsModifierKey(PressedKey))
            {
                // The modifier flags fill the upper 16 bits and the virtual-key code the lower
                // ones: Ctrl+F1 is (2 << 16) | 0x70 = 0x20070.
                uint KeyCode = ((uint)Keyboard.Modifiers << 16) | (uint)KeyInterop.VirtualKeyFromKey(PressedKey);
                // Clears any other box holding the same code, so one combination belongs to at
                // most one task.
                foreach (TextBox OtherBox in KeyBoxList)
                {
                    if ((OtherBox != KeyBox) && ((uint)OtherBox.Tag == KeyCode))
                        SetKeyCode(OtherBox, 0);
                }
                SetKeyCode(KeyBox, KeyCode);
                e.Handled = true;
            }
        }

        private static bool IsModifierKey(Key AKey)
        {
            // A modifier on its own, such as Ctrl pressed before the second key, must not become
            // the combination.
            return (AKey == Key.LeftCtrl) || (AKey == Key.RightCtrl) || (AKey == Key.LeftAlt) || (AKey == Key.RightAlt) ||
                (AKey == Key.LeftShift) || (AKey == Key.RightShift) || (AKey == Key.LWin) || (AKey == Key.RWin);
        }

        private static void SetKeyCode(TextBox AKeyBox, uint AKeyCode)
        {
            AKeyBox.Tag = AKeyCode;
            AKeyBox.Text = HotKeyMgr.GetKeySequence(AKeyCode);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
