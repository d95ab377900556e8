using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Media;
using VellaLix.Utils;

namespace FenmeVex.View.Utils
{
    public static class AppUtils
    {
        /// <summary>True for the public-cloud build, false for a private-cloud one.</summary>
        public static bool s_IsPub = !VersionUtil.IsPrivateCloudVersion();

        /// <summary>The elements of type T named name below parent in the visual tree.</summary>
        public static IEnumerable<T> FindChild<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T element && element.Name == name)
                {
                    yield return element;
                }
                foreach (T descendant in FindChild<T>(child, name))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>Base64 of UTF-8 text, decoded.</summary>
        public static string Base64ToString(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        /// <summary>Whether the text holds URL escapes such as "%E5".</summary>
        public static bool IsUrlEncode(string text)
        {
            return text != null && Regex.IsMatch(text, "%[0-9A-Fa-f]{2}");
        }

        public static string UrlDecode2String(string text)
        {
            return HttpUtility.UrlDecode(text, Encoding.UTF8);
        }

        /// <summary>The query parameters of url; state is its "state" parameter.</summary>
        public static NameValueCollection ParseUrl(string url, out string state)
        {
            int index = url.IndexOf('?');
            NameValueCollection query = HttpUtility.ParseQueryString(index < 0 ? string.Empty : url.Substring(index + 1));
            state = query.Get("state");
            return query;
        }
    }
}
