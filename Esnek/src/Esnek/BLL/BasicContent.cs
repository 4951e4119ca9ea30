namespace Esnek.BLL
{
    /// <summary>
    /// Text part (part type "BasicContent"): its template writes the stored ContentText as HTML.
    /// ZoneBase reads ContentText from parts of this type.
    /// </summary>
    [PartTemplate(Name = "Metin", TemplateName = "BasicContent")]
    public class BasicContent : Part
    {
        public string ContentText
        {
            get { return GetPropertyValue<string>("ContentText"); }
            set { SetPropertyValue<string>("ContentText", value); }
        }
    }
}
