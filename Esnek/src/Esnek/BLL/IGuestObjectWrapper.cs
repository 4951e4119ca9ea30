/*
 * Wraps one object, exposing it untyped alongside a settable integer ID.
 */
namespace Esnek.BLL
{
    public interface IGuestObjectWrapper
    {
        int ID { get; set; }
        object Object { get; }
    }
}
