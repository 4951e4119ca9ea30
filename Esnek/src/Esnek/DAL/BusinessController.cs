using System.Web;

namespace Esnek.DAL
{
    /// <summary>
    /// Names and keeps settings. A setting is kept in the site's data cache under its name, where
    /// it is read back (HttpRuntime.Cache), so it lasts until the site restarts.
    /// </summary>
    internal static class BusinessController
    {
        /// <summary>
        /// A setting name: its parts joined by '_', e.g. ("ZonePart", "News") gives "ZonePart_News".
        /// </summary>
        public static string CreateSettingName(params string[] parts) => string.Join("_", parts);

        /// <summary>
        /// The name of a setting kept for the module, apart from the plain one: "Module_" and the
        /// setting name.
        /// </summary>
        public static string CreateModuleSettingName(params string[] parts) => "Module_" + CreateSettingName(parts);

        public static void UpdateModuleSetting(string name, string value) => HttpRuntime.Cache.Insert(name, value);

        /// <summary>
        /// Sets the setting to an empty value.
        /// </summary>
        public static void UpdateSetting(string name) => HttpRuntime.Cache.Insert(name, string.Empty);
    }
}
