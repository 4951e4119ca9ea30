/*
 * Builds a nested HTML list of subpages during page initialisation, filtered by the current user's
 * roles. OnInit loads menu rows for RootPage and DepthLevel in the viewer's ViewMode. It collects
 * the rows the user may see into one filter fragment, picks the top-level rows, sorts them and
 * renders one list item with a link per row. AddSubItems then recurses through child rows with the
 * same fragment. The rows are looked up again through DataTable.Select for sort order, type, link
 * target and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using Esnek.BLL;
using Esnek.DAL;

namespace Esnek.BLL.WebControls
{
    /// <summary>
    /// Builds all of its child controls in OnInit, so RootPage and DepthLevel must be set before
    /// Init runs, for example as declarative attributes.
    /// </summary>
    public class SubpageList : Control
    {

        public string RootPage
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as a string and parsed with Convert.ToInt32 in OnInit: null gives 0, and text that
        /// is not numeric throws a FormatException.
        /// </summary>
        public string DepthLevel
        {
            get;
            set;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ContentDataAccess dataAccess = new ContentDataAccess();
            // Defaults to Published and is replaced by the profile's ViewMode only when a user
            // profile exists.
            ViewMode Mode = ViewMode.Published;
            UserProfile profile = (Page as Page).UserProfile;

            if (profile != null)
            {
                Mode = profile.ViewMode;
            }

            int DepthLevelNumber = Convert.ToInt32(DepthLevel);

            DataTable MenuItems = dataAccess.GetSubpageListItems(RootPage, DepthLevelNumber, Mode);

            // With no table, the method returns before adding any control, so nothing renders.
            if (MenuItems == null)
            {
                return;
            }

            DataRow[] selectedItems = MenuItems.Select(HiddenStrings.Get(218550));

            string allowedLinks = string.Empty;

            string role;
            // Each row is added to allowedLinks at most once. The continue in the first branch and
            // the break in the role loop stop a second append.
            foreach (DataRow dr in selectedItems)
            {
                string roles = dr[HiddenStrings.Get(218618)].ToString();

                if (roles == HiddenStrings.Get(218632))
                {
                    allowedLinks = string.Concat(allowedLinks, dr[HiddenStrings.Get(218638)].ToString(), HiddenStrings.Get(218658));
                    continue;
                }

                // Roles are '$'-separated, so a row stored as "A$B" is allowed when the user is in
                // role A or in role B.
                string[] entries = roles.Split('$');

                for (int k = 0; k < entries.Length; k++)
                {
                    role = entries[k];
                    if (Page.User.IsInRole(role))
                    {
                        allowedLinks = string.Concat(allowedLinks, dr[HiddenStrings.Get(218664)].ToString(), HiddenStrings.Get(218684));
                        break;
                    }
                }
            }

            // If the user may see no row, no list is added at all, not even an empty one.
            if (allowedLinks.Length <= 0)
            {
                return;
            }

            // Trailing commas are removed before the list is wrapped into the filter fragment that
            // later Select calls use.
            allowedLinks = allowedLinks.TrimEnd(',');
            allowedLinks = string.Concat(HiddenStrings.Get(218690), allowedLinks, HiddenStrings.Get(218718));

            // An unset or empty RootPage falls back to a fixed default. After that, it is compared
            // with the value that selects the top-level branch.
            if (string.IsNullOrEmpty(RootPage))
            {
                RootPage = HiddenStrings.Get(218724);
            }

            if (RootPage == HiddenStrings.Get(218730))
            {
                selectedItems = MenuItems.Select(string.Format(HiddenStrings.Get(218736), allowedLinks));
            }
            else
            {
                // A RootPage ending with the suffix has its last five characters dropped before
                // the path lookup.
                if (RootPage.EndsWith(HiddenStrings.Get(218806)))
                {
                    RootPage = RootPage.Substring(0, RootPage.Length - 5);
                }

                DataRow rootPageRow = dataAccess.GetPageByPath(RootPage, Mode);

                // If the root path matches no page, the control renders nothing.
                if (rootPageRow == null)
                {
                    return;
                }

                string parentName = rootPageRow[HiddenStrings.Get(218820)].ToString();
                selectedItems = MenuItems.Select(string.Format(HiddenStrings.Get(218828), parentName, allowedLinks));
            }

            List<DataRow> sortedRows = new List<DataRow>(selectedItems);

            // The comparer looks each row up again in MenuItems by a key from that row and reads
            // an integer order value from the first match. It throws if the lookup returns no row.
            // List.Sort is not stable, so rows with equal order values may change places.
            sortedRows.Sort(delegate(DataRow row1, DataRow row2)
            {
                int row1Compare = Convert.ToInt32(MenuItems.Select(string.Format(HiddenStrings.Get(246378), row1[HiddenStrings.Get(246466)].ToString()))[0][HiddenStrings.Get(246474)]);
                int row2Compare = Convert.ToInt32(MenuItems.Select(string.Format(HiddenStrings.Get(246488), row2[HiddenStrings.Get(246576)].ToString()))[0][HiddenStrings.Get(246584)]);

                return row1Compare.CompareTo(row2Compare);
            });

            selectedItems = sortedRows.ToArray();

            HtmlGenericControl ul = new HtmlGenericControl(HiddenStrings.Get(218928));
            ul.Attributes[HiddenStrings.Get(218936)] = HiddenStrings.Get(218950);

            foreach (DataRow dr in selectedItems)
            {
                HtmlGenericControl li = new HtmlGenericControl(HiddenStrings.Get(218968));

                // The item is marked when its own ID equals Page.ID. For rows of one particular
                // page type, the ID resolved through GetPageID is compared instead.
                if (Page.ID == dr[HiddenStrings.Get(218976)].ToString())
                {
                    li.Attributes[HiddenStrings.Get(218984)] = HiddenStrings.Get(218998);
                }
                else
                {
                    string pageType = MenuItems.Select(string.Format(HiddenStrings.Get(219016), dr[HiddenStrings.Get(219116)].ToString()))[0][HiddenStrings.Get(219124)].ToString();

                    if (pageType == HiddenStrings.Get(219138))
                    {
                        string pageID = dataAccess.GetPageID(MenuItems.Select(string.Format(HiddenStrings.Get(219158), dr[HiddenStrings.Get(219256)].ToString()))[0][HiddenStrings.Get(219264)].ToString());
                        if (Page.ID == pageID)
                        {
                            li.Attributes[HiddenStrings.Get(219278)] = HiddenStrings.Get(219292);
                        }
                    }
                }

                ul.Controls.Add(li);

                HtmlGenericControl link = new HtmlGenericControl(HiddenStrings.Get(219310));
                // The link target is a column from the looked-up row with a fixed suffix appended.
                link.Attributes[HiddenStrings.Get(219316)] = string.Concat(MenuItems.Select(string.Format(HiddenStrings.Get(219328), dr[HiddenStrings.Get(219412)].ToString()))[0][HiddenStrings.Get(219420)].ToString(), HiddenStrings.Get(219434));

                string name = MenuItems.Select(string.Format(HiddenStrings.Get(219448), dr[HiddenStrings.Get(219534)].ToString()))[0][HiddenStrings.Get(219542)].ToString();
                link.InnerText = name;
                // The item carries the display name both as link text and as an attribute on the
                // list item.
                li.Attributes[HiddenStrings.Get(219556)] = name;

                li.Controls.Add(link);

                // The fourth argument carries the allowed-links filter fragment built above, so
                // nested items pass the same role check as top-level ones.
                AddSubItems(li, dr, MenuItems, allowedLinks);
            }

            Controls.Add(ul);
        }

        /// <summary>
        /// Recurses depth-first. Each call selects the rows whose parent matches item and that pass
        /// allowedLinks, then sorts them with the same order lookup as OnInit. The recursion stops
        /// when a row has no matching children.
        /// </summary>
        private void AddSubItems(HtmlGenericControl parent, DataRow item, DataTable MenuItems, string allowedLinks)
        {
            List<DataRow> subSortedRows;

            subSortedRows = new List<DataRow>(MenuItems.Select(string.Format(HiddenStrings.Get(219570), item[HiddenStrings.Get(219670)].ToString(), allowedLinks)));

            subSortedRows.Sort(delegate(DataRow row1, DataRow row2)
            {
                int row1Compare = Convert.ToInt32(MenuItems.Select(string.Format(HiddenStrings.Get(246598), row1[HiddenStrings.Get(246686)].ToString()))[0][HiddenStrings.Get(246694)]);
                int row2Compare = Convert.ToInt32(MenuItems.Select(string.Format(HiddenStrings.Get(246708), row2[HiddenStrings.Get(246796)].ToString()))[0][HiddenStrings.Get(246804)]);

                return row1Compare.CompareTo(row2Compare);
            });

            DataRow[] subParents = subSortedRows.ToArray();
            // A nested list element is added only when children exist, so leaf items carry no
            // empty sublist.
            if (subParents.Length > 0)
            {
                HtmlGenericControl subParentUl = new HtmlGenericControl(HiddenStrings.Get(219678));

                parent.Controls.Add(subParentUl);

                for (int i = 0; i < subParents.Length; i++)
                {
                    DataRow subRow = subParents[i];
                    HtmlGenericControl li = new HtmlGenericControl(HiddenStrings.Get(219686));

                    if (Page.ID == subRow[HiddenStrings.Get(219694)].ToString())
                    {
                        li.Attributes[HiddenStrings.Get(219702)] = HiddenStrings.Get(219716);
                        // When a child is the current page, the parent list item's attribute is
                        // extended. Each call touches only its direct parent, so deeper ancestors
                        // are not changed here.
                        parent.Attributes[HiddenStrings.Get(219734)] = string.Concat(parent.Attributes[HiddenStrings.Get(219748)], HiddenStrings.Get(219762));
                    }

                    subParentUl.Controls.Add(li);

                    HtmlGenericControl link = new HtmlGenericControl(HiddenStrings.Get(219778));
                    link.Attributes[HiddenStrings.Get(219784)] = string.Concat(MenuItems.Select(string.Format(HiddenStrings.Get(219796), subRow[HiddenStrings.Get(219880)].ToString()))[0][HiddenStrings.Get(219888)].ToString(), HiddenStrings.Get(219902));
                    link.InnerText = MenuItems.Select(string.Format(HiddenStrings.Get(219916), subRow[HiddenStrings.Get(220002)].ToString()))[0][HiddenStrings.Get(220010)].ToString();

                    li.Controls.Add(link);

                    AddSubItems(li, subRow, MenuItems, allowedLinks);
                }
            }
        }
    }
}
