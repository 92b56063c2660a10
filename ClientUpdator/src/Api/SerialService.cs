/*
 * Fetches the server date and a serial from the server, and both calls attach App.DeviceToken as a
 * DeviceToken header when one is set. Each call builds its own HttpClient and returns the server's
 * ErrorExceptionResult unchanged on HTTP 200. Otherwise it reports failure in a fresh result. A
 * non-200 status fills ErrorCode. An exception while sending or reading fills ErrorMessage with
 * the full exception text. An earlier exception fills it with the message only.
 */
using ClientUpdator.Helper;
using ClientUpdator.Models;

using Newtonsoft.Json;

using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace ClientUpdator.Api
{
    public class SerialService
    {
        /// <summary>
        /// Sends a GET to {BaseUrl}/Serial/ServerDate with no body.
        /// </summary>
        internal async Task<ErrorExceptionResult<DateModel>> ServerDateAsync()
        {
            var retOut = new ErrorExceptionResult<DateModel>();

            string url = $"{App.BaseUrl}/Serial/ServerDate";


            try
            {
                Uri webapi = new Uri(url);

                using (var client = new HttpClient())
                {
                    if (!string.IsNullOrEmpty(App.DeviceToken))
                    {
                        client.DefaultRequestHeaders.Add("DeviceToken", App.DeviceToken);
                    }
                    try
                    {
                        using (HttpResponseMessage result = await client.GetAsync(webapi))
                        {
                            // Only exactly 200 counts as success. Other 2xx codes fall into the
                            // failure branch with ErrorCode set and the body left unread.
                            if (result.StatusCode == HttpStatusCode.OK)
                            {
                                string response = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
                                retOut = StringHelper.ToObject<ErrorExceptionResult<DateModel>>(response);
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
                        // Exceptions from sending or reading, such as timeouts, keep the full
                        // stack text in ErrorMessage.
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

        /// <summary>
        /// POSTs the model as JSON to {BaseUrl}/Serial/GetSerial. A null model sends an empty body
        /// that is still labelled as JSON.
        /// </summary>
        public async Task<ErrorExceptionResult<SerialModel>> GetSerial(SerialModel model)
        {
            var retOut = new ErrorExceptionResult<SerialModel>();

            try
            {
                Uri webapi = new Uri(App.BaseUrl + "/Serial/GetSerial");

                using (var client = new HttpClient())
                {
                    if (!string.IsNullOrEmpty(App.DeviceToken))
                    {
                        client.DefaultRequestHeaders.Add("DeviceToken", App.DeviceToken);
                    }
                    // Serialization runs outside the inner try, so a failure in ToJson is caught
                    // by the outer catch and keeps only the exception message.
                    string jsonParam="";
                    if (model != null)
                    {
                        jsonParam = StringHelper.ToJson(model);
                    }
                    var content = new StringContent(jsonParam, Encoding.UTF8, "application/json");
                    try
                    {
                        using (HttpResponseMessage result = await client.PostAsync(webapi, content))
                        {
                            if (result.StatusCode == HttpStatusCode.OK)
                            {
                                string response = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
                                retOut = StringHelper.ToObject<ErrorExceptionResult<SerialModel>>(response);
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
