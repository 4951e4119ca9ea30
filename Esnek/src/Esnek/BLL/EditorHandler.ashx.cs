/*
 * Serves and saves the text of a page part over HTTP for users in the configured role. A request
 * needs op=edit and an id. Mode "p" returns the stored text. Mode "postit" checks part-edit
 * permission, saves the posted "code" field, changes the page status and replies with a
 * pipe-delimited line.
 */
using System;
using System.Web;

using Esnek.DAL;

using HtmlAgilityPack;

namespace Esnek.BLL
{
	public class EditorHandler : IHttpHandler {
		public void ProcessRequest (HttpContext context) {
			context.Response.ContentType = "text/html";
			context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

			// Callers outside the role get an empty response before any parameter is read.
			if (!context.User.IsInRole(EsnekUtil.driver.GetModelPath(EsnekApplicationModelPaths.UsersRole)))
				return;

			ContentDataAccess da = new ContentDataAccess();
			string partid = null;
			string pageid = null;
			string text = null;

			if (context.Request.QueryString["op"] == null) {
				context.Response.Write("Geçersiz istek");
				return;
			}

			string op = context.Request.QueryString["op"];
			if (op != "edit")
				return;

			if (context.Request.QueryString["id"] == null)
				return;

			partid = context.Request.QueryString["id"];	// part ID

			switch (context.Request.QueryString["mode"]) {
				case "p":	// load part text
					text = da.GetPartText(partid);

					if (!string.IsNullOrEmpty(text))
						context.Response.Write(text);
					break;

				case "postit":	// for accepting user posted text
					UserProfile userProfile = da.GetUserProfile(context.User.Identity.Name);

					// The part's page ID is used for both the permission check and the status
					// change.
					pageid = da.GetPageIDByPartID(partid);

					if (!Security.UserHasPermission(ActionTypes.PartEdit.ToString(), userProfile, ObjectTypes.Part, pageid, partid)) {
						context.Response.Write("Kullanıcı yetkili değil");
						return;
					}

					text = context.Request.Form["code"];

					text = da.SavePartText(partid, text, context);

					// This runs before the null check, so the status changes even when the save
					// returned null.
					da.ChangePageStatus(pageid, 2);

					// Pipes inside the text become spaces, so the client can split the reply on
					// "|" into fixed fields.
					if (text == null)
						context.Response.Write(string.Format("ERROR|{0}", pageid));
					else
						context.Response.Write(string.Format("OK|{0}|{1}", pageid, text.Replace("|", " ")));
					break;

				default:
					return;
			}
		}
 
		public bool IsReusable {
			get {
				// False means ASP.NET does not reuse one handler instance for other requests.
				return false;
			}
		}
	}
}
