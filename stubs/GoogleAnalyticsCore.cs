// Stand-in for the Google Analytics client library (GoogleAnalytics.Core) that CTGA uses. It sends
// nothing over the network: each hit is appended, in the collection protocol's query form, as one
// line of %LOCALAPPDATA%\Meltazo\AnalyticsHits.log.
using System;
using System.Collections.Generic;
using System.IO;

namespace GoogleAnalytics.Core
{
    /// <summary>
    /// Each hit is written at once and stays in the log file, with a local time stamp in front that
    /// the collection protocol has no field for; the library this imitates sends hits to the Google
    /// Analytics collection service, so here nothing is ever sent, batched or retried.
    /// </summary>
    public struct Dimensions
    {
        public Dimensions(int AWidth, int AHeight)
        {
            Width = AWidth;
            Height = AHeight;
        }

        public int Width { get; }
        public int Height { get; }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }

    public class PlatformInfoProvider
    {
        private Dimensions? screenResolution;

        public event EventHandler ScreenResolutionChanged;

        public string AnonymousClientId { get; set; }
        public int? ScreenColorDepthBits { get; set; }
        public string UserAgent { get; set; }
        public string UserLanguage { get; set; }
        public Dimensions ViewPortResolution { get; set; }

        public Dimensions ScreenResolution
        {
            get { return screenResolution.GetValueOrDefault(); }
            set
            {
                bool bChanged = screenResolution.HasValue && !screenResolution.Value.Equals(value);
                screenResolution = value;
                if (bChanged && (ScreenResolutionChanged != null))
                    ScreenResolutionChanged(this, EventArgs.Empty);
            }
        }
    }

    public class TrackerManager
    {
        private readonly PlatformInfoProvider platformInfo;
        private readonly Dictionary<string, Tracker> trackers = new Dictionary<string, Tracker>();

        public TrackerManager(PlatformInfoProvider APlatformInfo)
        {
            platformInfo = APlatformInfo;
        }

        public Tracker GetTracker(string ATrackingID)
        {
            Tracker tracker;
            if (!trackers.TryGetValue(ATrackingID, out tracker))
            {
                tracker = new Tracker(ATrackingID, platformInfo);
                trackers.Add(ATrackingID, tracker);
            }
            return tracker;
        }

        public void CloseTracker(Tracker ATracker)
        {
            trackers.Remove(ATracker.TrackingId);
        }
    }

    public class Tracker
    {
        private static readonly object logLock = new object();
        private readonly PlatformInfoProvider platformInfo;

        internal Tracker(string ATrackingID, PlatformInfoProvider APlatformInfo)
        {
            TrackingId = ATrackingID;
            platformInfo = APlatformInfo;
        }

        internal string TrackingId { get; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }

        public void SendEvent(string ACategory, string AAction, string ALabel, long AValue)
        {
            SendHit("t=event&ec=" + Esc(ACategory) + "&ea=" + Esc(AAction) + "&el=" + Esc(ALabel) + "&ev=" + AValue);
        }

        public void SendView(string AScreenName)
        {
            SendHit("t=screenview&cd=" + Esc(AScreenName));
        }

        private void SendHit(string AHitParams)
        {
            string hit = "v=1&tid=" + Esc(TrackingId) + "&cid=" + Esc(platformInfo.AnonymousClientId) +
                "&an=" + Esc(AppName) + "&aid=" + Esc(AppId) + "&av=" + Esc(AppVersion) +
                "&ul=" + Esc(platformInfo.UserLanguage) + "&sr=" + platformInfo.ScreenResolution +
                "&vp=" + platformInfo.ViewPortResolution +
                (platformInfo.ScreenColorDepthBits.HasValue ? "&sd=" + platformInfo.ScreenColorDepthBits + "-bits" : "") +
                "&ua=" + Esc(platformInfo.UserAgent) + "&" + AHitParams;

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Meltazo");
            lock (logLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "AnalyticsHits.log"), DateTime.Now.ToString("s") + " " + hit + Environment.NewLine);
            }
        }

        private static string Esc(string AValue)
        {
            return Uri.EscapeDataString(AValue ?? "");
        }
    }
}
