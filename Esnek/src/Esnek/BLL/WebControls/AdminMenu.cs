/*
 * Renders a nested admin menu as ul/li markup when the control initialises. OnInit picks the view
 * mode from the page's user profile, loads menu rows, removes rows whose role codes the user
 * lacks, and picks the top-level rows under the root page. It builds one list item per top-level
 * row, and AddChildItems then recurses through the same filtered table, nesting rows whose X1
 * equals a parent's X3. At every level rows are ordered by the integer value of X2, and the
 * selected, open and parent CSS classes come from the page ID and the X4 flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Esnek.DAL;

namespace Esnek.BLL.WebControls
{
    public class AdminMenu : System.Web.UI.Control
    {
        private string rootPage;
        /// <summary>
        /// Path the simple menu loads from and the menu is rooted at; empty or null is treated as
        /// "/".
        /// </summary>
        public string RootPage
        {
            get { return rootPage; }
            set { rootPage = value; }
        }

        private string menuID;
        /// <summary>
        /// Menu key used to load rows only when IsSimpleMenu is false.
        /// </summary>
        public string MenuID
        {
            get { return menuID; }
            set { menuID = value; }
        }

        private string depthLevel;
        public string DepthLevel
        {
            get { return depthLevel; }
            set { depthLevel = value; }
        }

        private bool isSimpleMenu;
        /// <summary>
        /// True loads rows by RootPage, false loads them by MenuID.
        /// </summary>
        public bool IsSimpleMenu
        {
            get { return isSimpleMenu; }
            set { isSimpleMenu = value; }
        }

        private bool backgroundElements;
        /// <summary>
        /// When true, every item at every level gets empty left and right spans around its link.
        /// </summary>
        public bool BackgroundElements
        {
            get { return backgroundElements; }
            set { backgroundElements = value; }
        }
        
        /// <summary>
        /// Builds the whole menu tree in one pass; it returns without adding anything when no table
        /// loads or the root page can't be found by path.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ViewMode viewMode;
            UserProfile userProfile = (this.Page as Page).UserProfile;

            // Visitors without a profile see the published view.
            if (userProfile == null)
                viewMode = ViewMode.Published;
            else
                viewMode = userProfile.ViewMode;

            ContentDataAccess cda = new ContentDataAccess();
            DataTable dt = null;

            if (IsSimpleMenu)
                dt = cda.GetMenuItemsByRootPage(RootPage, viewMode);
            else
                dt = cda.GetMenuItems(MenuID, viewMode);

            if (dt == null)
                return;

            string XValue = string.Empty;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                // Rows with a null or empty code are open to everyone and stay in the table.
                if (dr["code"] == DBNull.Value)
                    continue;

                string codes = dr["code"].ToString();
                if (codes == "")
                    continue;

                bool hasRole = false;
                // Codes are '$'-separated and one matching role keeps the row, so "admin$editor"
                // stays for a user holding only editor; with no profile every coded row is
                // removed.
                foreach (string code in codes.Split(new char[] { '$' }))
                {
                    if (userProfile != null && userProfile.Roles.ContainsKey(code))
                    {
                        hasRole = true;
                        break;
                    }
                }

                if (!hasRole)
                {
                    // Removing in place shifts later rows down, so i steps back to recheck the
                    // same index. AddChildItems searches this filtered table too, so children of a
                    // removed row are never reached through it.
                    dt.Rows.RemoveAt(i);
                    i--;
                }
            }

            if (string.IsNullOrEmpty(RootPage))
                RootPage = "/";

            DataRow[] rows;
            // At the site root the top level is the rows whose parent X1 is '0'.
            if (RootPage == "/")
            {
                rows = dt.Select("X1 = '0'");
            }
            else
            {
                //We're assuming that while requesting the rootpage here, we don't mean rootpage of leaf nodes, therefore trim down to 5 chars.
                if (RootPage.EndsWith(".aspx"))
                    RootPage = RootPage.Substring(0, RootPage.Length - 5);

                // A trailing ".aspx" has been stripped, so "/about.aspx" is looked up as "/about";
                // the found page's X3 becomes the parent key, with single quotes doubled to keep
                // the Select filter valid.
                DataRow page = cda.GetPageByPath(RootPage, viewMode);
                if (page == null)
                    return;

                string pageID = page["X3"].ToString();
                rows = dt.Select(string.Format("X1 = '{0}'", pageID.Replace("'", "''")));
            }

            List<DataRow> sortedRows = new List<DataRow>(rows);
            // Sorts numerically, so "10" follows "9"; each X2 must parse as an Int32 or Convert
            // throws.
            sortedRows.Sort(delegate(DataRow a, DataRow b) 
            {
                int AX2 = Convert.ToInt32(a["X2"].ToString());
                int BX2 = Convert.ToInt32(b["X2"].ToString());
                return AX2.CompareTo(BX2);
            });

            rows = sortedRows.ToArray();

            HtmlGenericControl menu = new HtmlGenericControl("ul");
            menu.Attributes["class"] = "menu";
            menu.Attributes["id"] = "adminmenu";

            for (int i = 0; i < rows.Length; i++)
            {
                DataRow dr = rows[i];
                HtmlGenericControl hgc = new HtmlGenericControl("li");

                // The current page's own row gets only "selected"; any other row gets classes only
                // when X4 is "1".
                if (this.Page.ID == dr["X3"].ToString())
                {
                    hgc.Attributes["class"] = "selected";
                }
                else
                {
                    string state = dr["X4"].ToString();
                    if (state == "1")
                    {
                        // The class starts unset, so it reads " open" with a leading space; an
                        // open row whose rootPage resolves to the current page ID ends as " open
                        // selected".
                        hgc.Attributes["class"] = hgc.Attributes["class"] + " open";

                        if (dr["rootPage"] != DBNull.Value && dr["rootPage"].ToString() == "")
                            hgc.Attributes["class"] = hgc.Attributes["class"] + " parent";

                        string pageID = cda.GetPageID(dr["rootPage"].ToString());
                        if (this.Page.ID == pageID)
                            hgc.Attributes["class"] = hgc.Attributes["class"] + " selected";
                    }
                }

                menu.Controls.Add(hgc);

                HtmlGenericControl a = new HtmlGenericControl("a");
                // The link is rootPage plus ".aspx", the same suffix stripped from RootPage above.
                a.Attributes["href"] = dr["rootPage"].ToString() + ".aspx";

                string text = dr["cell1"].ToString();
                // A subtitle turns the text into a title span followed by the subtitle, so "Users"
                // and "Manage" give <span class='title'>Users</span>Manage.
                if (dr["cell2"] != DBNull.Value)
                {
                    string subTitle = dr["cell2"].ToString();
                    text = "<span class='title'>" + text + "</span>" + subTitle;
                }

                if (dr["icon"] != DBNull.Value)
                {
                    Literal l = new Literal();
                    // The image comes first and the title text follows it inside the one literal
                    // added to the link.
                    l.Text = string.Format("<img src='{0}' alt='' />", dr["icon"].ToString());
                    l.Text = l.Text + text;
                    a.Controls.Add(l);
                }
                // The icon literal already holds the title; without an icon the title, with its
                // span markup, is set as the link's HTML.
                else if (dr["X3"] != DBNull.Value)
                    a.InnerHtml = text;
                else if (dr["viewPage"] == DBNull.Value)
                    a.InnerHtml = text;

                // Left span, link and right span are added in that order so the spans frame the
                // link.
                if (BackgroundElements)
                {
                    HtmlGenericControl left = new HtmlGenericControl("span");
                    left.Attributes["class"] = "left";
                    hgc.Controls.Add(left);
                }

                hgc.Controls.Add(a);

                if (BackgroundElements)
                {
                    HtmlGenericControl right = new HtmlGenericControl("span");
                    right.Attributes["class"] = "right";
                    hgc.Controls.Add(right);
                }

                // Children nest inside this li, after the link and its spans.
                AddChildItems(hgc, dr, dt, XValue);
            }

            this.Controls.Add(menu);
        }

        private void AddChildItems(HtmlGenericControl hgc, DataRow dr, DataTable dt, string XValue)
        {
            // Children are the rows whose X1 equals this row's X3; a row with none gets no nested
            // list, which ends the recursion on that branch.
            DataRow[] rows = dt.Select(string.Format("X1 = '{0}'", dr["X3"].ToString().Replace("'", "''")));

            if (rows.Length > 0)
            {
                List<DataRow> sortedRows = new List<DataRow>(rows);
                sortedRows.Sort(delegate(DataRow a, DataRow b) 
                {
                    int AX2 = Convert.ToInt32(a["X2"].ToString());
                    int BX2 = Convert.ToInt32(b["X2"].ToString());
                    return AX2.CompareTo(BX2);
                });

                rows = sortedRows.ToArray();

                HtmlGenericControl menuGroup = new HtmlGenericControl("ul");
                menuGroup.Attributes["class"] = "menugrp";
                hgc.Controls.Add(menuGroup);

                for (int i = 0; i < rows.Length; i++)
                {
                    DataRow childRow = rows[i];
                    HtmlGenericControl childItem = new HtmlGenericControl("li");

                    if (this.Page.ID == childRow["X3"].ToString())
                    {
                        childItem.Attributes["class"] = "selected";
                        // A selected child replaces the parent's whole class with "open", dropping
                        // any classes set on the parent earlier.
                        hgc.Attributes["class"] = "open";
                    }
                    else
                    {
                        string state = childRow["X4"].ToString();
                        if (state == "1")
                        {
                            // Unlike the top level, children get no selected class from their
                            // rootPage's page ID.
                            childItem.Attributes["class"] = childItem.Attributes["class"] + " open";

                            if (childRow["rootPage"] != DBNull.Value && childRow["rootPage"].ToString() == "")
                                childItem.Attributes["class"] = childItem.Attributes["class"] + " parent";
                        }
                    }

                    menuGroup.Controls.Add(childItem);

                    if (BackgroundElements)
                    {
                        HtmlGenericControl left = new HtmlGenericControl("span");
                        left.Attributes["class"] = "left";
                        childItem.Controls.Add(left);
                    }

                    HtmlGenericControl a = new HtmlGenericControl("a");
                    // Child links carry the "text" class, which top-level links lack.
                    a.Attributes["class"] = "text";
                    a.Attributes["href"] = childRow["rootPage"].ToString() + ".aspx";

                    string text = childRow["cell1"].ToString();
                    childItem.Controls.Add(a);

                    if (childRow["cell2"] != DBNull.Value)
                    {
                        string subTitle = childRow["cell2"].ToString();
                        text = "<span class='title'>" + text + "</span>" + subTitle;
                    }

                    // The title's span markup is rendered, as at the top level.
                    a.InnerHtml = text;

                    if (BackgroundElements)
                    {
                        HtmlGenericControl right = new HtmlGenericControl("span");
                        right.Attributes["class"] = "right";
                        childItem.Controls.Add(right);
                    }

                    // Recursion reuses the same filtered table, so deeper levels follow the same
                    // role, ordering and class rules.
                    AddChildItems(childItem, childRow, dt, XValue);
                }
            }
        }
    }
}
