using AccSer.Api;
using AccSer.Helper;
using AccSer.InnerPages;
using AccSer.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace AccSer.SerialErrorPages
{
    /// <summary>
    /// What every page of the serial wizard shares: the wizard's busy state, the wizard that hosts
    /// it, and the steps that end with a serial saved for this device.
    /// </summary>
    public class SerialPageBase : UserControl
    {
        public static readonly DependencyProperty BusyStateProperty =
            DependencyProperty.Register("BusyState", typeof(BusyIndicatorViewModel), typeof(SerialPageBase), new PropertyMetadata(new BusyIndicatorViewModel()));

        public BusyIndicatorViewModel BusyState
        {
            get { return (BusyIndicatorViewModel)GetValue(BusyStateProperty); }
            set { SetValue(BusyStateProperty, value); }
        }

        public UsrSerial ParentCtrl { get; set; }

        /// <summary>
        /// Shows the server's message when a call failed, and returns whether it succeeded.
        /// </summary>
        protected static bool checkResult(ErrorExceptionResult result)
        {
            if (!result.IsSuccess)
            {
                StringHelper.ShowError(string.IsNullOrEmpty(result.ErrorMessage) ? "ارتباط با سرور برقرار نشد" : result.ErrorMessage);
            }
            return result.IsSuccess;
        }

        /// <summary>
        /// Asks the server to activate the serial on this device, then keeps what it returns.
        /// </summary>
        protected async Task activateSerial(string serialNumber)
        {
            BusyState.ShowBusy("در حال فعال سازی سریال");
            var result = await new SerialService().ActiveSerial(new SerialModel()
            {
                SerialNumber = serialNumber,
                SerialDetails = new List<SerialDetailModel>() { new SerialDetailModel() { UniqueDeviceId = App.DeviceId } },
            });
            BusyState.Dismiss();
            if (checkResult(result))
            {
                await saveSerial(result.Item);
            }
        }

        /// <summary>
        /// Writes the serial to AcSer.Dbx, encrypted with the device id, as UsrSerial.CheckData reads it.
        /// </summary>
        protected async Task saveSerial(SerialModel serial)
        {
            var result = await App.MainForm.SaveFileData("AcSer.Dbx", StringHelper.EncryptString(StringHelper.ToJson(serial), App.DeviceId));
            if (checkResult(result))
            {
                ParentCtrl.ShowChild(ParentCtrl.congPage);
            }
        }

        public static readonly DependencyProperty CaptchaProperty =
            DependencyProperty.Register("Captcha", typeof(CaptchaInfoModel), typeof(SerialPageBase), new PropertyMetadata(null));

        /// <summary>
        /// The captcha the mobile pages show and send back.
        /// </summary>
        public CaptchaInfoModel Captcha
        {
            get { return (CaptchaInfoModel)GetValue(CaptchaProperty); }
            set { SetValue(CaptchaProperty, value); }
        }

        /// <summary>
        /// Loads a new captcha picture; a mobile page is shown only when it came.
        /// </summary>
        public async Task<bool> LoadCaptcha()
        {
            BusyState.ShowBusy();
            var result = await new UserService().CaptchaAsync();
            BusyState.Dismiss();
            Captcha = checkResult(result) ? result.Item : null;
            return Captcha != null;
        }

        protected async void btnNewCaptcha_Click(object sender, RoutedEventArgs e)
        {
            await LoadCaptcha();
        }

        /// <summary>
        /// Sends the mobile number and captcha to CheckSerial, which sends the SMS code, then opens
        /// the SMS page.
        /// </summary>
        protected async Task sendMobile(string mobile, string captchaValue, bool isDemo)
        {
            var user = new UserModel()
            {
                MobileNumber = mobile,
                CaptchaKey = Captcha?.Key,
                CaptchaValue = captchaValue,
                DeviceId = App.DeviceId,
            };
            BusyState.ShowBusy("در حال ارسال کد تایید");
            var result = await new SerialService().CheckSerial(user);
            BusyState.Dismiss();
            if (checkResult(result))
            {
                ParentCtrl.enterSmsPage.Start(user, isDemo);
                ParentCtrl.ShowChild(ParentCtrl.enterSmsPage);
            }
        }

        protected void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ParentCtrl.ShowChild(ParentCtrl.selectPage);
        }
    }
}
