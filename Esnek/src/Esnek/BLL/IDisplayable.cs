/*
 * Creates a control for an owner's named value, shown on a TabNames tab.
 */
using System.Web.UI;

namespace Esnek.BLL
{
    public interface IDisplayable
    {
        Control CreateControl(object PropertyOwner, object value, string name);
        TabNames TabName { get; }
    }
}
