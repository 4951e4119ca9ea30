/*
 * Builds the HTML attributes of a page zone's container from settings kept in a property bag
 * through GetPropertyValue and SetPropertyValue. The attributes on each property supply editor
 * titles, sort order, roles and tabs. OnInit calls LoadZoneData(false), which adds edit-mode
 * markers, styles from the CssStyles factory, grouped mobile-* attributes, the id and extra
 * classes. With loadbase true it first writes "position:relative;", the zoneid/pageid/partnumber
 * markers and every CssStyle-valued property and CssClass. The style and class strings are built
 * by appending, so the order of steps decides the order of the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using SubSonic.Schema;
using SubSonic.DataProviders;
using SubSonic.Query;
using System.Xml.Serialization;
using System.ComponentModel;
namespace Esnek.BLL
{
    public partial class Zone : ZoneBase
    {
        /// <summary>
        /// The getter passes no fallback, unlike MinHeight, which passes a fresh CssStyle named
        /// "min-height".
        /// </summary>
        [CssStyleProperty(CssStyleName = "width", Title = "Genişlik :", DefaultValue = "50px", SortNo = 100)]
        public CssStyle Width
        {
            get { return this.GetPropertyValue<CssStyle>("Width"); }
            set { this.SetPropertyValue<CssStyle>("Width", value); }
        }

        [CssStyleProperty(CssStyleName = "min-height", Title = "Minimum Yükseklik :", DefaultValue = "30px", SortNo = 110)]
        public CssStyle MinHeight
        {
            get { return this.GetPropertyValue<CssStyle>("MinHeight", new CssStyle("min-height")); }
            set { this.SetPropertyValue<CssStyle>("MinHeight", value); }
        }

        [TitledTextBox(Title = "Css ID :", SortNo = 200)]
        public string HtmlID
        {
            get { return this.GetPropertyValue<string>("HtmlID"); }
            set { this.SetPropertyValue<string>("HtmlID", value); }
        }

        [TitledTextBox(Title = "Css Sınıfı :", SortNo = 210)]
        public string CssClass
        {
            get { return this.GetPropertyValue<string>("CssClass"); }
            set { this.SetPropertyValue<string>("CssClass", value); }
        }

        [TitledTextBox(Title = "Parça Rolü :", SortNo = 220, AuthorizedRoles =new string[] { "Super User", "Site Tasarımcısı" })]
        public string PartRole
        {
            get { return this.GetPropertyValue<string>("PartRole"); }
            set { this.SetPropertyValue<string>("PartRole", value); }
        }

        [TitledTextBox(Title = "Blok Adı :", SortNo = 225, AuthorizedRoles = new string[] { "Super User", "Site Tasarımcısı" })]
        public string BlockName
        {
            get { return this.GetPropertyValue<string>("BlockName"); }
            set { this.SetPropertyValue<string>("BlockName", value); }
        }

        [TitledTextBox(Title = "Eşleşme Adı :", SortNo = 226, AuthorizedRoles = new string[] { "Super User" })]
        public string ZoneMappingID
        {
            get { return this.GetPropertyValue<string>("ZoneMappingID"); }
            set { this.SetPropertyValue<string>("ZoneMappingID", value); }
        }

        [CheckBoxAttribute(Title = "Dönüştürme Etkin", SortNo = 230, AuthorizedRoles = new string[] { "Super User" })]
        public bool ConversionEnabled
        {
            // Passes false as the second argument, the same form MinHeight uses for its fallback
            // value.
            get { return this.GetPropertyValue<bool>("ConversionEnabled",false); }
            set { this.SetPropertyValue<bool>("ConversionEnabled", value); }
        }

        [CheckBoxAttribute(Title = "Kilitli", SortNo = 240, AuthorizedRoles = new string[] { "Super User" })]
        public bool IsLocked
        {
            // Passes true where ConversionEnabled and CustomScrollerEnabled pass false, so an
            // unset lock is read with a true fallback.
            get { return this.GetPropertyValue<bool>("IsLocked", true); }
            set { this.SetPropertyValue<bool>("IsLocked", value); }
        }

        [CheckBoxAttribute(Title = "Wrapper", SortNo = 260, AuthorizedRoles = new string[] { "Super User" })]
        public bool IsWrapper
        {
            get { return this.GetPropertyValue<bool>("IsWrapper"); }
            set { this.SetPropertyValue<bool>("IsWrapper", value); }
        }

        [CheckBoxAttribute(Title = "Kaydırma Çubuğu Etkin", SortNo = 300, AuthorizedRoles = new string[] { "Super User" })]
        public bool CustomScrollerEnabled
        {
            get { return this.GetPropertyValue<bool>("CustomScrollerEnabled", false); }
            set { this.SetPropertyValue<bool>("CustomScrollerEnabled", value); }
        }

        [TextEditor(Title = "Biçim Metni :", Height = "auto", SortNo = 400, AuthorizedRoles = new string[] { "Super User", "Site Tasarımcısı" })]
        public string FormatText
        {
            get { return this.GetPropertyValue<string>("FormatText"); }
            set { this.SetPropertyValue<string>("FormatText", value); }
        }

        [ControlFactory(Title = "Stiller : ", CssClass = "factory-gallery", OutputTypes = new string[] { "CssStyles" }, TabName = TabNames.CssStyles, SortNo = 100)]
        public ControlFactory CssStyles
        {
            get { return this.GetPropertyValue<ControlFactory>("CssStyles"); }
            set { this.SetPropertyValue<ControlFactory>("CssStyles", value); }
        }

        [ControlFactory(Title = "Mobil : ", CssClass = "factory-gallery", OutputTypes = new string[] { "MobileProperty" }, TabName = TabNames.MobileProperties, SortNo = 100)]
        public ControlFactory MobileProperties
        {
            get { return this.GetPropertyValue<ControlFactory>("MobileProperties"); }
            set { this.SetPropertyValue<ControlFactory>("MobileProperties", value); }
        }

        [ControlFactory(Title = "Hedef Sayfa Tipleri : ", CssClass = "factory-gallery", AuthorizedRoles = new string[] { "Super User" }, OutputTypes = new string[] { "TargetedTemplate" }, TabName = TabNames.TargetedTemplates, SortNo = 100)]
        public virtual ControlFactory TargetedTemplates
        {
            get { return this.GetPropertyValue<ControlFactory>("TargetedTemplates"); }
            set { this.SetPropertyValue<ControlFactory>("TargetedTemplates", value); }
        }

        /// <summary>
        /// The only member here tagged DBProperty; when true, LoadZoneData appends the "clft" class
        /// to the container.
        /// </summary>
        [Esnek.BLL.DBProperty]
        public Boolean HasClft
        {
            get { return this.GetPropertyValue<bool>("HasClft"); }
            set { this.SetPropertyValue<bool>("HasClft", value); }
        }

        /// <summary>
        /// CSS class of the page the zone is styled for; read by the style lookup of the data layer.
        /// </summary>
        public string PageCssClass
        {
            get { return this.GetPropertyValue<string>("PageCssClass"); }
            set { this.SetPropertyValue<string>("PageCssClass", value); }
        }

        /// <summary>
        /// Names used by other data-access versions for members above.
        /// </summary>
        public string Name { get { return BlockName; } set { BlockName = value; } }
        /// <summary>
        /// Path reads and writes PageID directly, so setting Path overwrites the zone's PageID.
        /// </summary>
        public string Path { get { return PageID; } set { PageID = value; } }
        public string Title { get { return this.GetPropertyValue<string>("Title"); } set { this.SetPropertyValue<string>("Title", value); } }
        public string Description { get { return this.GetPropertyValue<string>("Description"); } set { this.SetPropertyValue<string>("Description", value); } }
        /// <summary>
        /// Unlike the other members, this list lives on the instance rather than in the property
        /// bag, and each new Zone starts with an empty list.
        /// </summary>
        public List<CssStyle> Styles { get; } = new List<CssStyle>();
        public string ZoneID { get { return ID; } }
        public string PageId { get { return PageID; } }
        /// <summary>
        /// RowIndex is SortNo under another name, so rows order the same way as the zone's sort
        /// number.
        /// </summary>
        public int RowIndex { get { return SortNo; } }
        public ObjectTypes TypeDefinition { get { return ObjectType; } }
        public string ZoneCssClass { get { return CssClass; } }

        protected override void OnInit(EventArgs e)
        {
            // The base initialisation runs first; the call below passes false, so the position,
            // marker and property-bag style block is skipped on this path.
            base.OnInit(e);
            this.LoadZoneData(false);
        }

        public void LoadZoneData(bool loadbase)
        {
            // The profile must already sit in HttpContext.Current.Items under "UserProfile" for
            // the current request; its ViewMode is read once here and gates the markers and the
            // "ples" attribute below.
            UserProfile up = (UserProfile)HttpContext.Current.Items["UserProfile"];
            ViewMode viewmode = up.ViewMode;
            if (loadbase)
            {
                // Appended, not assigned, so any inline style already on the container stays ahead
                // of "position:relative;".
                Container.Attributes["style"] = Container.Attributes["style"] + "position:relative;";
                if (up.ViewMode != ViewMode.Published)
                {
                    // A plain substring test, so any class value containing "region" anywhere
                    // counts as a region and gets none of the three marker attributes.
                    int regionIndex = Container.Attributes["class"].IndexOf("region");
                    if (regionIndex < 0)
                    {
                        Container.Attributes.Add("zoneid", this.ID);
                        Container.Attributes.Add("pageid", this.PageID);
                        // When Inheritance has no value the marker is written as "0".
                        Container.Attributes.Add("partnumber", this.Inheritance.HasValue ? this.Inheritance.ToString() : "0");
                    }
                }
                string totalstyle = "";
                // Every property-bag entry holding a CssStyle contributes its Value, and the entry
                // keyed "CssClass" is appended to the class list; all other entries are ignored.
                foreach (string property in this.Properties.Keys)
                {
                    if (this.Properties[property] is CssStyle)
                    {
                        string stylecontent = (this.Properties[property] as CssStyle).Value;
                        // Skips a style whose text ends in a colon, that is, a name with no value.
                        // For example, "width:" has its last colon at 5 and length 6, so it is
                        // dropped, while "width:50px" becomes "width:50px;". An empty value gives
                        // -1 on both sides and is dropped too.
                        if (stylecontent.LastIndexOf(":") != stylecontent.Length - 1)
                        {
                            totalstyle = string.Concat(totalstyle, stylecontent, ";");
                        }
                    }
                    else if (property == "CssClass")
                    {
                        // A leading space keeps the added class separate from the classes already
                        // present.
                        Container.Attributes["class"] = string.Concat(Container.Attributes["class"], " ", (string)this.Properties[property]);
                    }
                }
                if (totalstyle.Trim() != string.Empty)
                {
                    // Joined after the "position:relative;" written above.
                    Container.Attributes["style"] = Container.Attributes["style"] + totalstyle;
                }
            }

            if (viewmode != ViewMode.Published)
            {
                if (this.PartRole != null && this.PartRole != string.Empty)
                {
                    // Only set outside Published mode and only for a non-empty PartRole, so
                    // published pages never carry the "ples" attribute.
                    Container.Attributes["ples"] = this.PartRole;
                }
            }

            if (this.CssStyles != null && this.CssStyles.Controls.Count > 0)
            {
                // foreach casts every child control to Esnek.BLL.CssStyles. Each one adds
                // "name:value;" after whatever style was built above, with no empty-value check,
                // unlike the property-bag loop.
                foreach (Esnek.BLL.CssStyles style in this.CssStyles.Controls)
                {
                    string css = string.Concat(style.StyleName, ":", style.StyleValue, ";");
                    Container.Attributes["style"] = Container.Attributes["style"] + css;
                }
            }

            if (this.MobileProperties != null && this.MobileProperties.Controls.Count > 0)
            {
                // Properties are grouped by LTESize into one attribute per size. For example,
                // width "100%" and a blank height at size 768 produce
                // mobile-768="width:100%;height:0;".
                Dictionary<string, string> mobileattributes = new Dictionary<string, string>();
                foreach (MobileProperty property in this.MobileProperties.Controls)
                {
                    string attributename = "mobile-" + property.LTESize;
                    if (!mobileattributes.ContainsKey(attributename))
                    {
                        mobileattributes[attributename] = string.Empty;
                    }
                    string propertyname = property.PropertyName;
                    string propertyvalue = property.PropertyValue;
                    // A blank or whitespace value is written as "0" so every entry keeps the
                    // "name:value;" shape.
                    if (string.IsNullOrWhiteSpace(propertyvalue))
                    {
                        propertyvalue = "0";
                    }
                    mobileattributes[attributename] = string.Concat(new string[] { mobileattributes[attributename], propertyname, ":", propertyvalue, ";" });
                }
                foreach (string key in mobileattributes.Keys)
                {
                    // Assignment replaces any existing attribute with the same mobile-* name
                    // instead of appending to it.
                    Container.Attributes[key] = mobileattributes[key];
                }
            }

            if (!string.IsNullOrEmpty(this.HtmlID))
            {
                // A non-empty HtmlID replaces whatever id the container already had.
                Container.Attributes["id"] = this.HtmlID;
            }

            if (this.HasClft)
            {
                Container.Attributes["class"] = Container.Attributes["class"] + " clft";
            }

            if (this.CustomScrollerEnabled)
            {
                Container.Attributes["class"] = Container.Attributes["class"] + " scroller";
            }

            // This and the next check read the view mode from the page's own UserProfile rather
            // than the one taken from HttpContext above. The locked or unlocked class is added
            // only in Zone view mode, so other modes carry neither.
            if (this.Page != null && (this.Page as Esnek.BLL.Page).UserProfile.ViewMode == ViewMode.Zone)
            {
                Container.Attributes["class"] = Container.Attributes["class"] + (this.IsLocked ? " locked" : " unlocked");
            }

            // The wrapper class is also added only in Zone view mode, and it comes after the
            // locked/unlocked class in the class list.
            if (this.IsWrapper && this.Page != null && (this.Page as Esnek.BLL.Page).UserProfile.ViewMode == ViewMode.Zone)
            {
                Container.Attributes["class"] = Container.Attributes["class"] + " wrapper";
            }
        }

    }
}
