using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VellaLix.Utils
{
    /// <summary>
    /// Protects passwords and tokens kept in the local store with a key of this user on this
    /// machine, and tells whether a password meets the enhanced password rule. The same text
    /// always gives the same protected form, so a stored entry can be found by it.
    /// </summary>
    public static class PasswordProtection
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(
            Encoding.UTF8.GetBytes("VellaLix|" + Environment.MachineName + "|" + Environment.UserName));

        public static string protect(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            using (var aes = CreateAes())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>Text that cannot be unprotected gives an empty string.</summary>
        public static string unprotect(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            try
            {
                using (var aes = CreateAes())
                {
                    byte[] data = Convert.FromBase64String(text);
                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Key = Key;
            aes.IV = Key.Take(16).ToArray();
            return aes;
        }

        /// <summary>
        /// The enhanced rule: 8 to 64 characters with an upper-case letter, a lower-case letter, a
        /// digit and a symbol.
        /// </summary>
        public static bool IsEnhancePassword(string password)
        {
            return password != null && password.Length >= 8 && password.Length <= 64
                && password.Any(char.IsUpper) && password.Any(char.IsLower) && password.Any(char.IsDigit)
                && password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c));
        }
    }
}
