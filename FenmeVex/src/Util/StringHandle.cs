namespace FenmeVex.Util
{
    public static class StringHandle
    {
        /// <summary>
        /// The value that follows key (e.g. "code=") in src, up to the next '&amp;'; empty when
        /// src does not hold key.
        /// </summary>
        public static string AnalysisCommon(string src, string key)
        {
            int start = src?.IndexOf(key) ?? -1;
            if (start < 0)
            {
                return string.Empty;
            }
            start += key.Length;
            int end = src.IndexOf('&', start);
            return end < 0 ? src.Substring(start) : src.Substring(start, end - start);
        }
    }
}
