using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VellaLix.Utils
{
    /// <summary>
    /// Protects passwords and tokens kept in the local store with the current user's data
    /// protection key, and tells whether a password meets the enhanced password rule.
    /// </summary>
    public static class PasswordProtection
    {
        public static string protect(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>Text that cannot be unprotected gives an empty string.</summary>
        public static string unprotect(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception)
            {
                return string.Empty;
            }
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
