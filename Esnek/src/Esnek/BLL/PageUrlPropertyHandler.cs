/*
 * Renders a links tree control as markup into a non-cached response typed as JavaScript, with the
 * query string choosing the mode. "TabContent" wraps the tree in a tab set named by PageName,
 * while "TreeContent" writes a bare tree at the query's Level. Callers outside the KomutApp role,
 * or requests with any other Type, get an empty body.
 */
using System;
using System.Web;
using Esnek.BLL;
using System.Collections.Specialized;
using Esnek.BLL.WebControls;


namespace Esnek.BLL
{
	public class PageUrlPropertyHandler : IHttpHandler
	{
		#region IHttpHandler Members
		public void ProcessRequest(HttpContext context)
		{ 
		 context.Response.ContentType = "text/javascript";
		 context.Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
		 // The headers are already set, so a refused caller still gets them with no content.
		 if ((!context.User.IsInRole("KomutApp")))
		 {
			 return;
		 }

      NameValueCollection QueryString = context.Request.QueryString;
		 string ResultType = QueryString["Type"];
		 string PageID = QueryString["ID"];
      string PageName = QueryString["PageName"];
		 string Properties = QueryString["Properties"];
        
		 Tabs Tabs;
		 LinksTreeView LinksTreeView;
		 if (ResultType == "TabContent")
		 {
			 Tabs = new Tabs();
			 Tabs.ID = PageName;
			 if (Properties != null)
			 {
				 LinksTreeView = new LinksTreeView(PageID, ObjectTypes.Property, Properties.Split(','));
			 }
			 else
			 {
				 LinksTreeView = new LinksTreeView(PageID, ObjectTypes.Page);
			 }
			 Tabs.Add(LinksTreeView, TabNames.Pages);//page
			 context.Response.Write(CommonMethods.RenderControl(Tabs));
		 }
		 else if (ResultType == "TreeContent")
		 {
			 // Enum.Parse throws if Level is missing or matches no ObjectTypes name.
			 ObjectTypes Level = (ObjectTypes)Enum.Parse(typeof(ObjectTypes), QueryString["Level"]);
			 if (Properties != null)
			 {
				 LinksTreeView = new LinksTreeView(PageID, Level, Properties.Split(','));
			 }
			 else
			 {
				 LinksTreeView = new LinksTreeView(PageID, Level);
			 }
			 context.Response.Write(CommonMethods.RenderControl(LinksTreeView));
		 }
		}

		public bool IsReusable
		{
			get { return false; }
		}
		#endregion
	}
}
