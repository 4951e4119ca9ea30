/*
 * Holds a content page's values in a name-keyed dictionary that the typed properties read and
 * write through GetPropertyValue and SetPropertyValue. The constructor fills that dictionary
 * before any property is used. It takes the page ID and URL from the request items, then either
 * loads values through ContentDataAccess or pops ready-made dictionaries from the current
 * IObjectHandler's stack. The load uses the user profile's view mode, or preview mode when there
 * is no profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Web;
using System.Web.Routing;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Esnek.DAL;

namespace Esnek.BLL
{
    public class Page : System.Web.UI.Page, IObjectType
    {
        /// <summary>
        /// Backing store for every DBProperty and page property. A missing key reads as the
        /// property type's default, or as the default passed to GetPropertyValue.
        /// </summary>
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        /// <summary>
        /// Property IDs keyed by name. This class only stores it and hands it through PropertyIDs.
        /// </summary>
        private Dictionary<string, int> _propertyIDs = new Dictionary<string, int>();

        private string _Url;

        #region Page Members

        public Dictionary<string, List<Zone>> Zones = new Dictionary<string, List<Zone>>();
        public List<Page> ChildPages = new List<Page>();
        public bool PreviewMode;
        /// <summary>
        /// Stack of data objects. Nothing in this class pushes or pops it.
        /// </summary>
        public Stack<object> UserControlDataStack = new Stack<object>();

        public Page()
        {
            ContentDataAccess db;
            bool servedByObjectHandler = false;

            // Without a context, ID and URL stay unset, and the non-handler branch below still
            // runs.
            if (Context != null)
            {
                // ID is stored in _properties, so this puts an "ID" entry into the dictionary
                // before anything is loaded.
                this.ID = (string)Context.Items["PageID"];
                this._Url = (string)Context.Items["PageUrl"];
                servedByObjectHandler = (HttpContext.Current.CurrentHandler is IObjectHandler);
            }

            if (!servedByObjectHandler)
            {
                db = new ContentDataAccess();
                // A signed-in user's view mode decides what is loaded. An anonymous request gets
                // preview values, except for ID "NewPage", which gets no load and keeps only what
                // was set above.
                if (UserProfile != null)
                    db.SetPageProperties(this, UserProfile.ViewMode);
                else if (ID != "NewPage")
                    db.SetPageProperties(this, ViewMode.Preview);
            }
            else
            {
                var handler = HttpContext.Current.CurrentHandler as IObjectHandler;
                // The handler must have pushed the PropertyIDs dictionary first and the Properties
                // dictionary second, because they are popped in the reverse order. Any other order
                // makes these casts throw.
                if (handler.UserControlDataStack.Count > 0)
                {
                    // Replacing the dictionary drops the ID set from Context.Items earlier, unless
                    // the popped dictionary carries its own "ID".
                    Properties = (Dictionary<string, object>)handler.UserControlDataStack.Pop();
                    PropertyIDs = (Dictionary<string, int>)handler.UserControlDataStack.Pop();
                }
                else if (ID != null)
                {
                    // Reached only when the handler stack is empty and an ID is known. The view
                    // mode choice then matches the non-handler branch.
                    db = new ContentDataAccess();
                    if (UserProfile == null)
                        db.SetPageProperties(this, ViewMode.Preview);
                    else
                        db.SetPageProperties(this, UserProfile.ViewMode);
                }
            }
        }

        /// <summary>
        /// ID overrides the control ID, so the page's control ID is whatever value sits under "ID"
        /// in the dictionary.
        /// </summary>
        [DBProperty]
        public override string ID
        {
            get { return this.GetPropertyValue<string>("ID"); }
            set { this.SetPropertyValue<string>("ID", value); }
        }
        [DBProperty]
        public string TemplateName
        {
            get { return this.GetPropertyValue<string>("TemplateName"); }
            set { this.SetPropertyValue<string>("TemplateName", value); }
        }
        [DBProperty]
        public string OwnerID
        {
            get { return this.GetPropertyValue<string>("OwnerID"); }
            set { this.SetPropertyValue<string>("OwnerID", value); }
        }
        [DBProperty]
        public int SortNo
        {
            get { return this.GetPropertyValue<int>("SortNo"); }
            set { this.SetPropertyValue<int>("SortNo", value); }
        }
        [DBProperty]
        public string ContainerID
        {
            get { return this.GetPropertyValue<string>("ContainerID"); }
            set { this.SetPropertyValue<string>("ContainerID", value); }
        }
        [DBProperty]
        public int PageStatus
        {
            // The explicit 0 equals default(int), so an unset status reads as 0 either way.
            get { return this.GetPropertyValue<int>("PageStatus", 0); }
            set { this.SetPropertyValue<int>("PageStatus", value); }
        }
        public Site CurrentSite
        {
            // Null when there is no context or when "CurrentSite" was never stored. The cast
            // throws if another type is stored under that key.
            get { return Context == null ? null : (Site)Context.Items["CurrentSite"]; }
        }

        public Dictionary<string, object> Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
        public Dictionary<string, int> PropertyIDs
        {
            get { return _propertyIDs; }
            set { _propertyIDs = value; }
        }

        public ObjectTypes ObjectType
        {
            get { return ObjectTypes.Page; }
        }

        /// <summary>
        /// When the page was created. A page not stored yet takes the current time on first read.
        /// </summary>
        public DateTime Date
        {
            get
            {
                if (!this._properties.ContainsKey("Date"))
                    this.SetPropertyValue<DateTime>("Date", DateTime.Now);
                return this.GetPropertyValue<DateTime>("Date");
            }
            set { this.SetPropertyValue<DateTime>("Date", value); }
        }
        public DateTime DateModified
        {
            // An unset DateModified falls back to Date. Reading it on an unsaved page can
            // therefore store Date as the current time, and it returns that same value.
            get { return this.GetPropertyValue<DateTime>("DateModified", Date); }
            set { this.SetPropertyValue<DateTime>("DateModified", value); }
        }

        /// <summary>
        /// Names used by other data-access versions for members above.
        /// </summary>
        public string PageTitle { get { return Title; } }
        public int PageDisplayOrder { get { return SortNo; } }
        public ObjectTypes PageType { get { return ObjectType; } }

        public string Url
        {
            get { return this._Url; }
        }
        #endregion

        #region PageProperties
        [PageTitle(Title = "Sayfa Başlığı :", IsRequired = true, SortNo = 100)]
        public virtual string Title
        {
            get { return this.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue<string>("Title", value); }
        }
        [PagePath(Title = "Sayfa Adresi :", IsRequired = true, SortNo = 200)]
        public virtual string Path
        {
            get { return this.GetPropertyValue<string>("Path"); }
            set { this.SetPropertyValue<string>("Path", value); }
        }
        [TitledTextBox(Title = "Sayfa Başlığı", SortNo = 100, TabName = TabNames.SEO)]
        public virtual string SeoTitle
        {
            get { return this.GetPropertyValue<string>("SeoTitle"); }
            set { this.SetPropertyValue<string>("SeoTitle", value); }
        }
        [AllowedRoles(Title = "Kullanıcılar :", SortNo = 10000, TabName = TabNames.Security)]
        public string AuthorizedRoles
        {
            get { return this.GetPropertyValue<string>("AuthorizedRoles"); }
            set { this.SetPropertyValue<string>("AuthorizedRoles", value); }
        }

        public UserProfile UserProfile
        {
            // Reads and writes the request-wide item, so every page built in the same request
            // shares one profile.
            get { return Context == null ? null : (UserProfile)Context.Items["UserProfile"]; }
            set
            {
                if (Context != null)
                    Context.Items["UserProfile"] = value;
            }
        }

        /// <summary>
        /// The stored object is cast straight to T. A value stored as another type throws
        /// InvalidCastException, for example a boxed int read as long. A stored null read as int
        /// throws NullReferenceException.
        /// </summary>
        protected T GetPropertyValue<T>(string PropertyName)
        {
            if (!this._properties.ContainsKey(PropertyName))
                return default(T);
            else
                return (T)this._properties[PropertyName];
        }
        protected T GetPropertyValue<T>(string PropertyName, T DefaultValue)
        {
            if (!this._properties.ContainsKey(PropertyName))
                return DefaultValue;
            else
                return (T)this._properties[PropertyName];
        }
        /// <summary>
        /// Adds the key or overwrites it. No type is checked, so a later read with a different T
        /// fails at the cast.
        /// </summary>
        protected void SetPropertyValue<T>(string PropertyName, T value)
        {
            this._properties[PropertyName] = value;
        }
        #endregion
    }
}
