// Stand-in for the Windows shell's COM automation types (Shell32: "Microsoft Shell Controls And
// Automation"), which this build cannot reference. A real .lnk is a binary file written through
// COM; this one saves the link's target, arguments, description and icon as plain "Key=Value"
// lines under [Shortcut], so the file records the shortcut but Windows does not open it as one.
using System.IO;

namespace Shell32
{
    public class Shell
    {
        public Folder NameSpace(object ADir)
        {
            string dir = ADir.ToString();
            return Directory.Exists(dir) ? new Folder(dir) : null;
        }
    }

    public class Folder
    {
        private readonly string dirPath;

        internal Folder(string ADirPath)
        {
            dirPath = ADirPath;
        }

        public FolderItems Items()
        {
            return new FolderItems(dirPath);
        }
    }

    public class FolderItems
    {
        private readonly string dirPath;

        internal FolderItems(string ADirPath)
        {
            dirPath = ADirPath;
        }

        /// <summary>
        /// The item of that name in the folder, or null when there is none.
        /// </summary>
        public FolderItem Item(object AName)
        {
            string itemPath = Path.Combine(dirPath, AName.ToString());
            return File.Exists(itemPath) ? new FolderItem(itemPath) : null;
        }
    }

    public class FolderItem
    {
        private readonly string itemPath;

        internal FolderItem(string AItemPath)
        {
            itemPath = AItemPath;
        }

        public object GetLink
        {
            get { return new ShellLinkObject(itemPath); }
        }
    }

    public class ShellLinkObject
    {
        private readonly string linkPath;
        private string iconLocation = "";

        internal ShellLinkObject(string ALinkPath)
        {
            linkPath = ALinkPath;
        }

        public string Path { get; set; } = "";
        public string Arguments { get; set; } = "";
        public string Description { get; set; } = "";

        public void SetIconLocation(string APath, int AIconIndex)
        {
            iconLocation = APath + "," + AIconIndex;
        }

        /// <summary>
        /// Saves to the given file, or to the link's own file when none is given.
        /// </summary>
        public void Save(object AFile)
        {
            File.WriteAllLines((AFile != null) ? AFile.ToString() : linkPath, new string[]
            {
                "[Shortcut]",
                "Path=" + Path,
                "Arguments=" + Arguments,
                "Description=" + Description,
                "IconLocation=" + iconLocation
            });
        }
    }
}
