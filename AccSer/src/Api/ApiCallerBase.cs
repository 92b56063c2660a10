/*
 * Wraps the HTTP calls to a REST backend for one model type T. Each call method builds a URL from
 * BaseUrl, the per-instance ModuleControlerUrl and an optional action and id. It copies headers
 * onto a new HttpClient, sends a GET, POST, PUT or DELETE (with a JSON body where there is one),
 * and deserializes a 200 reply into ErrorExceptionResult. Every call method first runs
 * SetAuthorizationToken, which writes the current App user and device tokens into BaseHeaders, so
 * the tokens travel only with calls that send that dictionary. Failures do not throw; they come
 * back as IsSuccess false plus ErrorCode or ErrorMessage, and Ping gives a separate ICMP
 * reachability check.
 */
using AccSer.Helper;
using AccSer.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace AccSer.Api
{
    /// <summary>
    /// Generic base for per-module API callers; T is constrained to ModelBase so Upsert can read
    /// model.Id to choose between create and update.
    /// </summary>
    public class ApiCallerBase<T> where T : ModelBase
    {
        #region [- Properties -]  
        /// <summary>
        /// Per-instance header set that SetAuthorizationToken fills and the call methods copy onto
        /// each new HttpClient; entries with an empty key or value are skipped when copied, and
        /// values persist across calls until overwritten.
        /// </summary>
        internal Dictionary<string, string> BaseHeaders = new Dictionary<string, string>();

        /// <summary>
        /// These static properties read App on every access, so a token or base URL changed on App
        /// is picked up by the next call without rebuilding the caller.
        /// </summary>
        public static string UserToken => App.UserToken;
        public static string DeviceToken => App.DeviceToken;
        private static string _DeviceId;


        public static string DeviceId => App.DeviceId;
        public static string BaseUrl => App.BaseUrl;
        #endregion

        #region [- Public Method -]
        /// <summary>
        /// Upserts the two token headers into BaseHeaders; an empty or null argument leaves any
        /// earlier value for that header in place rather than clearing it, so a token once stored
        /// keeps being sent.
        /// </summary>
        public void SetAuthorizationToken(string token, string deviceToken)
        {
            // Indexer assignment would also add a missing key; the ContainsKey branch only makes
            // the overwrite-or-add intent explicit and avoids the duplicate-key exception that Add
            // alone would throw.
            if (!string.IsNullOrEmpty(deviceToken))
            {
                if (BaseHeaders.ContainsKey("DeviceToken"))
                    BaseHeaders["DeviceToken"] = deviceToken;
                else
                    BaseHeaders.Add("DeviceToken", deviceToken);
            }
            if (!string.IsNullOrEmpty(token))
            {
                if (BaseHeaders.ContainsKey("Token"))
                    BaseHeaders["Token"] = token;
                else
                    BaseHeaders.Add("Token", token);
            }
        }
        /// <summary>
        /// Runs the blocking Ping on a thread-pool thread so a caller on the UI thread is not held
        /// for up to the two timeouts combined.
        /// </summary>
        public async Task<bool> PingAsync()
        {
            return await Task.Run(() => Ping());
        }

        /// <summary>
        /// Returns true when either of two hosts answers an ICMP echo; the second host is tried
        /// only after the first fails, so a full failure can block for about 5 plus 25 seconds, and
        /// any exception (no network stack, invalid host) yields false.
        /// </summary>
        public bool Ping()
        {
            try
            {
                Ping pingSender = new Ping();
                PingOptions options = new PingOptions();
                options.DontFragment = true;
                // The payload is the current time as ASCII text; its content is not checked in the
                // reply, only the status is.
                string data = DateTime.Now.ToString();
                byte[] buffer = Encoding.ASCII.GetBytes(data);
                // Timeout is in milliseconds for Ping.Send: 5000 gives the first host five
                // seconds.
                int timeout = 5000;
                PingReply reply = pingSender.Send("8.8.8.8", timeout, buffer, options);
                if (reply.Status == IPStatus.Success)
                    return true;

                // The second attempt gets a longer 25-second window before the method gives up.
                timeout = 25000;
                reply = pingSender.Send("203.0.113.10", timeout, buffer, options);
                if (reply.Status == IPStatus.Success)
                    return true;

                return false;
            }
            catch (Exception)
            {
                // Catching every exception means callers cannot tell a missing network from an
                // error in the ping itself; both read as false.
                return false;
            }
        }
        #endregion

        #region [- Protected Method -]
        /// <summary>
        /// Path segment of the module controller appended to BaseUrl by every call method except
        /// UploadFile; if it is null, interpolation yields an empty segment, e.g. "base//Page?...".
        /// </summary>
        public string ModuleControlerUrl { get; set; }
        /// <summary>
        /// Chooses create or update by Id: 0 sends a POST and any other value a PUT, both to the
        /// module root because the action name is empty, e.g. Id 0 goes to POST
        /// "{BaseUrl}/{Module}" and Id 7 to PUT on the same URL with the model in the body.
        /// </summary>
        internal async Task<ErrorExceptionResult<T>> Upsert(T model)
        {
            // BaseHeaders is passed as the header set, and since CallApiPostAsync refreshes the
            // tokens in that same dictionary before copying it, the current tokens are included.
            if (model.Id == 0)
                return await CallApiPostAsync<T, T>("", model, BaseHeaders);
            else
                return await CallApiPutAsync<T>("", model, BaseHeaders);
        }
        /// <summary>
        /// Posts one file as multipart form data to a fixed upload endpoint and returns the
        /// server's ErrorExceptionResult&lt;UpdateModel&gt;; the whole file is read into memory
        /// first, so its size is bounded by available memory.
        /// </summary>
        internal async Task<ErrorExceptionResult<UpdateModel>> UploadFile(string filePath)
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            // The URL ignores ModuleControlerUrl: every caller instance uploads to the same
            // "{BaseUrl}/Upload/Upload".
            string api = $"{BaseUrl}/Upload/Upload";
            ErrorExceptionResult<UpdateModel> retOut = new ErrorExceptionResult<UpdateModel>();
            try
            {
                Uri url = new Uri(api);
                // A new handler and client are created and disposed on every call, so headers
                // added to DefaultRequestHeaders never carry over to the next request.
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                // Here the header copy sits inside the inner try, so a header value rejected by
                // DefaultRequestHeaders.Add is reported with the full ex.ToString() text, not just
                // the message.
                try
                {
                    // Adding custom headers.  
                    if (BaseHeaders != null && BaseHeaders.Count > 0)
                        foreach (var head in BaseHeaders)
                            if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                                client.DefaultRequestHeaders.Add(head.Key, head.Value);

                    using var form = new MultipartFormDataContent();

                    // A missing or unreadable file throws here and lands in the inner catch,
                    // returning IsSuccess false with the exception text.
                    byte[] data = await System.IO.File.ReadAllBytesAsync(filePath);
                    using var fileContent = new ByteArrayContent(data);
                    // The file part's own content type is set to multipart/form-data; the outer
                    // form content carries its own boundary header separately.
                    fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data");
                    // The part is named "file" and carries only the file name, not the directory,
                    // e.g. "C:\\docs\\a.pdf" is sent as "a.pdf".
                    form.Add(fileContent, "file", Path.GetFileName(filePath));
                    using (HttpResponseMessage result = await client.PostAsync(url, form))
                    {
                        // Only exactly 200 counts as success; on it the server's body replaces
                        // retOut entirely, so IsSuccess and messages come from the server's JSON.
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

                            retOut = StringHelper.ToObject<ErrorExceptionResult<UpdateModel>>(strData);
                            return retOut;
                        }
                        else
                        {
                            // Unlike the other call methods, this branch leaves ErrorCode unset,
                            // so callers see a failure with neither status code nor message.
                            retOut.IsSuccess = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    retOut.IsSuccess = false;
                    // Compares the exact English exception message for an unresolvable host and
                    // substitutes a fixed Persian user message; on a system whose messages are
                    // localized differently the comparison fails and the full exception text is
                    // returned instead.
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
                }
            }
            catch (Exception ex)
            {
                // The outer catch mainly sees failures before the request, such as a malformed
                // BaseUrl making new Uri throw; it keeps only ex.Message.
                retOut.IsSuccess = false;
                retOut.ErrorMessage = ex.Message;
            }
            return retOut;
        }
        /// <summary>
        /// Fetches a page of T records with a GET; a null or empty actionName becomes "Page", and
        /// the page number and filter go into the query string.
        /// </summary>
        internal async Task<ErrorExceptionResult<T>> CallApiGetAllAsync(string actionName, int pageNumber, string filter)
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<T> retOut = new ErrorExceptionResult<T>();
            if (string.IsNullOrEmpty(actionName))
                actionName = "Page";
            // Defaults to the "Page" action when none is given. pageNumber and filter are placed
            // into the query string as they are, so a filter holding URL-reserved characters
            // reaches the server as is; e.g. page 2 and filter "abc" give
            // ".../Page?page=2&filter=abc".
            string api = $"{BaseUrl}/{ModuleControlerUrl}/{actionName}?page={pageNumber}&filter={filter}";
            string strRequest = string.Empty;
            api += strRequest;
            try
            {
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                try
                {
                    // Adding custom headers.  
                    if (BaseHeaders != null && BaseHeaders.Count > 0)
                        foreach (var head in BaseHeaders)
                            if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                                client.DefaultRequestHeaders.Add(head.Key, head.Value);

                    // The reply is parsed only on status 200; any other status, such as 201 or
                    // 404, is reported as a failure carrying that status in ErrorCode and no body.
                    using (HttpResponseMessage result = await client.GetAsync(url))
                    {
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

                            retOut = StringHelper.ToObject<ErrorExceptionResult<T>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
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
        /// Fetches records by POSTing a FilterModel&lt;T&gt; as JSON to
        /// "{BaseUrl}/{Module}/{actionName}"; unlike the paged overload there is no default action,
        /// so an empty actionName posts to "{BaseUrl}/{Module}/".
        /// </summary>
        internal async Task<ErrorExceptionResult<T>> CallApiGetAllAsync(string actionName, FilterModel<T> model)
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<T> retOut = new ErrorExceptionResult<T>();
            string api = $"{BaseUrl}/{ModuleControlerUrl}/{actionName}";
            try
            {
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                try
                {
                    // Adding custom headers.  
                    if (BaseHeaders != null && BaseHeaders.Count > 0)
                        foreach (var head in BaseHeaders)
                            if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                                client.DefaultRequestHeaders.Add(head.Key, head.Value);
                    // A null model sends an empty body still labelled application/json, rather
                    // than the JSON literal null.
                    string strRequest = "";
                    if (model != null)
                        strRequest = StringHelper.ToJson(model);

                    // Initialization.  
                    var httpContent = new StringContent(strRequest, Encoding.UTF8, "application/json");

                    // The filter query uses POST rather than GET, so the filter model travels in
                    // the body and not in the URL.
                    using (HttpResponseMessage result = await client.PostAsync(url, httpContent))
                    {
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

                            retOut = StringHelper.ToObject<ErrorExceptionResult<T>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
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
        /// GETs "{BaseUrl}/{Module}/ServerDate" and returns the server's date wrapped in
        /// ErrorExceptionResult&lt;DateModel&gt;, independent of T.
        /// </summary>
        internal async Task<ErrorExceptionResult<DateModel>> ServerDateAsync()
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<DateModel> retOut = new ErrorExceptionResult<DateModel>();
            string api = $"{BaseUrl}/{ModuleControlerUrl}";
            api += "/ServerDate";
            try
            {
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                // Adding custom headers.  
                if (BaseHeaders != null && BaseHeaders.Count > 0)
                    foreach (var head in BaseHeaders)
                        if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                            client.DefaultRequestHeaders.Add(head.Key, head.Value);
                // The header copy above lies outside this inner try, so an invalid header value
                // goes to the outer catch and is reported with ex.Message only; the same holds for
                // every method below.
                try
                {
                    // Same 200-only rule as the other GETs: other statuses set ErrorCode and
                    // return without reading the body.
                    using (HttpResponseMessage result = await client.GetAsync(url))
                    {
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

                            retOut = StringHelper.ToObject<ErrorExceptionResult<DateModel>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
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
        /// GETs a result of type T2 for one id; the headers sent are exactly the ones passed in, so
        /// the refreshed tokens reach the server only if the caller passes BaseHeaders.
        /// </summary>
        internal async Task<ErrorExceptionResult<T2>> CallApiGetAllAsync<T2>(string actionName, long id, Dictionary<string, string> Headers) where T2 : class
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<T2> retOut = new ErrorExceptionResult<T2>();
            string api = $"{BaseUrl}/{ModuleControlerUrl}";
            // Action and id are appended as path segments: "List" and 5 give
            // "{BaseUrl}/{Module}/List/5", and an empty action gives "{BaseUrl}/{Module}/5".
            if (!string.IsNullOrEmpty(actionName))
                api += "/" + actionName;
            // The id is always appended, including 0 or negative values, e.g. "/0" or "/-1"; no
            // range check is made here.
            api += "/" + id;
            try
            {
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                // Adding custom headers.  
                if (Headers != null && Headers.Count > 0)
                    foreach (var head in Headers)
                        if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                            client.DefaultRequestHeaders.Add(head.Key, head.Value);
                // A timeout or transport failure during GetAsync lands in the catch below with
                // IsSuccess false and either the fixed message or the full exception text.
                try
                {
                    using (HttpResponseMessage result = await client.GetAsync(url))
                    {
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

                            retOut = StringHelper.ToObject<ErrorExceptionResult<T2>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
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
        /// GETs a single T by id from "{BaseUrl}/{Module}/{id}", e.g. id 12 gives ".../Module/12";
        /// there is no action segment.
        /// </summary>
        internal async Task<ErrorExceptionResult<T>> CallApiGetAsync(long id, Dictionary<string, string> Headers)
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<T> retOut = new ErrorExceptionResult<T>();
            // Only the headers argument is sent; SetAuthorizationToken above updates BaseHeaders,
            // which affects this request only when that dictionary is what the caller passed.
            string api = $"{BaseUrl}/{ModuleControlerUrl}/{id}";
            try
            {
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                // Adding custom headers.  
                if (Headers != null && Headers.Count > 0)
                    foreach (var head in Headers)
                        if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                            client.DefaultRequestHeaders.Add(head.Key, head.Value);
                try
                {
                    using (HttpResponseMessage result = await client.GetAsync(url))
                    {
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

                            retOut = StringHelper.ToObject<ErrorExceptionResult<T>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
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
        /// GETs "{BaseUrl}/{Module}/{actionName}" and deserializes into TOutput; actionName is not
        /// checked, so an empty one leaves a trailing slash.
        /// </summary>
        internal async Task<ErrorExceptionResult<TOutput>> CallApiGetAsync<TOutput>(string actionName, Dictionary<string, string> Headers) where TOutput : class
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<TOutput> retOut = new ErrorExceptionResult<TOutput>();
            // The action name is placed into the path as given, so a value holding "?" or "/"
            // changes how the URL is parsed by new Uri.
            string api = $"{BaseUrl}/{ModuleControlerUrl}/{actionName}";
            try
            {
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                // Adding custom headers.  
                if (Headers != null && Headers.Count > 0)
                    foreach (var head in Headers)
                        if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                            client.DefaultRequestHeaders.Add(head.Key, head.Value);
                try
                {
                    using (HttpResponseMessage result = await client.GetAsync(url))
                    {
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

                            retOut = StringHelper.ToObject<ErrorExceptionResult<TOutput>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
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
        /// POSTs a model of any type TInput as JSON and deserializes the reply as TOutput; Upsert
        /// uses this with T for both and an empty action to create a record.
        /// </summary>
        internal async Task<ErrorExceptionResult<TOutput>> CallApiPostAsync<TInput, TOutput>(string actionName, TInput model, Dictionary<string, string> Headers) where TOutput : class
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<TOutput> retOut = new ErrorExceptionResult<TOutput>();
            try
            {
                // The URL is built inside the try, so a malformed BaseUrl is caught by the outer
                // catch and returned as ex.Message instead of thrown.
                string api = $"{BaseUrl}/{ModuleControlerUrl}";
                if (!string.IsNullOrEmpty(actionName))
                    api += "/" + actionName;
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                // Adding custom headers.  
                if (Headers != null && Headers.Count > 0)
                    foreach (var head in Headers)
                        if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                            client.DefaultRequestHeaders.Add(head.Key, head.Value);
                // A null model is sent as an empty body rather than "null"; non-null models are
                // serialized by StringHelper.ToJson.
                string strRequest = "";
                if (model != null)
                    strRequest = StringHelper.ToJson(model);

                // Initialization.  
                var httpContent = new StringContent(strRequest, Encoding.UTF8, "application/json");

                // Only the send and response handling sit in this inner try; serialization
                // failures above are reported by the outer catch with ex.Message only.
                try
                {
                    using (HttpResponseMessage result = await client.PostAsync(url, httpContent))
                    {
                        // Any status other than 200, including 201 Created, is treated as a
                        // failure: IsSuccess becomes false, ErrorCode holds the status and the
                        // body is not read.
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

                            retOut = StringHelper.ToObject<ErrorExceptionResult<TOutput>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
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
        /// Same flow as the two-type POST, but the body type is fixed to T; with an explicit single
        /// type argument this overload is chosen, while Upsert's two type arguments select the
        /// other.
        /// </summary>
        internal async Task<ErrorExceptionResult<TOutput>> CallApiPostAsync<TOutput>(string actionName, T model, Dictionary<string, string> Headers) where TOutput : class
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<TOutput> retOut = new ErrorExceptionResult<TOutput>();
            try
            {
                string api = $"{BaseUrl}/{ModuleControlerUrl}";
                if (!string.IsNullOrEmpty(actionName))
                    api += "/" + actionName;
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                // Adding custom headers.  
                if (Headers != null && Headers.Count > 0)
                    foreach (var head in Headers)
                        if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                            client.DefaultRequestHeaders.Add(head.Key, head.Value);
                string strRequest = "";
                if (model != null)
                    strRequest = StringHelper.ToJson(model);

                // Initialization.  
                var httpContent = new StringContent(strRequest, Encoding.UTF8, "application/json");

                try
                {
                    using (HttpResponseMessage result = await client.PostAsync(url, httpContent))
                    {
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

                            retOut = StringHelper.ToObject<ErrorExceptionResult<TOutput>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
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
        /// PUTs a T model as JSON to "{BaseUrl}/{Module}" or ".../{actionName}"; Upsert calls it
        /// with an empty action for any model whose Id is not 0, so the id travels only inside the
        /// body.
        /// </summary>
        internal async Task<ErrorExceptionResult<TOutput>> CallApiPutAsync<TOutput>(string actionName, T model, Dictionary<string, string> Headers) where TOutput : class
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<TOutput> retOut = new ErrorExceptionResult<TOutput>();
            try
            {
                string api = $"{BaseUrl}/{ModuleControlerUrl}";
                if (!string.IsNullOrEmpty(actionName))
                    api += "/" + actionName;
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                // Adding custom headers.  
                if (Headers != null && Headers.Count > 0)
                    foreach (var head in Headers)
                        if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                            client.DefaultRequestHeaders.Add(head.Key, head.Value);
                string strRequest = "";
                if (model != null)
                    strRequest = StringHelper.ToJson(model);

                // Initialization.  
                var httpContent = new StringContent(strRequest, Encoding.UTF8, "application/json");

                try
                {
                    // The reply handling mirrors the POSTs: 200 is parsed into TOutput, any other
                    // status sets ErrorCode and IsSuccess false.
                    using (HttpResponseMessage result = await client.PutAsync(url, httpContent))
                    {
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
                            retOut = StringHelper.ToObject<ErrorExceptionResult<TOutput>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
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
        /// Sends a DELETE for one id and deserializes the reply into TOutput; there is no body,
        /// only the path.
        /// </summary>
        internal async Task<ErrorExceptionResult<TOutput>> CallApiDeleteAsync<TOutput>(string actionName, long id, Dictionary<string, string> Headers) where TOutput : class
        {
            SetAuthorizationToken(UserToken, DeviceToken);
            ErrorExceptionResult<TOutput> retOut = new ErrorExceptionResult<TOutput>();
            try
            {
                string api = $"{BaseUrl}/{ModuleControlerUrl}";
                if (!string.IsNullOrEmpty(actionName))
                    api += "/" + actionName;
                // The id is always the last segment: action "Remove" and id 9 give
                // "{BaseUrl}/{Module}/Remove/9", and an empty action gives ".../Module/9".
                api += "/" + id;
                Uri url = new Uri(api);
                using var httpClientHandler = new HttpClientHandler();
                using var client = new HttpClient(httpClientHandler);
                // Adding custom headers.  
                if (Headers != null && Headers.Count > 0)
                    foreach (var head in Headers)
                        if (!string.IsNullOrEmpty(head.Key) && !string.IsNullOrEmpty(head.Value))
                            client.DefaultRequestHeaders.Add(head.Key, head.Value);

                try
                {
                    // A 204 No Content reply counts as failure here, since only 200 leads to
                    // reading and deserializing the body.
                    using (HttpResponseMessage result = await client.DeleteAsync(url))
                    {
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string strData = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
                            retOut = StringHelper.ToObject<ErrorExceptionResult<TOutput>>(strData);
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
                    if (ex.Message == "No such host is known.")
                    {
                        retOut.ErrorMessage = "لطفاَ اتصال به اینترنت خود را چک کنید";
                    }
                    else
                        retOut.ErrorMessage = ex.ToString();
                }
            }
            catch (Exception ex)
            {
                retOut.IsSuccess = false;
                retOut.ErrorMessage = ex.Message;
            }
            return retOut;
        }
        #endregion
    }
}
