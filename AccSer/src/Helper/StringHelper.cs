/*
 * Gathers text helpers: MD5 hashing, AES encryption of stored text, JSON conversion through
 * Newtonsoft.Json, and modal message dialogs. EncryptString and DecryptString derive both the AES
 * key and the IV from one key string, so text encrypted with one key string decrypts only with
 * that same string. The dialog methods all go through show, which builds a WpfErrorDialogModel and
 * blocks on ShowDialog. Only ShowYesNo passes on which button closed the dialog.
 */
using AccSer.Components;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Text;

namespace AccSer.Helper
{
    public static class StringHelper
    {
        /// <summary>
        /// Lowercase hex MD5 of the UTF-8 bytes.
        /// </summary>
        public static string GetMD5(string value)
        {
            // MD5 gives 16 bytes, so the result is always 32 lowercase hex characters.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
        }

        /// <summary>
        /// The token from DeviceLogin is kept and sent as its MD5 hash.
        /// </summary>
        public static string ClientEncrypt(this string value)
        {
            return GetMD5(value);
        }

        /// <summary>
        /// AES-256-CBC: key = SHA256(UTF-8 key), IV = MD5(UTF-8 key); UTF-8 text in, Base64 out.
        /// ClientUpdator reads and writes AcSer.Dbx with the same scheme.
        /// </summary>
        public static string EncryptString(string plainText, string key)
        {
            using (var aes = createAes(key))
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                // CBC with the default PKCS7 padding always pads to whole 16-byte blocks: for
                // example, 5 bytes of text become 16 bytes of ciphertext, which is 24 Base64
                // characters.
                return Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
            }
        }

        public static string DecryptString(string cipherText, string key)
        {
            using (var aes = createAes(key))
            {
                // Invalid Base64 throws FormatException here; a wrong key usually fails the
                // padding check in DecryptCbc and throws CryptographicException.
                byte[] data = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(aes.DecryptCbc(data, aes.IV));
            }
        }

        private static Aes createAes(string key)
        {
            var aes = Aes.Create();
            // SHA-256 gives 32 bytes, exactly an AES-256 key; MD5 gives 16 bytes, exactly one AES
            // block for the IV.
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(key));
            return aes;
        }

        public static T ToObject<T>(string json)
        {
            // Malformed JSON makes Newtonsoft.Json throw instead of returning a value.
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static void ShowError(string description, string title = "")
        {
            show(description, title, WpfErrorDialogModelErrorType.IsError);
        }

        public static void ShowWarning(string description, string title = "")
        {
            show(description, title, WpfErrorDialogModelErrorType.IsWarning);
        }

        public static void ShowCongratulations(string description, string title = "")
        {
            show(description, title, WpfErrorDialogModelErrorType.IsCongratulation);
        }

        public static bool ShowYesNo(string description, string title = "", string yesButton = "تایید", string noButton = "انصراف")
        {
            return show(description, title, WpfErrorDialogModelErrorType.IsYesNo, yesButton, noButton);
        }

        private static bool show(string description, string title, WpfErrorDialogModelErrorType type, string yesButton = "تایید", string noButton = "")
        {
            // Each of the three flags is true only for its own type, so an error dialog has all
            // three false next to its ErrorType.
            var model = new WpfErrorDialogModel()
            {
                Title = title,
                Message = description,
                YesButton = yesButton,
                NoButton = noButton,
                ErrorType = type,
                IsWarning = type == WpfErrorDialogModelErrorType.IsWarning,
                IsCongratulation = type == WpfErrorDialogModelErrorType.IsCongratulation,
                IsYesNo = type == WpfErrorDialogModelErrorType.IsYesNo,
            };
            // ShowDialog returns a nullable bool; closing the dialog any way other than the yes
            // button gives false or null, and both count as false here.
            return new WpfErrorDialog(model).ShowDialog() == true;
        }
    }
}
