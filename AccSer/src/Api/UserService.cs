/*
 * Handles device and user sign-in against the User module and keeps the returned tokens on App,
 * where UpdateService picks up the device token for its header. DeviceLogin stores an encrypted
 * device token only on success, LoginAsync stores the user token only when an item comes back, and
 * CaptchaAsync turns the returned image path into a full address.
 */
using AccSer.Helper;
using AccSer.Models;
using System.Threading.Tasks;

namespace AccSer.Api
{
    /// <summary>
    /// مربوط به سرویس کاربران سایت هستش
    /// </summary>
    public class UserService : ApiCallerBase<UserModel>
    {
        public UserService()
        {
            ModuleControlerUrl = "User";
        }

        public async Task<ErrorExceptionResult<DeviceModel>> DeviceLogin()
        {
            var data = await CallApiPostAsync<DeviceModel, DeviceModel>("DeviceLogin", new DeviceModel()
            {
                DeviceId = DeviceId,
            }, BaseHeaders);
            if (data.IsSuccess == false)
            {
                return data;
            }
            App.DeviceToken = data.Item.ResponseDeviceId.ClientEncrypt();
            return data;
        }

        public async Task<ErrorExceptionResult<UserModel>> LoginAsync(UserModel model)
        {
            var data = await CallApiPostAsync<UserModel, UserModel>("Login", model, BaseHeaders);
            if (data.IsSuccess && data.Item != null)
            {
                App.UserToken = data.Item.Token;
            }
            return data;
        }

        public async Task<ErrorExceptionResult<CaptchaInfoModel>> CaptchaAsync()
        {
            var data = await CallApiGetAsync<CaptchaInfoModel>("Captcha", BaseHeaders);
            if (data.IsSuccess)
            {
                // For example an image path "captcha/1.png" becomes BaseUrl + "/captcha/1.png".
                data.Item.Image = BaseUrl + "/" + data.Item.Image;
            }
            return data;
        }
        /// <summary>
        /// Exposes the inherited DeviceId, the same value DeviceLogin sends.
        /// </summary>
        internal string GetDeviceId()
        {
            return DeviceId;
        }
    }
}
