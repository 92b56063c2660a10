using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PRIRORA.TalbeVik.Cryptography
{
    /// <summary>
    /// Holds CryptographyProvider, which callers name as Cryptography.CryptographyProvider.
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// Symmetric encryption of text under a password and a scope: AES with a key derived
        /// (PBKDF2) from the password and the user's or the machine's name, so only the same user
        /// (CurrentUser) or the same machine (LocalMachine) with the same password can decrypt.
        /// The result is Base64 of salt, IV and cipher text.
        /// </summary>
        public static class CryptographyProvider
        {
            /// <returns>Null for null text.</returns>
            public static string Encrypt(string plainText, string password, ProtectionScope protectionScope)
            {
                if (plainText == null)
                {
                    return null;
                }

                var salt = RandomNumberGenerator.GetBytes(SaltLength);
                using (var aes = Aes.Create())
                {
                    aes.Key = DeriveKey(password, protectionScope, salt);
                    aes.GenerateIV();
                    var cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);

                    var stream = new MemoryStream();
                    stream.Write(salt);
                    stream.Write(aes.IV);
                    stream.Write(cipherText);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }

            /// <summary>
            /// Throws CryptographicException when the password, scope or text doesn't match.
            /// </summary>
            public static string Decrypt(string encryptedText, string password, ProtectionScope protectionScope)
            {
                var data = Convert.FromBase64String(encryptedText);
                if (data.Length < SaltLength + IvLength)
                {
                    throw new CryptographicException("The encrypted text is too short.");
                }

                using (var aes = Aes.Create())
                {
                    aes.Key = DeriveKey(password, protectionScope, data.AsSpan(0, SaltLength).ToArray());
                    var plainText = aes.DecryptCbc(data.AsSpan(SaltLength + IvLength), data.AsSpan(SaltLength, IvLength));
                    return Encoding.UTF8.GetString(plainText);
                }
            }

            private static byte[] DeriveKey(string password, ProtectionScope protectionScope, byte[] salt)
            {
                var scopeName = protectionScope == ProtectionScope.CurrentUser
                    ? Environment.UserName + "@" + Environment.MachineName
                    : Environment.MachineName;
                var secret = Encoding.UTF8.GetBytes((password ?? string.Empty) + "\0" + scopeName);
                return Rfc2898DeriveBytes.Pbkdf2(secret, salt, Iterations, HashAlgorithmName.SHA256, KeyLength);
            }

            private const int SaltLength = 16;
            private const int IvLength = 16;
            private const int KeyLength = 32;
            private const int Iterations = 10000;
        }
    }
}
