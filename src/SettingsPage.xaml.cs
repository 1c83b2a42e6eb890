/*
 * Drives a speaker-setup page. It lists the speaker configurations the device reports, writes the
 * user's choice back through MeltazoCtrl, and redraws a diagram of speaker images. It also redraws
 * a preset picker and the crossover, bass, gain, direct-mode, pass-through and HRTF controls from
 * device parameters. Device change notices arrive in UpdateFeature and user actions arrive in the
 * event handlers; both paths feed the same Update and Call methods. The bUpdateUI and
 * IsCrossOverFreqUpdating flags stop those redraws from being written back as if the user had
 * changed them. Speaker tests run on ctSpeakers while background threads poll its state and
 * marshal image changes to the UI thread through the dispatcher, and Page_Loaded must call
 * InitializeHeadphoneLoadSettings before the rest, because the headphone-output flag it sets gates
 * the load-setting controls.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Threading;

using VellaZa;


namespace Meltazo
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : MeltazoPage
    {
        /// <summary>
        /// Releases the GDI bitmap handle that Bitmap.GetHbitmap creates in GetSource; GetSource
        /// calls it from a finally block once the WPF image has been built from the handle.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Set while UpdateCrossoverFreq or the headphone preset handler moves the slider in code;
        /// sliderFreq_ValueChanged skips its device writes while it is true, so a redraw is not
        /// sent back as a new frequency.
        /// </summary>
        private bool IsCrossOverFreqUpdating = false;

        /// <summary>
        /// True while the page fills controls from device state, in Page_Loaded and UpdateFeature.
        /// The checkbox and combobox handlers test it and skip their SetParam calls, so IsChecked
        /// or SelectedIndex changes made in code do not echo back to the device.
        /// </summary>
        private bool bUpdateUI = false;
        /// <summary>
        /// Set by UpdateSpkConfigList when any reported config passes the mask test shared with
        /// NeedTurnOnSurround. It switches IsSpkConfigMatched to a partial-bit comparison and makes
        /// the selection handler choose its layout from the low 12 bits instead of exact tag
        /// values.
        /// </summary>
        private bool bStereoWithVirtual = false;
        /// <summary>
        /// Whether the device has parameter info for the headphone load, read once in
        /// InitializeHeadphoneLoadSettings; while false the load grid stays collapsed and the load
        /// and retain controls are never refreshed.
        /// </summary>
        private bool bHasHeadphoneOut = false;

        /// <summary>
        /// Every read and write of speaker, bass, preset and pass-through parameters on this page
        /// goes through this object.
        /// </summary>
        private MeltazoControl MeltazoCtrl;
        private CTAudioLibrary AudioLibrary;
        /// <summary>
        /// Runs the test tones and owns the diagram buttons; its CurrentSpkIndex is written here
        /// and polled by the background threads started by the test handlers.
        /// </summary>
        private CTSpeakers ctSpeakers;
        private MainWindow mainWin;

        /// <summary>
        /// GDI bitmap for the animated headphone image; GetSource loads it from disk the first time
        /// and reuses it on every later frame.
        /// </summary>
        private System.Drawing.Bitmap _bitmap;
        /// <summary>
        /// Last WPF image built by GetSource; FrameUpdatedCallBack freezes it before replacing it,
        /// and GetSource returns it unchanged when a conversion throws.
        /// </summary>
        private BitmapSource _source;
        /// <summary>
        /// Started by a single-speaker click; it waits for the tone to end and then resets the
        /// diagram through updateImage.
        /// </summary>
        private Thread StopMusicThread;

        //All speaker play array
        private bool PlayFL = false;
        private bool PlayFR = false;
        private bool PlayFCtr = false;
        private bool PlaySL = false;
        private bool PlaySR = false;
        private bool PlayRL = false;
        private bool PlayRR = false;
        private bool PlaySubWoofer = false;

        /// <summary>
        /// Records whether bass redirection was checked when a test started. The checkbox is forced
        /// off and disabled for the test, then set back from this value when the test ends.
        /// </summary>
        private bool BassRedirectionOnOff = false;
        public bool SubwooferGainOnOff = false;

        /// <summary>
        /// True while a round test or single-speaker test is running. It matches the Stop label on
        /// the Test button, and the image mouse handlers ignore all input while it is set.
        /// </summary>
        public bool isTestEnable = false;

        /// <summary>
        /// Polls ctSpeakers.CurrentSpkIndex during a round test started by btnTest_Click and lights
        /// the speaker being played.
        /// </summary>
        private Thread TestRoundSpeakerThread;
        private ArrayList arrayFileName = new ArrayList();
        /// <summary>
        /// Image file names that GetSource indexes with cboxSelectionInInteger;
        /// cboxSelectSpeaker_SelectionChanged empties it whenever the speaker selection changes.
        /// </summary>
        private ArrayList arrayHeadphonesImage = new ArrayList();
        /// <summary>
        /// Picker index stored by cboxPick_SelectionChanged and read again by GetSource to pick the
        /// image file.
        /// </summary>
        private int cboxSelectionInInteger;

        /// <summary>
        /// Registry value name under the per-device settings key. It holds the headphone load that
        /// was active before a switch away from headphones, so that load can be restored when
        /// headphones are selected again.
        /// </summary>
        private String RegStrLastHeadphoneLoad = "LastHeadphoneLoad";

        /// <summary>
        /// Presets filled by CallHeadphone or CallStereoSpeaker for the current output. Picker item
        /// i is built from entry i, so cboxPick.SelectedIndex doubles as an index into this list.
        /// </summary>
        private List<VellaZa._stEnumSpeakerEnhancementPreset> mSpkEnhancementList = new List<VellaZa._stEnumSpeakerEnhancementPreset>();

        /// <summary>
        /// While true, cboxPick_SelectionChanged returns before it touches the image or the device.
        /// </summary>
        private bool isFirstTimePickOver = false;

        /// <summary>
        /// Only stores the shared device, speaker-test, window and audio-library objects; all reads
        /// from the device start later, in Page_Loaded.
        /// </summary>
        public SettingsPage(MeltazoControl malCtrl, CTSpeakers ctSpeakersTemp, MainWindow mainWinTemp, CTAudioLibrary AudioLib)
        {
            InitializeComponent();
            MeltazoCtrl = malCtrl;
            ctSpeakers = ctSpeakersTemp;
            mainWin = mainWinTemp;
            AudioLibrary = AudioLib;
        }

        /// <summary>
        /// Evenement Page_Unloaded
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page during a test stops the tone, clears the diagram and turns back on
            // the playback effects the test turned off; with no test running nothing is done.
            if (ctSpeakers.SpeakerTesting())
            {
                AllSpeakerStoppedTested();
                // Index 0 also ends a round-test polling loop, which exits as soon as it reads 0.
                ctSpeakers.CurrentSpkIndex = 0;
                ctSpeakers.StopSpeakersTest();
                ctSpeakers.TurnOnAllPlaybackEffect(MeltazoCtrl, mainWin);
            }
        }

        /// <summary>
        /// Gestion des evenements du MeltazoControl
        /// </summary>
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            // Only notices from the speaker/headphone and THX groups concern this page. bUpdateUI
            // is raised around the dispatch so that the refreshed controls do not write their new
            // values back.
            if ((AGroupID == MeltazoGroupID.SpeakerHeadphone) || (AGroupID == MeltazoGroupID.THXTruStudioPro))
            {
                bUpdateUI = true;
                switch (AID)
                {
                    case MeltazoControlID.THXBassEnable:
                    case MeltazoControlID.THXBassFreqValue:
                        UpdateCrossoverFreq();
                        break;

                    // Bass management changes affect both the checkboxes and whether the slider is
                    // live. GetBassManagement runs first because its checkbox handlers also lock
                    // or unlock the slider, and UpdateCrossoverFreq then settles the slider's
                    // final state.
                    case MeltazoControlID.SpkSwfMgtEnable:
                    case MeltazoControlID.SpkSwfBoostEnable:
                        GetBassManagement();
                        UpdateCrossoverFreq();
                        break;

                    case MeltazoControlID.SpkSwfMgtFreqValue:
                        UpdateCrossoverFreq();
                        break;

                    case MeltazoControlID.SpkConfig:
                        SelectCurrentSpkConfig();
                        break;

                    // Rebuilding the list also reselects the device's current config, and that
                    // selection runs the layout handler.
                    case MeltazoControlID.SpkEnumSpkConfig:
                        UpdateSpkConfigList();
                        break;

                    // Load runs first and retain second, because the retain checkbox is enabled
                    // only when the high-gain radio button, set by UpdateHeadphoneLoadSettings, is
                    // checked.
                    case MeltazoControlID.SpkHpLoadSettings:
                        UpdateHeadphoneLoadSettings();
                        UpdateRetainHeadphoneLoadSettings();
                        break;

                    case MeltazoControlID.SpkRetainHpLoadSettings:
                        UpdateRetainHeadphoneLoadSettings();
                        break;

                    case MeltazoControlID.SpkDirectMode:
                        UpdateDirectMode();
                        break;

                    case MeltazoControlID.SpkStereoDirectMode:
                        UpdateStereoDirectMode();
                        break;

                    case MeltazoControlID.SpkSPDIFInPassThrough:
                        UpdateSPDIFInPassThrough();
                        break;

                    case MeltazoControlID.SpkSPDIFOutPassThrough:
                        UpdateSPDIFOutPassThrough();
                        break;

                    case MeltazoControlID.SpkHRTFMode:
                        UpdateHRTF();
                        break;

                    // These notices need no redraw on this page and fall through.
                    case MeltazoControlID.THXBassValue:
                    case MeltazoControlID.SpkEnumSpeakerEQ:
                    case MeltazoControlID.SpkEQ:
                    case MeltazoControlID.SpkHighPowerAmplifier:
                    default:
                        break;
                }
                bUpdateUI = false;
            }
        }

        /// <summary>
        /// Evenement Page_Loaded
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // bUpdateUI stays true until the end of this handler, so every control filled here,
            // including the combobox selection, is shown without being written to the device.
            bUpdateUI = true;
            // Must come first: it sets bHasHeadphoneOut, which the load-setting updates inside
            // InitDialogSetting read.
            InitializeHeadphoneLoadSettings();

            //Initialize speaker image button
            AllSpeakerStoppedTested();
            // The page opens with every speaker idle and no tone playing, whatever state was left
            // from a previous visit.
            ctSpeakers.StopSpeakersTest();

            InitDialogSetting();

            // Each speaker image in the canvas gets the click and hover handlers for
            // single-speaker tests; the foreach cast assumes every child of CanvasSpeakerMoving is
            // an Image.
            foreach (Image child in CanvasSpeakerMoving.Children)
            {
                child.PreviewMouseDown += new MouseButtonEventHandler(ImageMouseDown);
                child.MouseEnter += new MouseEventHandler(ImageMouseEnter);
                child.MouseLeave += new MouseEventHandler(ImageMouseLeave);
                child.Cursor = Cursors.Arrow;
            }

            GetBassManagement();

            // When the rebuilt list left nothing selected, the first entry is chosen, and its
            // selection handler lays out the diagram.
            ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            if (item == null)    // Default mode
            {
                cboxSelectSpeaker.SelectedIndex = 0;
            }

            InitializeDirectMode();

            InitializeStereoDirectMode();

            InitializeSPDIFInPassThrough();

            InitializeSPDIFOutPassThrough();

            InitializeHRTF();

            bUpdateUI = false; 
        }

        /// <summary>
        /// Returns true when the selected tag has 3 in bits 12 to 23 and a value other than 3 in
        /// bits 0 to 11; 4294963200 is 0xFFFFF000. For 0x303F the upper field is 3 and the low bits
        /// are 0x3F (63), so the result is true; for 0x3003 both fields are 3, so it is false. With
        /// no selection the result is false, and the value is passed to TurnOffAllPlaybackEffect
        /// when a test starts.
        /// </summary>
        private bool NeedTurnOnSurround()
        {
            bool NeedToTurnOn = false;
            ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
            if (item != null)
            {
                uint SpkConfig = Convert.ToUInt32(item.Tag);
                //Check if stereo
                if (((((SpkConfig & 4294963200) >> 12) & 4095) == 3) && ((SpkConfig & 4095) != 3))
                {
                    NeedToTurnOn = true;
                }
            }
            return NeedToTurnOn;
        }

        //mouse down event for moving speaker image
        private void ImageMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click starts one speaker's tone only when no test is running and no speaker is
            // marked as playing; any other click is ignored.
            if (isTestEnable == false)
            {
                if (PlayFL == true || PlayFR == true || PlayFCtr == true || PlaySL == true || PlaySR == true || PlayRL == true || PlayRR == true || PlaySubWoofer == true)
                    return;
                else
                {
                    // Effects are switched off before the tone plays, and the label becomes Stop,
                    // so a press on the Test button takes btnTest_Click's stop branch.
                    ctSpeakers.TurnOffAllPlaybackEffect(MeltazoCtrl, mainWin, NeedTurnOnSurround());
                    btnTest.Content = MeltazoUtil.GetResourceString("resStrStop");
                    isTestEnable = true;
                    ComboBoxItem item;

                    // The state of the bass checkbox is saved before it is forced off below, so
                    // updateImage can restore it after the tone ends.
                    if (ckBassRedirection.IsChecked == true)
                        BassRedirectionOnOff = true;
                    else
                        BassRedirectionOnOff = false;

                    item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                    //for built-in speakers or headphone
                    if (item == null)
                    {
                        // With no config selected, only the two front images react, and both use
                        // speaker artwork.
                        if (((Image)sender) == imgSpeakerFrontLeft)
                        {
                            PlayFL = true;
                            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_FL);
                        }
                        if (((Image)sender) == imgSpeakerFrontRight)
                        {
                            PlayFR = true;
                            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_FR);
                        }
                    }
                    else
                    {

                        if (((Image)sender) == imgSpeakerFrontLeft)
                        {

                            PlayFL = true;
                            // Tags 2147483648 and 2214606399 are the two tags the selection
                            // handler sends to headphone layouts, so the front images use
                            // headphone artwork for them.
                            if ((Convert.ToUInt32(item.Tag) == 2147483648) || (Convert.ToUInt32(item.Tag) == 2214606399))
                                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffDown");
                            else
                                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_FL);
                        }
                        if (((Image)sender) == imgSpeakerFrontRight)
                        {
                            PlayFR = true;
                            if ((Convert.ToUInt32(item.Tag) == 2147483648) || (Convert.ToUInt32(item.Tag) == 2214606399))
                                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffDown");
                            else
                                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_FR);
                        }
                        if (((Image)sender) == imgSpeakerFrontCenter)
                        {
                            PlayFCtr = true;
                            if (Convert.ToUInt32(item.Tag) == 2214606399)
                                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                            else
                                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_FC);
                        }
                        if (((Image)sender) == imgSpeakerMiddleLeft)
                        {
                            PlaySL = true;
                            if (Convert.ToUInt32(item.Tag) == 2214606399)
                                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                            else
                                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_SL);
                        }
                        if (((Image)sender) == imgSpeakerMiddleRight)
                        {
                            PlaySR = true;
                            if (Convert.ToUInt32(item.Tag) == 2214606399)
                                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                            else
                                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_SR);
                        }
                        if (((Image)sender) == imgSpeakerBackLeft)
                        {
                            PlayRL = true;
                            if (Convert.ToUInt32(item.Tag) == 2214606399)
                                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                            else
                                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_RL);
                        }
                        if (((Image)sender) == imgSpeakerBackRight)
                        {
                            PlayRR = true;
                            if (Convert.ToUInt32(item.Tag) == 2214606399)
                                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                            else
                                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_RR);
                        }
                        if (((Image)sender) == imgWoofer)
                        {
                            PlaySubWoofer = true;
                            if (Convert.ToUInt32(item.Tag) == 2214606399)
                                imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                            else
                                imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                            ctSpeakers.TestOneSpeaker((uint)CTSpeakers._eChLayout.kSpeakerPos_SW);
                        }
                    }
                    // Unchecking here runs ckBassRedirection_Unchecked. bUpdateUI is false at this
                    // point, so that handler also writes bass management off to the device, and
                    // the later re-check in updateImage writes it back on.
                    ckBassRedirection.IsChecked = false;
                    ckBassRedirection.IsEnabled = false;

                    // A non-zero index marks a test as active for any code polling
                    // CurrentSpkIndex; StopMusicThreadRun sets it back to 0 when the tone
                    // finishes.
                    ctSpeakers.CurrentSpkIndex = 9999;
                    // The wait runs on its own thread so the UI thread stays free while it polls.
                    StopMusicThread = new Thread(new ThreadStart(StopMusicThreadRun));
                    StopMusicThread.Start();
                }
            }
        }

        /// <summary>
        /// Polls SpeakerTesting every 100 ms until it reports false, with no timeout. It then
        /// clears the index and passes the visual reset to updateImage, which moves itself onto the
        /// UI thread.
        /// </summary>
        private void StopMusicThreadRun()
        {
            while (true)
            {
                if (ctSpeakers.SpeakerTesting())
                    Thread.Sleep(100);
                else
                    break;
            }
            ctSpeakers.CurrentSpkIndex = 0;
            updateImage();
        }
        private delegate void changeImageDelegate();
        /// <summary>
        /// Resets the images, the Test label and the bass checkbox after a single-speaker test, and
        /// turns playback effects back on. When called from a worker thread, the thread check fails
        /// and the method re-invokes itself synchronously through each control's dispatcher. Each
        /// of those Invoke calls runs the full reset.
        /// </summary>
        public void updateImage()
        {
            if ((imgSpeakerFrontLeft.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerFrontRight.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerFrontCenter.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerMiddleLeft.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerMiddleRight.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerBackLeft.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerBackRight.Dispatcher.Thread == Thread.CurrentThread) && (imgWoofer.Dispatcher.Thread == Thread.CurrentThread))
            {
                AllSpeakerStoppedTested();
                btnTest.Content = MeltazoUtil.GetResourceString("resStrTest");
                isTestEnable = false;
                ctSpeakers.TurnOnAllPlaybackEffect(MeltazoCtrl, mainWin);
                ckBassRedirection.IsEnabled = true;
                // Checking the box fires ckBassRedirection_Checked, which writes bass management
                // back on because bUpdateUI is false here.
                if (BassRedirectionOnOff == true)
                    ckBassRedirection.IsChecked = true;
                else
                    ckBassRedirection.IsChecked = false;
            }
            else
            {
                changeImageDelegate ImageDelegate = new changeImageDelegate(updateImage);
                imgSpeakerFrontLeft.Dispatcher.Invoke(ImageDelegate, null);
                imgSpeakerFrontRight.Dispatcher.Invoke(ImageDelegate, null);
                imgSpeakerFrontCenter.Dispatcher.Invoke(ImageDelegate, null);
                imgSpeakerMiddleLeft.Dispatcher.Invoke(ImageDelegate, null);
                imgSpeakerMiddleRight.Dispatcher.Invoke(ImageDelegate, null);
                imgSpeakerBackLeft.Dispatcher.Invoke(ImageDelegate, null);
                imgSpeakerBackRight.Dispatcher.Invoke(ImageDelegate, null);
                imgWoofer.Dispatcher.Invoke(ImageDelegate, null);
                ckBassRedirection.Dispatcher.Invoke(ImageDelegate, null);
            }
        }

        //mouse enter event for moving speaker image
        private void ImageMouseEnter(object sender, MouseEventArgs e)
        {
            // Hover artwork changes only when no test is running. With no selection only the front
            // pair has hover images, and the two headphone tags use headphone artwork for the
            // front pair.
            if (isTestEnable == false)
            {
                if (PlayFL == true || PlayFR == true || PlayFCtr == true || PlaySL == true || PlaySR == true || PlayRL == true || PlayRR == true || PlaySubWoofer == true)
                    return;
                else
                {
                    ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                    if (item == null)
                    {
                        if (((Image)sender) == imgSpeakerFrontLeft)
                        {
                            if (PlayFL == false)
                            {
                                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
                            }
                        }
                        if (((Image)sender) == imgSpeakerFrontRight)
                        {
                            if (PlayFR == false)
                            {
                                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
                            }
                        }

                    }
                    else
                    {
                        if (((Image)sender) == imgSpeakerFrontLeft)
                        {
                            if (PlayFL == false)
                            {
                                if ((Convert.ToUInt32(item.Tag) == 2147483648) || (Convert.ToUInt32(item.Tag) == 2214606399))
                                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffOver");
                                else
                                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffOver");
                            }
                        }

                        if (((Image)sender) == imgSpeakerFrontRight)
                        {
                            if (PlayFR == false)
                            {
                                if ((Convert.ToUInt32(item.Tag) == 2147483648) || (Convert.ToUInt32(item.Tag) == 2214606399))
                                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffOver");
                                else
                                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffOver");
                            }
                        }

                        if (((Image)sender) == imgSpeakerFrontCenter)
                        {
                            if (PlayFCtr == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
                                else
                                    imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffOver");
                            }
                        }

                        if (((Image)sender) == imgSpeakerMiddleLeft)
                        {
                            if (PlaySL == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
                                else
                                    imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffOver");
                            }
                        }

                        if (((Image)sender) == imgSpeakerMiddleRight)
                        {
                            if (PlaySR == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
                                else
                                    imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffOver");
                            }
                        }

                        if (((Image)sender) == imgSpeakerBackLeft)
                        {
                            if (PlayRL == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
                                else
                                    imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffOver");
                            }
                        }

                        if (((Image)sender) == imgSpeakerBackRight)
                        {
                            if (PlayRR == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
                                else
                                    imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffOver");
                            }
                        }

                        if (((Image)sender) == imgWoofer)
                        {
                            if (PlaySubWoofer == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffOver");
                                else
                                    imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffOver");
                            }
                        }
                    }
                }
            }
        }

        //mouse leave event for moving speaker image
        private void ImageMouseLeave(object sender, MouseEventArgs e)
        {
            // Restores idle artwork when the pointer leaves. For tag 2214606399 the six non-front
            // images return to Disable artwork rather than Normal, the same state
            // AllSpeakerStoppedTested and DisplaySelectedSpeaker draw for that tag.
            if (isTestEnable == false)
            {
                if (PlayFL == true || PlayFR == true || PlayFCtr == true || PlaySL == true || PlaySR == true || PlayRL == true || PlayRR == true || PlaySubWoofer == true)
                    return;
                else
                {
                    ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                    if (item == null)
                    {
                        if (((Image)sender) == imgSpeakerFrontLeft)
                        {
                            if (PlayFL == false)
                            {
                                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
                            }
                        }
                        if (((Image)sender) == imgSpeakerFrontRight)
                        {
                            if (PlayFR == false)
                            {
                                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
                            }
                        }

                    }
                    else
                    {
                        if (((Image)sender) == imgSpeakerFrontLeft)
                        {
                            if (PlayFL == false)
                            {
                                if ((Convert.ToUInt32(item.Tag) == 2147483648) || (Convert.ToUInt32(item.Tag) == 2214606399))
                                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                                else
                                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
                            }
                        }

                        if (((Image)sender) == imgSpeakerFrontRight)
                        {
                            if (PlayFR == false)
                            {
                                if ((Convert.ToUInt32(item.Tag) == 2147483648) || (Convert.ToUInt32(item.Tag) == 2214606399))
                                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
                                else
                                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
                            }
                        }

                        if (((Image)sender) == imgSpeakerFrontCenter)
                        {
                            if (PlayFCtr == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDisable");
                                else
                                    imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
                            }
                        }

                        if (((Image)sender) == imgSpeakerMiddleLeft)
                        {
                            if (PlaySL == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDisable");
                                else
                                    imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
                            }
                        }

                        if (((Image)sender) == imgSpeakerMiddleRight)
                        {
                            if (PlaySR == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDisable");
                                else
                                    imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
                            }
                        }

                        if (((Image)sender) == imgSpeakerBackLeft)
                        {
                            if (PlayRL == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDisable");
                                else
                                    imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
                            }
                        }

                        if (((Image)sender) == imgSpeakerBackRight)
                        {
                            if (PlayRR == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDisable");
                                else
                                    imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
                            }
                        }

                        if (((Image)sender) == imgWoofer)
                        {
                            if (PlaySubWoofer == false)
                            {
                                if (Convert.ToUInt32(item.Tag) == 2214606399)
                                    imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDisable");
                                else
                                    imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffNormal");
                            }
                        }
                    }
                }
            }
        }

        //Set all speaker button images to normal and set all play state to false
        public void AllSpeakerStoppedTested()
        {
            // Clears every play flag first, which lets the hover and click handlers act again, and
            // then redraws all eight images as idle. The front pair uses headphone artwork for the
            // two headphone tags. For tag 2214606399 the other six images use Disable artwork;
            // otherwise they use Normal artwork. With no selection everything uses speaker Normal
            // artwork.
            PlayFL = false;
            PlayFR = false;
            PlayFCtr = false;
            PlaySL = false;
            PlaySR = false;
            PlayRL = false;
            PlayRR = false;
            PlaySubWoofer = false;
            ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
            if (item != null)
            {
                //For added by speakers or headphones speakers
                if ((Convert.ToUInt32(item.Tag) == 2147483648) || (Convert.ToUInt32(item.Tag) == 2214606399))
                {
                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
                }
                else
                {
                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
                }
            }
            else
            {
                imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffNormal");
                imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffNormal");
            }
            if (item != null && Convert.ToUInt32(item.Tag) == 2214606399)
            {
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDisable");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDisable");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDisable");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDisable");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDisable");
                imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDisable");
            }
            else
            {
                imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffNormal");
                imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffNormal");
                imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffNormal");
                imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffNormal");
                imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffNormal");
                imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffNormal");
            }
        }

        //init spk config combobox and crossover freq
        void InitDialogSetting()
        {
            // The config list comes first because the selected config decides the built-in slider
            // lock in UpdateCrossoverFreq. Load runs before retain because the retain checkbox
            // reads the high-gain radio button.
            UpdateSpkConfigList();

            UpdateCrossoverFreq();

            UpdateHeadphoneLoadSettings();

            UpdateRetainHeadphoneLoadSettings();
        }

        void UpdateSpkConfigList()
        {
            // Setting SelectedIndex to -1 before Clear makes the selection handler return at once
            // during the rebuild, instead of acting on an item that is being removed.
            bStereoWithVirtual = false;
            cboxSelectSpeaker.SelectedIndex = -1;
            cboxSelectSpeaker.Items.Clear();

            List<VellaZa._stEnumSpeakerConfigData> spkConfigList = new List<VellaZa._stEnumSpeakerConfigData>();
            // GetSpkConfigList fills spkConfigList and reports success. If it fails, the
            // internal-test branch adds fixed names that are all tagged 0; GetCurrentSpeakerConfig
            // returns 0 for these, so selecting one writes nothing.
            if (MeltazoCtrl.GetSpkConfigList(MeltazoControlID.SpkEnumSpkConfig, spkConfigList))
            {
                for (int i = 0; i < spkConfigList.Count; i++)
                {
                    UInt32 spkConfigMask = spkConfigList[i].speakerMask;
                    //Check if stereo
                    if (((((spkConfigMask & 4294963200) >> 12) & 4095) == 3) && ((spkConfigMask & 4095) != 3))
                    {
                        bStereoWithVirtual = true;
                    }
                    string strSpkConfigName = MeltazoUtil.GetSpeakerConfigStr(spkConfigMask);
                    // Configs that get an empty display name are left out, so they can never be
                    // selected.
                    if(strSpkConfigName != "") 
                    {
                        AddComboBoxItem(cboxSelectSpeaker, spkConfigList[i].speakerMask, strSpkConfigName);
                    }
                }
            }
            else if (MeltazoUtil.IsInternalTest())
            {
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrBuildInSpeakers"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrHeadphones"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrSpeakers"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrStereo"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStrQuadraphonic"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStr51Surround"));
                AddComboBoxItem(cboxSelectSpeaker, 0, MeltazoUtil.GetResourceString("resStr71Surround"));
            }

            // A non-empty list is shown and the device's current config is selected in it; an
            // empty list is hidden and the follow-default text is shown instead.
            if (cboxSelectSpeaker.Items.Count > 0)
            {
                cboxSelectSpeaker.IsEnabled = true;
                SelectCurrentSpkConfig();
                GridTest.Visibility = Visibility.Visible;
                cboxSelectSpeaker.Visibility = Visibility.Visible;
                txtFollowDefault.Visibility = Visibility.Hidden;
            }
            else
            {
                cboxSelectSpeaker.IsEnabled = false;
                cboxPick.Visibility = Visibility.Collapsed;
                cboxSelectSpeaker.Visibility = Visibility.Hidden;
                txtFollowDefault.Visibility = Visibility.Visible;

                // Keep BlasterX code, all other products will keep old logic
                if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX)
                {
                    // With no configs, this product ID still gets a fixed two-speaker diagram: the
                    // stereo layout is applied, ctSpeakers is set to 0x3003 (12291), and only the
                    // front-left and front-right images and buttons stay visible.
                    txtFollowDefault.Text = MeltazoUtil.GetResourceString("resStrStereo");
                    GridTest.Visibility = Visibility.Visible;
                    CallStereoSpeaker();

                    // Blaster X show speaker on all 2.0
                    ctSpeakers.SpeakerConfig = 0x00003003;
                    imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                    imgSpeakerFrontRight.Visibility = Visibility.Visible;
                    imgSpeakerFrontCenter.Visibility = Visibility.Collapsed;
                    imgSpeakerMiddleLeft.Visibility = Visibility.Collapsed;
                    imgSpeakerMiddleRight.Visibility = Visibility.Collapsed;
                    imgSpeakerBackLeft.Visibility = Visibility.Collapsed;
                    imgSpeakerBackRight.Visibility = Visibility.Collapsed;
                    imgWoofer.Visibility = Visibility.Collapsed;

                    ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                    ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;
                    ctSpeakers.btnSpkCtr.Visibility = Visibility.Collapsed;
                    ctSpeakers.btnSpkSL.Visibility = Visibility.Collapsed;
                    ctSpeakers.btnSpkSR.Visibility = Visibility.Collapsed;
                    ctSpeakers.btnSpkRL.Visibility = Visibility.Collapsed;
                    ctSpeakers.btnSpkRR.Visibility = Visibility.Collapsed;
                    ctSpeakers.btnSpkBC.Visibility = Visibility.Collapsed;
                    ctSpeakers.btnSpkSub.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Other product IDs hide the test area completely when there is no config.
                    GridTest.Visibility = Visibility.Collapsed;
                }

                // No speaker config so show "Not Available"
                ShowHeadphoneLoadSettings(false);
            }
        }

        // Create new combobox item and add it into combobox
        void AddComboBoxItem(ComboBox AComboBox, UInt32 ASpkConfigID, string AContent)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Foreground = MeltazoUtil.GetComboboxTextColor();
            item.Content = AContent;
            // The config value is stored boxed in Tag as a UInt32. SelectCurrentSpkConfig unboxes
            // it with a direct (UInt32) cast, which works only with exactly that boxed type.
            item.Tag = ASpkConfigID;
            AComboBox.Items.Add(item);
        }

        // Select current speaker config in combobox
        void SelectCurrentSpkConfig()
        {
            // Reads the device config and selects the first entry that IsSpkConfigMatched accepts;
            // setting SelectedIndex raises the selection handler. The load grid is shown only when
            // the device value has its top bit set and a headphone output exists. If nothing ends
            // up selected, the grid is hidden.
            UInt32 currentSpkConfig;
            if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out currentSpkConfig))
            {
                for (int i = 0; i < cboxSelectSpeaker.Items.Count; i++)
                {
                    UInt32 _SpkConfig = (UInt32)(cboxSelectSpeaker.Items[i] as ComboBoxItem).Tag;
                    if (IsSpkConfigMatched(_SpkConfig, currentSpkConfig))
                    {
                        cboxSelectSpeaker.SelectedIndex = i;
                        ShowHeadphoneLoadSettings((currentSpkConfig & 0x80000000) == 0x80000000); //Show load settings for headphone only
                        break;
                    }
                }
            }

            // maybe no speaker config exists, so show "Not Available"
            if (cboxSelectSpeaker.SelectedIndex == -1)
            {
                ShowHeadphoneLoadSettings(false);
            }
        }

        // Update crossover frequency slider and textbox
        void UpdateCrossoverFreq()
        {
            // On these two product IDs the frequency label and slider are hidden and nothing else
            // happens. The return comes before the guard flag is raised, so the flag is never left
            // set.
            if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB) || (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
            {
                txtFreqSetting.Visibility = Visibility.Collapsed;
                sliderFreq.Visibility = Visibility.Collapsed;
                return;
            }

            // Raised so that the Value assignments below do not reach the device writes in
            // sliderFreq_ValueChanged.
            IsCrossOverFreqUpdating = true;

            bool bHasThxBass = false;
            bool bXBassEnable = false;

            // When THX bass can be read, it sets the slider's range and value. A failed frequency
            // read still assigns whatever the out parameter holds, then locks the slider.
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.THXBassEnable, out bXBassEnable))
            {
                bHasThxBass = true;
                MeltazoUtil.ValidateFeature(MeltazoControlID.THXBassEnable);
                MeltazoUtil.InitializeSlider(MeltazoControlID.THXBassFreqValue, sliderFreq);

                double dBassFreqValue;
                if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dBassFreqValue))
                {
                    sliderFreq.IsHitTestVisible = true;
                    sliderFreq.IsEnabled = true;
                    sliderFreq.Value = dBassFreqValue;
                }
                else
                {
                    sliderFreq.Value = dBassFreqValue;
                    sliderFreq.IsHitTestVisible = false;
                    sliderFreq.IsEnabled = false;
                }

                MeltazoUtil.UpdateFeatureValue(MeltazoControlID.THXBassEnable, sliderFreq);
            }

            bool bHasBassManagement = false;
            bool bSwfMgtEnable = false;

            // Bass management, when present, runs second and overwrites the slider's range, value
            // and enabled state, so with both features present the slider follows bass management.
            // Example: THX bass enabled and bass management present but off leaves the slider
            // disabled, while the label keeps its normal colour.
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out bSwfMgtEnable))
            {
                bHasBassManagement = true;

                if (bSwfMgtEnable)
                {
                    sliderFreq.IsHitTestVisible = true;
                    sliderFreq.IsEnabled = true;
                }
                else
                {
                    sliderFreq.IsHitTestVisible = false;
                    sliderFreq.IsEnabled = false;
                }

                MeltazoUtil.ValidateFeature(MeltazoControlID.SpkSwfMgtEnable);
                MeltazoUtil.InitializeSlider(MeltazoControlID.SpkSwfMgtFreqValue, sliderFreq);

                double dBassMgtFreqValue = GetBassManagementFrequency();
                sliderFreq.Value = dBassMgtFreqValue;
            }

            // The label is shown when either feature exists and greyed when neither is enabled.
            if (bHasThxBass || bHasBassManagement)
            {
                txtFreqSetting.Visibility = Visibility.Visible;
                if (bXBassEnable || bSwfMgtEnable)
                {
                    txtFreqSetting.Foreground = MeltazoUtil.GetMainPageFontColor();
                }
                else
                {
                    txtFreqSetting.Foreground = MeltazoUtil.GetMainPageDisabledFontColor();
                }
            }
            else
            {
                txtFreqSetting.Visibility = Visibility.Collapsed;
            }

            if (!bXBassEnable && !bSwfMgtEnable)
            {
                sliderFreq.IsHitTestVisible = false;
                sliderFreq.IsEnabled = false;
            }

            // Built-In speakers is always 80 and not changeble
            if (cboxSelectSpeaker.Items.Count > 0 && cboxSelectSpeaker.SelectedIndex >= 0)
            {
                // Configs that MeltazoUtil.IsBuiltInSpeakers accepts always end with a locked
                // slider, whatever the feature flags above decided.
                ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                if (item != null)
                {
                    if (MeltazoUtil.IsBuiltInSpeakers(Convert.ToUInt32(item.Tag)))
                    {
                        // Switch to speaker and headphone will also change this
                        // It depends on user setting, but we dont allow user to change freq anymore
                        sliderFreq.IsHitTestVisible = false;
                        sliderFreq.IsEnabled = false;
                    }
                }
            }

            IsCrossOverFreqUpdating = false;
        }

        // Get BassManagement Frequency
        private double GetBassManagementFrequency()
        {
            // A failed read returns 0.0, and the caller puts that value on the slider.
            double dBassMgtValue = 0.0;
            if (!MeltazoCtrl.GetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, out dBassMgtValue))
            {
                dBassMgtValue = 0.0;
            }
            return dBassMgtValue;
        }

        // Get BassManagement
        public void GetBassManagement()
        {
            // Copies the two bass parameters into the checkboxes; a parameter that cannot be read
            // shows as unchecked. Setting IsChecked fires the Checked and Unchecked handlers,
            // which also lock or unlock the slider and, unless bUpdateUI is true, write the same
            // value back. The gain box is enabled only while bass management is on; a failed read
            // leaves its enabled state unchanged.
            bool isBassManagementEnabled;
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out isBassManagementEnabled))
            {
                if (isBassManagementEnabled)
                {
                    ckBassRedirection.IsChecked = true;
                    ckSubwooferGain.IsEnabled = true;
                }
                else
                {
                    ckBassRedirection.IsChecked = false;
                    ckSubwooferGain.IsEnabled = false;
                }
            }
            else
                ckBassRedirection.IsChecked = false;

            bool isSubwooferGainEnabled;
            if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfBoostEnable, out isSubwooferGainEnabled))
            {
                if (isSubwooferGainEnabled)
                {
                    ckSubwooferGain.IsChecked = true;
                }
                else
                {
                    ckSubwooferGain.IsChecked = false;
                }
            }
            else
                ckSubwooferGain.IsChecked = false;
        }

        // Bass Management enabled checkbox is clicked
        private void ckBassRedirection_Checked(object sender, RoutedEventArgs e)
        {
            // Enabling always unlocks the slider and reloads its value from SpkSwfMgtFreqValue.
            // IsCrossOverFreqUpdating is not raised here, so the reload passes through
            // sliderFreq_ValueChanged and is sent to each valid feature unless bUpdateUI is set.
            if (!bUpdateUI)
                MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfMgtEnable, true);

            ckSubwooferGain.IsEnabled = true;

            sliderFreq.IsHitTestVisible = true;
            sliderFreq.IsEnabled = true;

            double dBassMgtValue;
            if (MeltazoCtrl.GetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, out dBassMgtValue))
            {
                sliderFreq.Value = dBassMgtValue;
            }
        }

        // Bass Management disable checkbox is clicked
        private void ckBassRedirection_Unchecked(object sender, RoutedEventArgs e)
        {
            // Disabling locks both the slider and the gain checkbox; the slider keeps its last
            // value.
            if (!bUpdateUI)
                MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfMgtEnable, false);

            ckSubwooferGain.IsEnabled = false;

            sliderFreq.IsHitTestVisible = false;
            sliderFreq.IsEnabled = false;
        }

        private void ckSubwooferGain_Checked(object sender, RoutedEventArgs e)
        {
            // Boost follows the checkbox only for changes made while bUpdateUI is false.
            if (!bUpdateUI)
                MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfBoostEnable, true);
        }

        private void ckSubwooferGain_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!bUpdateUI)
                MeltazoCtrl.SetParamBool(MeltazoControlID.SpkSwfBoostEnable, false);
        }

        /// <summary>
        /// The settings path is built from the audio library's hardware ID, so the saved headphone
        /// load is stored per device.
        /// </summary>
        private string GetRegistrySettingsKey()
        {
            return MeltazoUtil.GetRegistrySettingsPath(AudioLibrary.HardwareID);
        }

        // Speaker type is selection changed
        private void cboxSelectSpeaker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Util.PrintDebug("cboxSelectSpeaker_SelectionChanged");
            // -1 occurs while the list is being cleared or rebuilt, and nothing is done then.
            if (cboxSelectSpeaker.SelectedIndex == -1)
                return;

            // 0 means there is no usable selection or an internal-test entry is selected, and no
            // config is written below.
            UInt32 currentSpkConfig = GetCurrentSpeakerConfig();
            if (!bUpdateUI)
            {
                if (currentSpkConfig != 0)
                {
                    // Save the low gain/high gain state for next time use
                    long lLastHeadphoneLoadFromRegistry;
                    // On this product ID, with a headphone output, the load is swapped when the
                    // output changes. Leaving headphones saves the current load and forces the low
                    // load; returning to a config with the top bit set restores the saved value if
                    // it is one of the two known loads.
                    if (bHasHeadphoneOut && (ProductInfo.GetMeltazoProductID() == MeltazoProductID.BlasterX))
                    {
                        if (((currentSpkConfig & 0x80000000) == 0x80000000))
                        {
                            // Retain High Gain Settings is turn on
                            // Get last state from registry
                            lLastHeadphoneLoadFromRegistry = MeltazoUtil.GetCurrentUserRegistryKey(GetRegistrySettingsKey(), RegStrLastHeadphoneLoad, 0xffffffffL);
                            // A read that yields 0xffffffff, the fallback value passed above,
                            // matches neither load, so the device keeps its current load when
                            // nothing was saved.
                            if (lLastHeadphoneLoadFromRegistry == (UInt32)etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_600Ohms || lLastHeadphoneLoadFromRegistry == (UInt32)etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_32Ohms)
                            {
                                MeltazoCtrl.SetParamInt(MeltazoControlID.SpkHpLoadSettings, (UInt32)lLastHeadphoneLoadFromRegistry);
                            }
                        }
                        else
                        {
                            // The grid is shown only through SelectCurrentSpkConfig for a config
                            // with the top bit set, so this save happens only when leaving a
                            // headphone config whose load controls were showing.
                            if (gridHpOutGain.Visibility == Visibility.Visible)
                            {
                                // Already Show Headphone Settings enabled device and curr state
                                // Save current state and update speaker type, will show low load settings
                                MeltazoUtil.SetCurrentUserRegistryKey(GetRegistrySettingsKey(), RegStrLastHeadphoneLoad, (rbtnHpHighGain.IsChecked == true) ? (long)etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_600Ohms : (long)etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_32Ohms);

                                // Set low load settings
                                MeltazoCtrl.SetParamInt(MeltazoControlID.SpkHpLoadSettings, (UInt32)etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_32Ohms);
                            }
                        }
                    }
                    // In partial-match mode the config is written only if it differs from the
                    // device's current value in the compared bits, so reselecting an equivalent
                    // entry does not resend it. The success of the read is not checked, and its
                    // out value is used as it is.
                    if (bStereoWithVirtual == true)
                    {
                        // Set speaker type
                        uint lastSpkConfig;
                        MeltazoCtrl.GetParamInt(MeltazoControlID.SpkConfig, out lastSpkConfig);
                        if (!IsSpkConfigMatched(lastSpkConfig, currentSpkConfig))
                        {
                            MeltazoCtrl.SetParamInt(MeltazoControlID.SpkConfig, currentSpkConfig);
                        }
                    }
                    else
                    {
                        // Outside partial-match mode, every user selection is written.
                        MeltazoCtrl.SetParamInt(MeltazoControlID.SpkConfig, currentSpkConfig);
                    }
                }
            }

            // Update crossover frequency
            UpdateCrossoverFreq();


            ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            // The preset picker and file lists are emptied and any test is stopped before the new
            // layout is built, because the Call methods below refill cboxPick for the new output.
            cboxPick.Items.Clear();
            cboxPick.SelectedIndex = 0;

            arrayFileName.Clear();
            arrayHeadphonesImage.Clear();

            btnTest.Content = MeltazoUtil.GetResourceString("resStrTest");
            isTestEnable = false;
            AllSpeakerStoppedTested();
            ctSpeakers.CurrentSpkIndex = 0;
            ctSpeakers.StopSpeakersTest();

            if (item != null)
            {
                // Check if head phone is available
                // Check if present virtual speaker - stereo
                //Stereo/ Quadraphonic / 5.1 / 7.1 for virtual speakers
                if (bStereoWithVirtual == true)
                {
                    // In partial-match mode the layout comes from the top bit and the low 12 bits:
                    // 3 goes to the two-channel calls, 63 and 1551 to the 5.1 calls, and 255 and
                    // 1599 to the 7.1 calls; any other value leaves the previous layout. Example:
                    // 2214606399 is 0x8400363F, which has the top bit set and low bits 0x63F
                    // (1599), so Call7Point1VirtualHeadphone runs.
                    uint _multiSpkConfigValue = Convert.ToUInt32(item.Tag);
                    if ((_multiSpkConfigValue & 0x80000000) == 0x80000000) //Virtual headphones
                    {
                        switch (_multiSpkConfigValue & 0x00000FFF)
                        {
                            case 3:
                                CallHeadphone();
                                break;
                            case 63:
                            case 1551:
                                Call5Point1VirtualHeadphone();
                                break;
                            case 255:
                            case 1599:
                                Call7Point1VirtualHeadphone();
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        switch (_multiSpkConfigValue & 0x00000FFF)
                        {
                            case 3:
                                CallStereoSpeaker();
                                // Blaster X show speaker on all 2.0
                                ctSpeakers.SpeakerConfig = 0x00003003;
                                break;
                            case 63:
                            case 1551:
                                Call5Point1VirtualSpeaker();
                                break;
                            case 255:
                            case 1599:
                                Call7Point1VirtualSpeaker();
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    //For built-in speakers
                    if (Convert.ToUInt32(item.Tag) == 1073741824)
                        CallBuiltInSpeaker();
                    else if (Convert.ToUInt32(item.Tag) == 2147483648)
                        //For headphones
                        CallHeadphone();
                    else if (Convert.ToUInt32(item.Tag) == 2214606399)
                        //For 7.1virtual headphones
                        Call7Point1VirtualHeadphone();
                    else if (Convert.ToUInt32(item.Tag) == 208947)
                        //For Quadraphonic speaker
                        CallQuadraphonicSpeaker();
                    else if (Convert.ToUInt32(item.Tag) == 12291)
                    {
                        // For Stereo speaker
                        CallStereoSpeaker();
                        // Blaster X show speaker on all 2.0
                        ctSpeakers.SpeakerConfig = 0x00003003;
                    }
                    else
                        CallSurroundSpeaker();
                }

                // Image and button visibility is set last, from the tag, after the Call method has
                // arranged the background and picker. Outside partial-match mode the layout comes
                // from exact tag matches, and any unmatched tag gets the surround layout.
                DisplaySelectedSpeaker();
            }
        }

        /// <summary>
        /// Hides every image and every ctSpeakers button, then shows each position whose bit
        /// HasSpeakerConfig finds in the tag. Tags 2147483648 and 1073741824 also force the front
        /// pair on, and tag 2214606399 is then redrawn with headphone front artwork and Disable
        /// artwork elsewhere. With no selection everything stays hidden.
        /// </summary>
        private void DisplaySelectedSpeaker()
        {
            //Set All to Hide
            imgSpeakerFrontLeft.Visibility = Visibility.Collapsed;
            imgSpeakerFrontRight.Visibility = Visibility.Collapsed;
            imgSpeakerFrontCenter.Visibility = Visibility.Collapsed;
            imgSpeakerMiddleLeft.Visibility = Visibility.Collapsed;
            imgSpeakerMiddleRight.Visibility = Visibility.Collapsed;
            imgSpeakerBackLeft.Visibility = Visibility.Collapsed;
            imgSpeakerBackRight.Visibility = Visibility.Collapsed;
            imgWoofer.Visibility = Visibility.Collapsed;

            ctSpeakers.btnSpkFL.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkFR.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkCtr.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkSL.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkSR.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkRL.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkRR.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkBC.Visibility = Visibility.Collapsed;
            ctSpeakers.btnSpkSub.Visibility = Visibility.Collapsed;

            ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            if (item != null)
            {
                // Headphones also get their front artwork here, because the images may still hold
                // speaker artwork from an earlier selection.
                if (Convert.ToUInt32(item.Tag) == 2147483648)
                {
                    ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                    ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;

                    imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                    imgSpeakerFrontRight.Visibility = Visibility.Visible;
                    //Headphone on
                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
                }
                if (Convert.ToUInt32(item.Tag) == 1073741824)
                {
                    ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;
                    ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;

                    imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                    imgSpeakerFrontRight.Visibility = Visibility.Visible;
                }

                if (ctSpeakers.HasSpeakerConfig(Convert.ToUInt32(item.Tag), (UInt32)VellaZa.etMeltazoSpeakerConfig.eSpeakerConfigFL))
                {
                    ctSpeakers.btnSpkFL.Visibility = Visibility.Visible;

                    imgSpeakerFrontLeft.Visibility = Visibility.Visible;
                }
                if (ctSpeakers.HasSpeakerConfig(Convert.ToUInt32(item.Tag), (UInt32)VellaZa.etMeltazoSpeakerConfig.eSpeakerConfigFR))
                {
                    ctSpeakers.btnSpkFR.Visibility = Visibility.Visible;

                    imgSpeakerFrontRight.Visibility = Visibility.Visible;
                }
                if (ctSpeakers.HasSpeakerConfig(Convert.ToUInt32(item.Tag), (UInt32)VellaZa.etMeltazoSpeakerConfig.eSpeakerConfigC))
                {
                    ctSpeakers.btnSpkCtr.Visibility = Visibility.Visible;

                    imgSpeakerFrontCenter.Visibility = Visibility.Visible;
                }
                if (ctSpeakers.HasSpeakerConfig(Convert.ToUInt32(item.Tag), (UInt32)VellaZa.etMeltazoSpeakerConfig.eSpeakerConfigSL))
                {
                    ctSpeakers.btnSpkSL.Visibility = Visibility.Visible;

                    imgSpeakerMiddleLeft.Visibility = Visibility.Visible;
                }
                if (ctSpeakers.HasSpeakerConfig(Convert.ToUInt32(item.Tag), (UInt32)VellaZa.etMeltazoSpeakerConfig.eSpeakerConfigSR))
                {
                    ctSpeakers.btnSpkSR.Visibility = Visibility.Visible;

                    imgSpeakerMiddleRight.Visibility = Visibility.Visible;
                }
                if (ctSpeakers.HasSpeakerConfig(Convert.ToUInt32(item.Tag), (UInt32)VellaZa.etMeltazoSpeakerConfig.eSpeakerConfigRL))
                {
                    ctSpeakers.btnSpkRL.Visibility = Visibility.Visible;

                    imgSpeakerBackLeft.Visibility = Visibility.Visible;
                }

                if (ctSpeakers.HasSpeakerConfig(Convert.ToUInt32(item.Tag), (UInt32)VellaZa.etMeltazoSpeakerConfig.eSpeakerConfigRR))
                {
                    ctSpeakers.btnSpkRR.Visibility = Visibility.Visible;

                    imgSpeakerBackRight.Visibility = Visibility.Visible;
                }
                if (ctSpeakers.HasSpeakerConfig(Convert.ToUInt32(item.Tag), (UInt32)VellaZa.etMeltazoSpeakerConfig.eSpeakerConfigSub))
                {
                    ctSpeakers.btnSpkSub.Visibility = Visibility.Visible;

                    imgWoofer.Visibility = Visibility.Visible;
                }

                if (Convert.ToUInt32(item.Tag) == 2214606399)
                {
                    imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffNormal");
                    imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffNormal");
                    imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDisable");
                    imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDisable");
                    imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDisable");
                    imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDisable");
                    imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDisable");
                    imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDisable");
                }
            }
        }

        //Initialise everything to "Built in speakers"
        private void CallBuiltInSpeaker()
        {

            // Person background, picker hidden and moved back to grid rows 5 and 6. The bass
            // controls are shown only if the device reports bass management.
            imgHeadphones.Visibility = Visibility.Collapsed;
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            Grid.SetRow(txtPick, 5);
            Grid.SetRow(cboxPick, 6);
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;

            DetermineWhetherToDisplayBassManagement();
        }

        //Initialise everything to "Quadraphonic speakers"
        private void CallQuadraphonicSpeaker()
        {
            // Same layout as CallBuiltInSpeaker.
            imgHeadphones.Visibility = Visibility.Collapsed;
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            Grid.SetRow(txtPick, 5);
            Grid.SetRow(cboxPick, 6);
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;

            DetermineWhetherToDisplayBassManagement();

        }


        /// <summary>
        /// Display Bass Management if a speaker is connected.
        /// </summary>
        private void DetermineWhetherToDisplayBassManagement()
        {
            // Availability is judged only by whether SpkSwfMgtEnable can be read; the value read
            // is ignored. This product ID always hides the bass controls.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
                {
                txtBassManagement.Visibility = Visibility.Collapsed;
                ckBassRedirection.Visibility = Visibility.Collapsed;
                ckSubwooferGain.Visibility = Visibility.Collapsed;
            }
            else
            {
                bool isSpeakerPlugged;
                if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out isSpeakerPlugged))
                {
                    txtBassManagement.Visibility = Visibility.Visible;
                    ckBassRedirection.Visibility = Visibility.Visible;
                    ckSubwooferGain.Visibility = Visibility.Visible;
                }
                else
                {
                    txtBassManagement.Visibility = Visibility.Collapsed;
                    ckBassRedirection.Visibility = Visibility.Collapsed;
                    ckSubwooferGain.Visibility = Visibility.Collapsed;
                }
            }
        }


        //Initialise everything to "Headphones"
        private void CallHeadphone()
        {
            // On this product ID only the background changes, and the picker keeps whatever state
            // it had.
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHeadphone");
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
                return;

            imgHeadphones.Visibility = Visibility.Visible;
            // The headphone layout moves the picker label and box to grid rows 6 and 11.
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);

            txtPick.Visibility = Visibility.Visible;
            cboxPick.Visibility = Visibility.Visible;

            DetermineWhetherToDisplayBassManagement();

            // Fetches the presets for config mask 0x80000000 into mSpkEnhancementList. An empty
            // list hides the picker, label and image. If the fetch fails, the picker stays visible
            // with no items, because the selection handler emptied it just before.
            if (MeltazoCtrl.GetSpkEnhancementList(MeltazoControlID.SpkEnumSpkEnhancementPreset, mSpkEnhancementList, 0x80000000))
            {
                if (mSpkEnhancementList.Count == 0)
                {
                    cboxPick.Visibility = Visibility.Collapsed;
                    imgHeadphones.Visibility = Visibility.Collapsed;
                    txtPick.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // displayName holds UTF-16 chars, so the byte buffer is Length*2. The text is
                    // cut at the first NUL, if any, which also drops anything after it; the image
                    // paths only trim NULs at the ends.
                    for (int i = 0; i < mSpkEnhancementList.Count; ++i)
                    {
                        // Work-around: ignore '\0' characters.
                        byte[] rawBytes = new byte[mSpkEnhancementList[i].displayName.Length * 2];
                        // Item i's text comes from entry i's displayName and its tag from the
                        // preset's speakerConfig, so picker index i maps to list entry i.
                        Buffer.BlockCopy(mSpkEnhancementList[i].displayName, 0, rawBytes, 0, rawBytes.Length);
                        string strRawData = Encoding.Unicode.GetString(rawBytes);
                        char delim = '\0';
                        int nIndex = strRawData.IndexOf(delim);
                        if (nIndex >= 0)
                            strRawData = strRawData.Substring(0, nIndex);
                        AddComboBoxItem(cboxPick, mSpkEnhancementList[i].SEPreset.speakerConfig, strRawData);
                    }

                    UInt32 spkEnhancementPresetId;
                    // The device's current preset id is used directly as a list index for the
                    // image and as the picker's SelectedIndex, so it must be below the list count
                    // or the indexing throws.
                    if (MeltazoCtrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0x80000000, out spkEnhancementPresetId))
                    {
                        // Work-around: trim '\0' characters.
                        byte[] rawBytes = new byte[mSpkEnhancementList[Convert.ToInt32(spkEnhancementPresetId)].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[Convert.ToInt32(spkEnhancementPresetId)].imageFile, 0, rawBytes, 0, rawBytes.Length);
                        string strRawData = Encoding.Unicode.GetString(rawBytes);
                        string strImagePath = strRawData.Trim('\0');

                        double freqValue;
                        // Only locks or unlocks the slider here; its value is left as it is.
                        if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out freqValue))
                            {
                            sliderFreq.IsHitTestVisible = true;
                            sliderFreq.IsEnabled = true;
                        }
                        else
                        {
                            sliderFreq.IsHitTestVisible = false;
                            sliderFreq.IsEnabled = false;
                        }

                        // Update Image State

                        //For BMP or PNG
                        try
                        {
                            // A path that cannot be parsed as a URI or loaded as a bitmap leaves
                            // the image empty and does not stop the layout.
                            imgHeadphones.Source = new BitmapImage(new Uri(strImagePath));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }

                        // Setting SelectedIndex raises cboxPick_SelectionChanged, and that
                        // handler's guards decide whether the preset is written again.
                        cboxPick.SelectedIndex = Convert.ToInt32(spkEnhancementPresetId);
                    }
                    else
                    {
                        // Prevent from null set.
                        MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0, 0x80000000);

                        // Work-around: trim '\0' characters.
                        byte[] rawBytes = new byte[mSpkEnhancementList[0].imageFile.Length * 2];
                        // When the current preset cannot be read, preset 0 has just been written
                        // for this config, so entry 0's image and picker slot are shown to match
                        // it.
                        Buffer.BlockCopy(mSpkEnhancementList[0].imageFile, 0, rawBytes, 0, rawBytes.Length);
                        string strRawData = Encoding.Unicode.GetString(rawBytes);
                        string strImagePath = strRawData.Trim('\0');

                        // Update Image State

                        //For BMP or PNG
                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new Uri(strImagePath));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }

                        cboxPick.SelectedIndex = 0;
                    }
                }
            }
        }

        //Initialise everything to "5.1 Virtual Headphones"
        private void Call5Point1VirtualHeadphone()
        {
            // Headphone background with the picker and preset image hidden; the bass controls
            // follow device availability.
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHeadphone");
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);

            imgHeadphones.Visibility = Visibility.Collapsed;
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;

            DetermineWhetherToDisplayBassManagement();
        }

        private void Call7Point1VirtualHeadphone()
        {
            // Same layout as Call5Point1VirtualHeadphone.
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHeadphone");
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);

            imgHeadphones.Visibility = Visibility.Collapsed;
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;

            DetermineWhetherToDisplayBassManagement();
        }

        //Initialise everything to "5.1 Virtual Speakers"
        private void Call5Point1VirtualSpeaker()
        {
            // Person background with the picker and preset image hidden; the bass controls follow
            // device availability.
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);

            imgHeadphones.Visibility = Visibility.Collapsed;
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;

            DetermineWhetherToDisplayBassManagement();
        }

        private void Call7Point1VirtualSpeaker()
        {

            // Same layout as Call5Point1VirtualSpeaker.
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);

            imgHeadphones.Visibility = Visibility.Collapsed;
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;

            DetermineWhetherToDisplayBassManagement();
        }

        /// <summary>
        /// Returns the selected tag, or 0 for no selection, a null item or a tag that Convert
        /// cannot turn into a UInt32. Callers treat 0 as nothing to write.
        /// </summary>
        private uint GetCurrentSpeakerConfig()
        {
            if (cboxSelectSpeaker.SelectedIndex >= 0)
            {
                try
                {
                    ComboBoxItem Item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                    if (Item != null)
                    {
                        return Convert.ToUInt32(Item.Tag);
                    }
                    return 0;
                }
                catch
                {
                    Util.PrintDebug("Error: Speaker Configuration Selection Changed");
                    return 0;
                }
            }
            return 0;
        }

        //Initialise everything to "5.1 Surround Speaker"
        private void CallSurroundSpeaker()
        {
            // Unlike the other layouts, this one shows the bass controls without checking
            // availability and refreshes them from the device. The checkbox changes made by
            // GetBassManagement are written back or not according to bUpdateUI at that moment.
            imgHeadphones.Visibility = Visibility.Collapsed;
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            Grid.SetRow(txtPick, 5);
            Grid.SetRow(cboxPick, 6);
            txtPick.Visibility = Visibility.Collapsed;
            cboxPick.Visibility = Visibility.Collapsed;
            txtBassManagement.Visibility = Visibility.Visible;
            ckBassRedirection.Visibility = Visibility.Visible;
            ckSubwooferGain.Visibility = Visibility.Visible;
            GetBassManagement();
        }

        //Initialise everything to "Stereo speakers"
        private void CallStereoSpeaker()
        {
            // Follows the same picker flow as CallHeadphone, but for config mask 12291, which is
            // also the stereo tag. Preset names are trimmed of NULs at both ends rather than cut
            // at the first NUL.
            imgHuman.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBkgHuman");
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.HunterUSB)
                return;

            // Clears the picker itself because it is also called from the empty-list path in
            // UpdateSpkConfigList, where the selection handler has not cleared it.
            cboxPick.Items.Clear();
            cboxPick.SelectedIndex = 0;
            imgHeadphones.Visibility = Visibility.Visible;
            Grid.SetRow(txtPick, 6);
            Grid.SetRow(cboxPick, 11);
            txtPick.Visibility = Visibility.Visible;
            cboxPick.Visibility = Visibility.Visible;
            DetermineWhetherToDisplayBassManagement();

            if (MeltazoCtrl.GetSpkEnhancementList(MeltazoControlID.SpkEnumSpkEnhancementPreset, mSpkEnhancementList, 12291))
            {
                if (mSpkEnhancementList.Count == 0)
                {
                    cboxPick.Visibility = Visibility.Collapsed;
                    imgHeadphones.Visibility = Visibility.Collapsed;
                    txtPick.Visibility = Visibility.Collapsed;
                }
                else
                {
                    for (int i = 0; i < mSpkEnhancementList.Count; ++i)
                    {
                        // Work-around: trim '\0' characters.
                        byte[] rawBytes = new byte[mSpkEnhancementList[i].displayName.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[i].displayName, 0, rawBytes, 0, rawBytes.Length);
                        string strRawData = Encoding.Unicode.GetString(rawBytes);
                        string strPickItem = strRawData.Trim('\0');
                        AddComboBoxItem(cboxPick, mSpkEnhancementList[i].SEPreset.speakerConfig, strPickItem);
                    }

                    UInt32 spkEnhancementPresetId;
                    // As in CallHeadphone, the returned preset id indexes the list directly and
                    // must be below its count.
                    if (MeltazoCtrl.GetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 12291, out spkEnhancementPresetId))
                    {
                        // Work-around: trim '\0' characters.
                        byte[] rawBytes = new byte[mSpkEnhancementList[Convert.ToInt32(spkEnhancementPresetId)].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[Convert.ToInt32(spkEnhancementPresetId)].imageFile, 0, rawBytes, 0, rawBytes.Length);
                        string strRawData = Encoding.Unicode.GetString(rawBytes);
                        string strImagePath = strRawData.Trim('\0');

                        // Update Image State

                        //For BMP or PNG
                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new Uri(strImagePath));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }

                        cboxPick.SelectedIndex = Convert.ToInt32(spkEnhancementPresetId);
                    }
                    else
                    {
                        // Prevent from null set.
                        MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, 0, 12291);

                        // Work-around: trim '\0' characters.
                        byte[] rawBytes = new byte[mSpkEnhancementList[0].imageFile.Length * 2];
                        // When no current preset can be read, preset 0 has just been written for
                        // config 12291, so entry 0 is shown.
                        Buffer.BlockCopy(mSpkEnhancementList[0].imageFile, 0, rawBytes, 0, rawBytes.Length);
                        string strRawData = Encoding.Unicode.GetString(rawBytes);
                        string strImagePath = strRawData.Trim('\0');

                        // Update Image State

                        //For BMP or PNG
                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new Uri(strImagePath));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }

                        cboxPick.SelectedIndex = 0;
                    }
                }
            }
        }

        // Update THX bass frequency
        private void SetFrequency(double dFrequency)
        {
            // Writes only changes made while bUpdateUI is false; during a page refresh nothing is
            // sent.
            if (!bUpdateUI)
                MeltazoCtrl.SetParamDouble(MeltazoControlID.THXBassFreqValue, dFrequency);
        }

        // Update bass mgt frequency
        private void SetBassManagementFrequency(double dFrequency)
        {
            // Same guard as SetFrequency, applied to the bass-management frequency.
            if (!bUpdateUI)
                MeltazoCtrl.SetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, dFrequency);
        }

        private void sliderFreq_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Does nothing while code is moving the slider. Otherwise the same value is sent to
            // every feature that MeltazoUtil.ValidateFeature accepts, so with both THX bass and
            // bass management valid, one drag sets both frequencies.
            if (IsCrossOverFreqUpdating == false)
            {
                bool bThxBassEnabled = MeltazoUtil.ValidateFeature(MeltazoControlID.THXBassEnable);
                bool bSwfMgtEnabled = MeltazoUtil.ValidateFeature(MeltazoControlID.SpkSwfMgtEnable);

                if (bThxBassEnabled)
                {
                    SetFrequency(sliderFreq.Value);
                }
                if (bSwfMgtEnabled)
                {
                    SetBassManagementFrequency(sliderFreq.Value);
                }
            }
        }

        /// <summary>
        /// Toggles a round test. Starting turns effects off, starts the test on ctSpeakers, saves
        /// and then forces off bass redirection (whose Unchecked handler writes bass management
        /// off) and starts the poller thread. Stopping resets the label and images and sets the
        /// index to 0. That 0 also ends the poller, whose final update restores the bass checkbox
        /// and effects when 0 matches no position constant.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            if (isTestEnable == false)
            {
                ctSpeakers.TurnOffAllPlaybackEffect(MeltazoCtrl, mainWin, NeedTurnOnSurround());
                // The poller started below runs only while CurrentSpkIndex is non-zero and stops
                // as soon as it reads 0.
                ctSpeakers.StartSpeakersTest();

                btnTest.Content = MeltazoUtil.GetResourceString("resStrStop");
                isTestEnable = true;
                if (ckBassRedirection.IsChecked == true)
                    BassRedirectionOnOff = true;
                else
                    BassRedirectionOnOff = false;
                ckBassRedirection.IsChecked = false;
                ckBassRedirection.IsEnabled = false;
                TestRoundSpeakerThread = new Thread(new ThreadStart(TestRoundSpeakerThreadRun));
                TestRoundSpeakerThread.Start();
            }
            else
            {
                btnTest.Content = MeltazoUtil.GetResourceString("resStrTest");
                isTestEnable = false;
                AllSpeakerStoppedTested();
                ctSpeakers.CurrentSpkIndex = 0;
                ctSpeakers.StopSpeakersTest();
            }
        }

        /// <summary>
        /// Polls every 100 ms and redraws only when the index changes. The 0x00999999 start value
        /// makes the first poll redraw unless the index already equals it. When the index reads 0
        /// the loop ends and a final update with 0 runs.
        /// </summary>
        private void TestRoundSpeakerThreadRun()
        {
            uint _lastSpeaker = 0x00999999;
            while (ctSpeakers.CurrentSpkIndex != 0)
            {
                if (_lastSpeaker != ctSpeakers.CurrentSpkIndex)
                {
                    TestRoundUpdateImage(ctSpeakers.CurrentSpkIndex);
                    _lastSpeaker = ctSpeakers.CurrentSpkIndex;
                }
                Thread.Sleep(100);
            }
            TestRoundUpdateImage(0);
        }
        private delegate void TestRoundUpdateImageDelegate(uint SpeakerIndex);
        /// <summary>
        /// On the UI thread it clears all images and flags, then lights the one position that
        /// matches SpeakerIndex, using headphone front artwork for the two headphone tags. An index
        /// that matches no position ends the test visually: the label returns to Test, the bass
        /// checkbox is restored from BassRedirectionOnOff and effects are turned back on. From
        /// another thread it re-invokes itself through each control's dispatcher, and each Invoke
        /// repeats the whole update.
        /// </summary>
        private void TestRoundUpdateImage(uint SpeakerIndex)
        {
            if ((imgSpeakerFrontLeft.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerFrontRight.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerFrontCenter.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerMiddleLeft.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerMiddleRight.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerBackLeft.Dispatcher.Thread == Thread.CurrentThread) && (imgSpeakerBackRight.Dispatcher.Thread == Thread.CurrentThread) && (imgWoofer.Dispatcher.Thread == Thread.CurrentThread))
            {
                AllSpeakerStoppedTested();
                ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;
                // With no selection, only the front pair can light; any other index ends the test.
                if (item == null)
                {
                    if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_FL)
                    {
                        PlayFL = true;
                        imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                    }
                    else if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_FR)
                    {
                        PlayFR = true;
                        imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                    }
                    else
                    {
                        btnTest.Content = MeltazoUtil.GetResourceString("resStrTest");
                        isTestEnable = false;
                        ckBassRedirection.IsEnabled = true;
                        if (BassRedirectionOnOff == true)
                            ckBassRedirection.IsChecked = true;
                        else
                            ckBassRedirection.IsChecked = false;
                        ctSpeakers.TurnOnAllPlaybackEffect(MeltazoCtrl, mainWin);
                    }
                }
                else
                {
                    if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_FL)
                    {
                        PlayFL = true;
                        if ((Convert.ToUInt32(item.Tag) == 2147483648) || (Convert.ToUInt32(item.Tag) == 2214606399))
                            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLHeadphoneOffDown");
                        else
                            imgSpeakerFrontLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFLSpkOffDown");
                    }
                    else if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_FR)
                    {
                        PlayFR = true;
                        if ((Convert.ToUInt32(item.Tag) == 2147483648) || (Convert.ToUInt32(item.Tag) == 2214606399))
                            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRHeadphoneOffDown");
                        else
                            imgSpeakerFrontRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnFRSpkOffDown");
                    }
                    else if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_FC)
                    {
                        PlayFCtr = true;
                        if (Convert.ToUInt32(item.Tag) == 2214606399)
                            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                        else
                            imgSpeakerFrontCenter.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnCtrSpkOffDown");
                    }
                    else if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_SL)
                    {
                        PlaySL = true;
                        if (Convert.ToUInt32(item.Tag) == 2214606399)
                            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                        else
                            imgSpeakerMiddleLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSLSpkOffDown");
                    }
                    else if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_SR)
                    {
                        PlaySR = true;
                        if (Convert.ToUInt32(item.Tag) == 2214606399)
                            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                        else
                            imgSpeakerMiddleRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSRSpkOffDown");
                    }
                    else if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_RL)
                    {
                        PlayRL = true;
                        if (Convert.ToUInt32(item.Tag) == 2214606399)
                            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                        else
                            imgSpeakerBackLeft.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRLSpkOffDown");
                    }
                    else if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_RR)
                    {
                        PlayRR = true;
                        if (Convert.ToUInt32(item.Tag) == 2214606399)
                            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                        else
                            imgSpeakerBackRight.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnRRSpkOffDown");
                    }
                    else if (SpeakerIndex == (uint)CTSpeakers._eChLayout.kSpeakerPos_SW)
                    {
                        PlaySubWoofer = true;
                        if (Convert.ToUInt32(item.Tag) == 2214606399)
                            imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                        else
                            imgWoofer.Source = MeltazoUtil.GetResourceImageBrush("ImageSpeakerSetupBtnSubwooferOffDown");
                    }
                    else
                    {
                        btnTest.Content = MeltazoUtil.GetResourceString("resStrTest");
                        isTestEnable = false;
                        ckBassRedirection.IsEnabled = true;
                        if (BassRedirectionOnOff == true)
                            ckBassRedirection.IsChecked = true;
                        else
                            ckBassRedirection.IsChecked = false;
                        ctSpeakers.TurnOnAllPlaybackEffect(MeltazoCtrl, mainWin);
                    }
                }
            }
            else
            {
                TestRoundUpdateImageDelegate ImageDelegate = new TestRoundUpdateImageDelegate(TestRoundUpdateImage);
                imgSpeakerFrontLeft.Dispatcher.Invoke(ImageDelegate, SpeakerIndex);
                imgSpeakerFrontRight.Dispatcher.Invoke(ImageDelegate, SpeakerIndex);
                imgSpeakerFrontCenter.Dispatcher.Invoke(ImageDelegate, SpeakerIndex);
                imgSpeakerMiddleLeft.Dispatcher.Invoke(ImageDelegate, SpeakerIndex);
                imgSpeakerMiddleRight.Dispatcher.Invoke(ImageDelegate, SpeakerIndex);
                imgSpeakerBackLeft.Dispatcher.Invoke(ImageDelegate, SpeakerIndex);
                imgSpeakerBackRight.Dispatcher.Invoke(ImageDelegate, SpeakerIndex);
                imgWoofer.Dispatcher.Invoke(ImageDelegate, SpeakerIndex);
                btnTest.Dispatcher.Invoke(ImageDelegate, SpeakerIndex);
            }
        }

        /// <summary>
        /// Acts only for the headphone tag 2147483648 and the stereo tag 12291; other configs, an
        /// empty picker text and the isFirstTimePickOver flag all return early. The picked index
        /// selects the list entry for the image. The value written to the device is that entry's
        /// SEPreset.index, not the picker index, together with the matching config mask.
        /// </summary>
        private void cboxPick_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)cboxSelectSpeaker.SelectedItem;

            if (item == null)
                return;

            //Headphones
            if (Convert.ToUInt32(item.Tag) == 2147483648)
            {
                if (cboxPick.Text == "")
                {
                    return;
                }
                else if (isFirstTimePickOver == true)
                {
                    return;
                }
                else
                {
                    // An index outside mSpkEnhancementList throws inside the outer try, and the
                    // rest of the update is skipped.
                    cboxSelectionInInteger = cboxPick.SelectedIndex;
                    try
                    {
                        // Update Image State

                        //For BMP or PNG
                        byte[] rawBytes = new byte[mSpkEnhancementList[cboxSelectionInInteger].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[cboxSelectionInInteger].imageFile, 0, rawBytes, 0, rawBytes.Length);
                        string strRawData = Encoding.Unicode.GetString(rawBytes);
                        string strImagePath = strRawData.Trim('\0');

                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new Uri(strImagePath));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }

                        // The slider is reloaded right after the write. A failed read sets it to
                        // 0.0 and locks it.
                        MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, mSpkEnhancementList[cboxSelectionInInteger].SEPreset.index, 0x80000000);

                        // Update Frequency; the guard keeps the display change from being
                        // written back to the device.
                        IsCrossOverFreqUpdating = true;
                        double dFrequency;
                        if (MeltazoCtrl.GetParamDouble(MeltazoControlID.THXBassFreqValue, out dFrequency))
                        {
                            sliderFreq.Value = dFrequency;
                            sliderFreq.IsHitTestVisible = true;
                            sliderFreq.IsEnabled = true;
                        }
                        else
                        {
                            sliderFreq.Value = 0.0;
                            sliderFreq.IsHitTestVisible = false;
                            sliderFreq.IsEnabled = false;
                        }
                        IsCrossOverFreqUpdating = false;
                    }
                    catch { }
                }
            }
            else if (Convert.ToUInt32(item.Tag) == 12291) //Stereo speakers
            {
                if (cboxPick.Text == "")
                {
                    return;
                }
                else if (isFirstTimePickOver == true)
                {
                    return;
                }
                else
                {
                    // The stereo path writes the preset but leaves the slider as it is.
                    cboxSelectionInInteger = cboxPick.SelectedIndex;
                    try
                    {
                        // Update Image State

                        //For BMP or PNG
                        byte[] rawBytes = new byte[mSpkEnhancementList[cboxSelectionInInteger].imageFile.Length * 2];
                        Buffer.BlockCopy(mSpkEnhancementList[cboxSelectionInInteger].imageFile, 0, rawBytes, 0, rawBytes.Length);
                        string strRawData = Encoding.Unicode.GetString(rawBytes);
                        string strImagePath = strRawData.Trim('\0');

                        try
                        {
                            imgHeadphones.Source = new BitmapImage(new Uri(strImagePath));
                        }
                        catch
                        {
                            imgHeadphones.Source = null;
                        }

                        MeltazoCtrl.SetParamSpkEnhancementPreset(MeltazoControlID.SpkEnhancementPreset, mSpkEnhancementList[cboxSelectionInInteger].SEPreset.index, 12291);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Loads the bitmap once from the HeadphonesImages folder under the application base
        /// directory, using the arrayHeadphonesImage entry at cboxSelectionInInteger. It then
        /// builds a WPF BitmapSource from a GDI handle to that bitmap. Any exception is shown in a
        /// message box, and the previous _source is returned.
        /// </summary>
        private BitmapSource GetSource()
        {
            try
            {
                IntPtr hBitmap = IntPtr.Zero;
                try
                {
                    if (_bitmap == null)
                    { _bitmap = new System.Drawing.Bitmap(AppDomain.CurrentDomain.BaseDirectory + "//HeadphonesImages//" + Convert.ToString(arrayHeadphonesImage[cboxSelectionInInteger])); }

                    hBitmap = _bitmap.GetHbitmap();
                    _source = Imaging.CreateBitmapSourceFromHBitmap(
                      hBitmap, IntPtr.Zero, Int32Rect.Empty,
                      BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // The handle is deleted in finally, so it is released whether or not the
                    // conversion succeeds.
                    if (hBitmap != IntPtr.Zero)
                        DeleteObject(hBitmap);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            return _source;
        }

        public delegate void FrameUpdatedEventHandler();

        /// <summary>
        /// Frame-change callbacks can arrive off the UI thread, so the redraw is queued on this
        /// page's dispatcher with BeginInvoke, which returns without waiting.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(
             System.Windows.Threading.DispatcherPriority.Normal,
             new FrameUpdatedEventHandler(FrameUpdatedCallBack));
        }

        /// <summary>
        /// Advances the animation frames, freezes the old source, builds a new one from the current
        /// frame, then shows it and redraws the page.
        /// </summary>
        private void FrameUpdatedCallBack()
        {
            System.Drawing.ImageAnimator.UpdateFrames();

            if (_source != null)
                _source.Freeze();
            _source = GetSource();
            imgHeadphones.Source = _source;
            this.InvalidateVisual();

        }

        //**************************************************************************************************
        //For Direct Mode related controls
        //**************************************************************************************************

        private void InitializeDirectMode()
        {
            // Validate feature 'SpkDirectMode'.
            MeltazoUtil.ValidateControl(MeltazoControlID.SpkDirectMode, gridSpkDirectMode);

            // Update UI
            UpdateDirectMode();
        }

        /// <summary>
        /// Reads only while the grid is visible; InitializeDirectMode calls ValidateControl on that
        /// grid before this runs. A value of 1 checks the box, any other value clears it, and a
        /// failed read disables the box.
        /// </summary>
        private void UpdateDirectMode()
        {
            if (gridSpkDirectMode.Visibility == Visibility.Visible)
            {
                // Get parameter 'SpkDirectMode'.
                UInt32 nParam;
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkDirectMode, out nParam))
                {
                    // Update UI
                    ckboxDirectMode.IsEnabled = true;
                    ckboxDirectMode.IsChecked = (nParam == 1) ? true : false;
                }
                else
                {
                    // Update UI
                    ckboxDirectMode.IsEnabled = false;
                }
            }
        }

        private void InitializeStereoDirectMode()
        {
            // Validate feature 'SpkStereoDirectMode'.
            MeltazoUtil.ValidateControl(MeltazoControlID.SpkStereoDirectMode, gridSpkStereoDirectMode);

            // Update UI
            UpdateStereoDirectMode();
        }

        /// <summary>
        /// Same pattern as UpdateDirectMode, for stereo direct mode.
        /// </summary>
        private void UpdateStereoDirectMode()
        {
            if (gridSpkStereoDirectMode.Visibility == Visibility.Visible)
            {
                // Get parameter 'SpkStereoDirectMode'.
                UInt32 nParam;
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkStereoDirectMode, out nParam))
                {
                    // Update UI
                    ckboxStereoDirectMode.IsEnabled = true;
                    ckboxStereoDirectMode.IsChecked = (nParam == 1) ? true : false;
                }
                else
                {
                    // Update UI
                    ckboxStereoDirectMode.IsEnabled = false;
                }
            }
        }

        private void InitializeSPDIFInPassThrough()
        {
            // Validate feature 'SpkSPDIFInPassThrough'.
            MeltazoUtil.ValidateControl(MeltazoControlID.SpkSPDIFInPassThrough, gridSPDIFInPassThrough);

            // Update UI
            UpdateSPDIFInPassThrough();
        }

        /// <summary>
        /// Same pattern as UpdateDirectMode, for S/PDIF input pass-through.
        /// </summary>
        private void UpdateSPDIFInPassThrough()
        {
            if (gridSPDIFInPassThrough.Visibility == Visibility.Visible)
            {
                // Get parameter 'SpkSPDIFInPassThrough'.
                UInt32 nParam;
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkSPDIFInPassThrough, out nParam))
                {
                    // Update UI
                    ckboxSPDIFInPassThrough.IsEnabled = true;
                    ckboxSPDIFInPassThrough.IsChecked = (nParam == 1) ? true : false;
                }
                else
                {
                    // Update UI
                    ckboxSPDIFInPassThrough.IsEnabled = false;
                }
            }
        }

        private void InitializeSPDIFOutPassThrough()
        {
            // Validate feature 'SpkSPDIFOutPassThrough'.
            MeltazoUtil.ValidateControl(MeltazoControlID.SpkSPDIFOutPassThrough, gridSPDIFOutPassThrough);

            // Update UI
            UpdateSPDIFOutPassThrough();
        }

        /// <summary>
        /// Same pattern as UpdateDirectMode, for S/PDIF output pass-through.
        /// </summary>
        private void UpdateSPDIFOutPassThrough()
        {
            if (gridSPDIFOutPassThrough.Visibility == Visibility.Visible)
            {
                // Get parameter 'SpkSPDIFOutPassThrough'.
                UInt32 nParam;
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkSPDIFOutPassThrough, out nParam))
                {
                    // Update UI
                    ckboxSPDIFOutPassThrough.IsEnabled = true;
                    ckboxSPDIFOutPassThrough.IsChecked = (nParam == 1) ? true : false;
                }
                else
                {
                    // Update UI
                    ckboxSPDIFOutPassThrough.IsEnabled = false;
                }
            }
        }

        //**************************************************************************************************
        //For HRTF related controls
        //**************************************************************************************************

        private void InitializeHRTF()
        {
            // Validate feature 'SpkHRTFMode'.
            MeltazoUtil.ValidateControl(MeltazoControlID.SpkHRTFMode, gridHRTF);

            // Update UI
            UpdateHRTF();
        }

        /// <summary>
        /// Same pattern as UpdateDirectMode, for HRTF mode.
        /// </summary>
        private void UpdateHRTF()
        {
            if (gridHRTF.Visibility == Visibility.Visible)
            {
                // Get parameter 'SpkHRTFMode'.
                uint nParam = 0;
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkHRTFMode, out nParam))
                {
                    // Update UI
                    ckboxHRTF.IsEnabled = true;
                    ckboxHRTF.IsChecked = (nParam == 1) ? true : false;
                }
                else
                {
                    // Update UI
                    ckboxHRTF.IsEnabled = false;
                }
            }
        }

        //Direct Mode
        private void ckboxDirectMode_Click(object sender, RoutedEventArgs e)
        {
            // Check for user initiated action.
            if (!bUpdateUI)
            {
                // Sends 1 for checked and 0 otherwise.
                MeltazoCtrl.SetParamInt(MeltazoControlID.SpkDirectMode, ckboxDirectMode.IsChecked == true ? (uint)1 : (uint)0);
            }
        }

        // Direct Mode Info button is clicked
        private void btnDirectModeInfo_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the popup closes.
            InfoPopup infoPsPop = new InfoPopup(MeltazoUtil.GetResourceString("resStrDirectModeInfoTitle"), MeltazoUtil.GetResourceString("resStrDirectModeInfoText"));
            infoPsPop.ShowDialog();
        }

        //SPDIF In Pass Through
        private void ckboxSPDIFInPassThrough_Click(object sender, RoutedEventArgs e)
        {
            // Check for user initiated action.
            if (!bUpdateUI)
            {
                MeltazoCtrl.SetParamInt(MeltazoControlID.SpkSPDIFInPassThrough, ckboxSPDIFInPassThrough.IsChecked == true ? (uint)1 : (uint)0);
            }
        }

        // SPDIF In Pass Through Info button is clicked
        private void btnSPDIFInPassThroughInfo_Click(object sender, RoutedEventArgs e)
        {
            InfoPopup infoPsPop = new InfoPopup(MeltazoUtil.GetResourceString("resStrSPDIFInPassThroughInfoTitle"), MeltazoUtil.GetResourceString("resStrSPDIFInPassThroughInfoText"));
            infoPsPop.ShowDialog();
        }

        //Stereo Direct Mode
        private void ckboxStereoDirectMode_Click(object sender, RoutedEventArgs e)
        {
            // Check for user initiated action.
            if (!bUpdateUI)
            {
                MeltazoCtrl.SetParamInt(MeltazoControlID.SpkStereoDirectMode, ckboxStereoDirectMode.IsChecked == true ? (uint)1 : (uint)0);
            }
        }

        // Stereo Direct Mode Info button is clicked
        private void btnStereoDirectModeInfo_Click(object sender, RoutedEventArgs e)
        {
            // Stereo direct mode reuses the direct-mode info title and text.
            InfoPopup infoPsPop = new InfoPopup(MeltazoUtil.GetResourceString("resStrDirectModeInfoTitle"), MeltazoUtil.GetResourceString("resStrDirectModeInfoText"));
            infoPsPop.ShowDialog();
        }

        //SPDIF Out Pass Through
        private void ckboxSPDIFOutPassThrough_Click(object sender, RoutedEventArgs e)
        {
            // Check for user initiated action.
            if (!bUpdateUI)
            {
                MeltazoCtrl.SetParamInt(MeltazoControlID.SpkSPDIFOutPassThrough, ckboxSPDIFOutPassThrough.IsChecked == true ? (uint)1 : (uint)0);
            }
        }

        // SPDIF Out Pass Through Info button is clicked
        private void btnSPDIFOutPassThroughInfo_Click(object sender, RoutedEventArgs e)
        {
            InfoPopup infoPsPop = new InfoPopup(MeltazoUtil.GetResourceString("resStrSPDIFOutPassThroughInfoTitle"), MeltazoUtil.GetResourceString("resStrSPDIFOutPassThroughInfoText"));
            infoPsPop.ShowDialog();
        }

        //HRTF
        private void ckboxHRTF_Click(object sender, RoutedEventArgs e)
        {
            // Check for user initiated action.
            if (!bUpdateUI)
            {
                MeltazoCtrl.SetParamInt(MeltazoControlID.SpkHRTFMode, ckboxHRTF.IsChecked == true ? (uint)1 : (uint)0);
            }
        }

        // HRTF Info button is clicked
        private void btnHRTFInfo_Click(object sender, RoutedEventArgs e)
        {
            InfoPopup infoPsPop = new InfoPopup(MeltazoUtil.GetResourceString("resStrHRTFInfoTitle"), MeltazoUtil.GetResourceString("resStrHRTFInfoText"));
            infoPsPop.ShowDialog();
        }

        // Check whether speaker config(s) are matched
        bool IsSpkConfigMatched(uint ASpkConfig1, uint ASpkConfig2)
        {
            // In partial-match mode only the top bit and the low 12 bits are compared. Example:
            // 0x8400363F and 0x8000063F both have the top bit set and low bits 0x63F, so they
            // match; in exact mode they would not, because every bit must be equal.
            bool bRet = false;
            if (bStereoWithVirtual == true)
            {
                //Compare the SpkConfig without virtual speakers bit.
                if (((ASpkConfig1 & 0x80000000) == (ASpkConfig2 & 0x80000000)) &&
                    ((ASpkConfig1 & 0x0FFF) == (ASpkConfig2 & 0x0FFF)))
                {
                    bRet = true;
                }
            }
            else
            {
                bRet = (ASpkConfig1 == ASpkConfig2);
            }
            return bRet;
        }

        // Show headphone load settings
        void ShowHeadphoneLoadSettings(bool AShow)
        {
            // The grid appears only when the caller asks for it and the device has a headphone
            // output.
            if (AShow && bHasHeadphoneOut)
            {
                gridHpOutGain.Visibility = Visibility.Visible;
            }
            else
                gridHpOutGain.Visibility = Visibility.Collapsed;
        }

        // Update headphone load settings
        void UpdateHeadphoneLoadSettings()
        {
            // A value of 600 Ohms checks the high-gain button, and any other value checks the
            // normal one. A failed read disables the grid but leaves the buttons as they were.
            if (bHasHeadphoneOut)
            {
                UInt32 uiLoadSettings;
                if (MeltazoCtrl.GetParamInt(MeltazoControlID.SpkHpLoadSettings, out uiLoadSettings))
                {
                    gridHpOutGain.IsEnabled = true;

                    if (uiLoadSettings == (UInt32)etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_600Ohms)
                        rbtnHpHighGain.IsChecked = true;
                    else
                        rbtnHpNormalGain.IsChecked = true;
                }
                else
                {
                    gridHpOutGain.IsEnabled = false;
                }
            }
        }

        // Update retain high gain settings
        void UpdateRetainHeadphoneLoadSettings()
        {
            // The retain checkbox is usable only while high gain is selected, so
            // UpdateHeadphoneLoadSettings must run first for its enabled state to be current. A
            // failed read clears and disables the checkbox.
            if (bHasHeadphoneOut)
            {
                bool bRetainHpLoadSettings;
                if (MeltazoCtrl.GetParamBool(MeltazoControlID.SpkRetainHpLoadSettings, out bRetainHpLoadSettings))
                {
                    ckboxRetainHpHighGain.IsEnabled = rbtnHpHighGain.IsChecked == true;
                    ckboxRetainHpHighGain.IsChecked = bRetainHpLoadSettings;
                }
                else
                {
                    ckboxRetainHpHighGain.IsEnabled = false;
                    ckboxRetainHpHighGain.IsChecked = false;
                }
            }
        }

        // Initialize headphone load settings
        void InitializeHeadphoneLoadSettings()
        {
            // A headphone output is taken to exist when the device has parameter info for
            // SpkHpLoadSettings.
            bHasHeadphoneOut = MeltazoCtrl.ValidateParamInfo(MeltazoControlID.SpkHpLoadSettings);
            MeltazoUtil.ValidateControl(MeltazoControlID.SpkRetainHpLoadSettings, ckboxRetainHpHighGain);
        }

        // Check retain last high gain state when shutdown
        private void ckboxRetainHpHighGain_Click(object sender, RoutedEventArgs e)
        {
            // Click is raised by the user, not by the IsChecked assignments in
            // UpdateRetainHeadphoneLoadSettings, so this handler has no bUpdateUI check.
            MeltazoCtrl.SetParamBool(MeltazoControlID.SpkRetainHpLoadSettings, ckboxRetainHpHighGain.IsChecked == true);
        }

        // User select load setting manually
        private void rbtnHeadphoneGain_Click(object sender, RoutedEventArgs e)
        {
            // Checking the high-gain radio button selects 600 Ohms; otherwise the load is 32 Ohms.
            etEnumHeadphoneLoadSelect loadSetting = (rbtnHpHighGain.IsChecked == true) ? etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_600Ohms : etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_32Ohms;

            // High gain needs confirmation. Any answer other than OK switches back to normal gain
            // and returns without writing, so the device keeps its load.
            if (loadSetting == etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_600Ohms)
            {
                //Pop up confirm message
                MessageBoxResult result = MeltazoUtil.ShowMessageBox(MeltazoUtil.GetResourceString("resStrConfirmSetHpLoadToHighGainG1"), App.AppTitle, MessageBoxButton.OKCancel);
                if (result != MessageBoxResult.OK)
                {
                    rbtnHpNormalGain.IsChecked = true;
                    return;
                }
            }

            MeltazoCtrl.SetParamInt(MeltazoControlID.SpkHpLoadSettings, (UInt32)loadSetting);
        }
    }
}
