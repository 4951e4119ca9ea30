/*
 * Builds a nested HTML category menu during page initialization from rows that ContentDataAccess
 * returns for MenuID. OnInit picks a view mode from the user profile and filters rows by the
 * current user's roles into an ID IN clause. It then selects the top-level items under RootPage
 * and renders them as list items, and AddChildItems recurses with the same filter to add each
 * item's visible descendants. At every level, items are ordered by numeric ID, and the item whose
 * ID equals the page's ID is marked current.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Data;
using Esnek.DAL;
using System.Collections.Generic;

namespace Esnek.BLL.WebControls
{
    public class CategoryMenu : System.Web.UI.Control
    {

        /// <summary>
        /// The whole menu is built at init, so the generated controls are already in the tree
        /// before later page phases; RootPage is also normalized here and written back to the
        /// property.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ContentDataAccess da = new ContentDataAccess();

            // Published is the fallback when the hosting page is not the Page type that exposes
            // UserProfile, or when it has no profile.
            ViewMode viewMode = ViewMode.Published;
            UserProfile profile = this.Page as Page != null ? ((Page)this.Page).UserProfile : null;
            if (profile != null)
            {
                viewMode = profile.ViewMode;
            }

            DataTable menuItems = da.GetMenuItems(MenuID, viewMode);
            if (menuItems == null)
                return;

            // Visibility is decided for every row. The resulting ID list is then used to filter
            // every level, so a row appears only if its own ID is in this list.
            DataRow[] drows = menuItems.Select();

            String ids = String.Empty;
            for (int r = 0; r < drows.Length; r++)
            {
                DataRow dr = drows[r];
                // Roles holds role names separated by '$'. An empty value makes the row visible to
                // everyone; otherwise one matching role is enough, and the break then stops the ID
                // from being added twice.
                String roles = dr["Roles"].ToString();
                if (roles == "")
                {
                    ids = ids + dr["ID"].ToString() + ",";
                    continue;
                }

                String[] roleNames = roles.Split('$');
                for (int i = 0; i < roleNames.Length; i++)
                {
                    String roleName = roleNames[i];
                    if (!this.Page.User.IsInRole(roleName))
                        continue;

                    ids = ids + dr["ID"].ToString() + ",";
                    break;
                }
            }

            // If no entry is visible, nothing is rendered, not even the empty container.
            if (ids.Length <= 0)
                return;

            // A list such as "3,7," becomes the filter "ID IN (3,7)", which later Select calls
            // combine with a parent condition.
            ids = ids.TrimEnd(',');
            ids = "ID IN (" + ids + ")";

            // An unset RootPage means the site root, whose top-level items have ParentId '0'.
            if (String.IsNullOrEmpty(RootPage))
                RootPage = "/";

            if (RootPage == "/")
            {
                drows = menuItems.Select(string.Format("ParentId='0' AND {0}", ids));
            }
            else
            {
                // The extension is stripped so a value like "/about.aspx" is looked up as
                // "/about"; if no page matches that path, no menu is rendered.
                if (RootPage.EndsWith(".aspx"))
                    RootPage = RootPage.Substring(0, RootPage.Length - 5);

                DataRow page = da.GetPageByPath(RootPage, viewMode);
                if (page == null)
                    return;

                String pageId = page["ID"].ToString();
                drows = menuItems.Select(string.Format("ParentID='{0}' AND {1}", pageId, ids));
            }

            List<DataRow> menuItem = new List<DataRow>(drows);
            // Siblings are ordered by ID converted to an integer, so 9 sorts before 10; an ID that
            // is not an integer makes Convert.ToInt32 throw.
            menuItem.Sort(delegate(DataRow dr1, DataRow dr2)
            {
                int firstID = 0, secondID = 0;
                firstID = Convert.ToInt32(menuItems.Select(string.Format("ID='{0}'", dr1["ID"]))[0]["ID"]);
                secondID = Convert.ToInt32(menuItems.Select(string.Format("ID='{0}'", dr2["ID"]))[0]["ID"]);
                return firstID.CompareTo(secondID);
            });
            drows = menuItem.ToArray();

            //CategoryContainer
            HtmlGenericControl ul = new HtmlGenericControl("ul");
            ul.Attributes["class"] = "CategoryContainer";
            // The first list item is a header whose link points to "#" and has no text.
            HtmlGenericControl li = new HtmlGenericControl("li");
            li.Attributes["class"] = "CategoryHeader";
            HtmlGenericControl header = new HtmlGenericControl("a");
            header.Attributes["href"] = "#";
            li.Controls.Add(header);
            ul.Controls.Add(li);

            for (int r = 0; r < drows.Length; r++)
            {
                DataRow dr = drows[r];
                HtmlGenericControl ch = new HtmlGenericControl("li");
                // The page's ID and the row ID are compared as strings to mark the entry for the
                // current page.
                if (this.Page.ID == dr["ID"].ToString())
                {
                    ch.Attributes["class"] = "current";
                }
                ul.Controls.Add(ch);

                HtmlGenericControl ach = new HtmlGenericControl("a");
                // A link target is the row's MenuAddress with ".aspx" appended, so "products"
                // becomes "products.aspx".
                ach.Attributes["href"] = menuItems.Select(string.Format("ID='{0}'", dr["ID"].ToString()))[0]["MenuAddress"].ToString() + ".aspx";
                String title = menuItems.Select(string.Format("ID='{0}'", dr["ID"].ToString()))[0]["MenuTitle"].ToString();
                ach.InnerText = title;
                ch.Attributes["title"] = title;
                ch.Controls.Add(ach);

                // The same ids filter is passed down, so hidden items are excluded at deeper
                // levels too.
                AddChildItems(ch, dr, menuItems, ids);
            }

            Controls.Add(ul);
        }

        /// <summary>
        /// Recurses through descendants of parentRow. Only rows passing the ids filter are shown,
        /// and an item with no such children gets no nested list.
        /// </summary>
        private void AddChildItems(HtmlGenericControl li, DataRow parentRow, DataTable menuItems, String ids)
        {
            // Only direct children of parentRow that are in the visible set are selected; each
            // recursive call handles one further level.
            DataRow[] drows = menuItems.Select(string.Format("ParentID='{0}' AND {1}", parentRow["ID"].ToString(), ids));
            if (drows.Length <= 0)
                return;

            List<DataRow> subMenu = new List<DataRow>(drows);
            subMenu.Sort(delegate(DataRow dr1, DataRow dr2)
            {
                int firstID = 0, secondID = 0;
                firstID = Convert.ToInt32(menuItems.Select(string.Format("ID='{0}'", dr1["ID"]))[0]["ID"]);
                secondID = Convert.ToInt32(menuItems.Select(string.Format("ID='{0}'", dr2["ID"]))[0]["ID"]);
                return firstID.CompareTo(secondID);
            });
            drows = subMenu.ToArray();

            // Children are wrapped in a div and an inner ul, both added to the parent item before
            // the loop fills them.
            HtmlGenericControl childWrapper = new HtmlGenericControl("div");
            childWrapper.Attributes["class"] = "CategoryItemWithChild";
            HtmlGenericControl ul = new HtmlGenericControl("ul");
            ul.Attributes["class"] = "CategoryItemNormal";
            childWrapper.Controls.Add(ul);
            li.Controls.Add(childWrapper);

            for (int r = 0; r < drows.Length; r++)
            {
                DataRow dr = drows[r];
                HtmlGenericControl li2 = new HtmlGenericControl("li");
                if (this.Page.ID == dr["ID"].ToString())
                {
                    li2.Attributes["class"] = "current";
                    // The text is appended to the parent's existing class, so a parent marked
                    // "current" becomes "current open"; only the immediate parent of the current
                    // item gets "open".
                    li.Attributes["class"] = li.Attributes["class"] + " open";
                }
                ul.Controls.Add(li2);

                HtmlGenericControl a = new HtmlGenericControl("a");
                a.Attributes["href"] = menuItems.Select(string.Format("ID='{0}'", dr["ID"].ToString()))[0]["MenuAddress"].ToString() + ".aspx";
                a.InnerText = menuItems.Select(string.Format("ID='{0}'", dr["ID"].ToString()))[0]["MenuTitle"].ToString();
                li2.Controls.Add(a);

                AddChildItems(li2, dr, menuItems, ids);
            }
        }

        /// <summary>
        /// Path of the page whose children form the top level; OnInit may overwrite it with "/" or
        /// with the path minus ".aspx".
        /// </summary>
        public String RootPage { get; set; }
        /// <summary>
        /// Passed to GetMenuItems to choose which menu's rows are loaded.
        /// </summary>
        public String MenuID { get; set; }
        public String DepthLevel { get; set; }
    }


}
