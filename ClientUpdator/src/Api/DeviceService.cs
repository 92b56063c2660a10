/*
 * Gives the machine a stable identifier, checks whether the internet can be reached, and logs the
 * device in to the server. DeviceId hashes board details read from SMBIOS into a hex string. It is
 * computed on first read and cached in a static field for the life of the process.
 * DeviceLoginAsync posts that id and, on success, stores an encrypted form of the server's reply
 * in App.DeviceToken. The serial and update calls send that token as a DeviceToken header, and
 * leave the header out until a login has succeeded. Ping stands apart from this and only probes
 * two hosts.
 */
using ClientUpdator.Helper;
using ClientUpdator.Models;

using HardwareInformation;

using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ClientUpdator.Api
{
    public class DeviceService
    {
        private static string _DeviceId;
        public static string DeviceId
        {
            get
            {
                // An empty value counts as not yet computed. Once set, the hash is reused, so a
                // hardware change is not picked up until the process restarts.
                if (string.IsNullOrEmpty(_DeviceId))
                {
                    _DeviceId = getDeviceId();
                }
                return _DeviceId;
            }
        }
        public string ModuleControlerUrl { get; set; } = "User";

        private static string getDeviceId()
        {
            MachineInformation info = MachineInformationGatherer.GatherInformation();
            // Name and version are joined with no separator, then ":" and the vendor. For example,
            // name "B", version "2" and vendor "V" give "B2:V". Changing this format changes the
            // id produced for every machine.
            string sys = info.SmBios.BoardName + info.SmBios.BoardVersion + ":" + info.SmBios.BoardVendor;


            string md5 = "";
            using (System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create())
            {
                // Encoding.Unicode is UTF-16 little-endian, so the hashed bytes differ from a
                // UTF-8 encoding of the same text.
                byte[] data = md5Hash.ComputeHash(Encoding.Unicode.GetBytes(sys));
                StringBuilder sBuilder = new StringBuilder();
                for (int i = 0; i < data.Length; i++)
                {
                    // "X2" writes each of MD5's 16 bytes as two uppercase hex digits, so the byte
                    // 10 becomes "0A" and the whole id is 32 characters.
                    sBuilder.Append(data[i].ToString("X2"));
                }
                md5 = sBuilder.ToString();
            }
            return md5;
        }

        public async Task<bool> PingAsync()
        {
            // Runs the blocking Ping on a pool thread, so the caller's thread is not held for the
            // up to roughly 30 seconds that both probes can take.
            return await Task.Run(Ping);
        }

        public bool Ping()
        {
            try
            {
                var pingSender = new System.Net.NetworkInformation.Ping();
                var options = new System.Net.NetworkInformation.PingOptions();

                options.DontFragment = true;

                // The payload is just the current time as ASCII text, and the reply's payload is
                // never checked.
                var data = DateTime.Now.ToString();
                var buffer = System.Text.Encoding.ASCII.GetBytes(data);
                var timeout = 5000;
                var reply = pingSender.Send("8.8.8.8", timeout, buffer, options);
                if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {                   
                    return true;
                }
                else
                {
                    // The fallback host gets 25 seconds on top of the first 5, so a full failure
                    // can take about 30 seconds.
                    timeout =25000;
                    reply = pingSender.Send("203.0.113.10", timeout, buffer, options);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from Send, such as having no network, is reported as false rather
                // than thrown.
                return false;
            }
        }

        /// <summary>
        /// Posts the device id to {BaseUrl}/{ModuleControlerUrl}/DeviceLogin and reports every
        /// failure inside the result rather than by throwing. A non-200 status sets ErrorCode. An
        /// exception while sending or reading sets ErrorMessage to the full exception text. A
        /// malformed URL sets ErrorMessage to the message only.
        /// </summary>
        internal async Task<ErrorExceptionResult<DeviceModel>> DeviceLoginAsync()
        {
            string methodName = "DeviceLogin";
            DeviceModel model = new DeviceModel();
            model.DeviceId = DeviceId;

            var retOut = new ErrorExceptionResult<DeviceModel>();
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

                        // The first login has no token yet, so it goes out without the header.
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
                                retOut = StringHelper.ToObject<ErrorExceptionResult<DeviceModel>>(response);
                                if (retOut.IsSuccess && retOut.Item != null)
                                {
                                    // The token saved is the encrypted ResponseDeviceId, not the
                                    // raw value, and every later request sends it as is.
                                    App.DeviceToken = StringHelper.ClientEncrypt(retOut.Item.ResponseDeviceId);
                                }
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
