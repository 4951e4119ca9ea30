/*
 * Writes an uncached plain-text rendering of a TreeView built from the pid query value, passing wh
 * when present, to users in the System.Users role.
 */
using System.Web;
using System.Collections.Specialized;

namespace Esnek.BLL
{
public class TreeviewHandler : IHttpHandler
{
	#region IHttpHandler Members

	public bool IsReusable
	{
		// False tells ASP.NET not to reuse this instance for later requests.
		get{ return false;}
	}

	public void ProcessRequest(HttpContext context)
	{
		context.Response.ContentType = "text/plain";
		context.Response.Cache.SetCacheability( HttpCacheability.NoCache );
		// Callers outside this role, or requests with no pid, get an empty response body.
		if ( context.User.IsInRole("System.Users") )
		{
            string id = null;
			string wh = null;
			NameValueCollection qs;
			WebControls.TreeView tv;

			qs = context.Request.QueryString;
			id = qs["pid"];
			if ( id != null )
			{
				wh = qs["wh"];
				if ( wh == null )
					tv = new WebControls.TreeView( id );
				else
					tv = new WebControls.TreeView( id, wh );
				context.Response.Write( CommonMethods.RenderControl( tv ) );
			}
		}
	}

	#endregion
}
}
