/*
 * Decides whether a user may act on page objects, and reads the allowed roles for a page template.
 * For permissions, members of the admin role pass at once, and a missing provider resource allows
 * every action. Otherwise a provider type and method name are read from global resources, and
 * matching static methods are invoked by reflection. Template roles are read from a compiled
 * template's attribute and cached in the request's HttpContext.Items, along with the current site.
 * DownloadItem is a plain data object whose attributes describe its editor fields.
 */
namespace Esnek.BLL
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.Compilation;

    public static class Security
    {
        /// <summary>
        /// Keys for the global resources that configure the permission provider, and the Items key
        /// that holds the current site for the request.
        /// </summary>
        private const string PermissionProviderResourceKey = "PermissionProviderResource";
        private const string PermissionProviderTypeName = "PermissionProviderType";
        private const string PermissionMethodName = "PermissionMethod";
        private const string CurrentSiteKey = "CurrentSite";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UserHasPermission(string actionType, UserProfile user, ObjectTypes objectType, string pageID, string objectID)
        {
            // Each shorter overload wraps a single ID in a one-element array or passes a null
            // template name, so all checks reach the six-argument version.
            return UserHasPermission(actionType, user, objectType, pageID, new string[] { objectID }, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UserHasPermission(string actionType, UserProfile user, ObjectTypes objectType, string pageID, string objectID, string templateName)
        {
            return UserHasPermission(actionType, user, objectType, pageID, new string[] { objectID }, templateName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UserHasPermission(string actionType, UserProfile user, ObjectTypes objectType, string pageID, string[] objectIDs)
        {
            return UserHasPermission(actionType, user, objectType, pageID, objectIDs, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UserHasPermission(string actionType, UserProfile user, ObjectTypes objectType, string pageID, string[] objectIDs, string templateName)
        {
            // The admin check comes first, so admins are allowed even when no provider is
            // configured and no reflection is done.
            if (user.Roles.ContainsKey(GlobalResources.IsAdminRole))
            {
                return true;
            }
            // A null provider resource means no permission provider is set up, and every action is
            // allowed.
            if (CommonMethods.GetGlobalResource(PermissionProviderResourceKey) == null)
            {
                return true;
            }

            // The provider's type name is read from a resource, so it can be changed without
            // changing this code.
            System.Type providerType = System.Type.GetType(CommonMethods.GetGlobalResource(PermissionProviderTypeName));
            MethodInfo[] methods = providerType.GetMethods();
            foreach (MethodInfo method in methods)
            {
                if (method.Name != CommonMethods.GetGlobalResource(PermissionMethodName))
                {
                    continue;
                }

                ParameterInfo[] parameters = method.GetParameters();
                // Only methods with the configured name, six parameters and a string[] fifth
                // parameter are tried, which keeps single-ID overloads from being invoked with an
                // array.
                if (parameters.Length != 6 || !parameters[4].ParameterType.AssemblyQualifiedName.Equals(typeof(string[]).AssemblyQualifiedName))
                {
                    continue;
                }

                // The null target means the provider method is invoked as a static method.
                object result = method.Invoke(null, new object[] { actionType, user, objectType, pageID, objectIDs, templateName });
                // The first method that returns true grants access. A null or false result moves
                // on to the next match. For example, if two matches return false and then true,
                // the answer is true. If none returns true, the answer is false.
                if (result != null && (bool) result)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTemplateAuthorizationString(string TemplateName)
        {
            string allowedRoles = string.Empty;
            // Items lives for one request only, so both the role cache and the site are rebuilt on
            // every request.
            IDictionary items = HttpContext.Current.Items;

            if (items[GlobalResources.SecurityAllowedTemplateRolesDictionary] == null)
            {
                items[GlobalResources.SecurityAllowedTemplateRolesDictionary] = new Dictionary<string, string>();
            }
            Dictionary<string, string> templateRoles = (Dictionary<string, string>) items[GlobalResources.SecurityAllowedTemplateRolesDictionary];

            // Cache entries are keyed by the prefix plus the template name.
            if (templateRoles.ContainsKey(GlobalResources.SecurityAllowedTemplateRolesCacheKeyPrefix + TemplateName))
            {
                return templateRoles[GlobalResources.SecurityAllowedTemplateRolesCacheKeyPrefix + TemplateName];
            }

            // The current site is loaded at most once per request and shared through Items.
            if (items[CurrentSiteKey] == null)
            {
                items[CurrentSiteKey] = new Esnek.DAL.ContentDataAccess().GetCurrentSite();
            }
            string templatePath = (items[CurrentSiteKey] as Site).TemplatesPath + "Core\\AuthorizationStrings\\" + TemplateName + ".txt";

            // BuildManager compiles the file at this path into a type, and its
            // PageTemplateAttribute supplies the roles.
            System.Type templateType = BuildManager.GetCompiledType(templatePath);
            object[] attributes = templateType.GetCustomAttributes(typeof(PageTemplateAttribute), true);
            if (attributes.Length > 0)
            {
                PageTemplateAttribute attribute = attributes[0] as PageTemplateAttribute;
                // If there is no attribute or the role list is empty, the result stays an empty
                // string. Roles {"A","B"} give "A,B".
                if (attribute.AllowedRoles != null && attribute.AllowedRoles.Length > 0)
                {
                    allowedRoles = string.Join(",", attribute.AllowedRoles);
                }
            }

            // Empty results are cached too, so later calls in the same request skip the compile
            // step.
            templateRoles[GlobalResources.SecurityAllowedTemplateRolesCacheKeyPrefix + TemplateName] = allowedRoles;
            return allowedRoles;
        }
    }

    /// <summary>
    /// The attributes give the editor caption, whether the field is required, and the display order
    /// (100, 200, 300).
    /// </summary>
    public class DownloadItem : ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        private string title;
        private string fileUrl;
        private string text;
        private int sortNo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DownloadItem()
        {
        }

        /// <summary>
        /// The DataRow is handed unchanged to the base constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DownloadItem(System.Data.DataRow CustomProperty) :
            base(CustomProperty)
        {
        }

        [TitledTextBox(Title = "Başlık :", IsRequired = true, SortNo = 100)]
        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.title;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.title = value;
            }
        }

        [ImageUrlProperty(Title = "Dosya Konumu :", IsRequired = true, SortNo = 200)]
        public string FileUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.fileUrl;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.fileUrl = value;
            }
        }

        [TextEditor(Title = "Metin :", Height = "100px", SortNo = 300)]
        public string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.text;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// SortNo carries only DBProperty and no editor attribute, unlike the three properties
        /// above.
        /// </summary>
        [DBProperty]
        public int SortNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.sortNo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.sortNo = value;
            }
        }
    }
}
