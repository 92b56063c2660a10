/*
 * Wraps the serial-related calls of the remote API, each posting its model under the Serial module
 * with the shared base headers and handing back the caller's result unchanged. Only CreateDemo
 * alters its input before sending, choosing the online status from whether a marker file sits
 * beside the application.
 */
using AccSer.Helper;
using AccSer.Models;
using System;
using System.IO;
using System.Threading.Tasks;

namespace AccSer.Api
{
    public class SerialService : ApiCallerBase<SerialModel>
    {
        public SerialService()
        {
            ModuleControlerUrl = "Serial";
        }

        public async Task<ErrorExceptionResult<UserModel>> CheckSerial(UserModel model)
        {
            var data = await CallApiPostAsync<UserModel, UserModel>("CheckSerial", model, BaseHeaders);
            return data;
        }

        public async Task<ErrorExceptionResult<UserModel>> OrderSerial(UserModel model)
        {
            var data = await CallApiPostAsync<UserModel, UserModel>("OrderSerial", model, BaseHeaders);
            return data;
        }

        public async Task<ErrorExceptionResult<SerialModel>> CreateDemo(UserModel model)
        {
            // Any failure while probing for the file is swallowed, leaving OnlineStatus as the
            // caller set it, and the demo request is still sent.
            try
            {
                // With online.dbx in the application's base directory the demo is requested as
                // OnlineOnly; otherwise as AccAndOnline.
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "online.dbx")))
                {
                    model.OnlineStatus = Models.OnlineStatus.OnlineOnly;
                }
                else
                {
                    model.OnlineStatus = Models.OnlineStatus.AccAndOnline;
                }
            }
            catch
            {

            }
            var data = await CallApiPostAsync<UserModel, SerialModel>("CreateDemo", model, BaseHeaders);
            return data;
        }

        public async Task<ErrorExceptionResult<SerialModel>> ActiveSerial(SerialModel model)
        {
            var data = await CallApiPostAsync<SerialModel, SerialModel>("ActiveSerial", model, BaseHeaders);
            return data;
        }

        public async Task<ErrorExceptionResult<SerialModel>> GetSerial(SerialModel model)
        {
            var data = await CallApiPostAsync<SerialModel, SerialModel>("GetSerial", model, BaseHeaders);
            return data;
        }

    }
}
