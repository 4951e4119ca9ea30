/*
 * Lets an owner apply its copy, move, publish, delete and restore steps to the guest objects it
 * holds in their own tables.
 */
namespace Esnek.BLL
{
    public interface IHasGuestObjects
    {
        string[] CopyGuestObjects(params string[] values);
        void MoveGuestObjects(string newOwnerID);
        void UpdateReflectedProperties();
        void PublishGuestObjects();
        void UnpublishGuestObjects();
        void DeleteGuestObjects();
        void RestoreGuestObjects();
        void Swap();
    }
}
