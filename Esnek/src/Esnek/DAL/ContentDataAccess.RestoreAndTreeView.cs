/*
 * Restores trashed zones and pages, removes items from the trash, and loads tree view navigation
 * data. RestoreZone and RestorePage both walk a hierarchy breadth-first. A list serves as the
 * queue and grows while it is read: each ID is queried, and the IDs from matching rows are
 * appended. The collected IDs are then joined into one argument for an update query. After that,
 * the affected pages have their status changed and a scalar result is returned. DeleteTrashItem
 * routes each object type to its own delete method, and GetTreeViewItems picks its query from the
 * view mode and the parent or translation ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SubSonic;
using SubSonic.Query;
using Esnek.DAL;
using HtmlAgilityPack;
using System.Linq;
using System.Web.UI;
using System.Web;
using System.Runtime.CompilerServices;



namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        /// <summary>
        /// Yok Edilen bir parçanın geri dönüştürülmesi için kullanılır
        /// </summary>
        /// <param name="ID">parçanın ID'si</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RestoreZone(string ID)
        {

            // Parents holds the starting zone followed by every descendant found. j is the next
            // entry to read and i is the list length, so the walk stops once every appended entry
            // has been queried.
            List<string> Parents = new List<string>();
            int i = 0;
            int j = 0;
            string ParentTemplate;
            DataTable dt;

            Parents.Add(ID);
            i = Parents.Count;

            // Trace: Parents starts as [Z] with i=1 and j=0. If querying Z returns child rows A
            // and B, Parents becomes [Z,A,B] with i=3. Querying A and B then adds nothing, so j
            // reaches 3 and the loop exits.
            while (true)
            {
                if (j == i) { break; }
                ParentTemplate = Parents[j];

                dt = dbAccess.ExecuteDataTable(string.Format(HiddenStrings.Get(119978), ParentTemplate));
                if (dt != null)
                {
                    foreach (DataRow dr2 in dt.Rows)
                    {
                        // A row is used only when this column equals the ID being expanded; any
                        // other rows the query returns are ignored.
                        if (dr2[HiddenStrings.Get(120128)].ToString() == ParentTemplate)
                        {
                            Parents.Add(dr2[HiddenStrings.Get(120136)].ToString());
                            i++;
                        }
                    }
                }

                j++;
            }

            // The starting ID is always the first element of the joined list.
            string ParentsCSV = String.Join(HiddenStrings.Get(120144), Parents.ToArray());

            dbAccess.ExecuteNonQuery(string.Format(HiddenStrings.Get(120152), ID, ParentsCSV));

            // A set is used so that zones sharing a page cause only one status change for that
            // page.
            HashSet<string> PageIDs = new HashSet<string>();
            foreach (string ZoneID in Parents)
            {
                string PageID = GetPageIDByZoneID(ZoneID);
                if (!PageIDs.Contains(PageID))
                {
                    PageIDs.Add(PageID);
                }
            }

            foreach (string PageID in PageIDs)
            {
                ChangePageStatus(PageID, 2);
            }

            // The zone ID and the cm field are passed to the final query, and its scalar result is
            // cast to string.
            return (string)dbAccess.ExecuteScalar(string.Format(HiddenStrings.Get(120952), ID, cm));

        }

        /// <summary>
        /// Yok Edilmiş bir sayfanın geri dönüştürülmesi için kullanılır
        /// </summary>
        /// <param name="ID">sayfanın ID'si</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RestorePage(string ID)
        {

            var Parents = new List<string>();
            int i = 0, j = 0;
            string ParentTemplate;
            DataTable dt;

            // Entries are stored with a prefix and a suffix around the ID. When an entry is read
            // back, only single quote characters are trimmed from its ends before it is used in
            // the query.
            Parents.Add(HiddenStrings.Get(121212) + ID + HiddenStrings.Get(121218));
            i = Parents.Count;

            while (true)
            {
                if (j == i) { break; }

                ParentTemplate = Parents[j].Trim('\'');
                // j is advanced before the query, so the continue on a null table cannot leave the
                // loop stuck on the same entry.
                j++;

                dt = dbAccess.ExecuteDataTable(string.Format(HiddenStrings.Get(121224), ParentTemplate));
                if (dt == null) continue;

                foreach (DataRow item in dt.Rows)
                {
                    if (item[HiddenStrings.Get(121374)].ToString() != ParentTemplate) continue;

                    Parents.Add(HiddenStrings.Get(121382) + item[HiddenStrings.Get(121388)].ToString() + HiddenStrings.Get(121396));
                    i++;
                }
            }

            // The wrapped entries are joined and wrapped again to form one argument for the page
            // lookup and the final update.
            string ParentsCSV = HiddenStrings.Get(121402) + String.Join(HiddenStrings.Get(121408), Parents.ToArray()) + HiddenStrings.Get(121416);

            List<string> PageIDs = new List<string>();
            dt = dbAccess.ExecuteDataTable(string.Format(HiddenStrings.Get(121422), ParentsCSV));

            if (dt != null)
            {
                foreach (DataRow DR in dt.Rows)
                {
                    PageIDs.Add(DR[HiddenStrings.Get(121596)].ToString());
                }
            }

            int PageCount = PageIDs.Count;
            // PageCount grows as pages are appended, so pages found during this loop are expanded
            // in turn, in the same way as the zone walk.
            for (int k = 0; k < PageCount; k++)
            {
                string PageID = PageIDs[k];

                dt = dbAccess.ExecuteDataTable(string.Format(HiddenStrings.Get(121616), PageID));
                if (dt == null) continue;

                foreach (DataRow row in dt.Rows)
                {
                    if (row[HiddenStrings.Get(121766)].ToString() != PageID) continue;

                    PageIDs.Add(row[HiddenStrings.Get(121774)].ToString());
                    PageCount++;
                }
            }

            // Repeated page IDs are removed before they are joined into CSV.
            HashSet<string> UniquePageIDs = new HashSet<string>();
            foreach (string PageID in PageIDs)
            {
                if (!UniquePageIDs.Contains(PageID))
                {
                    UniquePageIDs.Add(PageID);
                }
            }

            string[] PageIDArray = new string[UniquePageIDs.Count];
            UniquePageIDs.CopyTo(PageIDArray);

            string CSV = HiddenStrings.Get(121782) + String.Join(HiddenStrings.Get(121788), PageIDArray) + HiddenStrings.Get(121796);

            // The page ID, the joined parent list and the joined page list are the three format
            // arguments.
            string sql = string.Format(HiddenStrings.Get(121802), ID, ParentsCSV, CSV);
            dbAccess.ExecuteNonQuery(sql, true);

            foreach (string ParentID in Parents)
            {
                // Each entry is passed exactly as stored in Parents, including its wrapping.
                ChangePageStatus(ParentID, 0);
            }

            // Reading HttpContext.Current.Session needs a current HTTP context. The guest object
            // restore runs only when this session entry is set.
            if (HttpContext.Current.Session[HiddenStrings.Get(122888)] != null)
            {
                BLL.Page page = CommonMethods.LoadPage(ID, GetPageTemplateName(ID), GetTemplatesPath());
                // Only pages that implement IHasGuestObjects restore their guest objects.
                if (page is BLL.IHasGuestObjects)
                {
                    (page as BLL.IHasGuestObjects).RestoreGuestObjects();
                }
            }

            return (string)dbAccess.ExecuteScalar(string.Format(HiddenStrings.Get(122936), ID, cm));
        }

        /// <summary>
        /// Geri dönüşüm kutusundan bir öğeyi temizlemek için kullanılır
        /// </summary>
        /// <param name="ObjectType">Öğenin nesne tipi</param>
        /// <param name="ID">Öğenin ID'si</param>
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteTrashItem(BLL.ObjectTypes ObjectType, string ID)
        {
            // Object types without a case here are ignored and nothing is deleted.
            switch (ObjectType)
            {
                case BLL.ObjectTypes.Part:
                    DeletePart(ID, false, true);
                    break;
                case BLL.ObjectTypes.Zone:
                    DeleteZone2(ID, false, true);
                    break;
                case BLL.ObjectTypes.Page:
                    DeletePage(ID, BLL.ViewMode.Preview, true, false, true);
                    break;
            }
        }

        /// <summary>
        /// TreeView için navigasyon verisinin getirilmesi
        /// </summary>
        /// <param name="ViewMode">Esnek'in çalıştığı mod</param>
        /// <param name="ParentPageID">Üst sayfanın ID'si</param>
        /// <param name="TranslationID">Çeviri ID'si</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetTreeViewItems(BLL.ViewMode ViewMode, string ParentPageID, string TranslationID)
        {

            string e;
            // In Preview mode the query text starts with a stored fragment; in other modes it
            // starts empty.
            if (ViewMode == BLL.ViewMode.Preview)
                e = HiddenStrings.Get(123030) ;
            else
                e = "";

            string sql = e ;
            string strParentFilter = string.Empty;
            // A parent ID takes priority. Without one, the filter uses the translation, falling
            // back to the current translation when none is given.
            if (ParentPageID != null) strParentFilter = string.Format(HiddenStrings.Get(123322), sql, ParentPageID);
            else
            {
                if (TranslationID == null) TranslationID = GetCurrentTranslationID();
                strParentFilter = string.Format(HiddenStrings.Get(123050), sql, TranslationID);
            }

            return dbAccess.ExecuteDataTable(strParentFilter);


        }

        /// <summary>
        /// link olarak kullanılan parçalara ait navigasyon verisinin getirilmesi
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetLinksTreeViewItems(string ParentPageID)
        {
            // Delegates to the two-argument overload, passing null as its second argument.
            return GetLinksTreeViewItems(ParentPageID, null);
        }

        

    }
}
