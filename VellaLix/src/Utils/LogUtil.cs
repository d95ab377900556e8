using System;
using System.Text;

namespace VellaLix.Utils
{
    public static class LogUtil
    {
        /// <summary>Masks private text in logs by writing it as Base64 of its UTF-8 bytes.</summary>
        public static string Base64Log(string text)
        {
            return text == null ? "null" : Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
