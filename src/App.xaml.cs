using System;
using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// The start of the program: loads the product named by the data file beside the executable,
    /// then shows the main window.
    /// </summary>
    public partial class App : Application
    {
        public static string AppTitle { get; set; } = "";
        public static string AppID { get; set; } = "";
        public static int AppLangID { get; set; } = 0;
    }
}
