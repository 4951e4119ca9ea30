/*
 * Builds a page part as a user control whose settings all live in one name-to-value dictionary
 * rather than in fields. When the control is constructed it takes that dictionary and a matching
 * name-to-number dictionary from the data stack of the current page or object handler, so its
 * creator must push them before creating it. The typed properties, including the alias names, read
 * and write that dictionary through GetPropertyValue and SetPropertyValue. At render time it wraps
 * its children in a div whose form depends on the current user's view mode.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SubSonic;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;

namespace Esnek.BLL
{
    public class Part: UserControl, IObjectType
    {
        /// <summary>
        /// Stored under the key "ID" in Properties; until it is set it reads as null.
        /// </summary>
        [DBProperty]
        public override string ID
        {
            get { return this.GetPropertyValue<string>("ID"); }
            set { this.SetPropertyValue<string>("ID", value); }
        }

        /// <summary>
        /// A missing SortNo key reads as 0; Ordering reads and writes the same key.
        /// </summary>
        [DBProperty]
        public int SortNo
        {
            get { return this.GetPropertyValue<int>("SortNo"); }
            set { this.SetPropertyValue<int>("SortNo", value); }
        }

        [DBProperty]
        public string PartType
        {
            get { return this.GetPropertyValue<string>("PartType"); }
            set { this.SetPropertyValue<string>("PartType", value); }
        }

        [DBProperty]
        public string OwnerID
        {
            get { return this.GetPropertyValue<string>("OwnerID"); }
            set { this.SetPropertyValue<string>("OwnerID", value); }
        }

        [DBProperty]
        public string ContainerID
        {
            get { return this.GetPropertyValue<string>("ContainerID"); }
            set { this.SetPropertyValue<string>("ContainerID", value); }
        }

        /// <summary>
        /// Unlike the members above it carries AllowedRoles instead of DBProperty, with a title and
        /// sort position for the security tab.
        /// </summary>
        [AllowedRoles(Title = "Kullanıcılar", SortNo = 10000, TabName = TabNames.Security)]
        public string AuthorizedRoles
        {
            get { return this.GetPropertyValue<string>("AuthorizedRoles"); }
            set { this.SetPropertyValue<string>("AuthorizedRoles", value); }
        }
        
        // Set before the base constructor runs Construct, which may replace them with the handed-over bags.
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
        public Dictionary<string, int> PropertyIDs { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// Names used by other data-access versions for members above.
        /// </summary>
        public string PartID { get { return ID; } }
        /// <summary>
        /// Each alias goes through the same dictionary key as its target, so setting ZoneID changes
        /// ContainerID and setting Name changes PartType; PartID and CacheContainer are read-only.
        /// </summary>
        public string ObjectID { get { return ID; } set { ID = value; } }
        public string CacheContainer { get { return ContainerID; } }
        public string ZoneID { get { return ContainerID; } set { ContainerID = value; } }
        public int Ordering { get { return SortNo; } set { SortNo = value; } }
        public string Name { get { return PartType; } set { PartType = value; } }
        /// <summary>
        /// CssID has its own key and no DBProperty attribute.
        /// </summary>
        public string CssID { get { return this.GetPropertyValue<string>("CssID"); } set { this.SetPropertyValue<string>("CssID", value); } }

        /// <summary>
        /// Filter that selects the stored rows of this part (its own row and its property rows).
        /// </summary>
        public string CacheType { get { return "PartID = '" + (ID ?? string.Empty).Replace("'", "''") + "'"; } }

        public ObjectTypes ObjectType
        {
            get
            {
                return ObjectTypes.Part;
            }
        }

        /// <summary>
        /// Takes the settings its creator left on the handler's UserControlDataStack. Properties is
        /// popped before PropertyIDs, so the creator must push PropertyIDs first. With an empty
        /// stack the initial empty dictionaries stay in place.
        /// </summary>
        protected override void Construct()
        {
            // The base work runs first; the bags are taken only inside an HTTP request whose
            // handler is a Page or an IObjectHandler.
            base.Construct();

            if (HttpContext.Current != null)
            {
                IHttpHandler h = HttpContext.Current.CurrentHandler;
                // Page is tested first, so a handler that is both uses the page's stack.
                if (h != null && h is Page)
                {
                    Page pg = (Page)h;
                    if (pg.UserControlDataStack.Count > 0)
                    {
                        // The as casts leave a property null when the popped object is not that
                        // dictionary type.
                        this.Properties = pg.UserControlDataStack.Pop() as Dictionary<string, object>;
                        this.PropertyIDs = pg.UserControlDataStack.Pop() as Dictionary<string, int>;

                    }
                }
                else if (h != null && h is IObjectHandler)
                {
                    IObjectHandler objectHandler = (IObjectHandler)h;
                    if (objectHandler.UserControlDataStack.Count > 0)
                    {
                        this.Properties = objectHandler.UserControlDataStack.Pop() as Dictionary<string, object>;
                        this.PropertyIDs = objectHandler.UserControlDataStack.Pop() as Dictionary<string, int>;

                    }
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {

            ViewMode vm;
            // The request must carry a UserProfile under Items["UserProfile"]; its ViewMode picks
            // which markup is written.
            UserProfile profile = (UserProfile)HttpContext.Current.Items["UserProfile"];
            vm = profile.ViewMode;

            // The Limiters attribute is trimmed, so " a b " renders as "a b", and a missing
            // attribute renders as an empty value.
            string limiters = this.Attributes["Limiters"];
            if (limiters != null)
            {
                limiters = limiters.Trim();
            }
            else
            {
                limiters = string.Empty;
            }

            // Any mode other than Published draws an editing frame that labels the children with
            // the ID, part type and limiters.
            if (vm != ViewMode.Published)
            {
                // With inherit set to true a PartTemplateAttribute on a base class is also found;
                // the type needs at least one, or the [0] index throws.
                PartTemplateAttribute attr = this.GetType().GetCustomAttributes(typeof(PartTemplateAttribute), true)[0] as PartTemplateAttribute;

                writer.Write(string.Format("<div class='PartContainer'><div class='PartName'>{0} ({1})</div><div class='PartLimit'>{2}</div>\n", HttpUtility.HtmlEncode(this.ID), HttpUtility.HtmlEncode(PartType), HttpUtility.HtmlEncode(limiters), attr.Name));
                this.RenderChildren(writer);
                writer.Write("</div>");
            }
            else
            {
                // Published output keeps the ID, part type and limiters as HTML-encoded attributes
                // on a plain div.
                writer.Write(string.Format("<div id='{0}' limiters='{2}' parttype='{1}'>", HttpUtility.HtmlEncode(this.ID), HttpUtility.HtmlEncode(this.PartType), HttpUtility.HtmlEncode(limiters)));
                this.RenderChildren(writer);
                writer.Write("</div>");
            }
            
        }
        protected T GetPropertyValue<T>(string PropertyName)
        {
            // A missing key gives default(T); a stored value of another type makes the cast throw
            // InvalidCastException.
            return Properties.ContainsKey(PropertyName) ? (T)Properties[PropertyName] : default(T);
        }
        protected T GetPropertyValue<T>(string PropertyName, T DefaultValue)
        {
            // Same lookup, but a missing key returns the caller's DefaultValue.
            return Properties.ContainsKey(PropertyName) ? (T)Properties[PropertyName] : DefaultValue;
        }
        protected void SetPropertyValue<T>(string PropertyName, T value)
        {
            // The indexer adds or overwrites the key, so setting an existing name never throws.
            this.Properties[PropertyName] = value;
        }
    }
}
