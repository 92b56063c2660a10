using AccSer.Api;
using System.Threading.Tasks;
using System.Windows;

namespace AccSer.SerialErrorPages
{
    /// <summary>
    /// First page of the serial wizard: choose a demo, enter a serial, or find one by mobile number.
    /// </summary>
    public partial class UsrPage1_Select : SerialPageBase
    {
        public UsrPage1_Select()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wizard's requests carry the device token, so the device logs in first when it has none.
        /// </summary>
        private async Task<bool> deviceLogin()
        {
            if (!string.IsNullOrEmpty(App.DeviceToken))
            {
                return true;
            }
            BusyState.ShowBusy("در حال اتصال به سرور");
            var result = await new UserService().DeviceLogin();
            BusyState.Dismiss();
            return checkResult(result);
        }

        private async void btnDemo_Click(object sender, RoutedEventArgs e)
        {
            if (await deviceLogin() && await ParentCtrl.demoMobilePage.LoadCaptcha())
            {
                ParentCtrl.ShowChild(ParentCtrl.demoMobilePage);
            }
        }

        private async void btnEnterSerial_Click(object sender, RoutedEventArgs e)
        {
            if (await deviceLogin())
            {
                ParentCtrl.ShowChild(ParentCtrl.enterSerialPage);
            }
        }

        private async void btnFindSerial_Click(object sender, RoutedEventArgs e)
        {
            if (await deviceLogin() && await ParentCtrl.findSerialPage.LoadCaptcha())
            {
                ParentCtrl.ShowChild(ParentCtrl.findSerialPage);
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
