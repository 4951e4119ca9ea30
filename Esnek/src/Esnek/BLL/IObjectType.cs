using System.Collections.Generic;

namespace Esnek.BLL
{
    /// <summary>
    /// A content object with an id, a place and a property bag.
    /// </summary>
    public interface IObjectType
    {
        string ID { get; }
        string ContainerID { get; }
        string OwnerID { get; }
        ObjectTypes ObjectType { get; }
        Dictionary<string, object> Properties { get; }
        Dictionary<string, int> PropertyIDs { get; }
    }
}
