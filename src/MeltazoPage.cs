using System.Windows.Controls;

namespace Meltazo
{
    /// <summary>
    /// Base of the feature pages. MainWindow and the menu pages reach every page through these
    /// members; a page overrides only those it acts on.
    /// </summary>
    public class MeltazoPage : Page
    {
        public virtual void ResetPage(bool AUpdateNow)
        {
        }

        public virtual void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
        }

        public virtual void StopActivities()
        {
        }

        public virtual void UnloadPage()
        {
        }

        public virtual void ResetDeviceInfo()
        {
        }
    }
}
