/*
 * Builds a server control that renders a zone as a div and fills it during Init with its child
 * zones or, failing those, its parts. Its persisted values (ID, PageID, Inheritance and the rest)
 * live in the Properties dictionary, and the typed accessors near the end read and write that
 * dictionary. OnInit first tags the container with classes, editor attributes outside Published
 * view mode, and inline styles built from CssStyle entries in Properties. Only then does it add
 * the container and its content, so Properties, Parts and ChildZones must be filled before Init
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Esnek.BLL
{
    public abstract class ZoneBase : Control, IObjectType, IInheritable
    {
        /// <summary>
        /// Used only when ChildZones is null; a non-null ChildZones, even an empty one, keeps these
        /// parts from being added.
        /// </summary>
        public List<Part> Parts;
        public Zone ParentZone;
        public List<Zone> ChildZones;
        /// <summary>
        /// Created in the constructor so OnInit can write attributes on it before it is added to
        /// the control tree.
        /// </summary>
        public HtmlGenericControl Container;

        /// <summary>
        /// <para>Tüm zone'ların Init aşamasındaki ortak görevleri,</para>
        /// <list type="number">
        /// <listheader><item>Öncelikle publish/preview bilgileri hazırlanır.</item></listheader>
        /// <item>Ardından ilgili zone'daki tüm itemlar ilgili div'e yerleştirilir.</item>
        /// <item>Herhangi bir işleme uğramadan zone container contextine gönderilir.</item>
        /// </list>
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // If no class was set, the concatenation with null leaves " zone".
            Container.Attributes["class"] = Container.Attributes["class"] + " zone";

            Page page = Page as Page;
            if (page != null && page.UserProfile.ViewMode != ViewMode.Published)
            {
                // This is a substring test, so any class text containing "locked" keeps the three
                // editor attributes off.
                if (Container.Attributes["class"].IndexOf("locked") < 0)
                {
                    Container.Attributes.Add("z" + "GroupRecord", ID);
                    Container.Attributes.Add("z" + "PageID", PageID);
                    // A null Inheritance is written as an empty attribute value.
                    Container.Attributes.Add("z" + "Hide", Inheritance == null ? "" : Inheritance.ToString());
                }
            }

            // Collects the Value of every CssStyle entry, in dictionary order, into one style
            // attribute.
            string HtmlAttribute = "";
            //Block stillerini hazırla
            foreach (string item in Properties.Keys)
            {
                if (Properties[item] is CssStyle)
                {
                    string styleValue = ((CssStyle)Properties[item]).Value;
                    // Ensures each style ends with a semicolon: "color:red" is stored as
                    // "color:red;", while "margin:0;" is kept as is. An empty value gives -1 on
                    // both sides and is appended unchanged.
                    bool isLast = (styleValue.LastIndexOf(";") == styleValue.Length - 1);
                    if (isLast)
                    {
                        HtmlAttribute = HtmlAttribute + styleValue;
                    }
                    else HtmlAttribute = HtmlAttribute + styleValue + ";";
                }
                else if (item == "CssClass")
                {
                    // Only the entry keyed "CssClass" is read as a class. Other non-style entries
                    // are ignored here.
                    Container.Attributes["class"] = Container.Attributes["class"] + " " + (string)Properties[item];
                }
            }

            if (HtmlAttribute.Trim() != string.Empty)
                Container.Attributes.Add("style", HtmlAttribute);

            Controls.Add(Container);

            //Eğer bir zone varsa, önce zone'lara destek verilmesi lazım.
            if (ChildZones != null)
            {
                foreach (Zone item in ChildZones)
                {
                    // A zone with targeted templates is added only if some template name equals
                    // the page's TemplateName. A zone without templates is always added.
                    if (item.TargetedTemplates != null && item.TargetedTemplates.Controls.Count > 0)
                    {
                        bool isTargeted = false;
                        foreach (TargetedTemplate template in item.TargetedTemplates.Controls)
                        {
                            // The loop stops at the first match, so isTargeted ends true only when
                            // a name matched.
                            isTargeted = template.TargetedTemplateName == (Page as Page).TemplateName;
                            if (isTargeted)
                                break;
                        }
                        if (!isTargeted)
                            continue;
                    }
                    Container.Controls.Add(item);
                }
            }
            else if (Parts != null)
            {
                foreach (Part item in Parts)
                {
                    // In the "DrageZoneControl" template, a "BasicContent" part inside a zone with
                    // FormatText is turned into markup instead of being added as a control.
                    if (Page != null && (Page as Page).TemplateName == "DrageZoneControl" && item.PartType == "BasicContent" &&
                        (this as Zone).FormatText != null)
                    {
                        Zone zone = this as Zone;
                        // ContentText is read by reflection because Part itself is not shown to
                        // expose it. The HTML tags are stripped before the text is inserted.
                        string contentText = CommonMethods.StripHtmlTags((string)item.GetType().GetProperty("ContentText").GetValue(item, null));
                        string formatText = zone.FormatText;
                        string openTag = string.Empty;
                        // Only the first match is used. For FormatText "<b><%Text%></b>" the match
                        // is "<%Text", stopping before the next '%', and every occurrence of it is
                        // replaced with the content text.
                        MatchCollection matches = Regex.Matches(formatText, "<%(.[^>|%]*)");
                        foreach (Match capture in matches)
                        {
                            openTag = zone.FormatText.Replace(capture.Value, contentText);
                            break;
                        }
                        // The second pattern is tried only when the first one produced no markup.
                        if (openTag == string.Empty)
                        {
                            matches = Regex.Matches(formatText, "# id=\"<%(.[^>|%]*)\"");
                            foreach (Match mt in matches)
                            {
                                openTag = zone.FormatText.Replace(mt.Value, contentText);
                                break;
                            }
                        }
                        if (openTag == string.Empty)
                        {
                            var htmlDoc = new HtmlAgilityPack.HtmlDocument();
                            htmlDoc.LoadHtml(formatText);
                            if (htmlDoc.DocumentNode.FirstChild != null)
                            {
                                // The div's id and ContainerID come from the HTML-decoded
                                // zConnectorID attribute on the first node of FormatText.
                                // componentRow is that same value with "h" appended.
                                openTag = string.Format(@"<td style='width:20px;' valign=""top""><div id='{0}' componentRow='{0}h' ContainerID='{0}'>{1}</div>",
                                    HttpUtility.HtmlDecode(htmlDoc.DocumentNode.FirstChild.Attributes["z" + "ConnectorID"].Value), contentText);
                            }
                        }
                        // The markup is added as a literal after the parts already in the container.
                        Container.Controls.Add(new LiteralControl(openTag));
                    }
                    else
                        Container.Controls.Add(item);
                }
            }
        }

        #region Properties

        [DBProperty]
        public override string ID
        {
            get { return GetPropertyValue<string>("ID"); }
            set { SetPropertyValue<string>("ID", value); }
        }

        [DBProperty]
        public string ZoneContainerID
        {
            get { return GetPropertyValue<string>("ZoneContainerID"); }
            set { SetPropertyValue<string>("ZoneContainerID", value); }
        }

        [DBProperty]
        public string ContainerID
        {
            get { return GetPropertyValue<string>("ContainerID"); }
            set { SetPropertyValue<string>("ContainerID", value); }
        }

        [DBProperty]
        public string OwnerID
        {
            get { return GetPropertyValue<string>("OwnerID"); }
            set { SetPropertyValue<string>("OwnerID", value); }
        }

        [DBProperty]
        public int SortNo
        {
            get { return GetPropertyValue<int>("SortNo"); }
            set { SetPropertyValue<int>("SortNo", value); }
        }

        [DBProperty]
        public string PageID
        {
            get { return GetPropertyValue<string>("PageID"); }
            set { SetPropertyValue<string>("PageID", value); }
        }

        /// <summary>
        /// Holds the values behind every DBProperty accessor in this class, keyed by property name.
        /// </summary>
        public Dictionary<string, object> Properties { get; set; }
        public Dictionary<string, int> PropertyIDs { get; set; }

        protected ZoneBase()
        {
            Container = new HtmlGenericControl("div");
            Properties = new Dictionary<string, object>();
            PropertyIDs = new Dictionary<string, int>();
        }
        #region hidden property

        public ObjectTypes ObjectType
        {
            get
            {
                // Maps the runtime class name to an ObjectTypes member. Enum.Parse throws if no
                // member has that name.
                return (ObjectTypes)Enum.Parse(typeof(ObjectTypes), this.GetType().Name);
            }
        }
        #endregion

        [InheritanceOptions(DefaultOption = InheritanceOptions.NoneInherit, OptionsStructName = "InheritanceOptions", SortNo = 50)]
        public int? Inheritance
        {
            get { return GetPropertyValue<int?>("Inheritance"); }
            set { SetPropertyValue<int?>("Inheritance", value); }
        }
        #endregion

        protected T GetPropertyValue<T>(string PropertyName)
        {
            // An absent key yields default(T), for example 0 for SortNo and null for ID. A stored
            // value must unbox to exactly T, or the cast throws.
            return this.Properties.ContainsKey(PropertyName)
                              ? (T)this.Properties[PropertyName]
                              : default(T);
        }

        protected T GetPropertyValue<T>(string PropertyName, T DefaultValue)
        {
            return this.Properties.ContainsKey(PropertyName)
                              ? (T)this.Properties[PropertyName]
                              : DefaultValue;
        }

        protected void SetPropertyValue<T>(string PropertyName, T value)
        {
            // The indexer adds a new key or overwrites an existing one, so setting a property
            // never fails because of duplicates.
            this.Properties[PropertyName] = value;
        }
    }
}
