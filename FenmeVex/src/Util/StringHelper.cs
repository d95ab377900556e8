/*
 * Checks whether text is Base64 whose bytes decode as strict UTF-8 without control characters.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace FenmeVex.Util
{
    public static class StringHelper
    {
        /// <summary>Whether text is well-formed Base64 of UTF-8 text without control characters.</summary>
        public static bool IsBase64Encode(string text)
        {
            // Rejects wrong lengths and characters outside the alphabet before any decoding is
            // tried.
            if (string.IsNullOrEmpty(text) || text.Length % 4 != 0 || !Regex.IsMatch(text, "^[A-Za-z0-9+/]*={0,2}$"))
            {
                return false;
            }
            try
            {
                // The strict decoder throws on invalid UTF-8 rather than substituting.
                return !new UTF8Encoding(false, true).GetString(Convert.FromBase64String(text)).Any(char.IsControl);
            }
            catch (Exception e) when (e is FormatException || e is DecoderFallbackException)
            {
                return false;
            }
        }
    }
}
