/*
 * Serves an HTTP endpoint through which users in one role manage files and folders under a mapped
 * base folder. It can create, delete and rename them, and it keeps a per-user clipboard for copy,
 * cut and paste. ProcessRequest reads operation, type and path from the query string and drops
 * requests whose path or new-name value holds a parent segment. It then branches on operation, and
 * then on type. Copy and cut only store a path and an operation through ContentDataAccess under
 * the user's name; a later paste reads that entry back and does the copy or move. Literal strings
 * come from Text by numeric id.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using Esnek.DAL;

namespace Esnek.BLL
{
    public class FileHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            // The content type and no-cache policy are set before the role check, so a rejected
            // request also gets them.
            context.Response.ContentType = Text(195338);
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            // A user outside the role gets an empty body, because nothing has been written yet.
            if (!context.User.IsInRole(Text(195362)))
            {
                return;
            }

            NameValueCollection query = context.Request.QueryString;
            ContentDataAccess dataAccess = new ContentDataAccess();
            string operation = query[Text(195396)];
            string type = query[Text(195412)];
            string path = query[Text(195424)];

            // This checks the same query value that the rename branch later reads as newName, so
            // both parts of a rename are screened before any branch runs.
            if (HasParentSegment(path) || HasParentSegment(query[Text(196720)]))
            {
                return;
            }

            if (operation == Text(195436))
            {
                if (type == Text(195446))
                {
                    // An existing folder gets a message and an early return, so CreateDirectory is
                    // reached only for a new path.
                    if (Directory.Exists(context.Server.MapPath(Text(195462) + path)))
                    {
                        context.Response.Write(Text(195470));
                        return;
                    }
                    Directory.CreateDirectory(context.Server.MapPath(Text(195674) + path));
                }
            }
            else if (operation == Text(195694))
            {
                if (type == Text(195710))
                {
                    CommonMethods.DeleteFile(path);
                }
                else if (type == Text(195722))
                {
                    // An empty path names the base folder itself, which is never deleted.
                    if (string.IsNullOrEmpty(path))
                    {
                        return;
                    }
                    // The second argument makes the delete recursive, so the folder's files and
                    // subfolders are removed with it.
                    Directory.Delete(context.Server.MapPath(Text(195738) + path), true);
                }
            }
            else if (operation == Text(195746))
            {
                if (type == Text(195758))
                {
                    // Both copy branches store the path with Copy under the user's name and differ
                    // only in the kind argument, which paste later uses to look the entry up.
                    dataAccess.SetClipboardData(context.User.Identity.Name, Text(195770), path, ClipboardOperationTypes.Copy);
                }
                else if (type == Text(195782))
                {
                    dataAccess.SetClipboardData(context.User.Identity.Name, Text(195798), path, ClipboardOperationTypes.Copy);
                }
            }
            else if (operation == Text(195814))
            {
                if (type == Text(195824))
                {
                    dataAccess.SetClipboardData(context.User.Identity.Name, Text(195836), path, ClipboardOperationTypes.Cut);
                }
                else if (type == Text(195848))
                {
                    dataAccess.SetClipboardData(context.User.Identity.Name, Text(195864), path, ClipboardOperationTypes.Cut);
                }
            }
            else if (operation == Text(195880))
            {
                ClipboardOperationTypes clipboardOperation;
                // The file entry is tried first; if it is empty, the folder entry is read instead,
                // and that read also overwrites clipboardOperation.
                string filePath = dataAccess.GetClipboardData(context.User.Identity.Name, ObjectTypes.File, out clipboardOperation);
                string folderPath = string.Empty;

                if (filePath == "")
                {
                    folderPath = dataAccess.GetClipboardData(context.User.Identity.Name, ObjectTypes.Folder, out clipboardOperation);
                    if (string.IsNullOrEmpty(folderPath))
                    {
                        context.Response.Write(Text(195894));
                        return;
                    }
                    // type is replaced here to match the clipboard entry that was found, so the
                    // request's own type value no longer selects the branch below.
                    type = Text(196022);
                }
                else
                {
                    type = Text(196038);
                }

                // Stored clipboard paths did not come from this request's query, so they are
                // screened for parent segments here before use.
                if (HasParentSegment(filePath) || HasParentSegment(folderPath))
                {
                    return;
                }

                if (type == Text(196050))
                {
                    // Remove(0, LastIndexOf(sep)) keeps the text from the last separator onward;
                    // if the separator last occurs at index 7, the first seven characters are
                    // dropped and the item's name is appended to the target folder path.
                    path = path + filePath.Remove(0, filePath.LastIndexOf(Text(196062)));
                    if (File.Exists(context.Server.MapPath(Text(196068) + path)))
                    {
                        context.Response.Write(string.Format(Text(196076), filePath.Remove(0, filePath.LastIndexOf(Text(196256)))));
                        return;
                    }

                    if (clipboardOperation == ClipboardOperationTypes.Copy)
                    {
                        File.Copy(context.Server.MapPath(Text(196262) + filePath), context.Server.MapPath(Text(196270) + path));
                    }
                    else if (clipboardOperation == ClipboardOperationTypes.Cut)
                    {
                        CommonMethods.MoveFile(filePath, path);
                        // A cut returns here with its own message, while a copy falls through to
                        // the shared response at the end.
                        context.Response.Write(string.Format(Text(196278), filePath));
                        return;
                    }
                }
                else if (type == Text(196362))
                {
                    path = path + folderPath.Remove(0, folderPath.LastIndexOf(Text(196378)));
                    if (Directory.Exists(context.Server.MapPath(Text(196384) + path)))
                    {
                        context.Response.Write(string.Format(Text(196392), folderPath.Remove(0, folderPath.LastIndexOf(Text(196574)))));
                        return;
                    }

                    if (clipboardOperation == ClipboardOperationTypes.Copy)
                    {
                        CommonMethods.CopyDirectory(context.Server.MapPath(Text(196580) + folderPath), context.Server.MapPath(Text(196588) + path));
                    }
                    else if (clipboardOperation == ClipboardOperationTypes.Cut)
                    {
                        Directory.Move(context.Server.MapPath(Text(196596) + folderPath), context.Server.MapPath(Text(196604) + path));
                        context.Response.Write(string.Format(Text(196612), folderPath));
                        return;
                    }
                }
            }
            else if (operation == Text(196704))
            {
                string newName = query[Text(196720)];

                if (type == Text(196738))
                {
                    // LastIndexOf('/') + 1 keeps the parent part of path; a path with no '/' gives
                    // -1 + 1 = 0, so newName is checked directly in the base folder.
                    if (File.Exists(context.Server.MapPath(Text(196750) + path.Substring(0, path.LastIndexOf('/') + 1) + newName)))
                    {
                        context.Response.Write(Text(196758));
                        return;
                    }
                    CommonMethods.RenameFile(path, newName);
                }
                else if (type == Text(196952))
                {
                    if (Directory.Exists(context.Server.MapPath(Text(196968) + path.Substring(0, path.LastIndexOf('/') + 1) + newName)))
                    {
                        context.Response.Write(Text(196976));
                        return;
                    }
                    Directory.Move(context.Server.MapPath(Text(197172) + path), context.Server.MapPath(Text(197180) + path.Substring(0, path.LastIndexOf('/') + 1) + newName));
                }
            }

            // Reached by every branch that did not return, including operation or type values that
            // match no branch.
            context.Response.Write(Text(197188));
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true for a segment made only of dots and spaces with at least two adjacent dots,
        /// such as "..", "..." or " .. ". A name such as "a..b" passes, because trimming leaves
        /// letters. Both slash kinds separate segments, and null or empty input returns false.
        /// </summary>
        private static bool HasParentSegment(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            foreach (string segment in value.Split('/', '\\'))
            {
                if (segment.Contains("..") && segment.Trim(' ', '.').Length == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up each literal the handler uses by its numeric id through HiddenStrings.
        /// </summary>
        private static string Text(int id)
        {
            return HiddenStrings.Get(id);
        }
    }
}
