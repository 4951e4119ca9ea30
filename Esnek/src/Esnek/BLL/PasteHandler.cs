/*
 * Handles an editor's paste request for a page, zone or part that is held on the user's clipboard,
 * copying or moving it to a position picked in the query string. ProcessRequest reads the
 * clipboard entry for the object type, checks templates, paths and permissions, and asks
 * ContentDataAccess to resolve the destination location IDs before copying or moving. A page paste
 * onto a path that is already taken returns an HTML form for choosing a new location and name
 * instead of pasting. A part paste inside the same page first splits the target zone into child
 * zones around the insertion point. Every outcome is reported as text written to the response.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Xml.XPath;
using System.Collections.Specialized;
using System.Security;
using System.Text;
using System.Data;
using System.Reflection;
using Esnek.BLL;
using Esnek.BLL.WebControls;

namespace Esnek.BLL
{
    public class PasteHandler : IHttpHandler, IObjectHandler
    {

        /// <summary>
        /// Created empty by the constructor; the setter can replace it with any stack, including
        /// null.
        /// </summary>
        private Stack<object> _UserControlDataStack;
        public Stack<object> UserControlDataStack
        {
            get
            {
                return _UserControlDataStack;
            }
            set
            {
                _UserControlDataStack = value;
            }
        }


        public PasteHandler()
        {
            _UserControlDataStack = new Stack<object>();
        }


        /// <summary>
        /// Orders parts by SortNo, ascending. Both arguments must be Part instances, or the cast
        /// throws. Used by the part-paste branch to sort a zone's parts before splitting them
        /// around the target part.
        /// </summary>
        private static int CompareParts(object a, object b)
        {
            return ((Part)a).SortNo.CompareTo(((Part)b).SortNo);
        }


        /// <summary>
        /// Content type and no-cache are set before the role check, so a user outside the editor
        /// role still gets an empty, uncached response. Each branch reads its own clipboard entry,
        /// and any unrecognised object type just writes the default result text.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            Esnek.DAL.ContentDataAccess dataAccess;
            NameValueCollection queryString;
            string responseText;
            string objectType;
            string targetID;
            string position;
            string pageLocationValue;
            string pageTitle;
            string pageFileName;
            string destParentPagePath;
            string destPagePath;
            string pageID;
            string zoneID;
            string partID;
            string userName;
            string containerID;
            string zoneLocationValue;
            string partLocationValue;
            string destPageLocationID;
            string destZoneLocationID;
            string destLocationID;
            string confirmValue;
            string html;
            string script;
            string zoneHtml;
            Page page;
            Page destPage;
            Page ownerPage;
            Zone zone;
            Zone destZone;
            Zone newZone;
            Part part;
            Part clipboardPart;
            List<Part> parts;
            List<Part> partsBefore;
            List<Part> partsAfter;
            List<Part> currentParts;
            DataRow existingPageRow;
            bool pathAvailable;
            bool hasZoneMissingParents;
            bool asChild;
            int pageLocationOption;
            int zoneLocationOption;
            int partLocationOption;
            UserProfile currentUser;
            PageTemplateAttribute pageTemplateAttribute;
            PageTemplateAttribute ownerPageTemplateAttribute;
            PageTemplateAttribute sourcePageTemplateAttribute;
            ClipboardOperationTypes clipboardOperation;
            RadioButtonsAttribute radioButtonsAttribute;
            List<int> defaultOptions;
            NameEditorElement nameEditor;
            StringBuilder replacements;

            context.Response.ContentType = "CONTENT_TYPE";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            if (!context.User.IsInRole("EDITOR_ROLE"))
                return;

            responseText = "RESULT_OK";
            queryString = context.Request.QueryString;
            dataAccess = new Esnek.DAL.ContentDataAccess();

            // Only the presence of this key is checked; its value is not read anywhere below.
            if (queryString["REQUIRED_KEY"] == null)
            {
                context.Response.Write("MISSING_PARAMETER_MESSAGE");
                return;
            }

            objectType = queryString["OBJECT_TYPE_KEY"];

            if (objectType == "OBJECT_TYPE_PAGE")
            {
                targetID = queryString["PAGE_ID_KEY"];
                position = queryString["PAGE_POSITION_KEY"];
                pageLocationValue = queryString["PAGE_LOCATION_KEY"];
                pageTitle = queryString["PAGE_TITLE_KEY"];
                pageFileName = queryString["PAGE_NAME_KEY"];
                destParentPagePath = queryString["PARENT_PATH_KEY"];

                // The clipboard call also reports whether the entry was cut or copied. That value
                // later decides between CopyPage and MovePage, and whether an occupied path may be
                // treated as free.
                pageID = dataAccess.GetClipboardData(context.User.Identity.Name, ObjectTypes.Page, out clipboardOperation);
                if (string.IsNullOrEmpty(pageID))
                {
                    context.Response.Write("EMPTY_PAGE_CLIPBOARD_MESSAGE");
                    return;
                }

                page = dataAccess.GetPage(pageID, true);
                destPage = dataAccess.GetPage(targetID);
                ownerPage = null;
                // An owner page is loaded only when OwnerID is non-empty and points to a different
                // page; otherwise ownerPage and its template attribute stay null for the checks
                // below.
                if (destPage.OwnerID != string.Empty && destPage.OwnerID != destPage.ID)
                    ownerPage = dataAccess.GetPage(destPage.OwnerID);

                // Index [0] requires each page class involved to carry PageTemplateAttribute
                // (inherited counts); a class without it makes this line throw.
                pageTemplateAttribute = (PageTemplateAttribute)destPage.GetType().GetCustomAttributes(typeof(PageTemplateAttribute), true)[0];
                ownerPageTemplateAttribute = null;
                if (ownerPage != null)
                    ownerPageTemplateAttribute = (PageTemplateAttribute)ownerPage.GetType().GetCustomAttributes(typeof(PageTemplateAttribute), true)[0];
                sourcePageTemplateAttribute = (PageTemplateAttribute)page.GetType().GetCustomAttributes(typeof(PageTemplateAttribute), true)[0];

                if (position == "PAGE_POSITION_A")
                {
                    if (!CommonMethods.IsTemplateAllowed(pageTemplateAttribute, sourcePageTemplateAttribute))
                    {
                        context.Response.Write(string.Format("TEMPLATE_NOT_ALLOWED_MESSAGE {0} {1}", pageTemplateAttribute.Name, sourcePageTemplateAttribute.Name));
                        return;
                    }
                }
                else if (position == "PAGE_POSITION_B" || position == "PAGE_POSITION_C")
                {
                    if (!CommonMethods.IsTemplateAllowed(ownerPageTemplateAttribute, sourcePageTemplateAttribute))
                    {
                        if (ownerPageTemplateAttribute != null)
                        {
                            context.Response.Write(string.Format("OWNER_TEMPLATE_NOT_ALLOWED_MESSAGE {0} {1}", ownerPageTemplateAttribute.Name, sourcePageTemplateAttribute.Name));
                            return;
                        }
                        if (sourcePageTemplateAttribute.TemplateName == "TEMPLATE_NAME_VALUE")
                        {
                            context.Response.Write(string.Format("TEMPLATE_REQUIRES_OWNER_MESSAGE {0}", sourcePageTemplateAttribute.Name));
                            return;
                        }
                    }
                }

                destPagePath = destPage.Path;
                pageLocationOption = 0;
                // Without both a location value and a file name, the option and destination path
                // come from position. With both, the form posted after a path conflict has
                // supplied them.
                if (string.IsNullOrEmpty(pageLocationValue) || string.IsNullOrEmpty(pageFileName))
                {
                    if (position == "PAGE_LOCATION_0")
                    {
                        pageLocationOption = 0;
                        // Keeps the target's parent folder and appends the source page's last
                        // segment, so the result is a sibling of the target. Example: target
                        // "/a/b", source "/x/y" gives "/a/y".
                        destPagePath = destPagePath.Substring(0, destPagePath.LastIndexOf('/')) + page.Path.Remove(0, page.Path.LastIndexOf('/'));
                    }
                    else if (position == "PAGE_LOCATION_1")
                    {
                        pageLocationOption = 1;
                        destPagePath = destPagePath.Substring(0, destPagePath.LastIndexOf('/')) + page.Path.Remove(0, page.Path.LastIndexOf('/'));
                    }
                    else if (position == "PAGE_LOCATION_2")
                    {
                        pageLocationOption = 2;
                        // Appends the source's last segment to the whole target path, so the page
                        // goes under the target. Example: target "/a/b", source "/x/y" gives
                        // "/a/b/y".
                        destPagePath = destPagePath + page.Path.Remove(0, page.Path.LastIndexOf('/'));
                    }

                    // The parent path is everything up to and including the final slash. Example:
                    // "/a/y" gives "/a/".
                    if (string.IsNullOrEmpty(destParentPagePath))
                        destParentPagePath = destPagePath.Substring(0, destPagePath.LastIndexOf('/') + 1);
                }
                else
                {
                    pageLocationOption = Convert.ToInt32(pageLocationValue);
                    destPagePath = destParentPagePath + pageFileName;
                }

                existingPageRow = dataAccess.GetPageByPath(destPagePath, ViewMode.Page);
                // A taken path still counts as free when the clipboard holds a cut and the page at
                // that path is the very page being moved, so moving a page onto its own path is
                // not reported as a conflict.
                pathAvailable = existingPageRow == null;
                if (!pathAvailable)
                    pathAvailable = clipboardOperation == ClipboardOperationTypes.Cut && existingPageRow["PAGE_ID_COLUMN"].ToString() == page.ID;
                // Computed here but acted on only after the path check, so a path conflict is
                // reported before any zone warning.
                hasZoneMissingParents = dataAccess.PageHasZoneMissingParents(destPage, page, pageLocationOption);

                if (!pathAvailable)
                {
                    html = string.Format("PAGE_PATH_EXISTS_MESSAGE {0}", HttpUtility.HtmlEncode(destPagePath));

                    // The conflict form pre-selects the option just computed, so resubmitting it
                    // unchanged gives the same location.
                    radioButtonsAttribute = new RadioButtonsAttribute();
                    radioButtonsAttribute.OptionsStructName = "OPTIONS_STRUCT_NAME";
                    radioButtonsAttribute.DefaultOption = pageLocationOption;
                    defaultOptions = new List<int>(new int[] { pageLocationOption });
                    html += CommonMethods.RenderControl(radioButtonsAttribute.CreateControl(null, defaultOptions, "RADIO_CONTROL_ID"));

                    nameEditor = new NameEditorElement();
                    nameEditor.WhitespaceReplacement = '-';
                    nameEditor.ShowKeepUpdated = true;
                    nameEditor.ToLower = true;

                    // Builds a list of the name editor's pattern/value replacements. A separator
                    // is added only once the builder already holds more than one character, so
                    // none comes before the first entry.
                    replacements = new StringBuilder("REPLACEMENTS_START");
                    foreach (PatternValueElement element in nameEditor.Replacements)
                    {
                        if (replacements.Length > 1)
                            replacements.Append("REPLACEMENTS_SEPARATOR");
                        replacements.AppendFormat("REPLACEMENT_FORMAT {0} {1}", element.Pattern, element.Value);
                    }
                    replacements.Append("REPLACEMENTS_END");

                    script = "SCRIPT_PREFIX" + Environment.NewLine + string.Format("SCRIPT_FORMAT {0} {1} {2} {3} {4}", "SCRIPT_ARG_1", "SCRIPT_ARG_2", "SCRIPT_ARG_3", "SCRIPT_ARG_4", replacements.ToString());

                    // The title field shows the requested title, or the source page title when
                    // none was sent. The name field shows only the last path segment, e.g. "y"
                    // from "/a/y". Every value placed into the markup is HTML-encoded.
                    html += string.Format("TITLE_FIELD_FORMAT {0} {1}", "TITLE_FIELD_LABEL", HttpUtility.HtmlEncode(string.IsNullOrEmpty(pageTitle) ? page.Title : pageTitle));
                    html += string.Format("NAME_FIELD_FORMAT {0} {1} {2}", "NAME_FIELD_LABEL", HttpUtility.HtmlEncode(destParentPagePath), HttpUtility.HtmlEncode(destPagePath.Remove(0, destPagePath.LastIndexOf('/') + 1)));
                    html += string.Format("HIDDEN_FIELDS_FORMAT {0} {1}", HttpUtility.HtmlEncode(targetID), HttpUtility.HtmlEncode(destParentPagePath));
                    html += string.Format("SCRIPT_BLOCK_FORMAT {0}", script);
                    // These replacements run over the fully built markup, so they also reach the
                    // script text and the encoded user values.
                    html = html.Replace("REMOVE_TEXT_1", "");
                    html = html.Replace("REMOVE_TEXT_2", "");
                    html = html.Replace("REPLACE_FROM_1", "REPLACE_TO_1");
                    html = html.Replace("REPLACE_FROM_2", "REPLACE_TO_2");

                    context.Response.Write(string.Format("PAGE_PATH_EXISTS_RESPONSE {0}", html));
                    return;
                }

                confirmValue = queryString["CONFIRM_KEY"];
                // When zones on the destination lack parents, the paste goes ahead only if the
                // request carries the confirm value. Otherwise the user is asked first and nothing
                // is changed.
                if (hasZoneMissingParents && confirmValue != "CONFIRM_VALUE")
                {
                    context.Response.Write("ZONE_MISSING_PARENTS_MESSAGE");
                    return;
                }

                destPageLocationID = string.Empty;
                destZoneLocationID = string.Empty;
                // Turns the target page and chosen option into the page and zone location IDs that
                // the permission check and the copy or move below use.
                dataAccess.SetPageLocation(targetID, pageLocationOption, out destPageLocationID, out destZoneLocationID);

                currentUser = dataAccess.GetUserProfile(HttpContext.Current.User.Identity.Name);
                // Creating a page is checked at the resolved destination location and for the
                // source page's template name. This happens before the copy or cut branch, so it
                // applies to both.
                if (!Security.UserHasPermission(ActionTypes.PageNew.ToString(), currentUser, ObjectTypes.Page, null, destPageLocationID, page.TemplateName))
                {
                    context.Response.Write("NO_PAGE_NEW_PERMISSION_MESSAGE");
                    return;
                }

                if (clipboardOperation == ClipboardOperationTypes.Copy)
                {
                    // A copy takes the requested title, or keeps the source title when none was
                    // given, and the final destination path.
                    dataAccess.CopyPage(page, destPageLocationID, destZoneLocationID, string.IsNullOrEmpty(pageTitle) ? page.Title : pageTitle, destPagePath);
                }
                else if (clipboardOperation == ClipboardOperationTypes.Cut)
                {
                    // A cut is refused for the home page, and the user also needs delete
                    // permission on the source page. Both checks run before MovePage, so a refused
                    // cut leaves the page where it was.
                    if (dataAccess.IsHomePage(page.ID))
                    {
                        context.Response.Write("HOME_PAGE_CUT_MESSAGE");
                        return;
                    }
                    if (!Security.UserHasPermission(ActionTypes.PageDelete.ToString(), currentUser, ObjectTypes.Page, null, page.ID))
                    {
                        context.Response.Write("NO_PAGE_DELETE_PERMISSION_MESSAGE");
                        return;
                    }
                    if (!dataAccess.MovePage(page, destPageLocationID, destZoneLocationID, destPagePath))
                    {
                        context.Response.Write("PAGE_MOVE_FAILED_MESSAGE");
                        return;
                    }
                }

                // The success response includes the destination path the page now has.
                context.Response.Write(string.Format("PAGE_PASTED_RESPONSE {0}", string.Format("PAGE_PASTED_MESSAGE {0}", destPagePath)));
            }
            else if (objectType == "OBJECT_TYPE_ZONE")
            {
                zoneID = dataAccess.GetClipboardData(context.User.Identity.Name, ObjectTypes.Zone, out clipboardOperation);
                if (string.IsNullOrEmpty(zoneID))
                {
                    context.Response.Write("EMPTY_ZONE_CLIPBOARD_MESSAGE");
                    return;
                }

                // The user name stays null when there is no user on the context. The loaded
                // profile is also stored in HttpContext.Items so later code in this request can
                // read it.
                userName = null;
                if (HttpContext.Current.User != null)
                    userName = HttpContext.Current.User.Identity.Name;
                currentUser = dataAccess.GetUserProfile(userName);
                HttpContext.Current.Items["CURRENT_USER_ITEM_KEY"] = currentUser;

                // A preview request only returns the clipboard zone's HTML and the operation type.
                // Nothing is pasted.
                if (queryString["PREVIEW_KEY"] != null)
                {
                    zoneHtml = CommonMethods.GetZoneHtml(zoneID, HttpContext.Current.Request.Url);
                    context.Response.Write(string.Format("ZONE_PREVIEW_RESPONSE {0} {1}", clipboardOperation.ToString(), zoneHtml));
                    return;
                }

                zone = dataAccess.GetZone(zoneID, true);
                targetID = queryString["ZONE_TARGET_ID_KEY"];
                zoneLocationValue = queryString["ZONE_LOCATION_KEY"];
                containerID = queryString["ZONE_CONTAINER_KEY"];
                pageID = queryString["ZONE_PAGE_ID_KEY"];
                // The container ID from the query is resolved through GetZoneContainerID before
                // use. When both the flag key and the matching mode value are present, that
                // resolved container becomes the paste target instead of the requested target ID.
                containerID = dataAccess.GetZoneContainerID(containerID, ViewMode.Zone);

                if (queryString["ZONE_FLAG_KEY"] != null && queryString["ZONE_MODE_KEY"] == "ZONE_MODE_VALUE")
                    targetID = containerID;

                zoneLocationOption = 0;
                // Any location value not listed here leaves the option at 0.
                switch (zoneLocationValue)
                {
                    case "ZONE_LOCATION_1":
                        zoneLocationOption = 1;
                        break;
                    case "ZONE_LOCATION_0":
                        zoneLocationOption = 0;
                        break;
                    case "ZONE_LOCATION_2":
                        zoneLocationOption = 2;
                        break;
                }

                destLocationID = string.Empty;
                destZoneLocationID = string.Empty;
                dataAccess.SetZoneLocation(targetID, zoneLocationOption, out destLocationID, out destZoneLocationID);

                // The permission checks come after SetZoneLocation but before any copy or move, so
                // a refused request changes no zones.
                if (!Security.UserHasPermission(ActionTypes.ZoneNew.ToString(), currentUser, ObjectTypes.Zone, pageID, destLocationID))
                {
                    context.Response.Write("NO_ZONE_NEW_PERMISSION_MESSAGE");
                    return;
                }

                if (clipboardOperation == ClipboardOperationTypes.Copy)
                {
                    Dictionary<string, string> inheritanceRoots = null;
                    // The inheritance-roots map goes in as null and is passed by reference, so
                    // CopyZone2 can fill it in.
                    dataAccess.CopyZone2(zone, destLocationID, destZoneLocationID, containerID, pageID, true, ref inheritanceRoots);
                }
                else if (clipboardOperation == ClipboardOperationTypes.Cut)
                {
                    // Deleting the source zone is checked against its own page ID and zone ID,
                    // with the object type given as Page.
                    if (!Security.UserHasPermission(ActionTypes.ZoneDelete.ToString(), currentUser, ObjectTypes.Page, zone.PageID, zone.ID))
                    {
                        context.Response.Write("NO_ZONE_DELETE_PERMISSION_MESSAGE");
                        return;
                    }
                    if (!dataAccess.MoveZone(zone, destLocationID, destZoneLocationID, containerID, pageID))
                    {
                        context.Response.Write("ZONE_MOVE_FAILED_MESSAGE");
                        return;
                    }
                }

                context.Response.Write(responseText);
            }
            else if (objectType == "OBJECT_TYPE_PART")
            {
                partID = dataAccess.GetClipboardData(context.User.Identity.Name, ObjectTypes.Part, out clipboardOperation);
                if (string.IsNullOrEmpty(partID))
                {
                    context.Response.Write("EMPTY_PART_CLIPBOARD_MESSAGE");
                    return;
                }

                targetID = queryString["PART_TARGET_ID_KEY"];
                partLocationValue = queryString["PART_LOCATION_KEY"];
                pageID = queryString["PART_PAGE_ID_KEY"];

                partLocationOption = 0;
                // As with zones, an unlisted location value falls back to option 0.
                switch (partLocationValue)
                {
                    case "PART_LOCATION_1":
                        partLocationOption = 1;
                        break;
                    case "PART_LOCATION_0":
                        partLocationOption = 0;
                        break;
                    case "PART_LOCATION_2":
                        partLocationOption = 2;
                        break;
                }

                destLocationID = string.Empty;
                destZoneLocationID = string.Empty;
                zoneID = string.Empty;
                // Option 2 pastes inside the target, so the target ID is taken as a zone ID. For
                // other options the target is a part, and its container zone is used for the
                // permission check and the split below.
                asChild = partLocationOption == 2;
                if (asChild)
                {
                    zoneID = targetID;
                }
                else
                {
                    part = dataAccess.GetPartBase(targetID);
                    zoneID = part.ContainerID;
                }

                currentUser = dataAccess.GetUserProfile(HttpContext.Current.User.Identity.Name);
                if (!Security.UserHasPermission(ActionTypes.PartNew.ToString(), currentUser, ObjectTypes.Part, pageID, zoneID))
                {
                    context.Response.Write("NO_PART_NEW_PERMISSION_MESSAGE");
                    return;
                }

                // A cut needs delete permission on the clipboard part, checked against that part's
                // own page. Both permission checks run before any zone is created, so a refused
                // paste leaves the layout unchanged.
                if (clipboardOperation == ClipboardOperationTypes.Cut
                    && !Security.UserHasPermission(ActionTypes.PartDelete.ToString(), currentUser, ObjectTypes.Part, dataAccess.GetPageIDByPartID(partID), partID))
                {
                    context.Response.Write("NO_PART_DELETE_PERMISSION_MESSAGE");
                    return;
                }

                destZone = dataAccess.GetZone(zoneID);
                // Zones are restructured only when the destination zone belongs to the requested
                // page. Otherwise the part is pasted directly at the original target with the
                // original option.
                if (pageID == destZone.PageID)
                {
                    if (asChild)
                    {
                        // For a child paste, a new zone with SortNo 1 and no inheritance is added
                        // under the destination zone, and it becomes the paste target. The option
                        // stays 2, so the part goes inside it.
                        newZone = new Zone();
                        newZone.Inheritance = 0;
                        newZone.PageID = pageID;
                        newZone.OwnerID = destZone.ID;
                        newZone.ZoneContainerID = destZone.ZoneContainerID;
                        newZone.Width = new CssStyle("CHILD_ZONE_WIDTH");
                        newZone.ContainerID = destZone.ContainerID;
                        newZone.SortNo = 1;
                        dataAccess.AddZone(newZone);
                        targetID = newZone.ID;
                    }
                    else
                    {
                        // Splits the zone's parts, sorted by SortNo, into those before and after
                        // the insertion point. With A(1), B(2), C(3) and target B, option 0 gives
                        // before [A, B] and after [C], and option 1 gives before [A] and after [B,
                        // C]. If the target is not found, every part ends up in the before list.
                        parts = dataAccess.GetPartBaseList(destZone.ID);
                        parts.Sort(CompareParts);
                        partsBefore = new List<Part>();
                        partsAfter = new List<Part>();
                        currentParts = partsBefore;

                        for (int i = 0; i < parts.Count; i++)
                        {
                            part = parts[i];
                            if (part.ID != targetID)
                            {
                                currentParts.Add(part);
                                continue;
                            }

                            // The target part joins the before list for option 0. For option 1 it
                            // is added only after the switch, so it starts the after list.
                            if (partLocationOption == 0)
                                currentParts.Add(part);
                            currentParts = partsAfter;
                            if (partLocationOption == 1)
                                currentParts.Add(part);
                        }

                        // A before zone is created only when there are parts to hold. It keeps the
                        // destination zone's inheritance and page, and the moved parts keep their
                        // SortNo values.
                        if (partsBefore.Count > 0)
                        {
                            newZone = new Zone();
                            newZone.Inheritance = destZone.Inheritance;
                            newZone.PageID = destZone.PageID;
                            newZone.OwnerID = destZone.ID;
                            newZone.ZoneContainerID = destZone.ZoneContainerID;
                            newZone.Width = new CssStyle("BEFORE_ZONE_WIDTH");
                            newZone.ContainerID = destZone.ContainerID;
                            newZone.SortNo = 1;
                            dataAccess.AddZone(newZone);

                            foreach (Part movedPart in partsBefore)
                                dataAccess.MovePartBase(movedPart, newZone.ID, movedPart.SortNo);
                        }

                        // The paste zone always sits between the before and after zones. Its
                        // SortNo is 2 when a before zone exists and 1 otherwise, and it has no
                        // inheritance.
                        newZone = new Zone();
                        newZone.Inheritance = 0;
                        newZone.PageID = pageID;
                        newZone.OwnerID = destZone.ID;
                        newZone.ZoneContainerID = destZone.ZoneContainerID;
                        newZone.Width = new CssStyle("PASTE_ZONE_WIDTH");
                        newZone.ContainerID = destZone.ContainerID;
                        newZone.SortNo = partsBefore.Count > 0 ? 2 : 1;
                        dataAccess.AddZone(newZone);
                        targetID = newZone.ID;
                        // From here the part is pasted inside the new zone, so the location option
                        // becomes 2 (child) whatever was asked for.
                        partLocationOption = 2;

                        if (partsAfter.Count > 0)
                        {
                            newZone = new Zone();
                            newZone.Inheritance = destZone.Inheritance;
                            newZone.PageID = destZone.PageID;
                            newZone.OwnerID = destZone.ID;
                            newZone.ZoneContainerID = destZone.ZoneContainerID;
                            newZone.Width = new CssStyle("AFTER_ZONE_WIDTH");
                            newZone.ContainerID = destZone.ContainerID;
                            // The after zone follows the paste zone, so its SortNo is 3 or 2
                            // depending on whether a before zone exists.
                            newZone.SortNo = partsBefore.Count > 0 ? 3 : 2;
                            dataAccess.AddZone(newZone);

                            foreach (Part movedPart in partsAfter)
                                dataAccess.MovePartBase(movedPart, newZone.ID, movedPart.SortNo - partsBefore.Count);
                        }
                    }
                }

                clipboardPart = dataAccess.GetPart(partID);
                // The location is resolved from the final target and option, which after a split
                // are the new paste zone and option 2.
                dataAccess.SetPartLocation(targetID, partLocationOption, out destLocationID, out destZoneLocationID);

                // A copy places a duplicate of the clipboard part, while a cut moves the part
                // itself. Neither call's result is checked, so the default result text is written
                // afterwards either way.
                if (clipboardOperation == ClipboardOperationTypes.Copy)
                    dataAccess.CopyPart2(clipboardPart, destLocationID, destZoneLocationID);
                else if (clipboardOperation == ClipboardOperationTypes.Cut)
                    dataAccess.MovePart(clipboardPart, destLocationID, destZoneLocationID);

                context.Response.Write(responseText);
            }
            else
            {
                context.Response.Write(responseText);
            }
        }


        public Control LoadControl(string virtualPath)
        {
            // A new, unattached UserControl is created on each call just to load the control at
            // the given virtual path.
            return new UserControl().LoadControl(virtualPath);
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request, so each request
        /// gets its own data stack.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
    }
}
