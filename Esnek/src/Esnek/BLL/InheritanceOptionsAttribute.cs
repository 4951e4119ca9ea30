/*
 * Extends the radio-button property editor with one rule for properties whose owner is a Zone. If
 * that zone's PageID differs from the current request's PageID query string, the option whose
 * input carries Value "true" is disabled, so it is shown but cannot be chosen.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing.Design;

namespace Esnek.BLL
{
    [AttributeUsage(AttributeTargets.Property)]
    public class InheritanceOptionsAttribute : RadioButtonsAttribute
    {

        public override Control CreateControl(object PropertyOwner, object value, string name)
        {
            HtmlGenericControl returnobj = (HtmlGenericControl)base.CreateControl(PropertyOwner, value, name);
            Zone CurrentZone;
            if (PropertyOwner is Zone)
            {
                CurrentZone = (Zone)PropertyOwner;
                // Plain string equality, so a missing PageID query string (null) counts as a
                // different page whenever the zone has a PageID.
                if (CurrentZone.PageID != HttpContext.Current.Request.QueryString["PageID"])
                {
                    foreach (Control listitem in returnobj.Controls)
                    {
                        // Assumes each li has at least two children and that the second is an
                        // HtmlGenericControl; otherwise the index or cast throws.
                        if (listitem is HtmlGenericControl && ((HtmlGenericControl)listitem).TagName == "li" && ((HtmlGenericControl)listitem.Controls[1]).TagName == "" && ((HtmlGenericControl)listitem.Controls[1]).Attributes["Value"] == "true")
                        {
                            ((HtmlGenericControl)listitem.Controls[1]).Disabled = true;
                        }
                    }
                }
            }
            return returnobj;
        }
    }
}
