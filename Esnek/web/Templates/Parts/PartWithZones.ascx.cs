using Esnek.BLL;

namespace Esnek.Templates.Parts
{
    /// <summary>
    /// The part that holds zones (the part a zone is converted into); it shows no text of its own.
    /// </summary>
    [PartTemplate(Name = "Bölgeler", TemplateName = "PartWithZones", SortNo = 2)]
    public partial class PartWithZones : Esnek.BLL.PartWithZones
    {
    }
}
