/*
 * Supplies drop-down list data: the available menus returned for the caller's "Query" parameter,
 * bound with the ID column as value and Name as text.
 */
using Esnek.BLL;
using Esnek.DAL;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Esnek.DAL
{
    public class AvailableMenusDataSource : IDropDownListDataSource
    {
        Dictionary<string, object> Parameters;
        public AvailableMenusDataSource(Dictionary<string, object> Parameters)
        { this.Parameters = Parameters; }

        public string DataValueField { get { return "ID"; } }
        public string DataTextField { get { return "Name"; } }

        public System.Data.DataTable GetData()
        {
            ContentDataAccess da = new ContentDataAccess();
            // Parameters must hold a non-null "Query" entry; otherwise the dictionary lookup or
            // ToString throws.
            return da.GetAvailableMenus(Parameters["Query"].ToString());
        }
    }
}
