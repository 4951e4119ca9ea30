/*
 * Keeps parts ordered inside their container and moves inline base64 images out of HTML text into
 * files under the userpages folder. SetPartLocation finds a part's container, shifts the sibling
 * sort numbers and writes the shifted rows back through Update. SaveTextProperty passes a
 * property's HTML to SaveBase64String. That method takes its folder from GetUploadedFilePath and
 * picks each file's extension with GetImageExtension. The property is written back only when at
 * least one image was replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using HtmlAgilityPack;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        /// <summary>
        /// Option 0 places the new part just after ReferenceID and option 1 takes the reference's
        /// own slot. Option 2 treats ReferenceID as the container and gives sort number 1 without
        /// shifting any siblings. Any other option leaves both outputs null and saves nothing.
        /// </summary>
        public void SetPartLocation(string ReferenceID, int PartLocationOption, out string ContainerID, out string SortNo)
        {
            string query = string.Empty;
            string parentSortNo = string.Empty;
            SortNo = null;
            ContainerID = null;
            DataTable objectParts = new DataTable();

            switch (PartLocationOption)
            {
                case 0:
                case 1:
                    query = "Part.ID=" + ReferenceID;
                    ContainerID = dbAccess.ExecuteScalar(query).ToString();
                    query = "ContainerID=.." + ContainerID;
                    objectParts = dbAccess.ExecuteDataTable(query);
                    // If the reference row is not among the fetched rows, indexing [0] throws.
                    DataRow referencePart = objectParts.Select("ID=" + ReferenceID)[0];
                    parentSortNo = referencePart["SortNumber"].ToString();
                    break;
                case 2:
                    SortNo = "1";
                    ContainerID = ReferenceID;
                    break;
            }

            if (PartLocationOption == 0)
            {
                // An empty filter returns every row in the container, including the reference
                // itself.
                DataRow[] c_children = objectParts.Select("");
                for (int i = 0; i < c_children.Length; i++)
                {
                    DataRow child = c_children[i];
                    int sortNumber = Convert.ToInt32(child["SortNumber"]);
                    // Strictly greater keeps the reference in place: with siblings 1..5 and
                    // reference 3, rows 4 and 5 become 5 and 6, and the new part gets 4.
                    if (sortNumber > int.Parse(parentSortNo))
                        child["SortNumber"] = (sortNumber + 1).ToString();
                }
                SortNo = (int.Parse(parentSortNo) + 1).ToString();
            }
            else if (PartLocationOption == 1)
            {
                DataRow[] p_children = objectParts.Select("");
                for (int i = 0; i < p_children.Length; i++)
                {
                    DataRow child = p_children[i];
                    int sortNumber = Convert.ToInt32(child["SortNumber"]);
                    // Greater-or-equal moves the reference too: with siblings 1..5 and reference
                    // 3, rows 3..5 become 4..6, and the new part takes 3.
                    if (sortNumber >= int.Parse(parentSortNo))
                        child["SortNumber"] = (sortNumber + 1).ToString();
                }
                SortNo = parentSortNo;
            }

            // Option 2 never fills the table, so this skip means nothing is written for it.
            if (objectParts.Rows.Count > 0)
                Update(objectParts, "Part");
        }

        /// <summary>
        /// The stored path is split on '/' into folder segments, so "a/b" yields ["a", "b"]. Types
        /// other than Part and Page throw.
        /// </summary>
        public string[] GetUploadedFilePath(string ObjectID, BLL.ObjectTypes ObjectType)
        {
            string path;
            if (ObjectType == BLL.ObjectTypes.Part)
            {
                path = (string)dbAccess.ExecuteScalar("Part.Path.ID=" + ObjectID + cm);
            }
            else if (ObjectType == BLL.ObjectTypes.Page)
            {
                path = (string)dbAccess.ExecuteScalar("Page.Path.ID=" + ObjectID + cm);
            }
            else
            {
                throw new Exception("Argument is not valid.");
            }
            return path.Split('/');
        }

        public string GetPartText(string ID)
        {
            return (string)dbAccess.ExecuteScalar("Part.Text.ID=" + ID);
        }

        /// <summary>
        /// Returns Text unchanged when it has no img nodes. Otherwise each data:image src is saved
        /// as a file, the src is replaced with a site-root path, and hasChanges is set once any
        /// replacement happens.
        /// </summary>
        public string SaveBase64String(string ObjectID, Esnek.BLL.ObjectTypes ObjectType, string Text, HttpContext context, out bool hasChanges)
        {
            hasChanges = false;
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(Text);
            HtmlNodeCollection imgInputNodes;
            imgInputNodes = doc.DocumentNode.SelectNodes(".//img");
            if (imgInputNodes == null || imgInputNodes.Count <= 0)
            {
                return Text;
            }
            foreach (HtmlNode item in imgInputNodes)
            {
                if (item.Attributes["src"] == null || !item.Attributes["src"].Value.StartsWith("data:image/"))
                    continue;

                // For "data:image/png;base64,..." the cut at ';' gives "data:image/png", and
                // removing through '/' leaves "png". The next line then strips
                // "data:image/png;base64," to get the payload.
                string extension = item.Attributes["src"].Value.Substring(0, item.Attributes["src"].Value.IndexOf(";"));
                extension = extension.Remove(0, extension.IndexOf("/") + 1);
                string data = item.Attributes["src"].Value.Remove(0, ("data:image/" + extension + ";base64,").Length);
                System.Byte[] imageBytes = System.Convert.FromBase64String(data);

                System.IO.MemoryStream newPngObject = new System.IO.MemoryStream(imageBytes, 0, imageBytes.Length);
                newPngObject.Write(imageBytes, 0, imageBytes.Length);

                Image imgWrite = System.Drawing.Image.FromStream(newPngObject, true);
                // The declared extension is checked against the decoded format, so bytes that are
                // really PNG but declared as "jpg" are saved as "png".
                extension = GetImageExtension(imgWrite, extension);

                string[] paths = null;
                // Guest content has no stored path and goes into a single "temporary" folder.
                if (ObjectType == BLL.ObjectTypes.GuestObject)
                    paths = "temporary".Split('/');
                else
                    paths = this.GetUploadedFilePath(ObjectID, ObjectType);

                string dir = context.Server.MapPath("~/userpages/");
                // Each nested folder is created in turn, so a deep path works even when none of
                // its folders exist yet.
                foreach (string path in paths)
                {
                    dir += path + "/";
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                }

                string fullname = "image1." + extension;
                fullname = dir + fullname;
                // Picks the first free name: if image1.png and image2.png exist, the number
                // between the last "image" and ".png" is parsed and raised until image3.png is
                // free.
                while (File.Exists(fullname))
                {
                    int start = fullname.LastIndexOf("image") + 5;
                    int length = fullname.LastIndexOf("." + extension) - start;
                    int number = int.Parse(fullname.Substring(start, length));
                    fullname = fullname.Replace("image" + number.ToString() + "." + extension, "image" + (number + 1).ToString() + "." + extension);
                }

                imgWrite.Save(fullname);
                // Removing the physical application root and turning backslashes into '/' gives a
                // URL like "/userpages/a/b/image1.png".
                fullname = fullname.Remove(0, context.Server.MapPath("~/").Length);
                fullname = fullname.Replace("\\", "/");
                item.Attributes["src"].Value = "/" + fullname;
                hasChanges = true;
            }
            Text = doc.DocumentNode.WriteTo();
            return Text;
        }

        /// <summary>
        /// Finds the decoder whose format matches the image. The requested extension is kept if it
        /// is one of that decoder's patterns, compared case-insensitively after trimming "*.".
        /// Otherwise the decoder's first pattern is returned in lowercase. Throws when no decoder
        /// matches.
        /// </summary>
        private static string GetImageExtension(Image image, string requested)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
            {
                if (codec.FormatID != image.RawFormat.Guid || string.IsNullOrEmpty(codec.FilenameExtension))
                    continue;
                string[] patterns = codec.FilenameExtension.Split(';');
                foreach (string pattern in patterns)
                {
                    if (string.Equals(pattern.TrimStart('*', '.'), requested, StringComparison.OrdinalIgnoreCase))
                        return requested;
                }
                return patterns[0].TrimStart('*', '.').ToLowerInvariant();
            }
            throw new ArgumentException("Image format is not supported.");
        }

        public void SaveTextProperty(DataRow propertyRow, BLL.ObjectTypes objectType, HttpContext context)
        {
            string propertyValue = propertyRow["PropertyValue"].ToString();
            string objectID = propertyRow["ObjectID"].ToString();
            string propertyType = propertyRow["ObjectType"].ToString();
            string tagName = propertyRow["TagName"].ToString();
            string propertyString;
            bool edited;

            propertyValue = this.SaveBase64String(objectID, objectType, propertyValue, context, out edited);
            // Single quotes are doubled so the HTML can sit inside a quoted string literal: "it's"
            // becomes "it''s".
            propertyValue = propertyValue.Replace("'", "''");

            // Nothing is written unless at least one image was extracted, so text without inline
            // images causes no database call.
            if (!edited)
                return;

            propertyString = string.Format("' wysiwygId_'+wysiwygID+'_{0}_{1}_{2}_{3}_{4}",
                  propertyValue,
                  objectID,
                  propertyType,
                  tagName,
                  objectType.ToString().ToLower()
            );
            dbAccess.ExecuteNonQuery(propertyString);
        }
    }
}
