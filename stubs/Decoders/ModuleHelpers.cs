// Stand-ins for the helpers an obfuscator left in Esnek.Web.InitializerModule
// (Esnek/src/Esnek/Web/InitializerModule.PropertyTable.cs). What each one called is not known: every call
// sits behind a hidden string and works on its result. As with the decoders, the string ones
// return an empty string, the bool ones false, the others null, and ju does nothing.
using System.Data;
using System.Web;
using Esnek.BLL;
using Esnek.DAL;

namespace Esnek.Web
{
    public partial class InitializerModule
    {
        private static void ju(DataRow row) { }
        private static object pUOe003gynRO3iy218Z(HttpContext context) { return null; }
        private static bool M0lLRs382rL08PZd6qV(object source, string key) { return false; }
        private static object wIaBJLiX6Wp9kfdOdwI(HttpContext context) { return null; }
        private static object huYZlX3DCXJaobgthYa(object source) { return null; }
        private static object voZ2BtiAMseR2ohHl7d(object source, string key) { return null; }
        private static bool DQNVmwiOrymHFL5iwuJ(object value, string text) { return false; }
        private static string GetPageTypeNamePrefix(ContentDataAccess dataAccess, string typeName, ObjectTypes objectType) { return ""; }
        private static string GetPartTypeNamePrefix(ContentDataAccess dataAccess) { return ""; }
    }
}
