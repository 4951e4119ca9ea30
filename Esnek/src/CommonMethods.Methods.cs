using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Security.Cryptography;
using Esnek.BLL;
using System.Threading;

public static partial class CommonMethods
{
    public static Random random = new Random();

    static Dictionary<string, string> captchaKeys = new Dictionary<string, string>();
    static Dictionary<string, string> TicketKeys = new Dictionary<string, string>();

    static Dictionary<int, Thread> lr = new Dictionary<int, Thread>();
    static int intMainThreadCounter = 0;
    static long longLastMainThread;
    static bool boolProcessing = false;


    public static string GenerateCaptchaKey()
    {
        string newKey;
        string key;

        // The key is a GUID, a "|" and the creation ticks. A GUID never contains "|", so after
        // splitting, index 1 is always the timestamp that the expiry check reads.
        newKey = Guid.NewGuid().ToString() + "|" + DateTime.Now.Ticks.ToString();

        // Key generation
        key = "";
        byte[] buffer = new byte[1];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            for (int i = 0; i < 6; i++)
            {
                // Bytes 250 to 255 are redrawn so that each of the 250 accepted values maps to
                // exactly 25 bytes per digit. This keeps the six digits uniform.
                do
                    rng.GetBytes(buffer);
                while (buffer[0] >= 250);
                key += (buffer[0] % 10).ToString();
            }
        }

        // Add throws on a duplicate key, but the GUID part makes a repeat practically impossible.
        lock (captchaKeys)
            captchaKeys.Add(newKey, key);

        return newKey;
    }

    /// <summary>
    /// Captcha key'e göre değeri okur ve eskimişse sileriz..
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string GetCaptchaValue(string key)
    {
        lock (captchaKeys)
        {
            List<string> deleteKeys = new List<string>();
            foreach (string item in captchaKeys.Keys)
            {
                string[] data = item.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                string itemDateTimeStamp = data[1];
                if (DateTime.Now.Ticks - long.Parse(itemDateTimeStamp) > TimeSpan.FromDays(1).Ticks)
                {
                    // Eskimiş demektir..
                    deleteKeys.Add(item);
                }
            }


            // Eskileri silelim..
            for (int i = 0; i < deleteKeys.Count; i++)
            {
                captchaKeys.Remove(deleteKeys[i]);
            }

            // A null key makes ContainsKey throw.
            if (!captchaKeys.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return captchaKeys[key];
            }
        }
    }

    /// <summary>
    /// The ticket key has the same GUID|ticks format as captcha keys and expires by the same
    /// one-day rule in GetTicketValue.
    /// </summary>
    public static string GenerateTicket(string value)
    {
        string key;
        // generate a key
        key = Guid.NewGuid().ToString() + "|" + DateTime.Now.Ticks.ToString();


        // try to store a key
        lock (TicketKeys)
            TicketKeys.Add(key, value);

        return key;
    }

    /// <summary>
    /// Lookup does not consume the ticket. Callers must call DeleteTicket for one-time use.
    /// </summary>
    public static string GetTicketValue(string key)
    {
        lock (TicketKeys)
        {
            List<string> deleteKeys = new List<string>();
            foreach (string item in TicketKeys.Keys)
            {
                string[] data = item.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                string itemDateTimeStamp = data[1];
                if (DateTime.Now.Ticks - long.Parse(itemDateTimeStamp) > TimeSpan.FromDays(1).Ticks)
                {
                    // Eskimiş demektir..
                    deleteKeys.Add(item);
                }
            }

            // Eskileri silelim..
            for (int i = 0; i < deleteKeys.Count; i++)
            {
                TicketKeys.Remove(deleteKeys[i]);
            }

            if (!TicketKeys.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return TicketKeys[key];
            }
        }
    }

    public static void DeleteTicket(string key)
    {
        lock (TicketKeys)
            if (TicketKeys.ContainsKey(key))
                TicketKeys.Remove(key);
    }

    /// <summary>
    /// The control is rendered into memory only. Its output goes to the returned string, not to the
    /// response.
    /// </summary>
    public static string RenderControl(Control control)
    {
        using (StringWriter sWriter = new StringWriter())
        using (HtmlTextWriter hWriter = new HtmlTextWriter(sWriter))
        {
            control.RenderControl(hWriter);
            return sWriter.ToString();
        }
    }

    public static string GetGlobalResource(string ResourceKey)
    {
        // Reads from the global resource class "Server". A missing key gives null, not an
        // exception.
        object resource = HttpContext.GetGlobalResourceObject("Server", ResourceKey);
        return resource != null ? resource.ToString() : null;
    }

    /// <summary>
    /// Eval with a format provider: the value of the data-binding expression on the container,
    /// put into the format as DataBinder.Eval does ("{0:evet}"), through the provider, e.g.
    /// &lt;%# CommonMethods.EvalWithFormat(Container.DataItem, "Active", "{0:evet}", new BoolFormatProvider()) %&gt;.
    /// </summary>
    public static string EvalWithFormat(object container, string expression, string format, IFormatProvider formatProvider)
    {
        return string.Format(formatProvider, format, DataBinder.Eval(container, expression));
    }
    
    /// <summary>
    /// The compiled type of a template file such as "~/Templates/Home.aspx", or null when no file
    /// is at that virtual path.
    /// </summary>
    public static Type VirtualPathToType(string virtualPath)
    {
        if (!System.Web.Hosting.HostingEnvironment.VirtualPathProvider.FileExists(virtualPath))
            return null;
        return System.Web.Compilation.BuildManager.GetCompiledType(virtualPath);
    }

    /// <summary>
    /// A copy of a cached zone for one request: the same type with copies of its property bags,
    /// copied child zones and new instances of its parts, so the cached zone itself is never put
    /// into a page.
    /// </summary>
    public static Zone CloneZone(Zone zone)
    {
        Zone clone = (Zone)Activator.CreateInstance(zone.GetType());
        clone.Properties = new Dictionary<string, object>(zone.Properties);
        clone.PropertyIDs = new Dictionary<string, int>(zone.PropertyIDs);
        clone.ParentZone = zone.ParentZone;

        if (zone.ChildZones != null)
        {
            clone.ChildZones = new List<Zone>();
            foreach (Zone childZone in zone.ChildZones)
            {
                Zone childClone = CloneZone(childZone);
                childClone.ParentZone = clone;
                clone.ChildZones.Add(childClone);
            }
        }

        if (zone.Parts != null)
        {
            clone.Parts = new List<Part>();
            foreach (Part part in zone.Parts)
            {
                Part partClone = (Part)Activator.CreateInstance(part.GetType());
                partClone.Properties = new Dictionary<string, object>(part.Properties);
                partClone.PropertyIDs = new Dictionary<string, int>(part.PropertyIDs);
                clone.Parts.Add(partClone);
            }
        }

        return clone;
    }

    public static Esnek.BLL.Page LoadPage(string pagePath)
    {
        Type loadType;

        loadType = CommonMethods.VirtualPathToType(pagePath);
        if (loadType == null)      // sayfa bulunamadı
            throw new ApplicationException("Page not found: '" + pagePath + "'");

        // Sayfayı yüklüyoruz ilgili parametreleri yolluyoruz
        return (Esnek.BLL.Page)Activator.CreateInstance(loadType);
    }

    /// <summary>
    /// The template's constructor can read the id from HttpContext Items["PageID"]. The outer value
    /// is saved and put back afterwards, so a nested load does not overwrite the PageID of the page
    /// that started it.
    /// </summary>
    public static Esnek.BLL.Page LoadPage(string pageID, string templateName, string templatesPath)
    {
        Esnek.BLL.Page page = null;
        Type loadType;
        bool hasPageID;
        object previousPageID = null;

        loadType = CommonMethods.VirtualPathToType(templatesPath + "/" + templateName + ".aspx");

        hasPageID = HttpContext.Current.Items.Contains("PageID");
        if (hasPageID)
            previousPageID = HttpContext.Current.Items["PageID"];
        HttpContext.Current.Items["PageID"] = pageID;

        // Sayfayı yüklüyoruz ilgili parametreleri yolluyoruz
        page = (Esnek.BLL.Page)Activator.CreateInstance(loadType);

        // Restore or remove the id so that Items looks the same after the call as it did before.
        if (hasPageID)
            HttpContext.Current.Items["PageID"] = previousPageID;
        else
            HttpContext.Current.Items.Remove("PageID");

        return page;
    }

    /// <summary>
    /// Both sides must agree. The parent must accept the child, and the child must accept the
    /// parent. On each side an allowed list takes precedence over an excluded list, and having
    /// neither list means anything is accepted. For example, if the parent allows {"A"} and the
    /// child named "A" excludes {"P"} while the parent is "P", the result is false.
    /// </summary>
    public static bool IsTemplateAllowed(PageTemplateAttribute parentTemplateAttribute, PageTemplateAttribute templateAttribute)
    {
        bool baseResult;
        bool result;
        string[] parentTemplates, templates;
        bool parentIncludeMode;
        bool includeMode;

        // At top level, only templates that list no allowed parents may be used.
        if (parentTemplateAttribute == null)
            return templateAttribute.AllowedParents == null;

        parentTemplates = null;
        parentIncludeMode = true;
        templates = null;
        includeMode = true;

        if (parentTemplateAttribute.AllowedChildren != null)
            parentTemplates = parentTemplateAttribute.AllowedChildren;
        else if (parentTemplateAttribute.DisallowedChildren != null)
        {
            parentIncludeMode = false;
            parentTemplates = parentTemplateAttribute.DisallowedChildren;
        }

        if (templateAttribute.AllowedParents != null)
            templates = templateAttribute.AllowedParents;
        else if (templateAttribute.DisallowedParents != null)
        {
            includeMode = false;
            templates = templateAttribute.DisallowedParents;
        }

        baseResult = true;
        if (parentTemplates != null)
            baseResult = Array.IndexOf<string>(parentTemplates, templateAttribute.TemplateName) >= 0 == parentIncludeMode;

        result = true;
        if (templates != null)
            result = Array.IndexOf<string>(templates, parentTemplateAttribute.TemplateName) >= 0 == includeMode;

        if (baseResult == false || result == false)
        {
            return false;
        }

        return true;
    }

    // Sanal yolu fiziksele baz!!!
    public static string VirtualPathToPhysical(string virtualPath)
    {
        // virtual path the physical one
        return HttpContext.Current.Server.MapPath("~" + virtualPath);
    }

    /// <summary>
    /// Deletes the file at the virtual path; a missing file is no error.
    /// </summary>
    public static void DeleteFile(string virtualPath)
    {
        File.Delete(VirtualPathToPhysical(virtualPath));
    }

    /// <summary>
    /// Moves the file between two virtual paths; the target must not exist yet.
    /// </summary>
    public static void MoveFile(string sourceVirtualPath, string targetVirtualPath)
    {
        File.Move(VirtualPathToPhysical(sourceVirtualPath), VirtualPathToPhysical(targetVirtualPath));
    }

    /// <summary>
    /// Gives the file at the virtual path a new name in the same folder: "a/b/c.txt" renamed to
    /// "d.txt" becomes "a/b/d.txt".
    /// </summary>
    public static void RenameFile(string virtualPath, string newName)
    {
        MoveFile(virtualPath, virtualPath.Substring(0, virtualPath.LastIndexOf('/') + 1) + newName);
    }

    /// <summary>
    /// Copies a folder with all its files and subfolders; both are physical paths and the target
    /// is created.
    /// </summary>
    public static void CopyDirectory(string sourcePath, string targetPath)
    {
        Directory.CreateDirectory(targetPath);
        foreach (string file in Directory.GetFiles(sourcePath))
            File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)));
        foreach (string directory in Directory.GetDirectories(sourcePath))
            CopyDirectory(directory, Path.Combine(targetPath, Path.GetFileName(directory)));
    }

    public static string GetResizedImagePath(string originalPath, int width)
    {
        return CommonMethods.GetResizedImagePath(originalPath, width, 0, false);
    }
}
