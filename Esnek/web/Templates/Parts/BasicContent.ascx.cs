using Esnek.BLL;

namespace Esnek.Templates.Parts
{
    /// <summary>
    /// The plain text part: its stored text is shown as it is.
    /// </summary>
    [PartTemplate(Name = "Metin", TemplateName = "BasicContent", SortNo = 1)]
    public partial class BasicContent : Part
    {
        [TextEditor(Title = "Metin :", Height = "auto", SortNo = 100)]
        public string ContentText
        {
            get { return GetPropertyValue<string>("ContentText"); }
            set { SetPropertyValue<string>("ContentText", value); }
        }
    }
}
