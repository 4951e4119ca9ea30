/*
 * Builds an HTML link tree of content rows from ContentDataAccess when the control initializes. It
 * drops rows whose Hidden column is 'true' and rows the current user has no listed role for, then
 * orders the rest by Location. Each remaining row becomes a div with a zone span and a links-node
 * span. Rows that have children also get a hidden "tree" div holding one "loading" list item. The
 * constructors that take a root ID set their fields and run OnInit at once, and the _built flag
 * stops a later OnInit from the page from adding the nodes again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Esnek.DAL;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Security.Principal;

namespace Esnek.BLL.WebControls
{
    public class LinksTreeView : Control
    {
        /// <summary>
        /// Null builds the top-level tree, framed by a host link and a trailing line break; any
        /// non-null value omits both and sets _cached.
        /// </summary>
        private string _rootID;
        private ObjectTypes _objectType;
        private bool _cached = false;
        /// <summary>
        /// Passed as-is to GetLinksTreeViewItems and PageHasChildren; it stays null unless a
        /// constructor or the PageTypes setter fills it.
        /// </summary>
        private string[] _pageTypesFilter = null;
        private string _translationID;
        /// <summary>
        /// Set at the start of building, so the work in OnInit runs at most once per instance.
        /// </summary>
        private bool _built = false;

        public LinksTreeView()
            : base()
        { }

        public LinksTreeView(string rootID)
            : base()
        {
            this._rootID = rootID;
            // Building here creates the child controls before the page initializes this control,
            // and TranslationID is still null for this query because no property can be set yet.
            this.OnInit(new EventArgs());
        }

        public LinksTreeView(string rootID, ObjectTypes ObjectType)
            : base()
        {
            this._rootID = rootID;
            this.ObjectType = ObjectType;
            this.OnInit(new EventArgs());
        }

        public LinksTreeView(string rootID, ObjectTypes ObjectType, string[] PageTypesFilter)
            : base()
        {
            this._rootID = rootID;
            this.ObjectType = ObjectType;
            this._pageTypesFilter = PageTypesFilter;
            this.OnInit(new EventArgs());
        }

        protected override void OnInit(EventArgs e)
        {
            DataRow[] drMenuItems;
            string[] roles;
            Literal l;

            base.OnInit(e);
            // A tree already built by a constructor is not built again when it joins a page.
            if (_built)
                return;
            // Set before the data call, so a null table is not fetched again on a later OnInit.
            _built = true;

            ContentDataAccess dac = new ContentDataAccess();
            DataTable dtMenuItems = dac.GetLinksTreeViewItems(_rootID, this._pageTypesFilter, this.TranslationID);
            if (dtMenuItems == null)
                return;

            if (_rootID != null)
            {
                this._cached = true;
            }
            else
            {
                // Uses the host name only, so the request's scheme, port and path do not appear in
                // this link.
                string hostUrl = string.Format("http://{0}", this.Context.Request.Url.Host);
                l = new Literal();
                l.Text = string.Format("<a href=\"{0}\">{0}</a>", hostUrl);
                this.Controls.Add(l);
            }

            // Rows whose Hidden value is anything other than the string 'true' are kept.
            drMenuItems = dtMenuItems.Select("Hidden <> 'true'");
            string allowedIDs = string.Empty;
            for (int i = 0; i < drMenuItems.Length; i++)
            {
                DataRow dr = drMenuItems[i];
                string current_RolesString = dr["RolesString"].ToString();
                // An empty RolesString makes the row visible to every user.
                if (current_RolesString == "")
                {
                    allowedIDs = allowedIDs + dr["ID"].ToString() + ",";
                    continue;
                }

                IPrincipal p = HttpContext.Current.User;
                // Roles are '$'-separated, and one matching role is enough; for example
                // "Admin$Editor" admits a user in either role.
                roles = current_RolesString.Split(new char[] { '$' });

                foreach (string role in roles)
                {
                    if (p.IsInRole(role))
                    {
                        allowedIDs = allowedIDs + dr["ID"].ToString() + ",";
                        break;
                    }
                }
            }

            // When no row is allowed, the method stops here, although a host link may already have
            // been added.
            if (allowedIDs.Length <= 0)
                return;

            // For example, IDs 3 and 7 build "3,7,", which becomes "(3,7)" and the filter "ID In
            // (3,7)".
            allowedIDs = allowedIDs.TrimEnd(new char[] { ',' });
            allowedIDs = "(" + allowedIDs + ")";
            drMenuItems = dtMenuItems.Select(string.Format("ID In {0}", allowedIDs));

            List<DataRow> drMenuItemsList = new List<DataRow>(drMenuItems);
            // Sorts ascending by the Location value, which is looked up again in the full table by
            // ID for each comparison; rows with equal Location have no guaranteed order.
            drMenuItemsList.Sort((DataRow d1, DataRow d2) =>
            {
                int location1 = Convert.ToInt32(dtMenuItems.Select(string.Format("ID={0}", d1["ID"].ToString()))[0]["Location"]);
                int location2 = Convert.ToInt32(dtMenuItems.Select(string.Format("ID={0}", d2["ID"].ToString()))[0]["Location"]);
                return location1.CompareTo(location2);
            });
            drMenuItems = drMenuItemsList.ToArray();

            for (int i = 0; i < drMenuItems.Length; i++)
            {
                DataRow dr = drMenuItems[i];
                HtmlGenericControl node = new HtmlGenericControl("div");
                string current_ID = dr["ID"].ToString();
                this.Controls.Add(node);

                HtmlGenericControl zone = new HtmlGenericControl("span");
                // The class is "zone-" plus the row's Zone value, so Zone 2 gives "zone-2".
                zone.Attributes["class"] = "zone-" + dtMenuItems.Select(string.Format("ID={0}", current_ID))[0]["Zone"].ToString();
                node.Controls.Add(zone);

                HtmlGenericControl spn = new HtmlGenericControl("span");
                spn.Attributes["class"] = "links-node";
                // The element id is the object type name followed by the row ID, for example
                // "Page12".
                spn.Attributes["id"] = this.ObjectType.ToString() + current_ID;

                // Only Page nodes get a title, a Name-plus-".aspx" href, a nodeid and a zone
                // attribute; other types show just the type name and ID as text.
                if (this.ObjectType == ObjectTypes.Page)
                {
                    spn.InnerText = dtMenuItems.Select(string.Format("ID={0}", current_ID))[0]["Title"].ToString();
                    spn.Attributes["href"] = dtMenuItems.Select(string.Format("ID={0}", current_ID))[0]["Name"].ToString() + ".aspx";
                    spn.Attributes["nodeid"] = current_ID;
                    spn.Attributes["zone"] = dtMenuItems.Select(string.Format("ID={0}", current_ID))[0]["Zone"].ToString();
                }
                else
                {
                    spn.InnerText = this.ObjectType.ToString() + " " + current_ID;
                }

                node.Controls.Add(spn);

                // Makes one extra data call per visible node to decide whether a child container
                // is needed.
                if (!dac.PageHasChildren(current_ID, this._pageTypesFilter))
                    continue;

                HtmlGenericControl body = new HtmlGenericControl("div");
                HtmlGenericControl ul = new HtmlGenericControl("ul");
                body.Attributes["class"] = "tree";
                body.Attributes["style"] = "display:none";
                ul.Attributes["class"] = "links-children";
                // The placeholder item carries the parent ID and object type, the values a later
                // child load would need.
                ul.InnerHtml = string.Concat("<li class=\"loading\" parent=\"", current_ID, "\" type=\"", this.ObjectType.ToString(), "\"></li>");
                body.Controls.Add(ul);
                node.Controls.Add(body);
            }

            // Closes the top-level tree with a line break, matching the host link added at the
            // start.
            if (_rootID == null)
            {
                l = new Literal();
                l.Text = "<br />";
                this.Controls.Add(l);
            }
        }

        /// <summary>
        /// Gets or sets the root Id.
        /// </summary>
        /// <value>The root ID.</value>
        public string RootID
        {
            get
            {
                return _rootID;
            }
            set
            {
                _rootID = value;
            }
        }

        /// <summary>
        /// Gets or sets the types of permitted page, for example FrontPage or GroupPage.
        /// </summary>
        /// <value>The page types.</value>
        public string PageTypes
        {
            get
            {
                // With no filter set the list is empty.
                return String.Join(",", this._pageTypesFilter ?? new string[0]);
            }
            set
            {
                // Splits on commas, drops empty entries and trims each entry, so "FrontPage,
                // GroupPage" becomes "FrontPage" and "GroupPage". This only changes the query if
                // it is set before OnInit runs.
                this._pageTypesFilter = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < _pageTypesFilter.Length; i++)
                    _pageTypesFilter[i] = _pageTypesFilter[i].Trim();

            }
        }

        /// <summary>
        /// Gets or sets the translation ID.
        /// </summary>
        /// <value>The translation ID.</value>
        public string TranslationID
        {
            get
            {
                return _translationID;
            }
            set
            {
                _translationID = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        /// <value>The type of the object.</value>
        public ObjectTypes ObjectType
        {
            get
            {
                return _objectType;
            }
            set
            {
                _objectType = value;
            }
        }

    }
}
