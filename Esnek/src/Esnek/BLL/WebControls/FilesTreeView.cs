/*
 * Builds an HTML tree of the folders and files under the site's ~/Files directory as child
 * controls. With no FolderName it lists the top level, adds a "/" root link first and a style
 * block last. With a FolderName it lists that subfolder only, after checking that it resolves
 * inside ~/Files. Folders come first, then files, each sorted by name, and each links back to the
 * page through a "page" query value. The current file or folder is marked with "open" or
 * "selected" classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
namespace Esnek.BLL.WebControls
{
    //aşağıdaki kod klasörlerden ve dosyalardan oluşan bir Html ağacı yapar
    public class FilesTreeView : System.Web.UI.Control
    {
        /// <summary>
        /// Eğer hangi klasör altındaki ağaçı göstereceğini belirtmek istiyorsanı kullanırken FolderName özelliğini ayarla
        /// </summary>
        private string _folderName;
        /// <summary>
        /// Ağaçta seçili olarak işaretlenecek dosya yada klasör
        /// </summary>
        private string _currentFileOrFolder;
        private bool isSorted = false;
        /// <summary>
        /// Guards against building twice: the constructors call OnInit themselves, and the page
        /// calls it again when the control is added.
        /// </summary>
        private bool isBuilt = false;
        /// <summary>
        /// Ağacın oluştuğu metoddur
        /// </summary>
        public FilesTreeView()
        {
            isSorted = true;
            // Building in the constructor means the child controls exist as soon as the object is
            // created.
            this.OnInit(new EventArgs());
        }
        /// <summary>
        /// Farklı dizinlerde hangilerindeki ağaçı göstereceğimizi parametre olarak dışarıdan alır
        /// </summary>
        /// <param name="folderName"></param>
        /// <param name="currentFileOrFolder"></param>
        public FilesTreeView(string folderName, string currentFileOrFolder)
        {
            // Both values are set before OnInit because the build reads them.
            this.FolderName = folderName;
            this.CurrentFileOrFolder = currentFileOrFolder;
            this.OnInit(new EventArgs());
        }
        /// <summary>
        /// Ağacı oluşturur
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            //kurucuda oluşturulan ağaç sayfaya eklenince yeniden oluşturulmaz
            if (isBuilt)
                return;
            isBuilt = true;
            DirectoryInfo rootDirectory = null;
            // A null FolderName means root mode. Only root mode adds the "/" link here and the
            // style block at the end.
            if (this.FolderName == null)
            {
                rootDirectory = new DirectoryInfo(this.Context.Server.MapPath("~/Files"));
                //Ağaç ilk gösterilirkenki kök link
                string rootLink = string.Format("http://{0}/", this.Context.Request.Url.Host);
                Literal result = new Literal();
                result.Text = string.Format("<div class=\"treeView\"><a href=\"{0}\">/</a></div>", rootLink);
                this.Controls.Add(result);
            }
            else
            {
                string filesRoot = this.Context.Server.MapPath("~/Files");
                // For example, "docs" maps to ~/Files/docs, while "../bin" resolves outside
                // ~/Files and throws before anything is listed.
                rootDirectory = new DirectoryInfo(this.Context.Server.MapPath("~/Files/" + this.FolderName));
                if (!IsInsideFolder(filesRoot, rootDirectory.FullName))
                    throw new DirectoryNotFoundException("Folder not found: " + this.FolderName);
                isSorted = true;
            }
            //hangi klasörlerin olduğunun tespiti
            DirectoryInfo []directories = rootDirectory.GetDirectories();
            List<DirectoryInfo> sortedDirectories = new List<DirectoryInfo>(directories);
            // Sorting uses string.CompareTo, which is culture-sensitive, so the order can differ
            // from a plain ordinal sort.
            sortedDirectories.Sort((a,b)=> a.Name.CompareTo(b.Name));
            directories = sortedDirectories.ToArray();
            //bütün klasörleri dolaşır
            for (int i = 0; i < directories.Length; i++)
            {
                DirectoryInfo directory = directories[i];
                HtmlGenericControl folderBranch = new HtmlGenericControl("div");
                HtmlGenericControl icon = new HtmlGenericControl("span");
                folderBranch.Controls.Add(icon);
                this.Controls.Add(folderBranch);
                HtmlGenericControl link = new HtmlGenericControl("a");
                link.Attributes["class"] = "trunk";
                //eğer şuan gözüken sayfa bu klasörün altındaysa yada bu klasörse işaretlenir
                if (this.CurrentFileOrFolder != null)
                {
                    // Strips the mapped ~/Files/ prefix to get the folder's path relative to the
                    // files root, such as "docs" for a top-level folder named docs.
                    string subAdress = directory.FullName.Replace(this.Context.Server.MapPath("~/Files/"), "");
                    // Marks the folder "open" when the current item lies strictly below it. For
                    // example, current "/docs/a.txt" trims to "docs/a.txt", which starts with
                    // "docs/".
                    if (CurrentFileOrFolder.TrimStart('/').StartsWith(subAdress + "/") && subAdress != CurrentFileOrFolder)
                        link.Attributes["class"] = link.Attributes["class"] + " open";
                    // "selected" needs an exact match against the untrimmed value, so "docs"
                    // matches but "/docs" does not.
                    if (subAdress == CurrentFileOrFolder)
                        link.Attributes["class"] = link.Attributes["class"] + " selected";
                }
                string folderAdress;
                // The address is "/docs" in root mode, or "FolderName/docs" in a sub-listing. It
                // becomes the page query value.
                if (this.FolderName == null)
                    folderAdress = "/" + directory.Name;
                else
                    folderAdress = this.FolderName + "/" + directory.Name;
                link.Attributes["href"] = "?page=" + folderAdress;
                link.InnerHtml = "+ " + directory.Name;
                folderBranch.Controls.Add(link);
                //eğer klasör boşsa alt dal eklenmez
                if (directory.GetFileSystemInfos().Length <= 0)
                    continue;
                HtmlGenericControl branch = new HtmlGenericControl("div");
                HtmlGenericControl container = new HtmlGenericControl("div");
                branch.Attributes["class"] = "branch";
                // Every branch carries the same id "container". That is what the #container rule
                // in the root-mode style block styles.
                branch.Attributes["id"] = "container";
                container.Attributes["class"] = "fruitField";
                // The current value is passed along in the [..] link so the listing it opens can
                // mark the selection too.
                if (this.CurrentFileOrFolder != null)
                    container.InnerHtml = "<a href=\"?page=" + folderAdress + "&amp;current=" + this.CurrentFileOrFolder + "\">[..]</a>";
                else
                    container.InnerHtml = "<a href=\"?page=" + folderAdress + "\">[..]</a>";
                branch.Controls.Add(container);
                folderBranch.Controls.Add(branch);
            }
            //Seçili klasörün dosyaları alınır
            FileInfo[] subFiles = rootDirectory.GetFiles();
            //dosyalar adlarına göre sıralanır
            List<FileInfo> sortedFiles = new List<FileInfo>(subFiles);
            sortedFiles.Sort((a,b)=> a.Name.CompareTo(b.Name));
            subFiles = sortedFiles.ToArray();
            // Files are added after all folders. Each one gets the "fruit" class, and its address
            // is repeated in the title attribute.
            for (int k = 0; k < subFiles.Length; k++)
            {
                FileInfo subFile = subFiles[k];
                HtmlGenericControl fileBranch = new HtmlGenericControl("div");
                HtmlGenericControl icon = new HtmlGenericControl("span");
                fileBranch.Controls.Add(icon);
                this.Controls.Add(fileBranch);
                HtmlGenericControl subLink = new HtmlGenericControl("a");
                subLink.Attributes["class"] = "fruit";
                string linkAdress;
                if (this.FolderName == null)
                    linkAdress = "/" + subFile.Name;
                else
                    linkAdress = this.FolderName + "/" + subFile.Name;
                subLink.Attributes["href"] = "?page=" + linkAdress;
                subLink.Attributes["title"] = linkAdress;
                subLink.InnerHtml = "- " + subFile.Name;
                fileBranch.Controls.Add(subLink);
            }
            // Sub-listings stop here, so the style block is emitted only once, by the root-mode
            // tree.
            if (this.FolderName != null)
                return;
            Literal treeViewClear = new Literal();
            #region treeView.css
            treeViewClear.Text = @"<style type=""text/css"">
#container{padding-left:20px;width: 200px; background: #eeeeee; font: 12px verdana,arial,sans-serif;}
</style>";
            #endregion
            this.Controls.Add(treeViewClear);
        }
        /// <summary>
        /// Reports whether path is basePath itself or lies below it. Both paths are normalised with
        /// GetFullPath, stripped of trailing separators and compared case-insensitively.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string path)
        {
            string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Appending the separator keeps a sibling such as C:\site\Files2 from passing as
            // inside C:\site\Files, while C:\site\Files\docs passes.
            return full.Equals(root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Bunlar FolderName property'sini get ve set eder
        /// </summary>
        public string FolderName
        {
            get
            {
                return this._folderName;
            }
            set
            {
                this._folderName = value;
            }
        }
        /// <summary>
        /// Bunlar CurrentFileOrFolder property'sini get ve set eder
        /// </summary>
        public string CurrentFileOrFolder
        {
            get
            {
                return this._currentFileOrFolder;
            }
            set
            {
                this._currentFileOrFolder = value;
            }
        }
    }

}
