/*
 * Asks the server for updates by POSTing a filter to {BaseUrl}/{ModuleControlerUrl}/All, with
 * App.DeviceToken attached as a header when it is set. On HTTP 200 the server's
 * ErrorExceptionResult is returned as is. Otherwise a fresh result carries ErrorCode, or
 * ErrorMessage with the full text for request failures and only the message for a malformed URL.
 */
using ClientUpdator.Helper;
using ClientUpdator.Models;

using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ClientUpdator.Api
{
    public class UpdateService
    {
        /// <summary>
        /// This is the controller segment of the request path, so changing it sends the request to
        /// a different endpoint.
        /// </summary>
        public string ModuleControlerUrl { get; set; } = "Update";

        internal async Task<ErrorExceptionResult<UpdateModel>> CheckUpdateAsync(bool loadBeta = false)
        {
            string methodName = "All";
            FilterModel<UpdateModel> model = new FilterModel<UpdateModel>();
            // The filter value is the same on every call, and only loadBeta changes the request
            // body.
            model.Filter = "TortaRex_DESKTOP";
            // The loadBeta flag travels as LoadAllData. The default of false leaves it off.
            model.LoadAllData = loadBeta;

            var retOut = new ErrorExceptionResult<UpdateModel>();
            string url = $"{App.BaseUrl}/{ModuleControlerUrl}/{methodName}";

            try
            {
                Uri webapi = new Uri(url);

                using (var client = new HttpClient())
                {
                    try
                    {
                        string jsonParam = "";
                        if (model != null)
                        {
                            jsonParam = StringHelper.ToJson(model);
                        }

                        if (!string.IsNullOrEmpty(App.DeviceToken))
                        {
                            client.DefaultRequestHeaders.Add("DeviceToken", App.DeviceToken);
                        }

                        var content = new StringContent(jsonParam, Encoding.UTF8, "application/json");
                        using (HttpResponseMessage result = await client.PostAsync(webapi, content))
                        {
                            if (result.StatusCode == HttpStatusCode.OK)
                            {
                                string response = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
                                retOut = StringHelper.ToObject<ErrorExceptionResult<UpdateModel>>(response);
                                return retOut;
                            }
                            else
                            {
                                retOut.IsSuccess = false;
                                retOut.ErrorCode = result.StatusCode;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        retOut.IsSuccess = false;
                        retOut.ErrorMessage = ex.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                retOut.IsSuccess = false;
                retOut.ErrorMessage = ex.Message;
            }

            return retOut;
        }

    }
}
