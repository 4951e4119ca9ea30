/*
 * Supplies the fixed set of four form input types to a drop-down list. Each call to GetData builds
 * a new two-column table of Key and Value rows, and DataValueField and DataTextField tell the list
 * which of those columns to use as the item value and which as the shown text.
 */
using System.Collections.Generic;
using System.Data;
using Esnek.BLL.WebControls;

namespace Esnek.DAL
{
    public class FormInputTypesDataSourceV2 : IDropDownListDataSource
    {
        private Dictionary<string, object> _Parameters;

        /// <summary>
        /// The parameters dictionary is kept in a field and not read by any member of this class.
        /// </summary>
        public FormInputTypesDataSourceV2(Dictionary<string, object> Parameters)
        {
            _Parameters = Parameters;
        }

        public string DataValueField
        {
            // Must match the column name added in GetData, or the list cannot bind its values.
            get { return "Key"; }
        }

        public string DataTextField
        {
            get { return "Value"; }
        }

        /// <summary>
        /// Returns a new table on every call, so a caller that edits its copy does not change what
        /// later callers get.
        /// </summary>
        public DataTable GetData()
        {
            DataTable InputTypes = null;
            DataRow InputType = null;

            if (InputTypes == null)
            {
                InputTypes = new DataTable();

                InputTypes.Columns.Add("Key");
                InputTypes.Columns.Add("Value");

                InputType = InputTypes.NewRow();
                InputType["Key"] = "Text";
                InputType["Value"] = "Text";
                InputTypes.Rows.Add(InputType);

                InputType = InputTypes.NewRow();
                InputType["Key"] = "Textbox";
                InputType["Value"] = "Textbox";
                InputTypes.Rows.Add(InputType);

                InputType = InputTypes.NewRow();
                InputType["Key"] = "TextEditor";
                // The only entry whose shown text differs from its stored key: the value posted is
                // "TextEditor" and the text shown is "Text Editor".
                InputType["Value"] = "Text Editor";
                InputTypes.Rows.Add(InputType);

                InputType = InputTypes.NewRow();
                InputType["Key"] = "Radiobutton";
                InputType["Value"] = "Radiobutton";
                InputTypes.Rows.Add(InputType);
            }

            return InputTypes;
        }
    }
}
