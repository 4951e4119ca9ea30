/*
 * Control-factory output whose one added setting is a required target template name, edited
 * through a titled text box.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Data;
using Esnek.BLL;

namespace Esnek.BLL
{
    public class TargetedTemplate:ControlFactoryOutputBase
    {
        public TargetedTemplate() { }
        /// <summary>
        /// The DataRow is passed unchanged to the base class.
        /// </summary>
        public TargetedTemplate( DataRow CustomProperty):base(CustomProperty)
        {
        }

        string targetedTemplateName;

        [TitledTextBox(Title= "Hedef Şablon Adı :", IsRequired= true)]
        public string TargetedTemplateName
        {
            get { return targetedTemplateName; }
            set { targetedTemplateName = value; }
        }
    }
}
