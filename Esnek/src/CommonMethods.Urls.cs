/*
 * Request helpers for a Web Forms site: finding a control in the control tree by ID or by one of
 * its CSS class names, checking a user's role with a count query against the site database,
 * reading query-string values as text or integers, rewriting a URL's query string and anchor, and
 * building the current page's address. QueryString turns a missing request or key into an empty
 * string, and both QueryStringInt overloads build on that. GetThisPageURL combines GetSiteURL and
 * UseSecureConnection. StripHtmlTags and GetNormalizedUrl are pure string functions that return
 * null for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web.Configuration;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Collections;
using System.Data;
using System.Web.UI;
using Esnek.BLL;
using System.Web;
using System.Runtime.CompilerServices;

using SubSonic.Query;
using SubSonic.DataProviders;
using System.Web.UI.WebControls;
using HtmlAgilityPack;

public static partial class CommonMethods
{
    /// <summary>
    /// Rekürsif olarak, bir kontrolda aranan bir kontrol bulunur.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Control FindControlRecursive(Control Root, string ID, bool UseCssClass)
    {
        string[] classNames;
        string className = null;
        IEnumerator children;
        Control control;
        Control found;

        // When UseCssClass is true, ID is matched only against class names and Root.ID is ignored.
        if (UseCssClass)
        {
            // A Zone's classes are read from its Container's class attribute. A control that is
            // neither a Zone nor a WebControl leaves className null, so only its children are
            // searched.
            if (Root is Zone)
            {
                className = ((Zone)Root).Container.Attributes["class"];
            }
            else if (Root is WebControl)
            {
                className = ((WebControl)Root).CssClass;
            }

            if (className != null && className.Trim() != string.Empty)
            {
                // A whole-string match catches a single-class value. For "box wide" with ID
                // "wide", the check falls through to the split loop below.
                if (className == ID)
                {
                    return Root;
                }

                // Splitting on a single space means double spaces give empty entries, which never
                // match a non-empty ID. Tabs are not treated as separators.
                classNames = className.Split(' ');
                for (int i = 0; i < classNames.Length; i++)
                {
                    string cn = classNames[i];
                    if (cn == ID)
                    {
                        return Root;
                    }
                }
            }
        }
        else
        {
            if (Root.ID == ID)
            {
                return Root;
            }
        }

        // The search is depth-first with the parent checked before its children, so the first
        // match in tree order wins. Null comes back only after the whole subtree has been
        // searched.
        children = Root.Controls.GetEnumerator();
        while (children.MoveNext())
        {
            control = (Control)children.Current;
            found = FindControlRecursive(control, ID, UseCssClass);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// UserID'ye sahip kullanıcı, Role rolünde mi?
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsUserInRole(string UserID, string Role)
    {
        IDataProvider provider;
        string sql;
        QueryCommand cmd;
        object result;

        // The connection is taken from the SubSonic provider named "sitesqlprovider".
        provider = ProviderFactory.GetProvider("sitesqlprovider");
        sql = @"select count(*) 
                from [User] 
                inner join UserRole on [User].UserID = UserRole.UserID
                inner join Role on UserRole.RoleID = Role.RoleID
                where [User].UserID = @userID
                and Role.Value = @value";

        cmd = new QueryCommand(sql, provider);
        // The user id arrives as a string but is sent as an Int32 parameter.
        cmd.AddParameter("userID", UserID, DbType.Int32, ParameterDirection.Input);
        cmd.AddParameter("value", Role, DbType.String, ParameterDirection.Input);
        result = provider.ExecuteScalar(cmd);
        // A count above zero means at least one matching User, UserRole and Role row. A null or
        // DBNull result counts as not in the role.
        return result != null && result != DBNull.Value && Convert.ToInt32(result) > 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string QueryString(string Name)
    {
        string s;
        // bad query strings pull back null, which causes errors;
        if (HttpContext.Current != null
            && HttpContext.Current.Request.QueryString[Name] != null)
        {
            s = HttpContext.Current.Request.QueryString[Name].ToString();
        }
        else
        {
            // An empty string, never null, is returned for a missing context or key, so callers
            // can Trim the result directly.
            s = string.Empty;
        }
        return s;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int QueryStringInt(string Name)
    {
        string s;
        int i;

        s = QueryString(Name).Trim();
        // A failed TryParse leaves i at zero, so "abc", "", or an out-of-range number all give 0.
        int.TryParse(s, out i);
        return i;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int QueryStringInt(string Name, int DefaultValue)
    {
        string s;
        int result;

        s = QueryString(Name).Trim();
        // Only an empty or blank value uses DefaultValue. A non-numeric value like "abc" makes
        // int.Parse throw FormatException, and an out-of-range one throws OverflowException.
        if (s.Length <= 0)
        {
            result = DefaultValue;
        }
        else
        {
            result = int.Parse(s);
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ModifyQueryString(string url, string queryStringModification, string targetLocationModification)
    {
        StringBuilder sb;
        string[] queryStringParts;
        string queryParam;
        string[] queryParamParts;
        int index;
        string queryStringValue;
        string locationValue;
        string finalUrl;
        Dictionary<string, string> queryStringNameValuePairs;

        queryStringValue = string.Empty;
        locationValue = string.Empty;

        // Extract the location portion of the target url
        if (url.Contains("#"))
        {
            // The anchor is cut off first so that a '?' inside the fragment is not taken as the
            // query start. "p.aspx?a=1#top" leaves locationValue "top" and url "p.aspx?a=1".
            locationValue = url.Substring(url.IndexOf('#') + 1);
            url = url.Substring(0, url.IndexOf('#'));
        }

        // Chop the query string
        if (url.Contains("?"))
        {
            queryStringValue = url.Substring(url.IndexOf('?') + 1);
            url = url.Substring(0, url.IndexOf('?'));
        }

        // Handle modifications
        if (!string.IsNullOrEmpty(queryStringModification))
        {
            if (string.IsNullOrEmpty(queryStringValue))
            {
                // With no existing query, the modification is used verbatim without being parsed.
                queryStringValue = queryStringModification;
            }
            else
            {
                // If the URL already has a querystring, break this into a dictionary 
                // for easy replacment
                queryStringNameValuePairs = new Dictionary<string, string>();
                // Existing pairs go into the dictionary. A repeated name overwrites the earlier
                // one, so "a=1&a=2" keeps only a=2.
                queryStringParts = queryStringValue.Split('&');
                for (index = 0; index < queryStringParts.Length; index++)
                {
                    queryParam = queryStringParts[index];
                    if (!string.IsNullOrEmpty(queryParam))
                    {
                        // A part with no '=' or with more than one is kept whole as a key with a
                        // null value, so "x=1=2" becomes the key "x=1=2".
                        queryParamParts = queryParam.Split('=');
                        if (queryParamParts.Length == 2)
                        {
                            queryStringNameValuePairs[queryParamParts[0]] = queryParamParts[1];
                        }
                        else
                        {
                            queryStringNameValuePairs[queryParam] = null;
                        }
                    }
                }

                // Modifications overwrite existing names and add new ones. With existing "a=1",
                // the modification "a" replaces the value with null, so the output is just "a".
                queryStringParts = queryStringModification.Split('&');
                for (index = 0; index < queryStringParts.Length; index++)
                {
                    queryParam = queryStringParts[index];
                    if (!string.IsNullOrEmpty(queryParam))
                    {
                        // Parse the value and name for the query string part
                        queryParamParts = queryParam.Split('=');
                        if (queryParamParts.Length == 2)
                        {
                            // Append value
                            queryStringNameValuePairs[queryParamParts[0]] = queryParamParts[1];
                        }
                        else
                        {
                            // Keep the name without a value
                            queryStringNameValuePairs[queryParam] = null;
                        }
                    }
                }

                // Build up the query string again
                sb = new StringBuilder();
                // For "p.aspx?a=1&b=2#top" with the modification "b=3&c", the rebuilt query holds
                // a=1, b=3 and a bare c.
                foreach (string key in queryStringNameValuePairs.Keys)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("&");
                    }
                    sb.Append(key);
                    // A null value writes the name without '='.
                    if (queryStringNameValuePairs[key] != null)
                    {
                        sb.Append("=");
                        sb.Append(queryStringNameValuePairs[key]);
                    }
                }
                queryStringValue = sb.ToString();
            }
        }

        if (!string.IsNullOrEmpty(targetLocationModification))
        {
            // A non-empty anchor modification replaces the old anchor; an empty one keeps the
            // anchor that was already there.
            locationValue = targetLocationModification;
        }

        // An empty query or anchor is left out together with its '?' or '#' separator.
        finalUrl = url
            + (string.IsNullOrEmpty(queryStringValue) ? "" : "?" + queryStringValue)
            + (string.IsNullOrEmpty(locationValue) ? "" : "#" + locationValue);

        return finalUrl;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetThisPageURL(bool includeQueryString)
    {
        string url;
        string siteURL;

        url = string.Empty;
        if (HttpContext.Current != null)
        {
            if (!includeQueryString)
            {
                // GetLeftPart(UriPartial.Path) gives scheme, host, port and path, dropping the
                // query and fragment.
                url = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);
            }
            else
            {
                // The scheme follows whether the current request is secure, and the host comes
                // from the request's authority. RawUrl then supplies the path and query as they
                // were requested.
                siteURL = GetSiteURL(UseSecureConnection());
                if (siteURL.EndsWith("?"))
                {
                    // A trailing '?' is trimmed so it does not end up in front of RawUrl's path.
                    siteURL = siteURL.Substring(0, siteURL.Length - 1);
                }
                url = siteURL + HttpContext.Current.Request.RawUrl;
            }
        }

        return url;
    }

    /// <summary>
    /// The address of the site the current request came to, scheme and host (with a non-default
    /// port) and no trailing slash, e.g. "https://example.com".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetSiteURL(bool useSecureConnection)
    {
        return (useSecureConnection ? Uri.UriSchemeHttps : Uri.UriSchemeHttp) + Uri.SchemeDelimiter + HttpContext.Current.Request.Url.Authority;
    }

    /// <summary>
    /// True when the current request came over HTTPS.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool UseSecureConnection()
    {
        // With no current HttpContext, the connection is reported as not secure.
        return HttpContext.Current != null && HttpContext.Current.Request.IsSecureConnection;
    }

    /// <summary>
    /// Removes every HTML tag and comment, keeping the text between them; null gives null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string StripHtmlTags(string html)
    {
        if (html == null)
            return null;
        // The comment alternative is tried first, so "<!-- a > b -->" is removed whole. Singleline
        // lets comments span lines, and the lazy match ends at the first "-->". "<b>Hi</b> there"
        // gives "Hi there"; entities are left undecoded.
        return System.Text.RegularExpressions.Regex.Replace(html, @"<!--.*?-->|<[^>]*>", string.Empty, System.Text.RegularExpressions.RegexOptions.Singleline);
    }

    /// <summary>
    /// Puts a page address in one form for comparing: trimmed, lower case, without query string,
    /// anchor, ".aspx" suffix or trailing slash. "/News/Item.aspx?x=1" gives "/news/item".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetNormalizedUrl(string url)
    {
        if (url == null)
            return null;
        url = url.Trim().ToLowerInvariant();
        // The address is cut at whichever of '?' or '#' comes first.
        int end = url.IndexOfAny(new char[] { '?', '#' });
        if (end >= 0)
            url = url.Substring(0, end);
        // The suffix check runs after lowercasing, so ".ASPX" is removed too.
        if (url.EndsWith(".aspx"))
            url = url.Substring(0, url.Length - ".aspx".Length);
        // All trailing slashes are removed, so "/" becomes an empty string.
        return url.TrimEnd('/');
    }
}
