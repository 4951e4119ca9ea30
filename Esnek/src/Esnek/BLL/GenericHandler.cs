/*
 * Answers editing commands that an administrator posts to the site. The handler reads the "cmd"
 * form field and hands the request to zone, page, sync, conversion or content operations, nearly
 * all of which go through one ContentDataAccess instance held by the handler. Replies are plain
 * text that must not be cached: usually "OK" or data. A request from a non-administrator, or one
 * with no command or an unknown one, gets an empty body. For an image conversion, ConvertTo reads
 * a zone's size and background image and adds them back as an image part inside that same zone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Esnek.DAL;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.Caching;
using System.Web.UI.WebControls;
using HtmlAgilityPack;
using Esnek.BLL.Conversion;
using System.Data;
using System.IO;

namespace Esnek.BLL
{
    public partial class GenericHandler : IHttpHandler, IObjectHandler
    {

        private Stack<Object> userControlDataStack;
        public Stack<Object> UserControlDataStack { get => userControlDataStack; set => userControlDataStack = value; }
        /// <summary>
        /// Created once per handler instance and shared by every command branch and helper method
        /// of that instance.
        /// </summary>
        ContentDataAccess contentAccess = new ContentDataAccess();

        public void ProcessRequest(HttpContext context)

        {
            // These headers are set before the role check, so rejected requests also get an
            // uncached plain-text reply.
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            // A caller without the role gets an empty body with the normal status and no error.
            if (!context.User.IsInRole("Administrators"))
            {
                return;
            }

            // Every parameter comes from the posted form, and the query string is never read.
            NameValueCollection content = context.Request.Form;


            string Command = content["cmd"];

            if (Command == null)
            {
                return;
            }


            // Matching is exact and case-sensitive. A command that matches no branch falls through
            // and leaves the response empty.
            if (Command.Equals("get_zone"))
            {
                GetZone(context);

            }
            else if (Command.Equals("get_page_url"))
            {
                GetPageUrl(context);
            }
            else if (Command.Equals("add_zone"))
            {
                AddZone(context);
            }
            else if (Command.Equals("paste"))
            {
                PasteZone(context);
            }
            else if (Command.Equals("extract_cms"))
            {
                // The physical path of the application root is what gets passed, not a virtual
                // path.
                string extracted = this.contentAccess.ExtractCMS(HttpContext.Current.Server.MapPath("~/"));
                context.Response.Write(extracted);

            }
            else if (Command.Equals("get_page_list"))
            {
                string pageList = this.contentAccess.GetPageList();
                context.Response.Write(pageList);

            }
            else if (Command.Equals("check_page"))
            {
                string pageName = content["name"];
                DataRow pageLayout = this.contentAccess.GetPage(content["page_id"], ViewMode.Page);

                // The reply is "OK" when no page exists for page_id, or when a name was sent and
                // it equals the stored Name. For example, with a stored Name of "home", name=home
                // gives "OK" and name=about gives an empty body.
                if (pageLayout == null || (pageName != null && pageLayout["Name"].ToString().Equals(pageName)))
                {
                    context.Response.Write("OK");
                }
            }
            else if (Command.Equals("update_clft"))
            {
                UpdateClft(context);
            }
            else if (Command.Equals("sync_page"))
            {
                // Files a sync left behind, "_<name>" and "bak_<name>", are not synced again.
                string[] toSync = Array.FindAll(Directory.GetFiles(context.Server.MapPath("~/_sync"), "*.*"), f => !Path.GetFileName(f).StartsWith("_") && !Path.GetFileName(f).StartsWith("bak_"));

                // When the sync folder holds no files waiting to be synced, the reply is NO_FILES
                // and nothing is copied.
                if (toSync == null || toSync.Length <= 0)
                {
                    context.Response.Write("NO_FILES");
                    return;
                }

                // Each file is recorded and copied into the site root first, replacing the copy a
                // sync of the same name left there before.
                foreach (var item in toSync)
                {
                    // Every file is recorded with the same id and target from the form.
                    this.contentAccess.SyncPage(content["id"], content["target"], item);
                    string source = Path.Combine(Path.GetDirectoryName(item), Path.GetFileName(item));
                    File.Copy(source, Path.Combine(context.Server.MapPath("~/"), Path.GetFileName(item)), true);
                }

                // Backup and renaming start only after every file has been recorded and copied. If
                // the first pass fails, the files in the sync folder are left as they were.
                foreach (var item in toSync)
                {
                    // The backup keeps the extension, so "a.htm" and "a.css" are saved as "bak_a.htm"
                    // and "bak_a.css"; the backup and the renamed file of an earlier sync are replaced.
                    File.Copy(item, Path.Combine(Path.GetDirectoryName(item), "bak_" + Path.GetFileName(item)), true);
                    string synced = Path.Combine(Path.GetDirectoryName(item), Path.GetFileName(item));
                    // An underscore goes before the file name: "..._sync/a.htm" becomes
                    // "..._sync/_a.htm".
                    string renamed = synced.Insert(synced.LastIndexOf(Path.DirectorySeparatorChar) + 1, "_");
                    // File.Delete does not complain when the file is absent, so this also works on
                    // the first sync. File.Move would throw if the target already existed.
                    File.Delete(renamed);
                    File.Move(synced, renamed);
                }

                context.Response.Write("OK");
            }
            else if (Command.Equals("convert_to"))
            {
                // When convert_to is missing, the zone is converted to a part with zones instead.
                string convertTo = content["convert_to"];

                if (convertTo != null)
                {
                    ConvertTo(context, convertTo);
                }
                else
                {
                    ConvertToPartWithZones(context, content);
                }
                // "OK" is written even when ConvertTo returns early for a kind it does not handle.
                context.Response.Write("OK");
            }
            else if (Command.Equals("wrap_zones"))
            {
                WrapZones(context);
                context.Response.Write("OK");
            }
            else if (Command.Equals("unwrap_zones"))
            {
                UnWrapZones(context, content);
                context.Response.Write("OK");
            }
            else if (Command.Equals("update_positioning"))
            {
                UpdatePositioning(context);
            }
            else if (Command.Equals("update_content"))
            {
                contentAccess.UpdateContent(content["content_id"], content["value"]);
                context.Response.Write("OK");
            }
            else if (Command.Equals("lock_zone"))
            {
                ChangeZoneLockStatus(context, content);
                context.Response.Write("OK");
            }
        }

        /// <summary>
        /// The zone ID comes from the all_style form field. Only "img_cms" is handled, and any
        /// other kind returns after the zone has been loaded and leaves it unchanged.
        /// </summary>
        public void ConvertTo(HttpContext context, string ConvertTo)
        {

            string allStyle = context.Request.Form["all_style"];

            Zone zone = this.contentAccess.GetZone(allStyle);

            if (!ConvertTo.Equals("img_cms"))
            {
                return;
            }

            BoxedImage image = new Esnek.BLL.Conversion.BoxedImage();
            image.PartType = "image";

            int width = 0;
            // A min-height of "120 px" becomes 120. int.Parse throws if anything other than digits
            // is left.
            int height = int.Parse(zone.MinHeight.ToString().Replace("px", "").Replace(" ", ""));

            string src = null;

            foreach (object control in zone.CssStyles.Controls)
            {
                CssStyles cssStyle = (CssStyles)control;
                if (cssStyle.StyleName.Equals("width"))
                {
                    // For example, "300px" split on "px" gives ["300"], so the width is 300.
                    width = int.Parse(cssStyle.StyleValue.Split(new[] { "px" }, StringSplitOptions.RemoveEmptyEntries)[0]);
                }
                else if (cssStyle.StyleName.Equals("background-image"))
                {
                    // A value of url('img/a.png') split on the quote gives ["url(", "img/a.png",
                    // ")"], so src is "img/a.png". The URL must be in single quotes.
                    src = cssStyle.StyleValue.Split('\'')[1];
                    // The background style is removed because the new image part takes its place.
                    this.contentAccess.RemoveControlFactoryProperty(cssStyle.ID);
                }
            }

            // A width of zero means no width style was found, or the style was "0px". In that case
            // the zone's own Width is used.
            if (width == 0)
            {
                width = int.Parse(zone.Width.ToString().Replace("px", "").Replace(" ", ""));
            }

            image.ImageWidth = width.ToString();
            image.ImageHeight = height.ToString();

            image.ImageUrl = src;
            // Giving the zone ID as container places the image inside the zone it was built from.
            image.ContainerID = allStyle;
            image.Boundaries = "0";

            this.contentAccess.AddPart(image);

        }






    }
}
