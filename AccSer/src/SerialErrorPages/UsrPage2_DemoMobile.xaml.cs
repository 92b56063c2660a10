using System.Windows;

namespace AccSer.SerialErrorPages
{
    /// <summary>
    /// Demo request, first step: the mobile number that gets the SMS code.
    /// </summary>
    public partial class UsrPage2_DemoMobile : SerialPageBase
    {
        public UsrPage2_DemoMobile()
        {
            InitializeComponent();
        }

        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (gridForm.IsValid())
            {
                await sendMobile(txtMobile.Text, txtCaptcha.Text, true);
            }
        }
    }
}
