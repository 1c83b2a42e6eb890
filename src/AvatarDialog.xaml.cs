using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// Picks a profile avatar. The avatars are PNG files in one folder of the user's application
    /// data (a profile keeps only the file name); a picture from elsewhere is copied in as PNG.
    /// </summary>
    public partial class AvatarDialog : Window
    {
        public AvatarDialog()
        {
            InitializeComponent();
        }

        private static string GetAvatarFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Creative", ProductInfo.GetAppDataFolderName(), "avatar");
        }

        public static void CheckAndCreateAvatarFolder()
        {
            Directory.CreateDirectory(GetAvatarFolder());
        }

        public static string GetAvatarFullname(string AFilename)
        {
            return Path.Combine(GetAvatarFolder(), AFilename);
        }

        /// <summary>
        /// Shows the avatars of the folder; on OK AFilename gets the full name of the chosen one.
        /// </summary>
        public bool GetAvatarFilename(ref string AFilename)
        {
            CheckAndCreateAvatarFolder();
            foreach (string Filename in Directory.GetFiles(GetAvatarFolder(), "*.png"))
            {
                // "_over" files are the hover images of the others.
                if (!Filename.EndsWith("_over.png", StringComparison.OrdinalIgnoreCase))
                    AddAvatar(Filename);
            }
            lbAvatars.SelectedIndex = -1;

            if ((ShowDialog() == true) && (lbAvatars.SelectedItem != null))
            {
                AFilename = (string)(lbAvatars.SelectedItem as Image).Tag;
                return true;
            }
            return false;
        }

        private void AddAvatar(string AFilename)
        {
            Image Avatar = new Image();
            Avatar.Width = 72;
            Avatar.Height = 72;
            Avatar.Tag = AFilename;
            Avatar.Source = BitmapFrame.Create(new Uri(AFilename), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            lbAvatars.Items.Add(Avatar);
            lbAvatars.SelectedItem = Avatar;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog AOpenFileDlg = new OpenFileDialog();
            AOpenFileDlg.Filter = "Image Files|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
            if (AOpenFileDlg.ShowDialog(this) == true)
            {
                // A new name, so that no avatar another profile uses is replaced.
                string strAvatarFile = Util.GetSaveGuidFullName(GetAvatarFolder(), ".png");
                PngBitmapEncoder Encoder = new PngBitmapEncoder();
                Encoder.Frames.Add(BitmapFrame.Create(new Uri(AOpenFileDlg.FileName), BitmapCreateOptions.None, BitmapCacheOption.OnLoad));
                using (FileStream Stream = new FileStream(strAvatarFile, FileMode.Create))
                    Encoder.Save(Stream);
                AddAvatar(strAvatarFile);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = (lbAvatars.SelectedItem != null);
        }

        private void lbAvatars_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lbAvatars.SelectedItem != null)
                DialogResult = true;
        }
    }
}
