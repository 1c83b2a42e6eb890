using System.Collections.Generic;

namespace Meltazo
{
    /// <summary>
    /// One task of the hot-key list. KeyCode packs the modifier keys (the Windows MOD_* bits) in
    /// the high word and the virtual key in the low word; 0 means no key is bound.
    /// </summary>
    public class HotKeyInfo
    {
        /// <summary>
        /// The profiles the hot-key dialog offers for the profile tasks.
        /// </summary>
        public static List<MeltazoAppSavedProfileInfo> ProfileList = new List<MeltazoAppSavedProfileInfo>();

        public HotKeyTask TaskID;
        public string EndpointID = "";
        public uint KeyCode = 0;
        public string KeySequence = "";
        /// <summary>
        /// S_OK when the key is registered with Windows, S_FALSE when it is not (no key, or its
        /// endpoint is not the current one), E_FAIL when another program holds the key.
        /// </summary>
        public uint IsRegistered = MalConst.S_FALSE;
    }
}
