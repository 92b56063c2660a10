/*
 * Checks the SMS code by logging in with the user built on the mobile page, then branches on the
 * isDemo flag that Start stored. Start runs each time the page opens and empties the code box, so
 * an earlier code is not sent again.
 */
using AccSer.Api;
using AccSer.Models;
using System.Windows;

namespace AccSer.SerialErrorPages
{
    /// <summary>
    /// Logs the user in with the SMS code, then goes on to the demo form or to the user's serials.
    /// </summary>
    public partial class UsrPage8_EnterSmsValue : SerialPageBase
    {
        private UserModel user;
        private bool isDemo;

        public UsrPage8_EnterSmsValue()
        {
            InitializeComponent();
        }

        public void Start(UserModel user, bool isDemo)
        {
            this.user = user;
            this.isDemo = isDemo;
            txtSmsValue.Text = "";
        }

        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (!gridForm.IsValid())
            {
                return;
            }
            // The code is written onto the same user object that sendMobile built.
            user.SmsValue = txtSmsValue.Text;
            BusyState.ShowBusy("در حال بررسی کد تایید");
            var result = await new UserService().LoginAsync(user);
            BusyState.Dismiss();
            if (!checkResult(result))
            {
                return;
            }
            if (isDemo)
            {
                // The demo path keeps the local user, and Start is awaited so the provinces load
                // before the page is shown.
                await ParentCtrl.demoCityPage.Start(user);
                ParentCtrl.ShowChild(ParentCtrl.demoCityPage);
            }
            else
            {
                // The user returned by login is used for its serial list; if the server returns no
                // item, the local user is passed instead.
                ParentCtrl.findSerialListPage.Start(result.Item ?? user);
                ParentCtrl.ShowChild(ParentCtrl.findSerialListPage);
            }
        }
    }
}
