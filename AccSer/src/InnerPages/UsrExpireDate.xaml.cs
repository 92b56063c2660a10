/*
 * Decides whether the serial stored in App.Serial has expired, preferring the server's date over
 * the local clock. With no serial or no expiry date the check passes. Otherwise it pings the
 * update service and, if that answers, reads the server date. An expired serial brings the main
 * form back into view on the ExpireDate page and fails the check. From that page, Cancel returns
 * to Loading and starts the accounting program, and the copy button copies the serial number.
 */
using AccSer.Api;
using AccSer.Helper;
using AccSer.Models;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Threading.Tasks;

namespace AccSer.InnerPages
{
    /// <summary>
    /// Interaction logic for UsrExpireDate.xaml
    /// </summary>
    public partial class UsrExpireDate : UserControl
    {
        public UsrExpireDate()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SerialProperty =
          DependencyProperty.Register("Serial", typeof(SerialModel), typeof(UsrExpireDate), new PropertyMetadata(null));

        public SerialModel Serial
        {
            get { return (SerialModel)GetValue(SerialProperty); }
            set { SetValue(SerialProperty, value); }
        }

        /// <summary>
        /// The default BusyIndicatorViewModel in the metadata is one instance shared by every
        /// UsrExpireDate that doesn't set its own.
        /// </summary>
        public static readonly DependencyProperty BusyStateProperty =
            DependencyProperty.Register("BusyState", typeof(BusyIndicatorViewModel), typeof(UsrExpireDate), new PropertyMetadata(new BusyIndicatorViewModel()));

        public BusyIndicatorViewModel BusyState
        {
            get { return (BusyIndicatorViewModel)GetValue(BusyStateProperty); }
            set { SetValue(BusyStateProperty, value); }
        }

        public async Task<ErrorExceptionResult> CheckData()
        {
            if (App.Serial == null || App.Serial.ExpireDate == null)
                return new ErrorExceptionResult() { IsSuccess = true };

            Serial = App.Serial;
            // The local clock is the fallback when the ping fails, or when the server date call
            // fails or returns no item.
            var lastServerDate = DateTime.Now;
            UpdateService upt = new UpdateService();
            var pinResult = await upt.PingAsync();
            if(pinResult)
            {
                var dateResult = await upt.ServerDateAsync();
                if (dateResult.IsSuccess && dateResult.Item != null)
                    lastServerDate = dateResult.Item.Date;
            }

            // The comparison is strict: an expiry exactly equal to the reference date still passes
            // here, whereas UsrSerial marks a serial expired when the server date is greater than
            // or equal to the expiry.
            if (App.Serial.ExpireDate < lastServerDate)
            {
                App.MainForm.ShowAgain();
                App.MainForm.ChangeChildToShow(CurrentWindowState.ExpireDate);
                return new ErrorExceptionResult() { IsSuccess = false };
            }

            return new ErrorExceptionResult() { IsSuccess = true };
        }

        #region Events
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            App.MainForm.ChangeChildToShow(CurrentWindowState.Loading);
            App.MainForm.ExecuteAccounting();
        }

        private void btnCopySerial_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If Serial was never set, the resulting exception is swallowed like any clipboard
                // error.
                Clipboard.SetText(Serial.SerialNumber);
            }
            catch
            {
            }
        }
        #endregion           
    }
}
