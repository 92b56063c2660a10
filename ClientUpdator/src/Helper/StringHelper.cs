using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Text;

namespace ClientUpdator.Helper
{
    public static class StringHelper
    {
        public static string ToJson(object model)
        {
            return JsonConvert.SerializeObject(model);
        }

        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Reads a file of the update package (Script.scr, TblHelp.tbl, *.data, SqlCommand.cmsq)
        /// under the key the settings give as App.PackageKey.
        /// </summary>
        public static string DecryptString(string cipherText)
        {
            return DecryptString(cipherText, App.PackageKey);
        }

        /// <summary>
        /// The AcSer.Dbx format AccSer shares: AES-256-CBC, key SHA256 and IV MD5 of the UTF-8 key,
        /// UTF-8 text, Base64.
        /// </summary>
        public static string EncryptString(string plainText, string key)
        {
            using (var aes = createAes(key))
            {
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV));
            }
        }

        public static string DecryptString(string cipherText, string key)
        {
            using (var aes = createAes(key))
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), aes.IV));
            }
        }

        /// <summary>
        /// The device token sent as the DeviceToken header: lowercase hex MD5 of the server's
        /// ResponseDeviceId, as AccSer sends it.
        /// </summary>
        public static string ClientEncrypt(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private static Aes createAes(string key)
        {
            var bytes = Encoding.UTF8.GetBytes(key);
            var aes = Aes.Create();
            aes.Key = SHA256.HashData(bytes);
            aes.IV = MD5.HashData(bytes);
            return aes;
        }
    }
}
