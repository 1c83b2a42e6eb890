using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();

            this.lblAppTitle.Content = App.AppTitle;
        }

        public void ShowDialogEx()
        {
            // Fill labels before ShowDialog, which blocks until the window closes.
            InitializeContent();
            DefineWindowSize();
            this.ShowDialog();
        }
        private void DefineWindowSize()
        {
            // The main window sizes to its content, so its Width stays NaN: the actual width is read.
            double MainWindowWidth = Application.Current.MainWindow.ActualWidth;

            double OrigWidth = MeltazoUtil.GetResourceDouble("MainWindowDesignWidth");
            double Ratio = MainWindowWidth / OrigWidth;

            // Fonts scale from the _Original keys, so repeated calls never compound them.
            // Assigning into this.Resources updates every DynamicResource use in the XAML.
            // Example: a main window 1.5 times the design width turns a content width of 400 into
            // 600 and a title font of 16 into 24.
            if (Ratio != 1.0)
            {
                this.Resources["AboutBoxContentDesignWidth"] = Math.Round(GetLocalResourceDouble("AboutBoxContentDesignWidth") * Ratio, 2);

                this.Resources["AboutBoxAppContentDesignHeight"] = Math.Round(GetLocalResourceDouble("AboutBoxAppContentDesignHeight") * Ratio, 2);
                this.Resources["AboutBoxFirmwareContentDesignHeight"] = Math.Round(GetLocalResourceDouble("AboutBoxFirmwareContentDesignHeight") * Ratio, 2);
                this.Resources["AboutBoxOKContentDesignHeight"] = Math.Round(GetLocalResourceDouble("AboutBoxOKContentDesignHeight") * Ratio, 2);
                this.Resources["AboutBoxTitleFontSize"] = Math.Round(GetLocalResourceDouble("AboutBoxTitleFontSize_Original") * Ratio, 2);
                this.Resources["AboutBoxInfoTextFontSize"] = Math.Round(GetLocalResourceDouble("AboutBoxInfoTextFontSize_Original") * Ratio, 2);
            }
        }
        /// <summary>
        /// Gets Local resource double vlaue.
        /// </summary>
        /// <param name="ResName"></param>
        /// <returns></returns>
        public double GetLocalResourceDouble(string ResName)
        {
            // Stays 0 when the key is missing or the value is not a Double, because FindResource
            // and the cast both throw.
            double LocalResDouble = 0;
            try { LocalResDouble = (Double)this.FindResource(ResName); }
            catch (Exception) { }
            return LocalResDouble;
        }
        /// <summary>
        /// Closes the about box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// drag the window by holding th ctitle banner.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down. The transparent background lets
            // the whole title grid catch the click.
            DragWindow(sender, e);
        }
        private void DragWindow(Object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        /// <summary>
        /// Fills in the application title and version and hides the firmware section.
        /// </summary>
        private void InitializeContent()
        {
            this.lblAppTitle.Content = App.AppTitle;
            this.lblSWVersion.Content = MeltazoUtil.GetResourceString("resStrVersion") + " " + Util.GetSoftwareInstalledVersion(App.AppID);

            // Collapsed drops the row's height, so SizeToContent shrinks the window.
            this.gridFirmwareContent.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Closes the about box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Launces URL when the website Uri is clicked.
        /// This is a top level click event that fires up for all hyperlinks.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link in the default browser.
            MeltazoUtil.ProcessStart(e.Uri.AbsoluteUri);
        }
    }
}
