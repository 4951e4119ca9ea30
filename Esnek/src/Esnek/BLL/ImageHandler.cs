namespace Esnek.BLL {using System.Web;using System.IO;using System.Drawing;
using System.Web.UI.WebControls;/// <summary> Summary description for ImageHandler</summary>
public partial class ImageHandler:IHttpHandler {
/// <summary>
/// Users outside the required role get an empty response with no error. Only the two known mode
/// values produce output; any other value also writes nothing.
/// </summary>
public void ProcessRequest(HttpContext context) {var d=context.Response;
  // Caching is turned off so each request renders the panel or tree afresh.
  d.ContentType=HiddenStrings.Get(227010);var j=d.Cache;j.SetCacheability
 (System.Web.HttpCacheability.NoCache);var i=
context.User.IsInRole(HiddenStrings.Get(227034
));if(!i){return;}var f=context.Request.QueryString;string q=(string)f[HiddenStrings.Get(
227068)]; Esnek.BLL.WebControls.FilesTreeView r;var g=(string)f[
HiddenStrings.Get(227084)];var o=(string)f[
HiddenStrings.Get(227100)];if(q==HiddenStrings.Get(227114)){System.Web.
UI.Control h;Label k=new Label(); TextBox p; Literal litDummyHolder; k.CssClass=HiddenStrings.Get(227136);k.Text=HiddenStrings.Get(227150);(h=new System.Web.UI.Control()).Controls
.Add(k);p=new System.Web.UI.WebControls.TextBox(); p.ID=HiddenStrings.Get(227182);h.Controls.Add(p);litDummyHolder = new Literal(); litDummyHolder.Text=string.Format(HiddenStrings.Get(227192),HttpUtility.HtmlEncode(o));h.Controls.Add(litDummyHolder);h.Controls.Add(new Esnek.BLL.WebControls.FilesTreeView());
// The closing fragment is added after the tree so the rendered string keeps the label, text box,
// encoded value and tree in this order.
litDummyHolder = new Literal(); litDummyHolder.Text=HiddenStrings.Get(227414);h.Controls.Add(litDummyHolder);string s=(string)
CommonMethods.RenderControl(h);d.Write(s);return;}if(q==HiddenStrings.Get(227452)){r=new Esnek.BLL.WebControls.FilesTreeView(
(string)f[HiddenStrings.Get(227472)],(string)f[
HiddenStrings.Get(227496)]);var t=(string)CommonMethods.RenderControl(r); d.
Write(t);return;}}
/// <summary>
/// Returning false makes ASP.NET create a fresh handler for each request, so no state is shared
/// between requests.
/// </summary>
public bool IsReusable 
{get{bool s=false;return s;}}
public ImageHandler(){Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();}}}
