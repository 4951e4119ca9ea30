namespace Esnek.BLL
{
    /// <summary>
    /// Zone settings that GenericHandler's wrap and unwrap commands read and set, kept in the
    /// zone's property bag like the others.
    /// </summary>
    public partial class Zone
    {
        public string Skin
        {
            get { return this.GetPropertyValue<string>("Skin"); }
            set { this.SetPropertyValue<string>("Skin", value); }
        }

        public bool IsSystem
        {
            get { return this.GetPropertyValue<bool>("IsSystem"); }
            set { this.SetPropertyValue<bool>("IsSystem", value); }
        }

        public bool IsActive
        {
            get { return this.GetPropertyValue<bool>("IsActive"); }
            set { this.SetPropertyValue<bool>("IsActive", value); }
        }

        /// <summary>
        /// The "rows" setting, which unwrapping stores as "rows:&lt;n&gt;"; an empty rows style
        /// when none is stored.
        /// </summary>
        public CssStyle RowsProperty
        {
            get { return this.GetPropertyValue<CssStyle>("rows", new CssStyle("rows")); }
        }
    }
}
