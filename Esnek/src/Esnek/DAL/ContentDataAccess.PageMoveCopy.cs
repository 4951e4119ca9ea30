/*
 * Moves and copies page trees, resets caches and stores a user's view mode, building SQL text from
 * encoded fragments and running it through shared helpers. MovePage rewrites selected property
 * rows of one page, removes its published version and resets its status, then recurses down its
 * children. CopyPage inserts one copy per page and makes the returned ID the owner of each copied
 * child. ResetCache clears the global site caches and then requests the site's root address.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Security;
using Esnek.BLL;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetCache()
        {
            // The three global caches are cleared only when IsResetAllowed returns true; the keyed
            // entry and ConvertedZones below are cleared either way.
            bool skipReset = !IsResetAllowed();
            if (!skipReset)
            {
                ClearZoneCache(SiteGlobals.ZoneCache);
                ClearChildZonesCache(SiteGlobals.ChildZonesCache);
                ClearBoundIDCache(SiteGlobals.BoundIDCache);
            }

            // The key places the instance field kmRevP9jN between two fixed fragments, so each
            // value of that field names its own entry.
            string cacheKey = string.Concat(EncodedStrings.Get(29614), kmRevP9jN, EncodedStrings.Get(30296));
            ResetCacheEntry(cacheKey, true);
            ClearZoneDictionary(SiteGlobals.ConvertedZones);

            // The permission is checked again rather than reusing the first result, so the root
            // request follows its value at this point.
            skipReset = !IsResetAllowed();
            if (skipReset)
            {
                return;
            }

            // Requests the scheme, host and port of the current request URL; any exception is
            // swallowed, so ResetCache does not fail because of it.
            try
            {
                WebClient webClient = new WebClient();
                webClient.DownloadData(HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority));
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetViewMode(ViewMode viewMode, UserProfile userProfile)
        {
            string condition;
            // Without a UserID the row is matched by the escaped user name, otherwise by the
            // escaped UserID.
            if (userProfile.UserID == null)
            {
                condition = string.Format(EncodedStrings.Get(37814), EscapeSqlValue(userProfile.UserName));
            }
            else
            {
                condition = string.Format(EncodedStrings.Get(37794), EscapeSqlValue(userProfile.UserID));
            }

            // The view mode is stored as its integer value.
            string command = string.Format(EncodedStrings.Get(37850), Convert.ToInt32(viewMode).ToString(), condition);
            ExecuteNonQuery(command);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MovePage(Esnek.BLL.Page page, string OwnerID, string SortNo, string PageUrl)
        {
            bool canMove;
            // Moving a page under itself is refused, as is moving it where IsPageParentOf(page.ID,
            // OwnerID) holds; a null OwnerID is accepted.
            if (page.ID == OwnerID)
            {
                canMove = false;
            }
            else if (OwnerID == null)
            {
                canMove = true;
            }
            else
            {
                canMove = !IsPageParentOf(page.ID, OwnerID);
            }

            if (!canMove)
            {
                return false;
            }

            // Only this page's rows whose property IDs appear in page.PropertyIDs are loaded.
            List<int> propertyIDs = new List<int>(page.PropertyIDs.Values);
            string[] ids = Array.ConvertAll<int, string>(propertyIDs.ToArray(), new Converter<int, string>(Convert.ToString));

            string[] queryParts = new string[5];
            queryParts[0] = EncodedStrings.Get(37948);
            queryParts[1] = string.Join(EncodedStrings.Get(37966), ids);
            queryParts[2] = EncodedStrings.Get(37974);
            queryParts[3] = page.ID;
            queryParts[4] = EncodedStrings.Get(37982);
            string query = string.Concat(queryParts);

            string tableName = GetTableName(page.PageType);
            DataTable table = GetTable(query, tableName);

            // With no owner given, the page's own ID is written wherever an owner value is
            // expected.
            if (OwnerID == null)
            {
                OwnerID = page.ID;
            }

            // The else-if chain sets at most one column per row, chosen by the value in its
            // matched column.
            foreach (DataRow row in table.Rows)
            {
                if (row[EncodedStrings.Get(37988)].ToString() == EncodedStrings.Get(38000))
                {
                    row[EncodedStrings.Get(38012)] = ConvertOwnerID(OwnerID);
                }
                else if (row[EncodedStrings.Get(38030)].ToString() == EncodedStrings.Get(38058))
                {
                    row[EncodedStrings.Get(38076)] = OwnerID;
                }
                else if (row[EncodedStrings.Get(38090)].ToString() == EncodedStrings.Get(38118))
                {
                    row[EncodedStrings.Get(38134)] = SortNo;
                }
                else if (row[EncodedStrings.Get(38148)].ToString() == EncodedStrings.Get(38176))
                {
                    row[EncodedStrings.Get(38188)] = PageUrl;
                }
            }

            Update(table, tableName);
            // After the rows are saved, the published version is deleted and the status set to 0,
            // so the moved page must be published again.
            DeletePage(page.ID, ViewMode.Published, true, false, false);
            ChangePageStatus(page.ID, 0);

            if (HttpContext.Current.Session[EncodedStrings.Get(38202)] != null && page is IHasGuestObjects)
            {
                InvokeMoveGuestObjects(page as IHasGuestObjects, PageUrl);
                InvokeUpdateReflectedProperties(page as IHasGuestObjects);
            }

            if (page.ChildPages.Count > 0)
            {
                foreach (Esnek.BLL.Page childPage in page.ChildPages)
                {
                    // The child keeps the last segment of its path: Path "/a/b/c" gives
                    // LastIndexOf 4, Remove leaves "/c", and PageUrl "/x" yields "/x/c". A path
                    // without '/' makes Remove throw.
                    MovePage(childPage, page.ID, childPage.PageDisplayOrder.ToString(), PageUrl + childPage.Path.Remove(0, childPage.Path.LastIndexOf('/')));
                }
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyPage(Esnek.BLL.Page page, string OwnerID, string SortNo, string PageTitle, string PageUrl)
        {
            // Starts the recursion with an empty dictionary that the overload below hands on to
            // each child.
            Dictionary<string, string> inheritanceRoots = new Dictionary<string, string>();
            this.CopyPage(page, OwnerID, SortNo, PageTitle, PageUrl, ref inheritanceRoots);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyPage(Esnek.BLL.Page page, string OwnerID, string SortNo, string PageTitle, string PageUrl, ref Dictionary<string, string> InheritanceRoots)
        {
            // A null OwnerID puts fixed fragments in both owner placeholders; otherwise the ID is
            // inserted directly and also wrapped in two fragments.
            string command = string.Format(EncodedStrings.Get(38250), new object[]
            {
                page.ID,
                EscapeSqlValue(PageUrl),
                EscapeSqlValue(PageTitle),
                SortNo,
                OwnerID != null ? OwnerID : EncodedStrings.Get(55646),
                OwnerID != null ? string.Concat(EncodedStrings.Get(55670), OwnerID, EncodedStrings.Get(55676)) : EncodedStrings.Get(55658)
            });

            // The scalar result is taken as the new page's ID and becomes the owner of the copied
            // children.
            string ID = (string)ExecuteScalar(command);
            this.ChangePageStatus(ID, 0);

            if (page.ChildPages.Count <= 0)
            {
                return;
            }

            foreach (Esnek.BLL.Page childPage in page.ChildPages)
            {
                string parentUrl = PageUrl;
                // The child URL drops the parent's path prefix: parent "/a" and child "/a/b" give
                // "/b", so PageUrl "/x" yields "/x/b"; a child path shorter than the parent's
                // makes Remove throw.
                this.CopyPage(childPage, ID, childPage.PageDisplayOrder.ToString(), childPage.PageTitle, parentUrl + childPage.Path.Remove(0, page.Path.Length), ref InheritanceRoots);
            }
        }
    }
}
