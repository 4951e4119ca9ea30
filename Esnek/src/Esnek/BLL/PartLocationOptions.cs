/*
 * Defines the three part placement codes and fetches their display labels from global resources.
 */
namespace Esnek.BLL
{
    public struct PartLocationOptions : IAttributeOptions
    {
        public const int After = 0;
        public const int Before = 1;
        public const int Below = 2;

        public static string Text
        {
            get { return CommonMethods.GetGlobalResource("PartLocationView_AttributeName_PartLocationOption"); }
        }
        public string GetText(int OptionValue)
        {
            // Builds the key from the code, so Before (1) reads PartLocationView_1.
            return CommonMethods.GetGlobalResource("PartLocationView_" + OptionValue.ToString());
        }
    }
}
