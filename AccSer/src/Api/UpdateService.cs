/*
 * Asks the server for available updates by building its own HTTP request instead of using the
 * inherited call helpers. It posts a JSON filter to the Update module's All action, adds the
 * device token header when one is held, and turns the reply into an ErrorExceptionResult. Every
 * failure path returns a result with IsSuccess false rather than throwing.
 */
using AccSer.Helper;
using AccSer.Models;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace AccSer.Api
{
    public class UpdateService : ApiCallerBase<UpdateModel>
    {
        public UpdateService()
        {
            ModuleControlerUrl = "Update";
        }

        internal async Task<ErrorExceptionResult<UpdateModel>> CheckUpdateAsync(bool loadBeta = false)
        {
            // Yields a URL such as BaseUrl + "/Update/All".
            var prefix = "All";

            // The loadBeta flag travels to the server as LoadAllData, so passing true widens the
            // lookup.
            FilterModel<UpdateModel> _filter = new FilterModel<UpdateModel>() { Filter = "TortaRex_DESKTOP", LoadAllData = loadBeta };
            ErrorExceptionResult<UpdateModel> retOut = new ErrorExceptionResult<UpdateModel>();
            var rurl = App.BaseUrl + $"/{ModuleControlerUrl}/{prefix}";
            try
            {
                var uri = new Uri(rurl);
                using (var handler = new HttpClientHandler())
                {
                    using (var client = new System.Net.Http.HttpClient(handler))
                    {
                        try
                        {
                            string json = "";
                            if (_filter != null)
                            {
                                json = StringHelper.ToJson(_filter);
                            }

                            // The header is sent only when DeviceLogin has already stored a device
                            // token; otherwise the request goes out without it.
                            if (!string.IsNullOrEmpty(App.DeviceToken))
                            {
                                client.DefaultRequestHeaders.Add("DeviceToken", App.DeviceToken);
                            }

                            StringContent queryString = new StringContent(json, Encoding.UTF8, "application/json");
                            
                            using (var response = await client.PostAsync(uri, queryString))
                            {
                                // Only status 200 is parsed; any other code, including other 2xx
                                // codes, is recorded in ErrorCode with IsSuccess false.
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                    // The body is deserialized straight into the result, so the
                                    // server's own IsSuccess, item and messages pass through as
                                    // sent.
                                    retOut = StringHelper.ToObject<ErrorExceptionResult<UpdateModel>>(result);
                                    return retOut;
                                }
                                else
                                {
                                    retOut.IsSuccess = false;
                                    retOut.ErrorCode = response.StatusCode;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors from the request or parsing keep the full exception text,
                            // stack included.
                            retOut.IsSuccess = false;
                            retOut.ErrorMessage = ex.ToString();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Errors raised before the client exists, such as a malformed base URL, keep only
                // the message.
                retOut.IsSuccess = false;
                retOut.ErrorMessage = err.Message;
            }
            return retOut;
        }
    }
}
