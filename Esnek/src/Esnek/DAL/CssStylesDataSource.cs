/*
 * Supplies a drop-down list with a table of a value column and a text column. The column names
 * returned by DataValueField and DataTextField must match those that GetData creates.
 */
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Esnek.DAL
{
    public class CssStylesDataSource : IDropDownListDataSource
    {
        #region Constructors 
        private Dictionary<string, object> Parameters;

        public CssStylesDataSource(Dictionary<string, object> Parameters)
        {
            // The dictionary is kept as given, not copied.
            this.Parameters = Parameters;
        }
        #endregion

        public string DataValueField
        {
            get { return "css"; }
        }

        public string DataTextField
        {
            get { return "Title"; }
        }

        #region IDataSource Members

        public DataTable GetData()
        {
            DataTable dt = new DataTable();
            // Must equal DataValueField.
            dt.Columns.Add("css");
            // Must equal DataTextField.
            dt.Columns.Add("Title");
            return dt;
        }

        #endregion
    }
}
