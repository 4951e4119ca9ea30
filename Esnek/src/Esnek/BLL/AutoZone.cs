/*
 * Holds three zone settings: a width as a CssStyle, a CSS class string and a nullable inheritance
 * option. Each is exposed through a property whose attribute gives its title, default or options
 * struct. Both constructors call the same static method, and the DataRow one hands the row to the
 * base class first.
 */
namespace Esnek.BLL
{
    public class AutoZone : ControlFactoryOutputBase
    {
        private CssStyle _zoneWidth;
        private string _cssClass;
        private int? _inherit;

        [CssStyleProperty(CssStyleName = "width", Title = "Genişlik :", DefaultValue = "100%", IsRequired = true)]
        public CssStyle AzWidth
        {
            get { return this._zoneWidth; }
            set { this._zoneWidth = value; }
        }

        [TitledTextBox(Title = "Css Sınıfı :")]
        public string AzCssClass
        {
            get { return this._cssClass; }
            set { this._cssClass = value; }
        }

        /// <summary>
        /// Nullable, so a zone can hold no choice at all; the attribute names NoneInherit as the
        /// default option.
        /// </summary>
        [InheritanceOptionsAttribute(DefaultOption = InheritanceOptions.NoneInherit, OptionsStructName = "InheritanceOptions")]
        public int? AzInheritance
        {
            get { return this._inherit; }
            set { this._inherit = value; }
        }

        public AutoZone()
        {
            Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();
        }

        public AutoZone(System.Data.DataRow CustomProperty) : base(CustomProperty)
        {
            Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();
        }
    }
}
