using System.Collections.Generic;

namespace Esnek.BLL
{
    /// <summary>
    /// A list of stored objects held by one property. The data layer stores such a property under
    /// the type name "Collection".
    /// </summary>
    public class ObjectCollection<T> : List<T>
    {
    }
}
