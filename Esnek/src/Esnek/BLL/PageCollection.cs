using System.Collections.Generic;

namespace Esnek.BLL
{
    /// <summary>
    /// A list of pages held by one property. The data layer stores such a property under the type
    /// name "IPage".
    /// </summary>
    public class PageCollection<T> : List<T>
    {
    }
}
