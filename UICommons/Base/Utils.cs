using System.Linq;

namespace UICommons.Base
{
    public static class Utils
    {
        /// <summary>
        /// The normal rule: 6 to 16 characters with a letter and a digit. The strong rule: 8 to 16
        /// characters with an upper-case letter, a lower-case letter, a digit and a symbol.
        /// </summary>
        public static bool CheckPasswordRules(string password, bool strongMode)
        {
            if (string.IsNullOrEmpty(password) || password.Length > 16 || password.Any(char.IsWhiteSpace))
            {
                return false;
            }
            if (strongMode)
            {
                return password.Length >= 8 && password.Any(char.IsUpper) && password.Any(char.IsLower)
                    && password.Any(char.IsDigit) && password.Any(c => !char.IsLetterOrDigit(c));
            }
            return password.Length >= 6 && password.Any(char.IsLetter) && password.Any(char.IsDigit);
        }
    }
}
