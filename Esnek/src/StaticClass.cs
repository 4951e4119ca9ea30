/*
 * `Attach` points a `Literal` at a script loaded from /Roles.AllowedRoles.aspx. The class also
 * exposes a static shared object field.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using HtmlAgilityPack;

public class StaticClass
{

    public static void Attach(Literal lt)
    {
        lt.Text = @"
<script src=""/Roles.AllowedRoles.aspx""></script>
";
    }
    public StaticClass(){}
    public static object AGlobalObject;
}
