/*
 * Inheritance choices as numbers, each shown with text looked up from the global resources.
 */
namespace Esnek.BLL
{
    /// <summary>
    /// Choices of a zone's Inheritance property; the numbers agree with ZoneInheritance.
    /// </summary>
    public struct InheritanceOptions : IAttributeOptions
    {
        /// <summary>
        /// ZoneInheritance has no member for 0, so the no-inheritance choice is named only here.
        /// </summary>
        public const int NoneInherit = 0;
        public const int Extend = (int)ZoneInheritance.Extend;
        public const int Overwrite = (int)ZoneInheritance.Overwrite;
        public const int Reset = (int)ZoneInheritance.Reset;
        public static string Text
        {
            get { return CommonMethods.GetGlobalResource("InheritanceView_AttributeName_InheritanceOption"); }
        }

        public string GetText(int OptionValue)
        {
            // The key is "InheritanceView_" and the number, e.g. 2 (Overwrite) gives
            // "InheritanceView_2".
            return CommonMethods.GetGlobalResource("InheritanceView_" + OptionValue.ToString());
        }
    }
}
