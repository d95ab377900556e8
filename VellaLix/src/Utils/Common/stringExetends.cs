/*
 * String extensions that filter characters or keep a tail; each builds a new string and leaves the
 * input unchanged.
 */
using System.Linq;
using System.Text;

namespace VellaLix.Utils.Common
{
    public static class stringExetends
    {
        public static string RemoveSpecialCharacters(this string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                // Only these four characters are dropped, so "a#b?c" becomes "abc" while other
                // punctuation is kept.
                if (c != '#' && c != '\\' && c != '&' && c != '?')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public static string GetLast(this string source, int tail_length)
        {
            // The test is strictly less than, so "abcdef" with 2 gives "ef", while 6 or more
            // returns the whole string.
            if (tail_length < source.Length)
                return source.Substring(source.Length - tail_length);
            return source;
        }

        /// <summary>
        /// Drops every whitespace character, for example " 138 0013 " gives "1380013".
        /// </summary>
        public static string RemoveWhiteSpace(this string str)
        {
            return new string(str.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }
    }
}
