/*
 * Builds an HTML list of trashed items of one object type as child controls, from the table that
 * ContentDataAccess.GetTrashItems returns for RootID and ObjectType. With no RootID the items are
 * wrapped in an ordered list whose id and title come from the type; with a RootID only the list
 * items are added. Each row whose parentid is '0' becomes an li holding an icon, a name, the trash
 * date and, when the data access reports children, a link that reopens TrashForm.aspx rooted at
 * that item. The build runs once, guarded by _Built, and starts either in a constructor that takes
 * a root or when the page raises Init.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Esnek.DAL;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web;

namespace Esnek.BLL.WebControls
{
    public class TrashTreeView : Control
    {
        private string _RootID;
        public string RootID
        {
            get { return _RootID; }
            set { _RootID = value; }
        }

        private ObjectTypes _ObjectType;
        public ObjectTypes ObjectType
        {
            get { return _ObjectType; }
            set { _ObjectType = value; }
        }

        /// <summary>
        /// Stays false after the default constructor, so the build waits until the page calls
        /// OnInit.
        /// </summary>
        private bool _Built;

        public TrashTreeView()
        {
        }

        /// <summary>
        /// Calls OnInit directly, so the tree is built and the database queried during
        /// construction; RootID must be set first.
        /// </summary>
        public TrashTreeView(string rootID)
        {
            RootID = rootID;
            OnInit(new EventArgs());
        }

        /// <summary>
        /// Sets both values before OnInit because the build reads them right away.
        /// </summary>
        public TrashTreeView(string rootID, ObjectTypes ObjectType)
        {
            RootID = rootID;
            this.ObjectType = ObjectType;
            OnInit(new EventArgs());
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // A tree already built by a constructor is not built again when it joins a page.
            if (_Built)
                return;
            _Built = true;

            // The same instance is used again below for one TrashItemHasChildren query per
            // top-level row.
            ContentDataAccess dal = new ContentDataAccess();
            DataTable dt = dal.GetTrashItems(RootID, ObjectType);

            // A null table adds no controls at all, not even the wrapper list.
            if (dt != null)
            {
                // A null RootID marks the top-level view; for ObjectType Zone the wrapper gets id
                // "trashzone" and title "zones", and the title stays empty for any type not
                // listed.
                if (RootID == null)
                {
                    string title = string.Empty;

                    if (ObjectType == ObjectTypes.Page)
                    {
                        title = "pages";
                    }
                    else if (ObjectType == ObjectTypes.Zone)
                    {
                        title = "zones";
                    }
                    else if (ObjectType == ObjectTypes.Part)
                    {
                        title = "parts";
                    }

                    Literal OpenLiteral = new Literal();
                    OpenLiteral.Text = string.Format("<ol class=\"trashTree\" id=\"trash{0}\" title=\"{1}\">", ObjectType.ToString().ToLower(), title);
                    Controls.Add(OpenLiteral);
                }

                // Only top-level rows are listed; deeper items are reached through the link added
                // further down.
                DataRow[] rows = dt.Select("parentid='0'");
                for (int i = 0; i < rows.Length; i++)
                {
                    DataRow dr = rows[i];

                    HtmlGenericControl LiTag = new HtmlGenericControl("li");
                    HtmlGenericControl HitArea = new HtmlGenericControl("span");
                    HitArea.Attributes["class"] = "notex";
                    LiTag.Controls.Add(HitArea);

                    string id = dr["id"].ToString();
                    Controls.Add(LiTag);

                    HtmlGenericControl NameTag = new HtmlGenericControl("span");
                    NameTag.Attributes["class"] = "trashName";
                    // Keeps the type name's case, so page 12 gets id "Page12", unlike the lowered
                    // wrapper id.
                    NameTag.Attributes["id"] = ObjectType.ToString() + id;

                    string icon = string.Empty;
                    if (ObjectType == ObjectTypes.Page)
                    {
                        icon = dt.Select(string.Format("id='{0}'", id))[0]["icon"].ToString();
                    }
                    else if (ObjectType == ObjectTypes.Part)
                    {
                        icon = dt.Select(string.Format("id='{0}'", id))[0]["icon"].ToString();
                    }
                    else if (ObjectType == ObjectTypes.Zone)
                    {
                        // Zones always use one fixed image, and a type not listed here leaves the
                        // src as just "../Images/".
                        icon = "zone.gif";
                    }

                    HtmlGenericControl Folder = new HtmlGenericControl("img");
                    Folder.Attributes["src"] = "../Images/" + icon;
                    LiTag.Controls.Add(Folder);

                    Literal NameLiteral = new Literal();
                    if (ObjectType == ObjectTypes.Page)
                    {
                        // The name is HTML-encoded because a Literal writes its text into the
                        // markup as given.
                        NameLiteral.Text = HttpUtility.HtmlEncode(dt.Select(string.Format("id='{0}'", id))[0]["name"].ToString());
                    }
                    else if (ObjectType == ObjectTypes.Zone)
                    {
                        NameLiteral.Text = "Zone " + id;
                    }
                    else if (ObjectType == ObjectTypes.Part)
                    {
                        DataRow[] partRows = dt.Select(string.Format("id='{0}'", id));
                        if (partRows.Length > 0)
                        {
                            // Tags are stripped from the part name, and an empty result or a
                            // missing row falls back to a label such as "Part 7".
                            NameLiteral.Text = CommonMethods.StripHtmlTags(partRows[0]["name"].ToString());
                        }
                        if (NameLiteral.Text == string.Empty)
                        {
                            NameLiteral.Text = "Part " + id;
                        }
                    }
                    NameTag.Controls.Add(NameLiteral);
                    LiTag.Controls.Add(NameTag);

                    HtmlGenericControl Date = new HtmlGenericControl("span");
                    Date.Attributes["class"] = "dateFromDll";
                    // A DBNull date leaves the span empty; otherwise the date is formatted with
                    // the current culture.
                    if (dr["trashdate"] != System.DBNull.Value)
                    {
                        DateTime dtrashdate = Convert.ToDateTime(dr["trashdate"]);
                        Date.InnerText = dtrashdate.ToString();
                    }
                    else
                    {
                        Date.InnerText = string.Empty;
                    }
                    LiTag.Controls.Add(Date);

                    // Children are not rendered here; a single "..." link passes this id as RootId
                    // and the type name, for example RootId=12&ObjectType=Page.
                    if (dal.TrashItemHasChildren(id, ObjectType))
                    {
                        HtmlGenericControl ChildList = new HtmlGenericControl("ul");
                        HtmlGenericControl ChildItem = new HtmlGenericControl("li");
                        ChildList.Attributes["class"] = "hasChildren open";
                        ChildList.Attributes["style"] = "display:block";
                        ChildItem.Attributes["class"] = "notex";
                        ChildItem.InnerHtml = "<a href=\"TrashForm.aspx?RootId=" + id + "&ObjectType=" + ObjectType.ToString() + " \">...</a>";
                        ChildList.Controls.Add(ChildItem);
                        LiTag.Controls.Add(ChildList);
                    }
                }

                // Closes the list only under the same condition that opened it.
                if (RootID == null)
                {
                    Literal CloseLiteral = new Literal();
                    CloseLiteral.Text = "</ol>";
                    Controls.Add(CloseLiteral);
                }
            }
        }
    }
}
