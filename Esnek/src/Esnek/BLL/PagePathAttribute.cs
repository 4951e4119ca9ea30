/*
 * Builds the editing control for a page path property. It takes the base titled text box and
 * splits the stored path at its last slash into a folder prefix, shown as literal text, and a file
 * name, which the box edits. A hidden field takes the property name as its ID. A create-page link
 * is added, along with an inline script whose onchange handler turns whitespace in the file name
 * into dashes and lowercases it. Document-ready scripts then set the box's title, spellcheck and
 * data attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Esnek.BLL.WebControls;

namespace Esnek.BLL
{
    /// <summary>
    /// TextBox property for a page path such as ~/test.aspx. The folder is shown as text and only the file name is edited.
    /// </summary>
    public class PagePathAttribute : TitledTextBoxAttribute, IDisplayable
    {
        public override Control CreateControl(object PropertyOwner, object value, string name)
        {
            Control ctrl = base.CreateControl(PropertyOwner, value, name);

            HiddenField hf = new HiddenField();
            // The text box is found by the property name before its ID is changed, so the hidden
            // field can take that ID at the next line without two controls sharing it.
            TextBox tb = (TextBox)CommonMethods.FindControlRecursive(ctrl, name);
            hf.ID = name;
            ctrl.Controls.Add(hf);
            tb.ID = "txt" + name;
            tb.CssClass = tb.CssClass + " pagepath";

            string url = (string)value;
            // A null value falls back to ~/default.aspx. For "~/admin/test.aspx" the last '/' is
            // at index 7, so PagePath is "~/admin/" and defName below is "test.aspx". A value with
            // no slash gives -1 + 1 = 0, so the prefix is empty and the whole value becomes the
            // file name.
            if (url == null) url = "~/default.aspx";
            string PagePath = url.Substring(0, url.LastIndexOf('/') + 1);

            Literal ltr = new Literal();
            ltr.Text = HttpUtility.HtmlEncode(PagePath) + "&nbsp;";
            // Inserting at the text box's index places the folder text directly before the box.
            ctrl.Controls.AddAt(ctrl.Controls.IndexOf(tb), ltr);

            string defName = url.Remove(0, url.LastIndexOf('/') + 1);
            tb.Text = defName;

            ltr = new Literal();
            ltr.Text = "&nbsp;";
            ctrl.Controls.Add(ltr);

            string createLink = String.Format("<a href='#' onclick='GetScriptEditor().createPage(\"{0}\");return false;'>Create Page</a>", tb.ID);
            string functionTemplate = "{0}var ctrl = document.getElementById(\"{1}\");{2}{3}{4}";
            string functionHeader = "function updatePageName() {";
            string condition = "if(ctrl !== null) ";
            string assignment = "ctrl.value = ctrl.value.replace(/\\s/g, '-').toLowerCase();";

            NameEditorElement ele = new NameEditorElement();
            ele.WhitespaceReplacement = '-';
            ele.ShowKeepUpdated = true;
            ele.ToLower = true;

            StringBuilder callbackScript = new StringBuilder("GetScriptEditor().getService().getPageEditButton(");
            // Each replacement adds two quoted arguments. With no replacements the call is just
            // getPageEditButton().
            foreach (PatternValueElement replacement in ele.Replacements)
            {
                // A comma goes before every pair but the first, which follows the call's "(".
                if (callbackScript[callbackScript.Length - 1] != '(')
                    callbackScript.Append(",");
                callbackScript.AppendFormat("'{0}','{1}'", replacement.Pattern, replacement.Value);
            }
            callbackScript.Append(")");

            string script = callbackScript.ToString();
            script = "var editButton = " + script + ";" + Environment.NewLine;
            // The template's first slot is left empty and its last slot gets the closing brace.
            // This yields the updatePageName function that the onchange handler below calls.
            string safeDNameChange = script + functionHeader + Environment.NewLine + String.Format(functionTemplate, String.Empty, tb.ID, condition, assignment, "}");

            tb.Attributes["onchange"] = "updatePageName();";

            ltr = new Literal();
            ltr.Text = String.Format("{0}<script type='text/javascript'>{1}</script>", createLink, safeDNameChange);
            ctrl.Controls.Add(ltr);

            // Selectors match IDs ending in the text box ID, so a client ID prefixed by naming
            // containers still matches.
            ScriptBag.Add(String.Format(@"$(document).ready(function() {{
                    $(""[id$='{0}']"").attr(""{2}"", ""{3}"");
                    $(""[id$='{1}']"").attr(""{4}"", ""false"");
                }});", tb.ID, tb.ID, "title", "Page file name", "spellcheck"));
            // The folder prefix is stored, JavaScript-encoded, under a data key named after the
            // property.
            ScriptBag.Add(String.Format(@"$(document).ready(function() {{
                    $(""[id$='{1}']"").data(""{0}"", ""{2}"");
                }});", name, tb.ID, HttpUtility.JavaScriptStringEncode(PagePath)));
            ScriptBag.Add(String.Format(@"$(document).ready(function() {{
                    $(""[id$='{1}']"").data(""{0}-label"", ""{2}"").data(""{0}-hint"", ""{3}"");
                }});", name, tb.ID, HttpUtility.JavaScriptStringEncode("Page"), HttpUtility.JavaScriptStringEncode("The file name of the page.")));

            return ctrl;
        }
    }
}
