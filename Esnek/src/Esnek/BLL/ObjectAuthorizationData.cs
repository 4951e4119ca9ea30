/*
 * Builds two authorization strings for an object: one from the object's own "allowinheritance"
 * row, one looked up through Security for its template. With no data table, the object defaults to
 * allowing inheritance with an empty template string.
 */
using System.Web;
using System.Data;
using System.Linq;
using System.Drawing.Design;

namespace Esnek.BLL
{
    public class ObjectAuthorizationData
    {
        private string _ObjectAuthorizationString;
        public string ObjectAuthorizationString { get { return this._ObjectAuthorizationString; } set { this._ObjectAuthorizationString = value; } }

        private string _TemplateAuthorizationString;
        public string TemplateAuthorizationString { get { return this._TemplateAuthorizationString; } set { this._TemplateAuthorizationString = value; } }

        public ObjectAuthorizationData(DataTable objectData, string TemplateName)
        {
            if (objectData != null)
            {
                // Select returns an empty array if no row is named allowinheritance, so indexing
                // [0] throws in that case.
                this.ObjectAuthorizationString = objectData.Select("Name='" + "allowinheritance" + "'")[0]["Value"].ToString();

                if (TemplateName == null)
                    TemplateName = objectData.Select("")[0][""].ToString();

                this.TemplateAuthorizationString = Security.GetTemplateAuthorizationString(TemplateName);
            }
            else
            {
                // A null table is treated as permissive: inheritance "true", and no template
                // restrictions.
                this.ObjectAuthorizationString = "true";
                this.TemplateAuthorizationString = "";
            }
        }

    }
}
