/*
 * Exposes, read-only, the object's input properties as a string array.
 */
namespace Esnek.BLL
{
    public interface IHasInputProperties
    {
        string[] InputProperties { get; }
    }
}
