using System;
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
        /// Symmetric encryption of text under a password and a scope: AES-GCM with a key derived
        /// (PBKDF2) from the password and the user's or the machine's name, so only the same user
        /// (CurrentUser) or the same machine (LocalMachine) with the same password can decrypt.
        /// The result is Base64 of salt, nonce, tag and cipher text.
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

                var plainBytes = Encoding.UTF8.GetBytes(plainText);
                var data = new byte[HeaderLength + plainBytes.Length];
                RandomNumberGenerator.Fill(data.AsSpan(0, SaltLength + NonceLength));
                using (var aes = new AesGcm(DeriveKey(password, protectionScope, data.AsSpan(0, SaltLength).ToArray()), TagLength))
                {
                    aes.Encrypt(data.AsSpan(SaltLength, NonceLength), plainBytes, data.AsSpan(HeaderLength), data.AsSpan(SaltLength + NonceLength, TagLength));
                }

                return Convert.ToBase64String(data);
            }

            /// <summary>
            /// Throws CryptographicException when the password, scope or text doesn't match.
            /// </summary>
            public static string Decrypt(string encryptedText, string password, ProtectionScope protectionScope)
            {
                var data = Convert.FromBase64String(encryptedText);
                if (data.Length < HeaderLength)
                {
                    throw new CryptographicException("The encrypted text is too short.");
                }

                var plainBytes = new byte[data.Length - HeaderLength];
                using (var aes = new AesGcm(DeriveKey(password, protectionScope, data.AsSpan(0, SaltLength).ToArray()), TagLength))
                {
                    aes.Decrypt(data.AsSpan(SaltLength, NonceLength), data.AsSpan(HeaderLength), data.AsSpan(SaltLength + NonceLength, TagLength), plainBytes);
                }

                return Encoding.UTF8.GetString(plainBytes);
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
            private const int NonceLength = 12;
            private const int TagLength = 16;
            private const int HeaderLength = SaltLength + NonceLength + TagLength;
            private const int KeyLength = 32;
            private const int Iterations = 10000;
        }
    }
}
