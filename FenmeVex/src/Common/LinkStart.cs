/*
 * Splits a launch link into scheme, host and query by hand, then reads four known parameters from
 * the query. A parameter the query lacks stays null.
 */
using System.Collections.Specialized;
using System.Web;

namespace FenmeVex.Common
{
    /// <summary>
    /// A launch link, "scheme://host?query", e.g.
    /// "torrera-caplink://joinMeeting?number=123&amp;loginToken=..&amp;loginPath=..&amp;type=login".
    /// </summary>
    public class LinkStart
    {
        public string Scheme { get; private set; }
        public string Host { get; private set; }
        public string Query { get; private set; }
        public string LoginToken { get; private set; }
        public string LoginPath { get; private set; }
        /// <summary>The link's "type" parameter; "login" for a token login.</summary>
        public string LoginType { get; private set; }
        /// <summary>The meeting number.</summary>
        public string Number { get; private set; }

        public static LinkStart ParseLinkUrl(string url)
        {
            LinkStart link = new LinkStart();
            int schemeEnd = url.IndexOf("://");
            // Without "://" the whole url counts as the rest and the scheme is empty.
            string rest = schemeEnd < 0 ? url : url.Substring(schemeEnd + 3);
            link.Scheme = schemeEnd < 0 ? string.Empty : url.Substring(0, schemeEnd);
            int queryStart = rest.IndexOf('?');
            link.Query = queryStart < 0 ? string.Empty : rest.Substring(queryStart + 1);
            link.Host = (queryStart < 0 ? rest : rest.Substring(0, queryStart)).Split('/')[0];

            // The query is decoded here, so escaped values such as a token with "%2B" come back
            // unescaped.
            NameValueCollection query = HttpUtility.ParseQueryString(link.Query);
            link.LoginToken = query.Get("loginToken");
            link.LoginPath = query.Get("loginPath");
            link.LoginType = query.Get("type");
            link.Number = query.Get("number");
            return link;
        }
    }
}
