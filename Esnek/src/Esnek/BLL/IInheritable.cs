/*
 * A settable, nullable Inheritance number; InheritanceOptions gives its values, 0 meaning none.
 */
namespace Esnek.BLL
{
    public interface IInheritable
    {
        int? Inheritance { get; set; }
    }
}
