using System.Collections.Generic;
using System.Web.UI;

namespace Esnek.BLL
{
    /// <summary>
    /// A handler that builds pages and parts outside a page request; the data layer pushes
    /// PropertyIDs then Properties on the stack, and the object pops them while it is built.
    /// </summary>
    public interface IObjectHandler
    {
        Stack<object> UserControlDataStack { get; set; }
        Control LoadControl(string virtualPath);
    }
}
