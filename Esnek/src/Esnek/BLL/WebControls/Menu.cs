/*
 * Builds a nested HTML navigation list as an ASP.NET control while the page initializes. OnInit
 * picks the published view or the user's own view mode, loads menu rows by root page or by menu
 * ID, and removes rows the user's roles do not allow. It then picks the top-level rows under
 * RootPage and turns each one into an li inside a ul with class "menu". AddChildren recurses
 * through the same filtered table by ParentID to add nested "submenu" lists. Rows at every level
 * are sorted by Rank, and the BackgroundElements flags decide how span elements wrap or flank each
 * link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using Esnek.BLL;
using Esnek.DAL;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Esnek.BLL.WebControls
{
    public class Menu : Control
    {
        /// <summary>
        /// Builds the whole control tree during Init, so the menu exists before later page events;
        /// when no table comes back or the root page cannot be found, nothing is added.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            // With no profile (no signed-in user), the published view is used and every role check
            // below fails.
            UserProfile profile = (Page as Page).UserProfile;
            ViewMode viewMode;
            if (profile == null)
                viewMode = ViewMode.Published;
            else
                viewMode = profile.ViewMode;
            ContentDataAccess dataAccess = new ContentDataAccess();
            DataTable tbl = null;
            // IsSimpleMenu chooses the data source: rows under RootPage, or rows of the menu named
            // by MenuID.
            if (IsSimpleMenu)
                tbl = dataAccess.GetMenuItemsByRootPage(RootPage, viewMode);
            else
                tbl = dataAccess.GetMenuItems(MenuID, viewMode);
            if (tbl == null)
                return;

            string childRootPage = string.Empty;
            int d = 0;
            // Keeps only rows the user may see. Rows with no WorkFlowID and rows whose PagePath is
            // "*" are always kept. Any other PagePath is a '$'-separated list of role keys, and
            // the row stays if the profile holds any one of them.
            while (tbl.Rows.Count > d)
            {
                DataRow dr = tbl.Rows[d];
                if (dr["WorkFlowID"] != DBNull.Value)
                {
                    string pagePath = dr["PagePath"].ToString();
                    if (pagePath != "*")
                    {
                        string[] roleKeys = pagePath.Split('$');
                        bool isAllowed = false;
                        foreach (string roleKey in roleKeys)
                        {
                            if (profile != null && profile.Roles.ContainsKey(roleKey))
                            {
                                isAllowed = true;
                                break;
                            }
                        }
                        if (!isAllowed)
                        {
                            // After RemoveAt the next row moves into index d, so d is stepped back
                            // to check it next. Example: rows A, B, C with B removed at d=1; d
                            // goes to 0, then to 1, which now points at C.
                            tbl.Rows.RemoveAt(d);
                            d--;
                        }
                    }
                }
                d++;
            }

            // Removing a row also cuts off its descendants, because later lookups only walk
            // ParentID links between rows that are still in the table.
            DataRow[] drs;
            // An unset or empty RootPage is treated the same as "/", meaning the top of the tree.
            if (string.IsNullOrEmpty(RootPage))
                RootPage = "/";
            if (RootPage == "/")
            {
                drs = tbl.Select("ParentID = 0");
            }
            else
            {
                // The data lookup uses the path without the extension, so "/about.aspx" (11
                // characters) becomes "/about" by dropping the last 5.
                if (RootPage.EndsWith(".aspx"))
                    RootPage = RootPage.Substring(0, RootPage.Length - 5);
                DataRow rootDr = dataAccess.GetPageByPath(RootPage, viewMode);
                if (rootDr == null)
                    return;
                // Top-level items are the direct children of the root page's row, found through a
                // DataTable.Select filter on its ID.
                drs = tbl.Select(string.Format("ParentID='{0}'", rootDr["ID"].ToString()));
            }

            List<DataRow> drCol = new List<DataRow>(drs);
            // Rank sorts ascending; a DBNull Rank counts as 0.
            drCol.Sort(new Comparison<DataRow>(delegate(DataRow a, DataRow b)
            {
                int aRank = 0;
                int bRank = 0;
                if (a["Rank"] == DBNull.Value)
                    aRank = 0;
                else
                    aRank = Convert.ToInt32(a["Rank"].ToString());
                if (b["Rank"] == DBNull.Value)
                    bRank = 0;
                else
                    bRank = Convert.ToInt32(b["Rank"].ToString());
                return (aRank.CompareTo(bRank));
            }
            ));
            drs = drCol.ToArray();
            // This ul is added to the control even when no rows match, which renders an empty
            // list.
            HtmlGenericControl root = new HtmlGenericControl("ul");
            root.Attributes["class"] = "menu";
            foreach (DataRow dr in drs)
            {
                HtmlGenericControl leaf = new HtmlGenericControl("li");
                // The current page's item gets only "current". A Category item gets classes added
                // to a null attribute, so the value starts with a space, such as " parent linked".
                if (this.Page.ID == dr["ID"].ToString())
                {
                    leaf.Attributes["class"] = "current";
                }
                else if (dr["PageType"].ToString() == "Category")
                {
                    leaf.Attributes["class"] = leaf.Attributes["class"] + " parent";
                    if (dr["IsLink"] != DBNull.Value && dr["IsLink"].ToString() == "True")
                        leaf.Attributes["class"] = leaf.Attributes["class"] + " linked";
                    // At the top level a Category item is also marked current when the page its
                    // LinkAddress points to is the current page.
                    string id = dataAccess.GetPageID(dr["LinkAddress"].ToString());
                    if (this.Page.ID == id)
                        leaf.Attributes["class"] = leaf.Attributes["class"] + " current";
                }
                root.Controls.Add(leaf);

                HtmlGenericControl link = new HtmlGenericControl("a");
                // Path is stored without an extension, and ".aspx" is added back here.
                link.Attributes["href"] = dr["Path"].ToString() + ".aspx";
                string text = dr["Text"].ToString();
                if (dr["Note"] == DBNull.Value)
                {
                    link.InnerText = text;
                }
                else
                {
                    string note = dr["Note"].ToString();
                    Literal ltrl = new Literal();
                    // HtmlEncode is applied to the text only. The note is added after it as raw
                    // markup.
                    ltrl.Text = "<span class=\"smltxt\">" + HttpUtility.HtmlEncode(text) + "</span>" + note;
                    link.Controls.Add(ltrl);
                }

                // The image is added to the li before the link, so it renders first. Child items
                // never get an image.
                if (dr["HasImage"] != DBNull.Value)
                {
                    HtmlImage img = new HtmlImage();
                    img.Src = dr["ImageAddress"].ToString();
                    img.Attributes["class"] = "menuitem-image";
                    leaf.Controls.Add(img);
                }

                // Without background elements the li holds just the link. With them, the link is
                // either nested as li > span.bg-right > span.bg-left > a, or placed between empty
                // bg-left and bg-right spans. BackgroundElementsAsParents only matters when
                // BackgroundElements is true.
                if (!BackgroundElements)
                {
                    leaf.Controls.Add(link);
                }
                else if (BackgroundElementsAsParents)
                {
                    HtmlGenericControl innerSpan = new HtmlGenericControl("span");
                    innerSpan.Attributes["class"] = "bg-left";
                    innerSpan.Controls.Add(link);
                    HtmlGenericControl outerSpan = new HtmlGenericControl("span");
                    outerSpan.Attributes["class"] = "bg-right";
                    outerSpan.Controls.Add(innerSpan);
                    leaf.Controls.Add(outerSpan);
                }
                else
                {
                    HtmlGenericControl leftSpan = new HtmlGenericControl("span");
                    leftSpan.Attributes["class"] = "bg-left";
                    leaf.Controls.Add(leftSpan);
                    leaf.Controls.Add(link);
                    HtmlGenericControl rightSpan = new HtmlGenericControl("span");
                    rightSpan.Attributes["class"] = "bg-right";
                    leaf.Controls.Add(rightSpan);
                }

                // Builds this item's nested submenu from the same filtered table.
                AddChildren(leaf, dr, tbl, childRootPage);
            }
            this.Controls.Add(root);
        }

        /// <summary>
        /// Adds a "submenu" ul under parentItem holding pDr's children sorted by Rank, then
        /// recurses into each child, so the whole subtree is built depth-first. Leaves return
        /// before creating a ul, so no empty submenu is added.
        /// </summary>
        private void AddChildren(HtmlGenericControl parentItem, DataRow pDr, DataTable tbl, string rootPage)
        {
            DataRow[] children = tbl.Select(string.Format("ParentID='{0}'", pDr["ID"].ToString()));
            if (children.Length <= 0)
                return;

            List<DataRow> dList = new List<DataRow>(children);

            dList.Sort(new Comparison<DataRow>(delegate(DataRow a, DataRow b)
            {
                int aRank = 0;
                int bRank = 0;
                if (a["Rank"] == DBNull.Value)
                    aRank = 0;
                else
                    aRank = Convert.ToInt32(a["Rank"].ToString());
                if (b["Rank"] == DBNull.Value)
                    bRank = 0;
                else
                    bRank = Convert.ToInt32(b["Rank"].ToString());
                return (aRank.CompareTo(bRank));
            }
            ));
            children = (dList).ToArray();

            HtmlGenericControl childTag = new HtmlGenericControl("ul");
            childTag.Attributes["class"] = "submenu";
            parentItem.Controls.Add(childTag);

            int i = 0;

            while (i < children.Length)
            {
                DataRow dr = children[i];

                HtmlGenericControl item = new HtmlGenericControl("li");
                // Marking the current page also adds " open" to its direct parent li. Ancestors
                // higher up are not changed.
                if (this.Page.ID == dr["ID"].ToString())
                {
                    item.Attributes["class"] = "current";
                    parentItem.Attributes["class"] = parentItem.Attributes["class"] + " open";
                }
                else if (dr["PageType"].ToString() == "Category")
                {
                    // Unlike the top level, child Category items are not checked against their
                    // LinkAddress.
                    item.Attributes["class"] = item.Attributes["class"] + " parent";
                    if (dr["IsLink"] != DBNull.Value && dr["IsLink"].ToString() == "True")
                        item.Attributes["class"] = item.Attributes["class"] + " linked";
                }
                childTag.Controls.Add(item);

                if (!BackgroundElements)
                {
                    // The link is added to the item before its content is set. A plain Text value
                    // goes through InnerText, which encodes it when rendered.
                    HtmlGenericControl link = new HtmlGenericControl("a");
                    link.Attributes["href"] = dr["Path"].ToString() + ".aspx";
                    string text = dr["Text"].ToString();
                    item.Controls.Add(link);
                    if (dr["Note"] == DBNull.Value)
                    {
                        link.InnerText = text;
                    }
                    else
                    {
                        string note = dr["Note"].ToString();
                        Literal ltrl = new Literal();
                        ltrl.Text = "<span class=\"smltxt\">" + HttpUtility.HtmlEncode(text) + "</span>" + note;
                        link.Controls.Add(ltrl);
                    }
                }
                else if (BackgroundElementsAsParents)
                {
                    HtmlGenericControl link = new HtmlGenericControl("a");
                    link.Attributes["href"] = dr["Path"].ToString() + ".aspx";
                    string text = dr["Text"].ToString();
                    item.Controls.Add(link);
                    if (dr["Note"] != DBNull.Value)
                    {
                        string note = dr["Note"].ToString();
                        // As at the top level, the text is encoded and the note is raw markup.
                        text = "<span class=\"smltxt\">" + HttpUtility.HtmlEncode(text) + "</span>" + note;
                    }
                    // When a note exists, the text already holds markup and goes through
                    // InnerHtml, so the span and the note render as HTML.
                    if (dr["Note"] == DBNull.Value)
                        link.InnerText = text;
                    else
                        link.InnerHtml = text;

                    HtmlGenericControl innerSpan = new HtmlGenericControl("span");
                    innerSpan.Attributes["class"] = "bg-left";
                    innerSpan.Controls.Add(link);
                    HtmlGenericControl outerSpan = new HtmlGenericControl("span");
                    outerSpan.Attributes["class"] = "bg-right";
                    outerSpan.Controls.Add(innerSpan);
                    item.Controls.Add(outerSpan);
                }
                else
                {
                    // The bg-left span, the link and the bg-right span are siblings in that order,
                    // matching the flanking layout used at the top level.
                    HtmlGenericControl leftSpan = new HtmlGenericControl("span");
                    leftSpan.Attributes["class"] = "bg-left";
                    item.Controls.Add(leftSpan);
                    HtmlGenericControl link = new HtmlGenericControl("a");
                    link.Attributes["href"] = dr["Path"].ToString() + ".aspx";
                    string text = dr["Text"].ToString();
                    item.Controls.Add(link);
                    if (dr["Note"] != DBNull.Value)
                    {
                        string note = dr["Note"].ToString();
                        text = "<span class=\"smltxt\">" + HttpUtility.HtmlEncode(text) + "</span>" + note;
                    }
                    if (dr["Note"] == DBNull.Value)
                        link.InnerText = text;
                    else
                        link.InnerHtml = text;

                    HtmlGenericControl rightSpan = new HtmlGenericControl("span");
                    rightSpan.Attributes["class"] = "bg-right";
                    item.Controls.Add(rightSpan);
                }

                // Recursion depth follows the depth of the ParentID chain, and the rootPage value
                // is passed down unchanged.
                AddChildren(item, dr, tbl, rootPage);

                i++;
            }
        }

        /// <summary>
        /// OnInit can rewrite this value: null or empty becomes "/", and a trailing ".aspx" is
        /// removed.
        /// </summary>
        public string RootPage
        {
            get
            {
                return rootPage;
            }
            set
            {
                rootPage = value;
            }
        }
        private string rootPage;

        /// <summary>
        /// Read only when IsSimpleMenu is false, to load that menu's rows.
        /// </summary>
        public string MenuID
        {
            get
            {
                return menuID;
            }
            set
            {
                menuID = value;
            }
        }
        private string menuID;

        public string DepthLevel
        {
            get
            {
                return depthLevel;
            }
            set
            {
                depthLevel = value;
            }
        }
        private string depthLevel;

        public bool IsSimpleMenu
        {
            get
            {
                return isSimpleMenu;
            }
            set
            {
                isSimpleMenu = value;
            }
        }
        private bool isSimpleMenu;

        public bool BackgroundElements
        {
            get
            {
                return backgroundElements;
            }
            set
            {
                backgroundElements = value;
            }
        }
        private bool backgroundElements;

        /// <summary>
        /// Chooses between nesting the link inside the two spans and placing it between them.
        /// </summary>
        public bool BackgroundElementsAsParents
        {
            get
            {
                return backgroundElementsAsParents;
            }
            set
            {
                backgroundElementsAsParents = value;
            }
        }
        private bool backgroundElementsAsParents;
    }
}
