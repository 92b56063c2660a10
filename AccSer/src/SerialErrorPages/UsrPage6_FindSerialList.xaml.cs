/*
 * Shows the serials of the user returned by login, so one can be activated on this device or a new
 * one ordered. Start must run before the buttons are used, because it stores the user that
 * btnOrder_Click sends.
 */
using AccSer.Api;
using AccSer.Helper;
using AccSer.Models;
using System.Windows;

namespace AccSer.SerialErrorPages
{
    /// <summary>
    /// Lists the logged-in user's serials to activate one here, or orders a new serial.
    /// </summary>
    public partial class UsrPage6_FindSerialList : SerialPageBase
    {
        private UserModel user;

        public UsrPage6_FindSerialList()
        {
            InitializeComponent();
        }

        public void Start(UserModel user)
        {
            this.user = user;
            lstSerials.ItemsSource = user.Serials;
        }

        private async void btnActive_Click(object sender, RoutedEventArgs e)
        {
            // With no selection, or an item that is not a SerialModel, the click does nothing.
            if (lstSerials.SelectedItem is SerialModel serial)
            {
                await activateSerial(serial.SerialNumber);
            }
        }

        private async void btnOrder_Click(object sender, RoutedEventArgs e)
        {
            BusyState.ShowBusy("در حال ثبت سفارش");
            var result = await new SerialService().OrderSerial(user);
            BusyState.Dismiss();
            // A successful order only shows a notice; the page stays open so a serial can still be
            // chosen.
            if (checkResult(result))
            {
                StringHelper.ShowCongratulations("سفارش سریال ثبت شد");
            }
        }
    }
}
