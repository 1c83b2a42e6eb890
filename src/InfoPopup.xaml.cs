using System.Windows;

namespace Meltazo
{
    /// <summary>
    /// Dialog showing one feature's explanation, closed with OK (or Esc).
    /// </summary>
    public partial class InfoPopup : Window
    {
        public InfoPopup(string ATitle, string AText)
        {
            InitializeComponent();
            Title = ATitle;
            tblkText.Text = AText;
        }
    }
}
