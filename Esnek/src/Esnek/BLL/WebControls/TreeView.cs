/*
 * Builds a nested HTML list of content pages as a server control, drawing one tree per translation
 * or a single tree under a root page. OnInit works out the view mode from the user profile and
 * starts the build, and CreateTreeBranches adds one list level per call. Each level keeps only the
 * pages whose roles the user holds and sorts them by MenuOrder. It opens a nested list under every
 * ancestor of the current page and recurses into it. Other pages that have children get a "+" link
 * that calls the client-side showSubMenu function.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI.Adapters;
using System.Collections.Generic;
using System.Security.Principal;
using System.Web.UI.HtmlControls;
using Esnek.DAL;

namespace Esnek.BLL.WebControls
{
    public class TreeView
        : System.Web.UI.Control
    {
        /// <summary>
        /// When this is null and more than one translation exists, OnInit draws a separate tree for
        /// each translation instead of one tree under this page.
        /// </summary>
        public string RootPage
        { 
            get { return _mRootPage; }
            set { _mRootPage = value; }
        }
        private string _mRootPage;
        private string _mRootPageID;

        private bool _bIsRoot;
        /// <summary>
        /// Set on the first OnInit run, so a tree that a constructor already built is not added a
        /// second time.
        /// </summary>
        private bool _bBuilt;

        /// <summary>
        /// Compared as a string with each row's PageID. The match is underlined, and its ancestors
        /// are opened and drawn in bold.
        /// </summary>
        public string CurrentPageID
        {
            get { return _mCurrentPageID; }
            set { _mCurrentPageID = value; }
        }
        private string _mCurrentPageID;

        private ContentDataAccess _dContentDataAccess = new ContentDataAccess();
        
        public TreeView()
        {
        }

        /// <summary>
        /// Builds the tree at once by calling OnInit, so HttpContext.Current must already exist. A
        /// null rootPage leaves the root unset.
        /// </summary>
        public TreeView(string rootPage)
        {
            _bIsRoot = true;
            if (rootPage != null)
                _mRootPage = rootPage;

            OnInit(new EventArgs());
        }

        public TreeView(string rootPage, string currentPage)
        {
            _bIsRoot = true;
            // Set before OnInit runs, so the build can already open the path to this page.
            _mCurrentPageID = currentPage;
            if (rootPage != null)
                _mRootPage = rootPage;
            
            OnInit(new EventArgs());
        }
        
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // A tree already built by a constructor is not built again when it joins a page.
            if (_bBuilt)
                return;
            _bBuilt = true;

            ViewMode viewMode;
            UserProfile user = null;
            // A profile already stored in the request's Items is used first. Otherwise it is
            // loaded by the signed-in identity's name.
            if (HttpContext.Current.Items.Contains("UserProfile"))
                user = HttpContext.Current.Items["UserProfile"] as UserProfile;
            else
                user = _dContentDataAccess.GetUserProfile(this.Context.User.Identity.Name);

            // Without a profile the tree shows the Published view, which also hides the status
            // markers.
            if (user == null)
                viewMode = ViewMode.Published;
            else
                viewMode = user.ViewMode;

            List<Translation> loTranslations = _dContentDataAccess.GetTranslations();
            // With one translation or fewer, or with a root page set, a single tree is drawn
            // straight into this control.
            if (loTranslations.Count > 1 && _mRootPage == null)
            {
                foreach (Translation loTranslation in loTranslations)
                {
                    HtmlGenericControl oDiv = new HtmlGenericControl("div");
                    HtmlGenericControl oChildDiv = new HtmlGenericControl("div");
                    oChildDiv.InnerHtml = loTranslation.Name;
                    oDiv.Controls.Add(oChildDiv);

                    HtmlGenericControl oTreeDiv = new HtmlGenericControl("div");
                    oDiv.Controls.Add(oTreeDiv);
                    this.Controls.Add(oDiv);

                    // A null parent asks for each translation's top-level pages.
                    string parentPageID = null;
                    CreateTreeBranches(oTreeDiv, viewMode, parentPageID, loTranslation.ID);
                }
            }
            else
                CreateTreeBranches(this, viewMode, this._mRootPage);
        }

        protected void CreateTreeBranches(System.Web.UI.Control ul, ViewMode ViewMode, string parentPageID)
        {
            CreateTreeBranches(ul, ViewMode, parentPageID, null);
        }

        /// <summary>
        /// Fills ul with one li per visible page under parentPageID, and recurses for ancestors of
        /// CurrentPageID. If the data access returns null, nothing is added.
        /// </summary>
        protected void CreateTreeBranches(System.Web.UI.Control ul, ViewMode ViewMode, string parentPageID, string translationID)
        {
            DataTable MenuItems = _dContentDataAccess.GetTreeViewItems(ViewMode, parentPageID, translationID);
            if (MenuItems == null)
                return;

            // collect the pages the current user may see
            DataRow[] rowPages = MenuItems.Select("PageID IS NOT NULL");
            string strPageIDs = string.Empty;
            foreach (DataRow rowPage in rowPages)
            {
                // An empty Roles value means every user may see the page. Otherwise the value is
                // split on '$', so "Admin$Editor" admits a user who holds either role.
                string strRoles = rowPage["Roles"].ToString();
                if (strRoles == "")
                {
                    strPageIDs = strPageIDs + rowPage["PageID"].ToString() + ",";
                }
                else
                {
                    IPrincipal principal = HttpContext.Current.User;
                    foreach (string strRole in strRoles.Split('$'))
                    {
                        if (principal.IsInRole(strRole))
                        {
                            strPageIDs = strPageIDs + rowPage["PageID"].ToString() + ",";
                            break;
                        }
                    }
                }
            }

            // No visible pages means the level adds no items at all.
            if (strPageIDs.Length <= 0)
                return;

            // For example, "3,7," becomes "(3,7)" for the IN filter. The IDs are inserted without
            // quotes.
            strPageIDs = strPageIDs.TrimEnd(',');
            strPageIDs = "(" + strPageIDs + ")";

            DataRow[] rowPages_ChildOf = MenuItems.Select(string.Format("PageID IN {0}", strPageIDs));

            // sort rows by menuorder
            List<DataRow> sortedPages = new List<DataRow>(rowPages_ChildOf);
            // Each comparison looks up the first row with the page's ID and compares its MenuOrder
            // as an integer, so the order is ascending: an order of 2 comes before 5.
            sortedPages.Sort(delegate(DataRow a, DataRow b)
            {
                int aValue = Convert.ToInt32(MenuItems.Select(string.Format("PageID = {0}", a["PageID"].ToString()))[0]["MenuOrder"]);
                int bValue = Convert.ToInt32(MenuItems.Select(string.Format("PageID = {0}", b["PageID"].ToString()))[0]["MenuOrder"]);
                return aValue.CompareTo(bValue);
            });

            rowPages_ChildOf = sortedPages.ToArray();

            for (int l = 0; l < rowPages_ChildOf.Length; l++)
            {
                // create new li element
                HtmlGenericControl oLi = new HtmlGenericControl("li");
                HtmlGenericControl oBullet = new HtmlGenericControl("span");
                oBullet.Attributes["class"] = "bullet";
                oLi.Controls.Add(oBullet);

                // parentPageID is a copy, so the nested call below leaves this row's ID and the
                // caller's root as they are.
                parentPageID = rowPages_ChildOf[l]["PageID"].ToString();

                // add new li to root ul
                ul.Controls.Add(oLi);

                HtmlGenericControl oIcon = new HtmlGenericControl("img");
                // The icon path is "images/" followed by the row's Icon value.
                oIcon.Attributes["src"] = "images/" + MenuItems.Select(string.Format("PageID = {0}", parentPageID))[0]["Icon"].ToString();
                oLi.Controls.Add(oIcon);

                // page status
                if (ViewMode != ViewMode.Published)
                {
                    HtmlGenericControl oStatus = new HtmlGenericControl("span");
                    DataRow[] rowStatus = MenuItems.Select(string.Format("PageID = {0}", parentPageID));
                    string strStatus = null;
                    if (rowStatus.Length > 0)
                        strStatus = rowStatus[0]["Status"].ToString();

                    if (strStatus == null || strStatus == "Published")
                        oStatus.Attributes["class"] = "status_published";
                    else if (strStatus == "Draft")
                        oStatus.Attributes["class"] = "status_draft";
                    else if (strStatus == "Hidden")
                        oStatus.Attributes["class"] = "status_hidden";

                    oLi.Controls.Add(oStatus);
                }

                // create new a element
                HtmlGenericControl oA = new HtmlGenericControl("a");
                oA.Attributes["style"] = "font-weight:normal;";
                // The "a_" prefix plus the PageID gives each link its own element id.
                oA.Attributes["id"] = "a_" + parentPageID;
                // The row's RelativeUrl with ".aspx" appended becomes the link target.
                oA.Attributes["href"] = MenuItems.Select(string.Format("PageID = {0}", parentPageID))[0]["RelativeUrl"].ToString() + ".aspx";
                oA.InnerText = MenuItems.Select(string.Format("PageID = {0}", parentPageID))[0]["Title"].ToString();
                oLi.Controls.Add(oA);

                // The style starts as "font-weight:normal;" and later rules are appended to it.
                if (CurrentPageID == parentPageID)
                    oA.Attributes["style"] = oA.Attributes["style"] + "text-decoration:underline;";

                // open the path to the current page
                bool bChildrenExpanded = false;
                if (CurrentPageID != null)
                {
                    // An ancestor of the current page gets a nested list with its children, and is
                    // drawn in bold.
                    if (_dContentDataAccess.IsPageParentOf(parentPageID, CurrentPageID))
                    {
                        // The appended bold comes after the earlier normal weight, so it wins in
                        // CSS.
                        oA.Attributes["style"] = oA.Attributes["style"] + "font-weight:bold;";

                        HtmlGenericControl oSubUl = new HtmlGenericControl("ul");
                        oLi.Controls.Add(oSubUl);

                        // The recursion uses the overload that passes a null translation ID, so
                        // nested levels ask for children by parent alone.
                        CreateTreeBranches(oSubUl, ViewMode, parentPageID);
                        bChildrenExpanded = true;
                    }
                }

                // onclick event
                if (!bChildrenExpanded && _dContentDataAccess.PageHasChildren(parentPageID))
                {
                    HtmlGenericControl oJsLink = new HtmlGenericControl("a");
                    HtmlGenericControl oPlusSpan = new HtmlGenericControl("span");
                    oJsLink.Attributes["href"] = "#";
                    oJsLink.Attributes["onclick"] = "showSubMenu(this.parentNode);";

                    // plus
                    oPlusSpan.Attributes["style"] = "cursor:hand;background-color:#CCCCCC;border:1px solid #999999;width:9px;height:9px;text-align:center;vertical-align:middle;";
                    // Hidden inputs with the classes page and current carry this page's ID and the
                    // current page's ID into the markup for the client script. The current input
                    // is written only when a current page is set.
                    if (CurrentPageID != null)
                        oPlusSpan.InnerHtml = "+<input type=\"hidden\" class=\"page\" value=\"" + parentPageID + "\" /><input type=\"hidden\" class=\"current\" value=\"" + CurrentPageID + "\" />";
                    else
                        oPlusSpan.InnerHtml = "+<input type=\"hidden\" class=\"page\" value=\"" + parentPageID + "\" />";

                    oJsLink.Controls.Add(oPlusSpan);
                    oLi.Controls.Add(oJsLink);
                }
            }
        }
    }
}
