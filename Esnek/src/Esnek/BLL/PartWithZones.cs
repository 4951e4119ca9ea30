/*
 * A Part that also records the ID of its zone. ZoneID is marked as a DBProperty.
 */
using System.Web;
using System.Web.Security;
using System.Drawing.Design;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;

namespace Esnek.BLL
{
    public class PartWithZones : Part
    {

        private string _ZoneID;
        [DBProperty]
        public virtual string ZoneID { get { return this._ZoneID; } set { this._ZoneID = value; } }

        public PartWithZones() : base() { }

    }
}
