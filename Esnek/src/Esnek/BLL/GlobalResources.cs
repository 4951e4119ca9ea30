namespace Esnek.BLL
{
    /// <summary>
    /// Fixed names Esnek.BLL.Security uses: the role that may do everything, and its keys in
    /// HttpContext.Items.
    /// </summary>
    public static class GlobalResources
    {
        public const string IsAdminRole = "Administrators";
        public const string SecurityAllowedTemplateRolesDictionary = "SecurityAllowedTemplateRolesDictionary";
        public const string SecurityAllowedTemplateRolesCacheKeyPrefix = "SecurityAllowedTemplateRoles_";
    }
}
