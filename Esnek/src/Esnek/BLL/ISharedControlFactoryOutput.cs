/*
 * A shared factory output with a read-only ID and a settable Deleted flag.
 */
namespace Esnek.BLL
{
    public interface ISharedControlFactoryOutput
    {
        string ID { get; }
        bool Deleted { get; set; }
    }
}
