/*
 * Writes page data to the content store's tables. AddPage registers a page and stores one row per
 * mapped property. SwapPublished copies a page's rows from Pages into PublishedPages. DeletePage
 * removes a page's rows from either table. SwapPublished calls DeletePage to clear an existing
 * published copy before inserting, and may publish the parent first. DeletePage can add a
 * timestamped Trash entry and clear the page's Trash entries in the same command batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Web;
using System.Data.SQLite;
using Esnek.BLL;
using System.Xml.XPath;
using System.Runtime.CompilerServices;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {

        #region PAGES

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPage(Esnek.BLL.Page page)
        {
            string tableName = GetTableName(ObjectTypes.Page);
            // The table fetched here receives the new rows and is written back by Update at the
            // end.
            DataTable dt = GetTable(null, tableName);
            // AddObject registers the page as a Page object, and its returned ID replaces page.ID,
            // so every row below is keyed by that value.
            page.ID = AddObject(Esnek.BLL.ObjectTypes.Page, null, page.ID);
            // A new page starts with its modification date equal to its creation date; the rows
            // below also store Date in both columns.
            page.DateModified = page.Date;
            DataRow row;

            PropertyInfo[] properties = page.GetType().GetProperties();
            for (int j = 0; j < properties.Length; j++)
            {
                PropertyInfo mappedProperty = properties[j];
                string propertyName = mappedProperty.Name;
                // Only properties carrying an IDatabaseMappedProperty attribute are stored, one
                // row per such attribute, so a property with two of them yields two rows.
                object[] attributes = mappedProperty.GetCustomAttributes(typeof(IDatabaseMappedProperty), false);
                for (int i = 0; i < attributes.Length; i++)
                {
                    IDatabaseMappedProperty property = (IDatabaseMappedProperty)attributes[i];
                    // Attributes that name a DatabaseResultProperty are skipped, so they produce
                    // no row here.
                    if (property.DatabaseResultProperty != null)
                        continue;

                    object pageObject = mappedProperty.GetValue(page, null);
                    // Guest object wrappers are unwrapped so the wrapped object, not the wrapper,
                    // becomes the stored value.
                    if (pageObject is IGuestObjectWrapper)
                        pageObject = ((IGuestObjectWrapper)pageObject).Object;
                    string dataType = mappedProperty.PropertyType.Name;
                    // DataType holds the element type name for List<T> (List<Image> gives "Image")
                    // and "IPage" for any PageCollection<T>; other types keep their own name, such
                    // as "String".
                    if (mappedProperty.PropertyType.IsGenericType)
                    {
                        Type genericDefinition = mappedProperty.PropertyType.GetGenericTypeDefinition();
                        if (genericDefinition == typeof(List<>))
                            dataType = mappedProperty.PropertyType.GetGenericArguments()[0].Name;
                        else if (genericDefinition == typeof(PageCollection<>))
                            dataType = "IPage";
                    }

                    row = dt.NewRow();
                    row["PropertyName"] = propertyName;
                    row["PropertyValue"] = pageObject;
                    row["DataType"] = dataType;
                    row["PageID"] = page.ID;
                    row["Date"] = page.Date;
                    row["DateModified"] = page.Date;
                    dt.Rows.Add(row);
                }
            }

            Update(dt, tableName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapPublished(string PageID)
        {
            SwapPublished(PageID, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapPublished(string PageID, bool UpdatePageStatus)
        {
            string parentID = (string)ExecuteScalar("SELECT ParentID FROM Pages WHERE PageID='" + EscapeSqlValue(PageID) + "'");
            // A page whose ParentID differs from its own ID has a parent; if the PublishedPages
            // lookup for that parent comes back empty, the parent is published first.
            if (parentID != PageID)
            {
                string publishedParentID = (string)ExecuteScalar("SELECT PageID FROM PublishedPages WHERE PageID='" + EscapeSqlValue(parentID) + "'");
                if (publishedParentID == "")
                    Publish(parentID);
            }

            string publishedID = (string)ExecuteScalar("SELECT PageID FROM PublishedPages WHERE PageID='" + EscapeSqlValue(PageID) + "'");
            // An existing published copy is deleted without going to Trash, so the insert below
            // does not add its rows a second time.
            if (publishedID != "")
                DeletePage(PageID, ViewMode.Published, false, false, false);

            string sqlCommand = "INSERT INTO PublishedPages SELECT * FROM Pages WHERE PageID='" + EscapeSqlValue(PageID) + "'";
            // Rows whose PropertyValue or PageID matches a PropertyValue from the page's
            // PageRelations are left out; for relation values a and b the command ends with AND
            // NOT PropertyValue IN('a','b') AND NOT PageID IN('a','b').
            DataTable pageTable = GetTable("SELECT * FROM PageRelations WHERE PageID='" + EscapeSqlValue(PageID) + "'");
            if (pageTable != null)
            {
                List<string> objectsToExlude = new List<string>();
                foreach (DataRow row in pageTable.Rows)
                {
                    objectsToExlude.Add("'" + EscapeSqlValue(row["PropertyValue"].ToString()) + "'");
                }

                string excludedObjects = "(" + string.Join(",", objectsToExlude.ToArray()) + ")";
                sqlCommand = sqlCommand + " AND NOT PropertyValue IN" + excludedObjects;
                sqlCommand = sqlCommand + " AND NOT PageID IN" + excludedObjects;
            }
            ExecuteNonQuery(sqlCommand);

            // The single-argument overload always passes true, so that path marks the page
            // Approved after copying.
            if (UpdatePageStatus)
                ChangePageStatus(PageID, PageStatus.Approved);

            // Guest objects are swapped only when the current request has set the SwapGuestObjects
            // item; the page is built from its template to reach them.
            if (HttpContext.Current.Items["SwapGuestObjects"] != null)
            {
                Page page = CreatePage(PageID, this.GetPageTemplateName(PageID), this.GetTemplatesPath());
                if (page is IHasGuestObjects)
                    ((IHasGuestObjects)page).Swap();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePage(string ID, ViewMode ViewMode, bool DeleteSubPages)
        {
            // Defaults to sending the page to Trash and not treating it as a trash item.
            this.DeletePage(ID, ViewMode, DeleteSubPages, true, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePage(string ID, ViewMode ViewMode, bool DeleteSubPages, bool SendToTrash, bool IsTrashItem)
        {
            this.DeletePage(ID, ViewMode, DeleteSubPages, SendToTrash, IsTrashItem, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePage(string ID, ViewMode ViewMode, bool DeleteSubPages, bool SendToTrash, bool IsTrashItem, string SiteID)
        {
            // Published rows use an empty scope suffix and draft rows use "_Draft". They live in
            // PublishedPages and Pages, the tables SwapPublished copies between.
            string viewScope = ViewMode == ViewMode.Published ? string.Empty : "_Draft";
            string tableName = ViewMode == ViewMode.Published ? "PublishedPages" : "Pages";
            // The scope filter is dropped only when a draft is sent to Trash, so that case deletes
            // the page's rows of every ViewScope; all other cases keep to the chosen view's scope.
            string scopeFilter = " AND ViewScope = '" + viewScope + "'";
            string escapedID = EscapeSqlValue(ID);
            // With SendToTrash, a Trash row holding the page ID and a 12-digit yyMMddHHmmss
            // version is appended to the same command batch.
            string versionStatement = string.Format(";INSERT INTO Trash (PageID, Version) VALUES ('{0}', '{1}')",
                escapedID, DateTime.Now.ToString("yyMMddHHmmss"));
            // With IsTrashItem, every Trash row for the page is deleted, and this runs after any
            // Trash insert above in the batch.
            string trashCleanup = ";DELETE FROM Trash WHERE PageID = '" + escapedID + "'";
            string deleteQuery;
            if (DeleteSubPages)
            {
                // Sub-page deletion also removes rows whose PropertyValue is the ID or starts with
                // "@#ID-"; the EXISTS guard makes the delete do nothing when the page itself has
                // no row in the table.
                deleteQuery = string.Format("DELETE FROM {0} WHERE (PageID = '{1}' OR PropertyValue LIKE '{1}' OR PropertyValue LIKE '@#{1}-%')" +
                    "AND (EXISTS (SELECT PageID FROM {0} WHERE PageID = '{1}')){2}{3}{4}",
                    tableName, escapedID,
                    (ViewMode != ViewMode.Published && SendToTrash) ? string.Empty : scopeFilter,
                    SendToTrash ? versionStatement : string.Empty,
                    IsTrashItem ? trashCleanup : string.Empty);
                ExecuteNonQuery(deleteQuery);
                // The cache is reset only in this branch, not after a single-page delete.
                this.ResetCache();
            }
            else
            {
                // Only the page's own rows are removed, under the same scope, Trash insert and
                // Trash cleanup rules as above.
                deleteQuery = string.Format("DELETE FROM {0} WHERE (PageID = '{1}'){2}{3}{4}",
                    tableName, escapedID,
                    (ViewMode != ViewMode.Published && SendToTrash) ? string.Empty : scopeFilter,
                    SendToTrash ? versionStatement : string.Empty,
                    IsTrashItem ? trashCleanup : string.Empty);
                ExecuteNonQuery(deleteQuery);
            }
        }

        #endregion PAGES
    }
}
