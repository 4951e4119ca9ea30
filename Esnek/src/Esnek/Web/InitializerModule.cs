/*
 * Page and zone commands arrive as action strings; each handler checks permissions or saves the
 * submitted object, changes data through ContentDataAccess, and writes a URL as plain text into
 * the response instead of redirecting. Failed permission checks add a message to the session
 * "Messages" list and write no URL. Page-level results are read from the session keys "filename",
 * "UserProfile", "VirtualRoot" and "SiteRoot", so these must be populated earlier in the request.
 * Zone changes, like opening a page, set the owning page's status to 2.
 */
namespace Esnek.Web
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Web;
    using Esnek.BLL;
    using Esnek.DAL;

    public partial class InitializerModule : IHttpModule
    {
        /// <summary>
        /// Actions are compared case-insensitively in separate if blocks; an unknown action writes
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void HandlePage(string action)
        {
            var httpcontext = HttpContext.Current;
            var httprequest = HttpContext.Current.Request;
            var httpresponse = HttpContext.Current.Response;
            var cda = new ContentDataAccess();
            var pagename = string.Empty;
            if (string.Equals(action, "opendef", StringComparison.InvariantCultureIgnoreCase))
            {
                // The page is saved first; when SaveObject returns false, nothing is written.
                if (this.SaveObject(ObjectTypes.Page, true))
                {
                    if (httprequest.QueryString["returnurl"] != null)
                    {
                        httpresponse.Write(this.GetReturnUrl(httprequest));
                    }
                    else
                    {
                        // Without a returnurl, the session page URL is written only when it names
                        // the same page as the referrer; otherwise the response stays empty.
                        var sessionpage = httpcontext.Session["filename"] as string + ".aspx";
                        var sessionpagename = cda.GetPageName(sessionpage);
                        var referrer = httprequest.UrlReferrer.ToString();
                        var referrerpagename = cda.GetPageName(referrer);
                        if (sessionpagename == referrerpagename)
                        {
                            httpresponse.Write(sessionpage);
                        }
                    }
                }
            }
            if (string.Equals(action, "close", StringComparison.InvariantCultureIgnoreCase))
            {
                pagename = string.Empty;
                // The query string filename takes precedence over the session value, so a page
                // other than the current one can be closed.
                if (httprequest.QueryString["filename"] == null)
                {
                    pagename = (string)httpcontext.Session["filename"];
                }
                else
                {
                    pagename = httprequest.QueryString["filename"];
                }
                // The "default" page is never deleted, and no message explains why.
                if (pagename != "default")
                {
                    if (!Security.UserHasPermission(ActionTypes.PageDelete.ToString(), (UserProfile)httpcontext.Session["UserProfile"], ObjectTypes.Page, null, pagename))
                    {
                        ((List<string>)httpcontext.Session["Messages"]).Add("You are not allowed to delete this page.");
                    }
                    else
                    {
                        // Published and preview copies are both removed before orphan zones are
                        // purged and the cache is reset, so cached pages cannot still point at
                        // deleted zones.
                        cda.DeletePage(pagename, ViewMode.Published, true, false, false);
                        cda.DeleteView(pagename, ViewMode.Preview, true);
                        cda.DeleteOrphanZones();
                        cda.ResetCache();
                        if (httprequest.QueryString["returnurl"] != null)
                        {
                            httpresponse.Write(this.GetReturnUrl(httprequest));
                        }
                        else
                        {
                            var redirecturl = string.Empty;
                            // When the referring page no longer exists, for example because it was
                            // the page just deleted, the response falls back to the site root.
                            if (!cda.PageExists(httprequest.UrlReferrer.ToString()))
                            {
                                redirecturl = "/";
                            }
                            else
                            {
                                redirecturl = httprequest.UrlReferrer.ToString();
                            }
                            httpresponse.Write(redirecturl);
                        }
                    }
                }
            }
            if (string.Equals(action, "publish", StringComparison.InvariantCultureIgnoreCase))
            {
                pagename = (string)httpcontext.Session["filename"];
                if (!Security.UserHasPermission(ActionTypes.PagePublish.ToString(), (UserProfile)httpcontext.Session["UserProfile"], ObjectTypes.Page, null, pagename))
                {
                    ((List<string>)httpcontext.Session["Messages"]).Add("You are not allowed to publish this page.");
                }
                else
                {
                    // The session page is refreshed before publishing, so later requests in this
                    // session see the current page object.
                    httpcontext.Session["page"] = cda.GetPage((string)httpcontext.Session["filename"], true);
                    cda.Publish(pagename);
                    cda.ResetCache();
                    httpresponse.Write(httprequest.UrlReferrer.ToString());
                }
            }
            if (string.Equals(action, "unpublish", StringComparison.InvariantCultureIgnoreCase))
            {
                pagename = (string)httpcontext.Session["filename"];
                if (!Security.UserHasPermission(ActionTypes.PageUnpublish.ToString(), (UserProfile)httpcontext.Session["UserProfile"], ObjectTypes.Page, null, pagename))
                {
                    ((List<string>)httpcontext.Session["Messages"]).Add("You are not allowed to unpublish this page.");
                }
                else
                {
                    // Unpublishing deletes only the published view and then sets status 0; the
                    // preview copy is kept.
                    cda.DeletePage((string)httpcontext.Session["filename"], ViewMode.Published, true, false, false);
                    cda.ChangePageStatus((string)httpcontext.Session["filename"], 0);
                    cda.ResetCache();
                    httpresponse.Write(httprequest.UrlReferrer.ToString());
                }
            }
            if (string.Equals(action, "open", StringComparison.InvariantCultureIgnoreCase))
            {
                // Unlike "opendef", SaveObject runs with false, and on success the page status
                // becomes 2.
                if (this.SaveObject(ObjectTypes.Page, false))
                {
                    pagename = string.Empty;
                    if (httprequest.QueryString["filename"] == null)
                    {
                        pagename = (string)httpcontext.Session["filename"];
                    }
                    else
                    {
                        pagename = httprequest.QueryString["filename"];
                    }
                    cda.ChangePageStatus(pagename, 2);
                    if (httprequest.QueryString["returnurl"] != null)
                    {
                        httpresponse.Write(this.GetReturnUrl(httprequest));
                    }
                    else
                    {
                        var referrer = httprequest.UrlReferrer.PathAndQuery;
                        // The query part of the referrer is stripped, so an earlier "?saved=true"
                        // is not repeated.
                        var targeturl = referrer.Contains("?") ? referrer.Substring(0, referrer.IndexOf("?")) : referrer;
                        if (targeturl == "/")
                        {
                            // The bare root maps to "/default" so that the site-root comparison
                            // below sees a real page path.
                            targeturl = "/default";
                        }
                        var virtualroot = (string)httpcontext.Session["VirtualRoot"];
                        var siteroot = (string)httpcontext.Session["SiteRoot"];
                        var redirecturl = string.Empty;
                        // Example: SiteRoot "/site", VirtualRoot "/app", target "/site/about"
                        // gives "/app/about"; when the roots are equal the target is kept
                        // unchanged.
                        if (virtualroot != siteroot && targeturl.StartsWith(siteroot))
                        {
                            redirecturl = virtualroot + targeturl.Remove(0, siteroot.Length);
                        }
                        else
                        {
                            redirecturl = targeturl;
                        }
                        // The flag is always appended because the query was stripped above, so "?"
                        // never appears twice.
                        redirecturl = redirecturl + "?saved=true";
                        httpresponse.Write(redirecturl);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike HandlePage, actions here are compared with exact, case-sensitive equality and
        /// exclusive branches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void HandleZone(string action)
        {
            var context = HttpContext.Current;
            var querystring = context.Request.QueryString;
            var httpresponse = context.Response;
            var httprequest = context.Request;
            var cda = new ContentDataAccess();
            var pagename = (string)context.Session["filename"];
            // A missing action returns before any branch, so nothing is written.
            if (action == null)
            {
                return;
            }
            // ZONE EDIT
            if (action == "edit")
            {
                // Editing saves the zone with true and then marks the page from the session as
                // status 2.
                if (this.SaveObject(ObjectTypes.Zone, true))
                {
                    cda.ChangePageStatus(pagename, 2);
                    httpresponse.Write(httprequest.UrlReferrer.ToString());
                }
            }
            // ZONE DELETE
            else if (action == "delete")
            {
                // The permission check receives both the session page name and the zone id from
                // the query string.
                if (!Security.UserHasPermission(ActionTypes.ZoneDelete.ToString(), (UserProfile)context.Session["UserProfile"], ObjectTypes.Zone, pagename, querystring["zoneid"]))
                {
                    ((List<string>)context.Session["Messages"]).Add("You are not allowed to delete this zone.");
                }
                else
                {
                    // The zone is deleted before the page status changes, and the referrer is
                    // written back.
                    cda.DeleteZone2(querystring["zoneid"], true, false);
                    cda.ChangePageStatus(pagename, 2);
                    httpresponse.Write(httprequest.UrlReferrer.ToString());
                }
            }
            // ZONE CREATE
            else if (action == "add")
            {
                if (this.SaveObject(ObjectTypes.Zone, false))
                {
                    // For a new zone the page is found from the zoneid query value rather than
                    // from the session, so the page that owns that zone gets status 2.
                    cda.ChangePageStatus(cda.GetPageIDByZoneID(querystring["zoneid"]), 2);
                    httpresponse.Write(httprequest.UrlReferrer.ToString());
                }
            }
        }
    }
}
