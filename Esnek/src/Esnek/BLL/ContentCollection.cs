using System.Collections.Generic;

namespace Esnek.BLL
{
    /// <summary>
    /// A list of content items held by one zone property.
    /// </summary>
    public class ContentCollection<T> : List<T>
    {
    }
}
