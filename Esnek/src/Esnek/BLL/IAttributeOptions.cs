/*
 * Option sets whose GetText gives the display text for an option number, as InheritanceOptions
 * does.
 */
namespace Esnek.BLL
{
    public interface IAttributeOptions
    {
        string GetText(int OptionValue);
    }
}
