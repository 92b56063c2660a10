using System.Windows;

namespace AccSer.SerialErrorPages
{
    /// <summary>
    /// Finding the user's serials, first step: the mobile number they were bought with.
    /// </summary>
    public partial class UsrPage5_FindSerialMobile : SerialPageBase
    {
        public UsrPage5_FindSerialMobile()
        {
            InitializeComponent();
        }

        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (gridForm.IsValid())
            {
                await sendMobile(txtMobile.Text, txtCaptcha.Text, false);
            }
        }
    }
}
