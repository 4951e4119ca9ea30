/*
 * Builds raw SQL over the bwContents and bwPageTypes tables to read link trees, child checks and
 * menu items, and returns the results as DataTables or a yes/no. Every caller value is passed
 * through EscapeSqlValue before being placed inside quotes in the query text, and GetDataTable or
 * GetScalar then runs it. The shorter overloads only fill in defaults and hand off to the fullest
 * overload, so any behaviour change belongs there. The three menu readers swallow query errors and
 * return null instead of a table, so callers must check for null.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Esnek.BLL;

using System.Web.Configuration;

using SubSonic.Query;

using System.Web;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {

        public DataTable GetLinksTreeViewItems(string ParentPageID, string[] PageTypesFilter)
        {
            return GetLinksTreeViewItems(ParentPageID, PageTypesFilter, null);
        }

        /// <summary>
        /// When ParentPageID is given, rows are matched by parent and TranslationID is ignored.
        /// Otherwise rows are matched by translation, falling back to the current one. Depth is 0
        /// for rows with no parent and 1 for all others.
        /// </summary>
        public DataTable GetLinksTreeViewItems(string ParentPageID, string[] PageTypesFilter, string TranslationID)
        {
            var strQuery = "SELECT dbo.bwContents.ContentID, dbo.bwContents.ParentPageID, dbo.bwContents.PageName, dbo.bwContents.ConvertToLink, dbo.bwPageTypes.PageTypeName, ( CASE WHEN dbo.bwContents.ParentPageID IS NULL THEN 0 ELSE 1 END ) AS Depth FROM dbo.bwContents WITH(NOLOCK) LEFT OUTER JOIN dbo.bwPageTypes ON bwContents.PageType = bwPageTypes.PageID";

            var query = string.Empty;

            #region Filters

            var strFilter = string.Empty;

            var sb = new StringBuilder();

            // A null filter adds no page-type condition, so every page type is returned.
            if (PageTypesFilter != null)
            {
                sb.Append(" AND (");

                foreach (var s in PageTypesFilter)
                {
                    sb.AppendFormat(@"bwPageTypes.PageTypeName = '{0}' OR ", EscapeSqlValue(s));
                }

                // Removes the trailing " OR " left after the last term, so for {"Links","News"}
                // the condition ends as "... = 'News')".
                sb.Length = sb.Length - 4;

                sb.Append(")");

                strFilter = sb.ToString();
            }

            #endregion

            if (ParentPageID != null)
            {
                query = string.Format(@"{0} WHERE bwContents.ParentPageID = '{1}'{2}", strQuery, EscapeSqlValue(ParentPageID), strFilter);
            }
            else
            {
                if (TranslationID == null)
                {
                    TranslationID = GetCurrentTranslationID();
                }

                query = string.Format(@"{0} WHERE bwContents.TranslationID = '{1}'{2}", strQuery, EscapeSqlValue(TranslationID), strFilter);
            }

            return GetDataTable(query);
        }

        public bool PageHasChildren(string PageID)
        {
            return PageHasChildren(PageID, null);
        }

        /// <summary>
        /// Looks for one child row under PageID, optionally restricted to children whose page type
        /// name is in PageTypes. This is cheaper than loading all children.
        /// </summary>
        public bool PageHasChildren(string PageID, string[] PageTypes)
        {
            var strQuery = string.Empty;

            if (PageTypes != null)
            {
                var sbCondition = new StringBuilder();

                sbCondition.Append(@" AND bwContents.PageType IN (SELECT bwPageTypes.PageID FROM bwPageTypes WHERE ");

                foreach (var pageType in PageTypes)
                {
                    sbCondition.AppendFormat(@"bwPageTypes.PageTypeName = '{0}' OR ", EscapeSqlValue(pageType));
                }

                // Drops the " OR " appended after the final page type name before the subquery is
                // closed.
                sbCondition.Length = sbCondition.Length - 4;

                sbCondition.Append(")");

                strQuery = string.Format(@"SELECT TOP 1 dbo.bwContents.ContentID FROM dbo.bwContents WHERE bwContents.ParentPageID = '{0}'{1}", EscapeSqlValue(PageID), sbCondition.ToString());
            }
            else
            {
                strQuery = string.Format(@"SELECT TOP 1 dbo.bwContents.ContentID FROM dbo.bwContents WHERE bwContents.ParentPageID = '{0}'", EscapeSqlValue(PageID));
            }

            // A child exists when the scalar result converts to non-empty text.
            return GetScalar(strQuery).ToString() != "";
        }

        /// <summary>
        /// Returns the 'Links'-type children of MenuID. With the default ViewMode no confirmation
        /// filter is added. Any other non-Published mode appends ConfirmState = 1, and Published
        /// uses its own query with the same restriction.
        /// </summary>
        public DataTable GetMenuItems(string MenuID, ViewMode ViewMode)
        {
            var strQuery = string.Empty;

            string strQueryCondition;

            strQueryCondition = ViewMode == default(ViewMode) ? string.Empty : "AND bwContents.ConfirmState = 1";

            if (ViewMode != ViewMode.Published)
            {
                strQuery = string.Format(@" SELECT bwContents.ContentID, bwContents.PageName, bwContents.ConvertToLink FROM bwContents LEFT JOIN bwPageTypes ON bwContents.PageType = bwPageTypes.PageID WHERE bwPageTypes.PageTypeName = 'Links' AND bwContents.ParentPageID = '{1}' {0}", strQueryCondition, EscapeSqlValue(MenuID));
            }
            else
            {
                strQuery = string.Format(@" SELECT bwContents.ContentID, bwContents.PageName, bwContents.ConvertToLink FROM bwContents LEFT JOIN bwPageTypes ON bwContents.PageType = bwPageTypes.PageID WHERE bwPageTypes.PageTypeName = 'Links' AND bwContents.ParentPageID = '{0}' AND bwContents.ConfirmState = 1", EscapeSqlValue(MenuID));
            }

            DataTable dt = null;

            // A failing query is swallowed and the method returns null.
            try
            {
                dt = GetDataTable(strQuery);
            }
            catch
            {
            }

            return dt;
        }

        /// <summary>
        /// Same selection and ViewMode handling as GetMenuItems, but the tables are named with the
        /// dbo schema.
        /// </summary>
        public DataTable GetMenuItemsEx(string MenuID, ViewMode ViewMode)
        {
            var strQuery = string.Empty;

            string strQueryCondition;

            strQueryCondition = ViewMode == default(ViewMode) ? string.Empty : "AND bwContents.ConfirmState = 1";

            if (ViewMode != ViewMode.Published)
            {
                strQuery = string.Format(@" SELECT bwContents.ContentID, bwContents.PageName, bwContents.ConvertToLink FROM dbo.bwContents LEFT JOIN dbo.bwPageTypes ON bwContents.PageType = bwPageTypes.PageID WHERE bwPageTypes.PageTypeName = 'Links' AND bwContents.ParentPageID = '{1}' {0}", strQueryCondition, EscapeSqlValue(MenuID));
            }
            else
            {
                strQuery = string.Format(@" SELECT bwContents.ContentID, bwContents.PageName, bwContents.ConvertToLink FROM dbo.bwContents LEFT JOIN dbo.bwPageTypes ON bwContents.PageType = bwPageTypes.PageID WHERE bwPageTypes.PageTypeName = 'Links' AND bwContents.ParentPageID = '{0}' AND bwContents.ConfirmState = 1", EscapeSqlValue(MenuID));
            }

            DataTable dt = null;

            try
            {
                dt = GetDataTable(strQuery);
            }
            catch
            {
            }

            return dt;
        }

        public DataTable GetMenuItemsByRootPage(string RootPage, ViewMode ViewMode)
        {
            return GetMenuItemsByRootPage(RootPage, ViewMode, false);
        }

        public DataTable GetMenuItemsByRootPage(string RootPage, ViewMode ViewMode, bool IncludeRootPage)
        {
            return GetMenuItemsByRootPage(RootPage, ViewMode, IncludeRootPage, -1);
        }

        /// <summary>
        /// Reads the children of a root page, ordered by DisplayRank and then newest CreateDate.
        /// DepthLevel limits how many wildcard characters follow the root prefix in a PageID LIKE
        /// filter. IncludeRootPage is accepted but not read here.
        /// </summary>
        public DataTable GetMenuItemsByRootPage(string RootPage, ViewMode ViewMode, bool IncludeRootPage, int DepthLevel)
        {
            var strQuery = string.Empty;

            string strQueryCondition;

            var pageid = string.Empty;

            string strFilter;

            strQueryCondition = ViewMode == default(ViewMode) ? string.Empty : @" AND bwContents.ConfirmState = 1";

            // Blank or whitespace input falls back to "Home".
            if (string.IsNullOrWhiteSpace(RootPage))
            {
                RootPage = "Home";
            }

            // Any id containing an underscore loses its last five characters, so "Ab_1234" becomes
            // "Ab". This runs outside the try block, so such an id shorter than five characters
            // throws to the caller.
            if (RootPage.Contains("_"))
            {
                RootPage = RootPage.Substring(0, RootPage.Length - 5);
            }

            pageid = RootPage;

            // Every root except "Home" gets a trailing underscore, so "Ab" becomes the parent id
            // "Ab_" while "Home" stays unchanged.
            pageid += pageid != "Home" ? "_" : string.Empty;

            strFilter = string.Empty;

            // A depth of 0 is treated as 1. The default of -1, and values of 50 or more, add no
            // PageID filter at all.
            if (DepthLevel == 0)
            {
                DepthLevel = 1;
            }

            if (DepthLevel > 0 && DepthLevel < 50)
            {
                strFilter = pageid;

                // Appends one '%' per level, so pageid "Ab_" with DepthLevel 2 yields the pattern
                // "Ab_%%".
                for (var i = 0; i < DepthLevel; i++)
                {
                    strFilter += "%";
                }
            }

            if (strFilter != string.Empty)
            {
                strFilter = string.Format(@" AND bwContents.PageID LIKE '{0}'", EscapeSqlValue(strFilter));
            }

            // Non-Published modes add ConfirmState = 1 only when ViewMode is not the default,
            // while Published always requires it.
            if (ViewMode != ViewMode.Published)
            {
                strQuery = string.Format(@" SELECT contentrecords.ContentID, contentrecords.ParentPageID, contentrecords.PageName, ( CASE WHEN contentrecords.ParentPageID IS NULL THEN 0 ELSE 1 END ) AS Depth FROM (SELECT bwContents.ContentID, bwContents.ParentPageID, bwContents.PageName, bwContents.DisplayRank FROM bwContents WHERE bwContents.ParentPageID = '{1}'{0}{2} ORDER BY bwContents.DisplayRank ASC, bwContents.CreateDate DESC) contentrecords ", strQueryCondition, EscapeSqlValue(pageid), strFilter);
            }
            else
            {
                strQuery = string.Format(@" SELECT contentrecords.ContentID, contentrecords.ParentPageID, contentrecords.PageName, ( CASE WHEN contentrecords.ParentPageID IS NULL THEN 0 ELSE 1 END ) AS Depth FROM (SELECT bwContents.ContentID, bwContents.ParentPageID, bwContents.PageName, bwContents.DisplayRank FROM bwContents WHERE bwContents.ParentPageID = '{0}' AND bwContents.ConfirmState = 1{1} ORDER BY bwContents.DisplayRank ASC, bwContents.CreateDate DESC) contentrecords ", EscapeSqlValue(pageid), strFilter);
            }

            DataTable dt = null;

            // As with the other menu readers, a query error leaves dt null, and null is what the
            // caller receives.
            try
            {
                dt = GetDataTable(strQuery);
            }
            catch
            {
            }

            return dt;
        }

    }
}
