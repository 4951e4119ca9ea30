/*
 * Property attribute that reuses the bound drop-down from its base class as a hidden menu list. It
 * hides the wrapper, tags the list, and adds a deferred script that calls prepareMenuList with the
 * owning control's ID.
 */
using System;
using System.Web.UI.WebControls;
using Esnek.BLL;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Esnek.BLL
{
    [AttributeUsage(AttributeTargets.Property)]
    public class MenuListAttribute : DataBoundDropDownListAttribute
    {
        public override Control CreateControl(object PropertyOwner, object value, string name)
        {
            // The base result is cast to a generic HTML wrapper whose first child must be the
            // drop-down list.
            var result = (HtmlGenericControl)base.CreateControl(PropertyOwner, value, name);

            Literal js = new Literal();
            result.Controls.Add(js);
            // The script runs on document ready and receives the owner's server-side ID.
            js.Text = String.Format(@"<script type=""text/javascript"" defer=""defer""> $(function(){{ prepareMenuList('{0}'); }})</script>", (((Control)(PropertyOwner)).ID));
            result.Attributes.Add("style", "display: none;");

            DropDownList dropDown = (DropDownList)result.Controls[0];
            dropDown.Attributes["class"] = dropDown.Attributes["class"] + "hidden-menu-list";
            dropDown.Attributes.Add("data-role", "menu-list");

            return result;
        }
    }
}
