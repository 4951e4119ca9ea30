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
        private const string PermissionProviderResourceKey = "PermissionProviderResource";
        private const string PermissionProviderTypeName = "PermissionProviderType";
        private const string PermissionMethodName = "PermissionMethod";
        private const string CurrentSiteKey = "CurrentSite";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UserHasPermission(string actionType, UserProfile user, ObjectTypes objectType, string pageID, string objectID)
        {
            bool flag1 = UserHasPermission(actionType, user, objectType, pageID, new string[] { objectID }, null);
            return flag1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UserHasPermission(string actionType, UserProfile user, ObjectTypes objectType, string pageID, string objectID, string templateName)
        {
            bool flag1 = UserHasPermission(actionType, user, objectType, pageID, new string[] { objectID }, templateName);
            return flag1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UserHasPermission(string actionType, UserProfile user, ObjectTypes objectType, string pageID, string[] objectIDs)
        {
            bool flag1 = UserHasPermission(actionType, user, objectType, pageID, objectIDs, null);
            return flag1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UserHasPermission(string actionType, UserProfile user, ObjectTypes objectType, string pageID, string[] objectIDs, string templateName)
        {
            if (user.Roles.ContainsKey(GlobalResources.IsAdminRole))
            {
                return true;
            }
            if (CommonMethods.GetGlobalResource(PermissionProviderResourceKey) == null)
            {
                return true;
            }

            System.Type providerType = System.Type.GetType(CommonMethods.GetGlobalResource(PermissionProviderTypeName));
            MethodInfo[] methods = providerType.GetMethods();
            foreach (MethodInfo method in methods)
            {
                if (method.Name != CommonMethods.GetGlobalResource(PermissionMethodName))
                {
                    continue;
                }

                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length != 6 || !parameters[4].ParameterType.AssemblyQualifiedName.Equals(typeof(string[]).AssemblyQualifiedName))
                {
                    continue;
                }

                object result = method.Invoke(null, new object[] { actionType, user, objectType, pageID, objectIDs, templateName });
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
            string text1 = string.Empty;
            IDictionary items = HttpContext.Current.Items;

            if (items[GlobalResources.SecurityAllowedTemplateRolesDictionary] == null)
            {
                items[GlobalResources.SecurityAllowedTemplateRolesDictionary] = new Dictionary<string, string>();
            }
            Dictionary<string, string> p1 = (Dictionary<string, string>) items[GlobalResources.SecurityAllowedTemplateRolesDictionary];

            if (p1.ContainsKey(GlobalResources.SecurityAllowedTemplateRolesCacheKeyPrefix + TemplateName))
            {
                return p1[GlobalResources.SecurityAllowedTemplateRolesCacheKeyPrefix + TemplateName];
            }

            if (items[CurrentSiteKey] == null)
            {
                items[CurrentSiteKey] = new Esnek.DAL.ContentDataAccess().GetCurrentSite();
            }
            string templatePath = (items[CurrentSiteKey] as Site).TemplatesPath + "Core\\AuthorizationStrings\\" + TemplateName + ".txt";

            System.Type type1 = BuildManager.GetCompiledType(templatePath);
            object[] objArray1 = type1.GetCustomAttributes(typeof(PageTemplateAttribute), true);
            if (objArray1.Length > 0)
            {
                PageTemplateAttribute attribute1 = objArray1[0] as PageTemplateAttribute;
                if (attribute1.AllowedRoles != null && attribute1.AllowedRoles.Length > 0)
                {
                    text1 = string.Join(",", attribute1.AllowedRoles);
                }
            }

            p1[GlobalResources.SecurityAllowedTemplateRolesCacheKeyPrefix + TemplateName] = text1;
            return text1;
        }
    }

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
                string text1 = this.title;
                return text1;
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
                string text1 = this.fileUrl;
                return text1;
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
                string text1 = this.text;
                return text1;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.text = value;
            }
        }

        [DBProperty]
        public int SortNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                int num1 = this.sortNo;
                return num1;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.sortNo = value;
            }
        }
    }
}
