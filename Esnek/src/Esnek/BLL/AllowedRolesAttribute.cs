/*
 * Renders a role picker for a property: a `dl` holding a label with `Title` and a `ul` built from
 * every role the role provider returns. The stored value is a '$'-separated list of role names,
 * and any role not in that list is marked "disabled". Each role shown yields two `li` items: a
 * clickable selector carrying the role name in a `role` attribute, and a text item wired to
 * `SubtractFromRolesAllowed`. A hidden field whose ID is `name` closes the list. A script handed
 * to `ScriptBag` registers page globals derived from `name` and the list ID.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Esnek.BLL;
using System.Collections.Generic;
using HtmlAgilityPack;
namespace Esnek.BLL
{
    public class AllowedRolesAttribute : DisplayablePropertyAttribute , ISecured
    {
        private string title;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public string ActionType
        {
            get
            {
                // Exposes the enum member's name as text, so `ActionType` is always "ObjectRoles".
                return ActionTypes.ObjectRoles.ToString();
            }
        }

        public override System.Web.UI.Control CreateControl(object PropertyOwner, object value, string name)
        {
            HtmlGenericControl wrapper = new HtmlGenericControl("dl");

            // The Administrators role is offered only when the current user is already in that
            // role.
            bool isAdmin = HttpContext.Current.User.IsInRole("Administrators");
            wrapper.Attributes["class"] = "ajax__tab_body";

            Label lbl = new Label();
            lbl.Text = Title;
            lbl.CssClass = "ajax__tab_header";
            wrapper.Controls.Add(lbl);

            string[] roles = Roles.GetAllRoles();
            List<string> selectedValues = new List<string>();
            // A null value leaves `selectedValues` empty, so every listed role is marked disabled.
            bool isNull = value == null;
            if (!isNull)
            {
                selectedValues.AddRange(((string)value).Split('$'));
            }

            HtmlGenericControl ul = new HtmlGenericControl("ul");
            ul.ID = "RepeaterItemControl" + name;

            for (int i = 0; i < roles.Length; i++)
            {
                string role = roles[i];
                if (isAdmin || role != "Administrators")
                {
                    HtmlGenericControl li = new HtmlGenericControl("li");
                    li.Attributes["onclick"] = "SelectRolesAllowed(this)";

                    // Matching is exact. For value "Editors$Authors", "Editors" stays enabled,
                    // while "editors" or "Guests" would be disabled.
                    bool disabled = !selectedValues.Contains(role);
                    if (disabled) li.Attributes["class"] = "disabled";
                    li.Attributes["role"] = role;

                    HtmlGenericControl lisubtractor = new HtmlGenericControl("li");
                    lisubtractor.Attributes["onclick"] = "SubtractFromRolesAllowed(this)";
                    lisubtractor.InnerText = role;

                    ul.Controls.Add(li);
                    ul.Controls.Add(lisubtractor);
                }
            }

            HiddenField hidden = new HiddenField();
            hidden.ID = name;

            // With name "MasterPageRoles", this pushes "RepeaterRoles" into `rolesAllowedNames`
            // and sets window globals "MasterPageRoles" and "RepeaterItemControl_editRoles" to
            // empty strings.
            ScriptBag.Add(string.Format(@"
if(typeof(window['rolesAllowedNames']) == 'undefined') window['rolesAllowedNames'] = [];
window['rolesAllowedNames'].push('{0}');
window['{1}'] = '';
window['{2}'] = '';
",
                name.Replace("MasterPage", "Repeater"),
                name,
                ul.ID.Replace("MasterPage", "_edit"), ul.ID));

            // Added after the loop, so the hidden field follows all role items inside the `ul`.
            ul.Controls.Add(hidden);
            wrapper.Controls.Add(ul);
            return wrapper;
        }

    }
}
