/*
 * Builds a URL editor: a div of class editableProp with a Title label, a TextBox whose ID is the
 * given name, and a clickable div that opens the typed address in a new browser window. The box
 * starts with the converted value, or DefaultValue when that is null.
 */
namespace Esnek.BLL
{
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class UrlPropertyAttribute : DisplayablePropertyAttribute
    {
        public string DefaultValue { get; set; }
        public string Title { get; set; }

        public override System.Web.UI.Control CreateControl(object PropertyOwner, object value, string name)
        {
            var containerDiv = new HtmlGenericControl("div");
            containerDiv.Attributes["class"] = "editableProp";

            var t = new Label();
            t.Text = Title;
            t.CssClass = "titleInDiv";
            containerDiv.Controls.Add(t);

            TextBox tb = new TextBox() { ID = name };
            tb.Text = CommonMethods.ModifyValue<string>(value) ?? DefaultValue;
            containerDiv.Controls.Add(tb);

            if (this.IsRequired)
            {
                tb.CssClass += " urlEditor";
                var l = new Literal()
                {
                    Text = string.Format("<div style='display: inline-block;'>{1}</div>", tb.ID, Title),
                };
                containerDiv.Controls.Add(l);
            }

            var openLink = new HtmlGenericControl("div");
            openLink.Attributes["class"] = "openUrlLink";
            // jQuery reads the box's value in the browser at click time, so text typed after the
            // page loads is what opens.
            openLink.Attributes["onclick"] = string.Format("window.open($('#{0}').val(), '_blank');", tb.ID);
            openLink.Attributes["title"] = "Open";
            containerDiv.Controls.Add(openLink);

            return containerDiv;
        }
    }
}
