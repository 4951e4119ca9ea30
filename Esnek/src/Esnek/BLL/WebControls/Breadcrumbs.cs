/*
 * Renders a breadcrumb trail as an ordered list of links during control initialization. It asks
 * the content data layer for the crumb rows between RootPage and CurrentPage, using the viewing
 * user's view mode or the published mode when no user profile exists. It then orders the rows by
 * the length of their Rank text, skips the first Hide of them, and adds one list item per
 * remaining row, with a separator before every item but the first. RootPage, CurrentPage,
 * Seperator and Hide must be set before OnInit runs.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using Esnek.DAL;

namespace Esnek.BLL.WebControls
{
    public class Breadcrumbs : System.Web.UI.Control
    {
        private string _RootPage;
        private string _CurrentPage;
        private string _Seperator;
        /// <summary>
        /// Number of leading crumbs to leave out; OnInit counts it down as it skips rows, so the
        /// property reads lower after rendering.
        /// </summary>
        private int _Hide = 0;

        /// <summary>
        /// Builds the whole trail in OnInit rather than at render time, so the list is part of the
        /// control tree from early in the page life cycle.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ContentDataAccess Da = new ContentDataAccess();
            DataTable Breadcrumbs = null;
            HtmlGenericControl item = null;
            HtmlGenericControl separator = null;
            HtmlGenericControl link = null;
            string Title = "";
            ViewMode ViewMode;
            HtmlGenericControl list = null;
            DataRow[] Rows;

            UserProfile CurrentUser = (this.Page as Page).UserProfile;

            if (CurrentUser != null)
            {
                ViewMode = CurrentUser.ViewMode;
            }
            else
            {
                ViewMode = ViewMode.Published;
            }

            // When this returns null, no list is added and the control renders nothing.
            Breadcrumbs = Da.GetBreadcrumbs(this.RootPage, this.CurrentPage, ViewMode);

            if (Breadcrumbs != null)
            {
                // Rows with a Depth of 0 are left out of the trail.
                Rows = Breadcrumbs.Select("Depth > 0");
                List<DataRow> Sorted = new List<DataRow>(Rows);

                // Orders crumbs by the character length of their Rank value, shortest first; a
                // Rank of length 2 sorts before one of length 4.
                Sorted.Sort(delegate(DataRow first, DataRow second)
                {
                    int firstLength = 0;
                    int secondLength = 0;
                    int result = 0;

                    firstLength = Breadcrumbs.Select(
                        string.Format("Rank = '{0}'", first["Rank"].ToString()))[0]["Rank"].ToString().Length;
                    secondLength = Breadcrumbs.Select(
                        string.Format("Rank = '{0}'", second["Rank"].ToString()))[0]["Rank"].ToString().Length;

                    result = firstLength.CompareTo(secondLength);

                    return result;
                });

                Rows = Sorted.ToArray();

                list = new HtmlGenericControl("ol");
                list.Attributes["class"] = "breadcrumb";

                foreach (DataRow Row in Rows)
                {
                    item = new HtmlGenericControl("li");

                    // With Hide = 2 and five rows, the first two rows only decrement Hide and the
                    // last three become visible items.
                    if (Hide <= 0)
                    {
                        list.Controls.Add(item);

                        // The count includes the item just added, so only the first visible item
                        // gets no separator.
                        if (list.Controls.Count > 1)
                        {
                            separator = new HtmlGenericControl("li");
                            separator.InnerText = Seperator;
                            separator.Attributes["class"] = "divider";

                            // The separator is its own li with class "divider", nested inside the
                            // item it precedes.
                            item.Controls.Add(separator);
                        }

                        link = new HtmlGenericControl("a");
                        // The href is the Name of the first row with this Rank plus ".aspx", so a
                        // Name of "about" yields "about.aspx".
                        link.Attributes["href"] = Breadcrumbs.Select(
                            string.Format("Rank = '{0}'", Row["Rank"].ToString()))[0]["Name"].ToString() + ".aspx";

                        Title = Breadcrumbs.Select(
                            string.Format("Rank = '{0}'", Row["Rank"].ToString()))[0]["Title"].ToString();

                        link.InnerText = Title;
                        // The same title is the link text and the item's tooltip.
                        item.Attributes["title"] = Title;

                        item.Controls.Add(link);
                    }
                    else
                    {
                        Hide--;
                    }
                }

                this.Controls.Add(list);
            }
        }

        public string RootPage
        {
            get { return _RootPage; }
            set { _RootPage = value; }
        }

        public string CurrentPage
        {
            get { return _CurrentPage; }
            set { _CurrentPage = value; }
        }

        public string Seperator
        {
            get { return _Seperator; }
            set { _Seperator = value; }
        }

        public int Hide
        {
            get { return _Hide; }
            set { _Hide = value; }
        }
    }
}
