/*
 * Reads clipboard state, template paths, sites, translations, page properties and trash rows from
 * the content system's SQLite database. Queries are built as strings, with most caller values
 * passed through EscapeSqlValue, and run through SQLiteHelper; scalar results go through
 * Convert.ToString, so a missing row comes back as an empty string. Site resolution is central:
 * GetCurrentSite picks the site whose Path is the longest prefix of the request URL and caches it
 * in HttpContext.Items, and the template and translation lookups build on that choice. GetSites
 * and GetTranslations build objects by gathering the rows whose FatherPageZoneID points at a
 * parent row and passing them to LoadProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SQLite;
using Esnek.BLL;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using SubSonic;
using System.IO;
using System.Data.Common;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        #region "ClipboardOperations"
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetClipboardData(string UserName, ObjectTypes ObjectType, out ClipboardOperationTypes ClipboardOperationType)
        {
            string objectID = string.Empty,
                clipboardData = string.Empty;

            // The stored value is the operation name, then the object type name, then the ID, for
            // example "CutPage42".
            clipboardData = Convert.ToString(SQLiteHelper.ExecuteScalar("SELECT ClipboardData FROM UserClipboard WHERE UserName = '" + EscapeSqlValue(UserName) + "'"));
            // Copy is the default, and only a leading "Cut" changes it, so a value starting with
            // neither name is rejected below.
            ClipboardOperationType = ClipboardOperationTypes.Copy;

            //Cut
            if (clipboardData.StartsWith(ClipboardOperationTypes.Cut.ToString()))
            {
                ClipboardOperationType = ClipboardOperationTypes.Cut;
            }

            // Returns an empty ID when the value starts with neither operation name;
            // ClipboardOperationType is then left as Copy.
            if (!clipboardData.StartsWith(ClipboardOperationType.ToString()))
            {
                return objectID;
            }
            // Strips the operation name, so "CutPage42" becomes "Page42".
            clipboardData = clipboardData.Remove(0, ClipboardOperationType.ToString().Length);

            //Paste a Page
            if (ObjectType == ObjectTypes.Page)
            {
                if (clipboardData.StartsWith("Page"))
                {
                    // Drops the four characters of "Page", so "Page42" gives "42".
                    objectID = clipboardData.Remove(0, 4);
                }
            }
            //Paste a Zone
            else if (ObjectType == ObjectTypes.Zone)
            {
                if (clipboardData.StartsWith("Zone"))
                {
                    objectID = clipboardData.Remove(0, 4);
                }
            }
            //Paste a Part
            else if (ObjectType == ObjectTypes.Part)
            {
                if (clipboardData.StartsWith("Part"))
                {
                    objectID = clipboardData.Remove(0, 4);
                }
            }
            //Paste a Folder
            else if (ObjectType == ObjectTypes.Folder)
            {
                if (clipboardData.StartsWith("Folder"))
                {
                    // "Folder" is six characters long, unlike the four-character type names in the
                    // other branches.
                    objectID = clipboardData.Remove(0, 6);
                }
            }
            //Paste a File
            else if (ObjectType == ObjectTypes.File)
            {
                if (clipboardData.StartsWith("File"))
                {
                    objectID = clipboardData.Remove(0, 4);
                }
            }

            // Stays empty when the stored type differs from the requested ObjectType, or when
            // ObjectType is not one of the five handled types.
            return objectID;
        }
        #endregion

        #region "Templates"

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetTemplatesPath()
        {
            // Passes the site chosen from the current request to the Site overload.
            return GetTemplatesPath(GetCurrentSite());
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetTemplatesPath(string requestedUrl)
        {
            // Resolves the site from the given URL, but GetCurrentSite ignores that URL once a
            // site is cached for this request.
            return GetTemplatesPath(GetCurrentSite(requestedUrl));
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string GetTemplatesPath(string ObjectID, ObjectTypes ObjectType)
        {
            String query = null, result;
            if (ObjectType == ObjectTypes.Page)
            {
                // A page uses its own template path and falls back to its parent's when its own is
                // NULL; the LEFT JOIN keeps pages that have no parent.
                query = String.Format("SELECT COALESCE(p.PageTemplatePath, z.PageTemplatePath) FROM PageZone p LEFT JOIN PageZone z ON z.ID = p.ParentID WHERE p.ID = '{0}'", EscapeSqlValue(ObjectID));
            }
            else if (ObjectType == ObjectTypes.Zone)
            {
                // A zone has no fallback and returns only its own PageTemplatePath.
                query = String.Format("SELECT PageTemplatePath FROM PageZone WHERE ID = '{0}'", EscapeSqlValue(ObjectID));
            }

            result = Convert.ToString(SQLiteHelper.ExecuteScalar(query));
            return result;

        }

        #endregion

        #region URL's

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSiteIDByPath(string requestedPath)
        {
            String query, result;
            if (requestedPath.Contains("/"))
            {
                // Keeps the text from the first slash onward, so "host/blog" becomes "/blog",
                // while "/blog" is unchanged because its slash is at index 0.
                requestedPath = requestedPath.Substring(requestedPath.IndexOf("/"));
            }

            // Needs an exact Path match on a Site row and returns an empty string when there is
            // none.
            query = String.Format("SELECT ID FROM PageZone WHERE Type = 'Site' AND Path = '{0}'", EscapeSqlValue(requestedPath));
            result = Convert.ToString(SQLiteHelper.ExecuteScalar(query));
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetTranslationIDByPath(string requestedPath)
        {
            String query, result;
            if (requestedPath.Contains("/"))
            {
                requestedPath = requestedPath.Substring(requestedPath.IndexOf("/"));
            }

            // Same lookup as GetSiteIDByPath, but restricted to Translation rows.
            query = String.Format("SELECT ID FROM PageZone WHERE Type = 'Translation' AND Path = '{0}'", EscapeSqlValue(requestedPath));
            result = Convert.ToString(SQLiteHelper.ExecuteScalar(query));
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Site GetCurrentSite()
        {
            return GetCurrentSite(null);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Site GetCurrentSite(string requestedUrl)
        {
            var context = HttpContext.Current;
            Site site;
            // The site is resolved once per request; later calls return the cached entry, even
            // when they pass a different URL.
            if (!context.Items.Contains("CurrentSite"))
            {

                if (requestedUrl == null)
                {
                    requestedUrl = HttpContext.Current.Request.Url.AbsolutePath;
                }
                Site foundSite = null;
                var sites = GetSites();
                foreach (var s in sites)
                {
                    // The prefix test ignores case under the current culture; when several paths
                    // match, the longest wins, so with sites "/" and "/en" the URL "/en/about"
                    // picks "/en" because 3 > 1.
                    if (requestedUrl.StartsWith(s.Path, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (foundSite == null || foundSite.Path.Length < s.Path.Length)
                        {
                            foundSite = s;
                        }
                    }
                }
                // The result is stored even when it is null, so a request that matches no site
                // returns null on every later call.
                context.Items.Add("CurrentSite", foundSite);
            }

            site = (Site)context.Items["CurrentSite"];
            return site;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Site GetSiteByID(string siteID)
        {
            // Single throws when no site, or more than one site, has the given ID.
            var sites = GetSites();

            //Process and Return
            return sites.Single(siteItem => siteItem.ID == siteID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Site> GetSites()
        {
            var sites = new List<Site>();
            var siteTable = GetTabularData("SELECT * FROM Site");

            // Rows with a NULL ParentID become sites, and each site's properties are the rows in
            // the same table whose FatherPageZoneID equals that site's ID.
            foreach (DataRow siteRow in siteTable.Select("ParentID is NULL"))
            {
                var properties = siteTable.Select(string.Format("FatherPageZoneID = '{0}'", siteRow["ID"].ToString()));
                var site = LoadProperties(new Site(), properties);
                sites.Add(site);
            }

            return sites;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetCurrentTranslationID()
        {
            // Throws through GetCurrentTranslation when the current site has no translation.
            return GetCurrentTranslation().ID;

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Translation GetCurrentTranslation()
        {
            // GetTranslations already returns only the current site's translations, so this loop
            // returns the first of them in table order.
            var translations = GetTranslations();
            var siteID = GetCurrentSite().ID;
            foreach (var translation in translations)
            {
                if (translation.SiteID != siteID)
                {
                    continue;
                }
                return translation;
            }
            throw new Exception("No Current Culture");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Translation> GetTranslations()
        {
            var translations = new List<Translation>();
            var currentSiteID = GetCurrentSite().ID;
            var translationTable = GetTabularData("SELECT * FROM Translation");
            // DataTable.Select filters the loaded rows in memory, and GetCurrentSite is called
            // first, so it runs even when the table is empty.
            foreach (DataRow translationRow in translationTable.Select(string.Format("SiteID = '{0}'", currentSiteID)))
            {
                var properties = translationTable.Select(string.Format("FatherPageZoneID = '{0}'", translationRow["ID"].ToString()));
                var translation = LoadProperties(new Translation(), properties);
                translations.Add(translation);
            }

            return translations;
        }


        #endregion

        #region "Page"


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Page GetPage(string PageID)
        {
            return GetPage(PageID, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetPagePath(string PageID)
        {
            // Returns the page's DataPath, or an empty string when no row matches.
            return Convert.ToString(SQLiteHelper.ExecuteScalar(String.Format("SELECT DataPath FROM PageZone WHERE ID = '{0}'{1}", EscapeSqlValue(PageID), cm)));

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetPageProperties(Page page, ViewMode viewMode)
        {
            // A page without an ID is left untouched, keeping any properties it already holds.
            if (page.ID == null)
            {
                return;
            }

            // Live reads the Property table; every other view mode reads PropertyDraft.
            string tableSuffix = viewMode == ViewMode.Live ? string.Empty : "Draft";
            DataRow[] propertyRows = SQLiteHelper.ExecuteTable(String.Format("SELECT * FROM Property{0} WHERE FatherPageZoneID = '{1}'", tableSuffix, EscapeSqlValue(page.ID))).Select();

            Dictionary<string, int> propertyIDs;
            // LoadProperties returns a name-to-value map and, through the out parameter, the
            // matching row IDs; both replace the page's previous dictionaries.
            Dictionary<string, object> properties = LoadProperties(propertyRows, out propertyIDs);
            page.PropertyIDs = propertyIDs;
            page.Properties = properties;
        }


        #endregion

        #region "Trash"

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable GetTrashItem(string itemID)
        {
            string query; DataTable dt;
            // Returns every Trash row with this ItemId, or an empty table when there is none.
            query = String.Format(@"SELECT * FROM Trash WHERE ItemId = '{0}'", EscapeSqlValue(itemID));
            dt = SQLiteHelper.ExecuteTable(query);
            return dt;
        }

        #endregion


    }
}
