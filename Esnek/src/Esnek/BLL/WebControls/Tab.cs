/*
 * Pairs one tab's caption element with its content element as two settable HtmlGenericControl
 * properties, with no behaviour of its own.
 */
using System.Web.UI.HtmlControls;

namespace Esnek.BLL.WebControls
{
    public class Tab
    {
        HtmlGenericControl tabCaption;
        HtmlGenericControl tabContent;

        public HtmlGenericControl TabCaption
        {
            get { return tabCaption; }
            set { tabCaption = value; }
        }

        public HtmlGenericControl TabContent
        {
            get { return tabContent; }
            set { tabContent = value; }
        }
    }
}
