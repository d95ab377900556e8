using System;
using System.Text.RegularExpressions;

namespace FenmeVex.Util
{
    public static class StringHelper
    {
        /// <summary>Whether text is well-formed Base64.</summary>
        public static bool IsBase64Encode(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length % 4 != 0 || !Regex.IsMatch(text, "^[A-Za-z0-9+/]*={0,2}$"))
            {
                return false;
            }
            try
            {
                Convert.FromBase64String(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
