/*
 * Supplies a fixed list of form input types for a drop-down. GetData builds a two-column table,
 * and DataValueField and DataTextField tell the consumer which of its columns to bind. The table
 * holds eight rows: a "0"/"---" placeholder first, then seven input types, each with a type name
 * as value and a Turkish display title.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using DataTable = System.Data.DataTable;




namespace Esnek.DAL
{
    public class FormInputTypesDataSource : IDropDownListDataSource
    {

        private Dictionary<string, object> _Parameters;
        public FormInputTypesDataSource(Dictionary<string, object> Parameters)
        {
            _Parameters = Parameters;
        }



        /// <summary>
        /// This and DataTextField must match the column names added in GetData, or binding will not
        /// find the columns.
        /// </summary>
        public string DataValueField
        {
            get { return "XmlName"; }
        }

        public string DataTextField
        {
            get { return "Title"; }
        }

        public DataTable GetData()
        {
            // Each call builds a new table, so callers never share rows.
            DataTable dtResult = new DataTable();

            // The columns are added without a type, so they default to string.
            dtResult.Columns.Add("XmlName");
            dtResult.Columns.Add("Title");

            DataRow newRow = dtResult.NewRow();

            // This placeholder comes first so that "0" can stand for no type chosen.
            newRow["XmlName"] = "0";
            newRow["Title"] = "---";

            dtResult.Rows.Add(newRow);

            newRow = dtResult.NewRow();
            // The stored values are type names, such as "SmartInputTelephoneNumber", and the
            // titles are what the user sees.
            newRow["XmlName"] = "SmartInputTelephoneNumber";
            newRow["Title"] = "Telefon";
            dtResult.Rows.Add(newRow);

            newRow = dtResult.NewRow();
            newRow["XmlName"] = "SmartInputEMail";
            newRow["Title"] = "E-Posta";
            dtResult.Rows.Add(newRow);

            newRow = dtResult.NewRow();
            newRow["XmlName"] = "SmartInputDate";
            newRow["Title"] = "Tarih";
            dtResult.Rows.Add(newRow);

            newRow = dtResult.NewRow();
            newRow["XmlName"] = "SmartInputDateTime";
            newRow["Title"] = "Tarih ve Saat";
            dtResult.Rows.Add(newRow);

            newRow = dtResult.NewRow();
            newRow["XmlName"] = "SmartInputTime";
            newRow["Title"] = "Saat";
            dtResult.Rows.Add(newRow);

            newRow = dtResult.NewRow();
            newRow["XmlName"] = "CTHtmlTextPropertyAttribute";
            newRow["Title"] = "Metin";
            dtResult.Rows.Add(newRow);

            newRow = dtResult.NewRow();
            newRow["XmlName"] = "TextBoxPropertyAttribute";
            newRow["Title"] = "TextBox";
            dtResult.Rows.Add(newRow);

            return dtResult;
        }
    }
}
