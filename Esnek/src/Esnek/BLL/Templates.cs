/*
 * Serves template picker lists to edit-mode users. Given list=page or list=part, it scans the
 * chosen template's Pages or Parts folder for .ascx controls and compiles each one to read its
 * template attribute. It then filters and sorts those attributes and renders them as a ButtonList
 * whose HTML is written to the response. Page lists are filtered by the user's profile roles and
 * by what the page or its owner page allows. Part lists hide disabled parts from non-template
 * users and append stored part templates from the database.
 */
using System;
using System.Web;
using Esnek.BLL;
using Esnek.DAL;
using System.IO;
using System.Web.Compilation;
using Esnek.BLL.WebControls;
using System.Text;
using System.Web.UI;
using System.Data;
using System.Collections.Generic;

namespace Esnek.BLL
{
    public class Templates : IHttpHandler, IObjectHandler
    {
        /// <summary>
        /// Created empty in the constructor, so each handler instance starts with its own stack.
        /// </summary>
        public Stack<object> UserControlDataStack { get; set; }

        public Templates()
        {
            this.UserControlDataStack = new Stack<object>();
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            //edit mode
            if (context.User.IsInRole("edit") == false)
                return;

            // Reached only by users in the edit role; others get an empty body from the check
            // above, with no message.
            var query = context.Request.QueryString;
            if (query["list"] == null)
            {
                context.Response.Write("list parameter is missing");
                return;
            }

            // Any value other than page or part falls through both branches and leaves the body
            // empty.
            string list = query["list"];
            ContentDataAccess db = new ContentDataAccess();

            if (list == "page")
            {
                string pageGuid = query["pageGuid"];
                ButtonList templateList = new ButtonList();
                Page page = db.GetPage(pageGuid);
                Page ownerPage = null;
                // The owner page is loaded only when the page names a non-empty owner other than
                // itself; otherwise ownerPage stays null.
                if (page.OwnerID != string.Empty && page.OwnerID != page.ID)
                    ownerPage = db.GetPage(page.OwnerID);

                string template = query["template"];
                // Virtual path of the template's Pages folder; MapPath turns it into the physical
                // directory to list, while BuildManager compiles each .ascx by the same virtual
                // path.
                string templatesPath = db.GetTemplatesPath(template) + "\\Pages";

                DirectoryInfo di = new DirectoryInfo(context.Server.MapPath(templatesPath));
                FileInfo[] fi = di.GetFiles();

                // The first PageTemplateAttribute on the page's runtime type gives the rules this
                // page applies to candidate templates.
                var pageTemplateAttribute = (PageTemplateAttribute)page.GetType().GetCustomAttributes(typeof(PageTemplateAttribute), true)[0];
                PageTemplateAttribute ownerTemplateAttribute = null;
                if (ownerPage != null)
                    ownerTemplateAttribute = (PageTemplateAttribute)ownerPage.GetType().GetCustomAttributes(typeof(PageTemplateAttribute), true)[0];

                List<PageTemplateAttribute> pageTemplateAttributeList = new List<PageTemplateAttribute>();

                foreach (var o in fi)
                {
                    if (o.Name.EndsWith(".ascx") == false) continue;
                    Type type = BuildManager.GetCompiledType(templatesPath + "\\" + o.Name);
                    var attributes = type.GetCustomAttributes(typeof(PageTemplateAttribute), true);
                    PageTemplateAttribute attribute = ((PageTemplateAttribute)attributes[0]);

                    // A template with AllowedRoles is shown only if at least one of the user's
                    // profile roles passes; an entry may carry bracketed options after role:, and
                    // then the role counts only if the options contain n.
                    if (attribute.AllowedRoles != null && attribute.AllowedRoles.Length > 0)
                    {
                        string allowedRoles = string.Join(",", attribute.AllowedRoles);
                        UserProfile profile = db.GetUserProfile(context.User.Identity.Name);
                        bool roleAllowed = false;

                        foreach (var role in profile.Roles.Keys)
                        {
                            // Substring check on the comma-joined list, so a role name contained
                            // in a longer entry also matches here.
                            if (allowedRoles.Contains(string.Format("{0}", role)) == false) continue;

                            string options = null;
                            // Example: AllowedRoles editor and admin:[x] join to editor,admin:[x];
                            // for role admin the split gives editor, and [x], so options is x,
                            // which has no n, and the loop tries the next role.
                            string[] roleParts = allowedRoles.Split(new string[] { role + ":" }, StringSplitOptions.RemoveEmptyEntries);
                            if (roleParts.Length > 1)
                            {
                                string rest = roleParts[1];
                                if (rest.StartsWith("["))
                                {
                                    rest = rest.Substring(1, rest.IndexOf(']') - 1);
                                    options = rest;
                                }
                            }

                            if (options == null)
                                roleAllowed = true;
                            else
                                roleAllowed = options.IndexOf('n') >= 0;

                            if (roleAllowed) break;
                        }

                        if (roleAllowed == false)
                            continue;
                    }

                    // Kept if either the page's own attribute or its owner's allows it;
                    // ownerTemplateAttribute is null when there is no owner page.
                    if (CommonMethods.IsTemplateAllowed(pageTemplateAttribute, attribute) == false
                        && CommonMethods.IsTemplateAllowed(ownerTemplateAttribute, attribute) == false)
                        continue;

                    pageTemplateAttributeList.Add(attribute);
                }

                pageTemplateAttributeList.Sort(delegate(PageTemplateAttribute a, PageTemplateAttribute b)
                {
                    // SortNo 0 is written back as 99999 on the attribute itself, so such templates
                    // go last: SortNo 3, 0, 1 sorts as 1, 3, 99999.
                    if (a.SortNo == 0) a.SortNo = 99999;
                    if (b.SortNo == 0) b.SortNo = 99999;
                    return a.SortNo.CompareTo(b.SortNo);
                });

                foreach (var o in pageTemplateAttributeList)
                {
                    // Each button links to editpage.aspx with the template name.
                    templateList.Add(new ButtonListItem(o.Name, "", "", o.TemplateName)
                                     { ButtonUrl = "editpage.aspx?template=" + o.TemplateName });
                }

                StringBuilder stringBuilderPage = new StringBuilder();
                StringWriter stringWriter = new StringWriter(stringBuilderPage);
                HtmlTextWriter htmlTextWriter = new HtmlTextWriter(stringWriter);

                // The list renders into the StringBuilder through the writer chain, and the
                // collected HTML becomes the response body.
                templateList.RenderControl(htmlTextWriter);

                context.Response.Write(stringBuilderPage.ToString());
                return;
            }

            if (list == "part")
            {
                string template = query["template"];
                var templateList = new ButtonList();

                string templatesPath = db.GetTemplatesPath(template) + "\\Parts";

                DirectoryInfo partsDi = new DirectoryInfo(context.Server.MapPath(templatesPath));
                FileInfo[] partsFi = partsDi.GetFiles();

                // Members of the template role also see parts marked IsDisabled.
                bool isTemplateEditor = context.User.IsInRole("template");

                List<PartTemplateAttribute> partTemplateAttributeList = new List<PartTemplateAttribute>();

                foreach (var o in partsFi)
                {
                    if (o.Name.EndsWith(".ascx") == false) continue;
                    Type type = BuildManager.GetCompiledType(templatesPath + "\\" + o.Name);
                    var attributes = type.GetCustomAttributes(typeof(PartTemplateAttribute), true);
                    PartTemplateAttribute attribute = ((PartTemplateAttribute)attributes[0]);

                    if (attribute.IsDisabled == true && isTemplateEditor == false) continue;

                    partTemplateAttributeList.Add(attribute);
                }

                partTemplateAttributeList.Sort(delegate(PartTemplateAttribute a, PartTemplateAttribute b)
                {
                    // Same rule as for pages: SortNo 0 becomes 99999 on the attribute, placing
                    // those parts last.
                    if (a.SortNo == 0) a.SortNo = 99999;
                    if (b.SortNo == 0) b.SortNo = 99999;
                    return a.SortNo.CompareTo(b.SortNo);
                });

                foreach (var o in partTemplateAttributeList)
                {
                    templateList.Add(new ButtonListItem(o.Name, "", "cmsEdit", o.TemplateName)
                           { ButtonUrl = "addpuc.aspx?addPart=" + o.TemplateName });
                }

                // Stored part templates are appended after the sorted file-based parts, without
                // sorting or filtering; their item value joins NodeName and PartGuid with a comma,
                // while the URL carries only NodeName.
                DataTable dt = db.GetPartTemplates();

                foreach (DataRow part in dt.Rows)
                {
                    templateList.Add(new ButtonListItem(part["Name"].ToString(), "",
                                        "cmsEdit", part["NodeName"].ToString() + "," + part["PartGuid"].ToString())
                           { ButtonUrl = "addpuc.aspx?addPart=" + part["NodeName"].ToString() });
                }

                StringBuilder stringBuilderPart = new StringBuilder();
                StringWriter stringWriter1 = new StringWriter(stringBuilderPart);
                HtmlTextWriter htmlTextWriter1 = new HtmlTextWriter(stringWriter1);

                templateList.RenderControl(htmlTextWriter1);

                context.Response.Write(stringBuilderPart.ToString());
            }
        }

        public Control LoadControl(string virtualPath)
        {
            // Loads the control through a new UserControl instance, since LoadControl is an
            // instance method of TemplateControl.
            return new UserControl().LoadControl(virtualPath);
        }

        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET create a new handler per request, so UserControlDataStack is
                // never shared between requests.
                return false;
            }
        }
    }
}
