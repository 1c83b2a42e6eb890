using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// One entry of a feature list box: the page it opens and its name.
    /// </summary>
    public class MeltazoFeaturesObject
    {
        public MeltazoFeaturesID ID { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The display names of the feature pages: resource "resStrFt" + the feature's name, except
    /// that the legacy UI names the equalizer page "EAX and EQ".
    /// </summary>
    public static class MeltazoFeaturesNameList
    {
        static bool bLegacyNames = false;

        public static void InitializeFeatureNameList(bool ALegacy)
        {
            bLegacyNames = ALegacy;
        }

        public static string GetFeatureName(MeltazoFeaturesID AID)
        {
            if (bLegacyNames && (AID == MeltazoFeaturesID.Equalizer))
                return MeltazoUtil.GetResourceString("resStrFtEAXAndEQ");
            return MeltazoUtil.GetResourceString("resStrFt" + AID.ToString());
        }
    }

    /// <summary>
    /// The pages of one list box (playback, recording, device, or all for the legacy UI) that the
    /// bound device has. The collection holds the entries shown, always the first ones of
    /// FeaturesList: a hidden group shows none.
    /// </summary>
    public class MeltazoFeaturesList : ObservableCollection<MeltazoFeaturesObject>
    {
        static readonly MeltazoFeaturesID[] PlaybackFeatures = { MeltazoFeaturesID.THXTruStudioPro, MeltazoFeaturesID.ScoutMode,
            MeltazoFeaturesID.SpeakerHeadphone, MeltazoFeaturesID.Cinematic, MeltazoFeaturesID.Equalizer, MeltazoFeaturesID.EAXReverb };
        static readonly MeltazoFeaturesID[] RecordingFeatures = { MeltazoFeaturesID.MicLineIn, MeltazoFeaturesID.Karaoke };
        static readonly MeltazoFeaturesID[] DeviceFeatures = { MeltazoFeaturesID.Mixer, MeltazoFeaturesID.JackSetup, MeltazoFeaturesID.AdvanceFeatures };

        List<MeltazoFeaturesObject> DeviceHasFeatures = new List<MeltazoFeaturesObject>();

        public event HideFeatureEventHandler OnHideFeature;
        public event HideFeatureEventHandler OnShowFeature;

        public MeltazoFeaturesListType FeaturesListType { get; set; } = MeltazoFeaturesListType.AllFeaturesList;

        /// <summary>
        /// The number of feature pages, one per MeltazoFeaturesID.
        /// </summary>
        public static int TotalMeltazoFeaturesPage
        {
            get { return Enum.GetValues(typeof(MeltazoFeaturesID)).Cast<int>().Max() + 1; }
        }

        public MeltazoFeaturesID[] FeaturesList
        {
            get { return DeviceHasFeatures.Select(AFeature => AFeature.ID).ToArray(); }
        }

        MeltazoFeaturesID[] GetListFeatures()
        {
            switch (FeaturesListType)
            {
                case MeltazoFeaturesListType.PlaybackFeaturesList:
                    return PlaybackFeatures;
                case MeltazoFeaturesListType.RecordingFeaturesList:
                    return RecordingFeatures;
                case MeltazoFeaturesListType.DeviceFeaturesList:
                    return DeviceFeatures;
            }
            return PlaybackFeatures.Concat(RecordingFeatures).Concat(DeviceFeatures).OrderBy(AID => AID).ToArray();
        }

        /// <summary>
        /// Reads the features from the bound device; they are shown when AVisibility is Visible.
        /// </summary>
        public void InitializeFeatures(Visibility AVisibility)
        {
            DeviceHasFeatures.Clear();
            foreach (MeltazoFeaturesID id in GetListFeatures())
            {
                if (MeltazoUtil.HasFeaturesPage(id))
                    DeviceHasFeatures.Add(new MeltazoFeaturesObject() { ID = id, Name = MeltazoFeaturesNameList.GetFeatureName(id) });
            }
            Clear();
            if (AVisibility == Visibility.Visible)
            {
                foreach (MeltazoFeaturesObject feature in DeviceHasFeatures)
                    Add(feature);
            }
        }

        /// <summary>
        /// Reads the features again after the device's context or feature table changed.
        /// </summary>
        public void RefreshList(Visibility AVisibility)
        {
            InitializeFeatures(AVisibility);
        }

        public void ClearAllFeatures()
        {
            DeviceHasFeatures.Clear();
            Clear();
        }

        /// <summary>
        /// Shows the hidden features one by one; the last event says done.
        /// </summary>
        public void ShowAllFeatures()
        {
            while (Count < DeviceHasFeatures.Count)
            {
                Add(DeviceHasFeatures[Count]);
                if (OnShowFeature != null)
                    OnShowFeature(this, Count == DeviceHasFeatures.Count);
            }
        }

        /// <summary>
        /// Hides the features one by one from the last; the last event (or the only one, when
        /// nothing was shown) says done, so the owner can show the group selected instead.
        /// </summary>
        void HideAllFeatures()
        {
            int nLeft = Count;
            do
            {
                if (Count > 0)
                    RemoveAt(Count - 1);
                nLeft--;
                if (OnHideFeature != null)
                    OnHideFeature(this, nLeft <= 0);
            }
            while (nLeft > 0);
        }

        /// <summary>
        /// The group's main button was selected (its features are shown) or left (they are hidden).
        /// </summary>
        public void SetGroupSelected(bool ASelected)
        {
            if (ASelected)
                ShowAllFeatures();
            else
                HideAllFeatures();
        }
    }
}
