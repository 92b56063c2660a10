/*
 * Activates a serial the user types: once gridForm is valid, Next passes the text to
 * activateSerial.
 */
using System.Windows;

namespace AccSer.SerialErrorPages
{
    /// <summary>
    /// Activates a serial the user types in.
    /// </summary>
    public partial class UsrPage3_EnterSerial : SerialPageBase
    {
        public UsrPage3_EnterSerial()
        {
            InitializeComponent();
        }

        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (gridForm.IsValid())
            {
                // Trimmed, so spaces around a pasted serial are not sent.
                await activateSerial(txtSerial.Text.Trim());
            }
        }
    }
}
