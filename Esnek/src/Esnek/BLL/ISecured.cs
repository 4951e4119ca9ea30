/*
 * Gives, as a read-only string, the action type the object stands for.
 */
namespace Esnek.BLL
{
    public interface ISecured
    {
        string ActionType { get; }
    }
}
