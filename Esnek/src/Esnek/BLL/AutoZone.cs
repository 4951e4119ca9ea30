namespace Esnek.BLL {public class AutoZone:ControlFactoryOutputBase
{
/// <summary>
/// A null inheritance value means no option has been stored yet.
/// </summary>
private CssStyle _zoneWidth;private string _cssClass;
/// <summary>
/// The width is required and defaults to 100% when no value is given.
/// </summary>
private int? _inherit;[CssStyleProperty(CssStyleName="width",Title="Genişlik :",DefaultValue="100%",IsRequired=true)]public CssStyle AzWidth{get{CssStyle q=this.
_zoneWidth;return(q);}set{this._zoneWidth=value;}}[TitledTextBox(Title="Css Sınıfı :"
)]public string AzCssClass{get{string q=this._cssClass;return(q);} set{this.
_cssClass=value;}}[InheritanceOptionsAttribute(DefaultOption=InheritanceOptions.
NoneInherit,OptionsStructName="InheritanceOptions")]
public int? AzInheritance{get{int?q=this._inherit;return(q);}set{this._inherit=value;}}
/// <summary>
/// The DataRow overload hands the stored custom properties to the base class to load.
/// </summary>
public AutoZone(){Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();}public AutoZone(System.Data.
DataRow CustomProperty):base(CustomProperty){Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();}}}
