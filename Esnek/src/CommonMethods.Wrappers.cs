/*
 * Thin forwarding helpers that take loosely typed object arguments, cast each one to the concrete
 * type it needs (Uri, HttpRequest, WebClient, Regex, ContentDataAccess and others), and make a
 * single member access or call. A wrong argument type fails at the cast with InvalidCastException.
 * The NoInlining attribute keeps each helper as a separate call frame.
 */
using System;
using System.Net;
using System.Web;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using Esnek.DAL;
using System.Text;
using System.Globalization;
using Esnek.BLL;

public static partial class CommonMethods {
    [MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetAbsoluteUri(object uri)
	{
		// AbsoluteUri throws InvalidOperationException when the Uri is relative, so callers must
		// pass an absolute one.
		return ((Uri)uri).AbsoluteUri;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetRequestCookies(object request)
	{
		return ((HttpRequest)request).Cookies;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetCookie(object cookies, object name)
	{
		// Casting a null name to string does not throw, so the null is handed on to the
		// collection's indexer.
		return ((HttpCookieCollection)cookies)[(string)name];
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetClientHeaders(object client)
	{
		return ((WebClient)client).Headers;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetCookieName(object cookie)
	{
		return ((HttpCookie)cookie).Name;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetCookieValue(object cookie)
	{
		return ((HttpCookie)cookie).Value;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AddHeader(object headers, System.Net.HttpRequestHeader header, object value)
	{
		((System.Net.WebHeaderCollection)headers).Add(header, (string)value);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object DownloadPage(object client, object address)
	{
		// DownloadString blocks until the whole response is read and throws WebException if the
		// request fails.
		return ((WebClient)client).DownloadString((string)address);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object InvokeGetZoneHtmlWithoutLoader(object zoneName)
	{
		return GetZoneHtmlWithoutLoader((string)zoneName);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object RegexReplace(object regex, object input, object replacement)
	{
		// Every match is replaced. For example, the pattern \s+ with input "a  b" and replacement
		// "-" gives "a-b".
		return ((Regex)regex).Replace((string)input, (string)replacement);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetContextUser(object context)
	{
		return ((HttpContext)context).User;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetPrincipalIdentity(object principal)
	{
		return ((IPrincipal)principal).Identity;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetIdentityName(object identity)
	{
		return ((IIdentity)identity).Name;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object InvokeGetUserProfile(object dataAccess, object userName)
	{
		return ((ContentDataAccess)dataAccess).GetUserProfile((string)userName);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object InvokeGetZone(object dataAccess, object zoneName, bool GetDescendants)
	{
		return ((ContentDataAccess)dataAccess).GetZone((string)zoneName, GetDescendants);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object NormalizeText(object text, System.Text.NormalizationForm form)
	{
		// FormD, for example, turns é into e followed by U+0301, which GetCharCategory reports as
		// NonSpacingMark.
		return ((string)text).Normalize(form);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static UnicodeCategory GetCharCategory(char character)
	{
		return CharUnicodeInfo.GetUnicodeCategory(character);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object AppendChar(object builder, char character)
	{
		// Append returns the same builder it was given, so the result can be used to chain further
		// appends.
		return ((StringBuilder)builder).Append(character);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object InvokeRemoveDiacritics(object text)
	{
		return RemoveDiacritics((string)text);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int GetSortNo(object zone)
	{
		// Returns the int directly, so unlike most helpers here the result is not boxed.
		return ((ZoneBase)zone).SortNo;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void InitializeRuntime()
	{
		Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();
	}
}
