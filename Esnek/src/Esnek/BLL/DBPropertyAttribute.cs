/*
 * Offers `DatabaseMappedPropertyAttribute` under a shorter name and adds no members of its own.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Esnek.BLL;
using HtmlAgilityPack;

namespace Esnek.BLL
{
    public class DBPropertyAttribute : DatabaseMappedPropertyAttribute
    {
    }
}
