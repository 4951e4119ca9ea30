using Esnek.BLL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Web;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        /// <summary>
        /// Gets a specific <see cref="Page"/>
        /// </summary>
        /// <param name="PageID">The ID of the page</param>
        /// <param name="GetPagesAndZones">When set to "true" the child pages are loaded as well</param>
        /// <returns>
        /// A <see cref="Page"/> object
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Page GetPage(string PageID, bool GetPagesAndZones)
        {
            var handler = HttpContext.Current.Handler as IObjectHandler;

            if (IsTrashItem(PageID, ObjectTypes.Page))
            {
                return null;
            }

            DataRow[] rows = GetDataTable(string.Format(SQLQueries.Pages.GetPage, EscapeSqlValue(PageID))).Select();

            Dictionary<string, int> columns;
            Dictionary<string, object> properties = LoadProperties(rows, out columns);

            handler.UserControlDataStack.Push(columns);
            handler.UserControlDataStack.Push(properties);

            string absolutePath = properties["AbsolutePath"].ToString();
            string pageFile = string.Concat(GetTemplatesPath(properties["TemplateName"].ToString()), "<page>", absolutePath, "Name");

            Page page = CommonMethods.LoadPage(pageFile);

            if (GetPagesAndZones)
            {
                var table = GetDataTable(string.Format(SQLQueries.Pages.GetChildPages, page.ID));
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        if (row["PageID"].ToString() != page.ID)
                        {
                            page.ChildPages.Add(GetPage(row["PageID"].ToString(), true));
                        }
                    }
                }
            }

            return page;
        }

        /// <summary>
        /// Gets a specific <see cref="Page"/> by its path
        /// </summary>
        /// <param name="AbsolutePath">The path of the <see cref="Page"/></param>
        /// <param name="ViewMode">Used to determine what content to be returned</param>
        /// <returns>
        /// A System.Data.DataRow object
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataRow GetPageByPath(string AbsolutePath, ViewMode ViewMode)
        {
            string tableSuffix = string.Empty;
            DataRow row = null;
            bool hasAccess = false;

            switch (ViewMode)
            {
                case ViewMode.Version:
                    break;

                case ViewMode.Published:
                    tableSuffix = SQLQueries.Pages.PublishedSuffix;
                    break;

                case ViewMode.Preview:
                case ViewMode.Part:
                case ViewMode.Zone:
                case ViewMode.Page:
                    tableSuffix = cm;
                    break;
            }

            string query = string.Format(SQLQueries.Pages.GetPageByPath, tableSuffix, EscapeSqlValue(AbsolutePath));

            try
            {
                row = AdminDa.GetDataRow(query);
            }
            catch
            {
            }

            if (row == null)
            {
                return null;
            }

            if (row["AggregatedRights"] == DBNull.Value)
            {
                hasAccess = true;
            }
            else
            {
                string rights = row["AggregatedRights"].ToString();

                if (rights == SecurityData.Everyone)
                {
                    hasAccess = true;
                }
                else
                {
                    UserProfile profile = (UserProfile)HttpContext.Current.Items[SessionKeys.UserProfile];

                    if (profile == null)
                    {
                        profile = GetUserProfile(HttpContext.Current.User.Identity.Name);
                    }

                    List<string> roles = new List<string>(rights.Split(new char[] { '$' }));

                    foreach (string role in roles)
                    {
                        hasAccess = profile.Roles.ContainsKey(role);

                        if (hasAccess)
                        {
                            break;
                        }
                    }
                }
            }

            return hasAccess ? row : null;
        }

        /// <summary>
        /// Gets the ID of a Page by its path
        /// </summary>
        /// <param name="PagePath">The absolute path of the <see cref="Page"/>.</param>
        /// <returns>
        /// The ID of the page specified by the given path
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPageID(string PagePath)
        {
            if (PagePath.EndsWith("/"))
            {
                PagePath = PagePath.Remove(PagePath.LastIndexOf("/"));
            }

            string query = string.Format(SQLQueries.Identification.GetPageIDByPath, EscapeSqlValue(PagePath));

            return (string)GetValue(query);
        }

        /// <summary>
        /// Gets the ID of a <see cref="Page">Page</see> contained in a <see cref="Part">Part</see>
        /// </summary>
        /// <param name="PartID">The ID of the <see cref="Part">Part</see></param>
        /// <returns>A <see cref="Page">Page</see> ID</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPageIDByPartID(string PartID)
        {
            string query = string.Format(SQLQueries.Identification.GetPageIDByPart, EscapeSqlValue(PartID));

            return (string)GetValue(query);
        }

        /// <summary>
        /// Gets the ID of a <see cref="Page">Page</see> contained in a <see cref="Zone">Zone</see>
        /// </summary>
        /// <param name="ZoneID">The ID of the <see cref="Zone">Zone</see></param>
        /// <returns>A <see cref="Page">Page</see> ID</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPageIDByZoneID(string ZoneID)
        {
            string query = string.Format(SQLQueries.Identification.GetPageIDByZone, EscapeSqlValue(ZoneID));

            return (string)GetValue(query);
        }

        /// <summary>
        /// Determines whether a page using a specific absolute path exists
        /// </summary>
        /// <param name="PagePath">The absolute path of the page</param>
        /// <returns>A value indicating whether a <see cref="Page"/> exists</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PageExists(string PagePath)
        {
            return PageExists(PagePath, true);
        }

        /// <summary>
        /// Determines whether a page using a specific absolute path exists
        /// </summary>
        /// <param name="PagePath">The absolute path of the page</param>
        /// <param name="ViewMode">The <see cref="ViewMode">ViewMode</see> that determines which <see cref="Page">Page</see> to search for</param>
        /// <returns>A value indicating whether a <see cref="Page"/> exists</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PageExists(string PagePath, ViewMode ViewMode)
        {
            return PageExists(PagePath, true, ViewMode);
        }

        /// <summary>
        /// Determines whether a page using a specific absolute path exists
        /// </summary>
        /// <param name="PagePath">The absolute path of the page</param>
        /// <param name="ExcludeTrashItems">A value indicating whether pages in the Trash should be considered</param>
        /// <returns>A value indicating whether a <see cref="Page"/> exists</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PageExists(string PagePath, bool ExcludeTrashItems)
        {
            return PageExists(PagePath, ExcludeTrashItems, ViewMode.Preview);
        }

        /// <summary>
        /// Determines whether a page using a specific absolute path exists
        /// </summary>
        /// <param name="PagePath">The absolute path of the page</param>
        /// <param name="ExcludeTrashItems">A value indicating whether pages in the Trash should be considered</param>
        /// <param name="ViewMode">The <see cref="ViewMode">ViewMode</see> that determines which <see cref="Page">Page</see> to search for</param>
        /// <returns>A value indicating whether a <see cref="Page"/> exists</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PageExists(string PagePath, bool ExcludeTrashItems, ViewMode ViewMode)
        {
            if (PagePath.EndsWith("/"))
            {
                PagePath = PagePath.Remove(PagePath.LastIndexOf("/"));
            }

            string tableSuffix;

            switch (ViewMode)
            {
                case ViewMode.Version:
                    tableSuffix = string.Empty;
                    break;
                default:
                    tableSuffix = SQLQueries.Identification.PublishedSuffix;
                    break;
            }

            string filter = ExcludeTrashItems ? string.Format(SQLQueries.Identification.TrashFilter, tableSuffix) : string.Empty;
            string query = string.Format(SQLQueries.Identification.GetPageIDByPathAndFilter, tableSuffix, EscapeSqlValue(PagePath), filter);

            var value = GetValue(query);

            return (string)value != string.Empty;
        }

        /// <summary>
        /// Gets the TemplateName of specific page
        /// </summary>
        /// <param name="PageID">The ID of the page</param>
        /// <returns>
        /// A string specifying the TemplateName
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPageTemplateName(string PageID)
        {
            string query = string.Format(SQLQueries.Pages.GetPageTemplateName, EscapeSqlValue(PageID));

            return (string)GetValue(query);
        }

        /// <summary>
        /// Gets the RedirectUrl of specific page
        /// </summary>
        /// <param name="PageID">The ID of the page</param>
        /// <param name="ViewMode">Determines which redirect url to return</param>
        /// <returns>
        /// A string specifying the RedirectUrl
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPageRedirectUrl(string PageID, ViewMode ViewMode)
        {
            string tableSuffix;

            switch (ViewMode)
            {
                case ViewMode.Version:
                    tableSuffix = string.Empty;
                    break;

                default:
                    tableSuffix = SQLQueries.Pages.RedirectUrlPublishedSuffix;
                    break;
            }

            string query = string.Format(SQLQueries.Pages.GetPageRedirectUrl, tableSuffix, EscapeSqlValue(PageID));
            return (string)GetValue(query);
        }

    }
}
