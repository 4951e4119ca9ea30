/*
 * Defines the three zone placement codes and fetches their display labels from global resources.
 */
namespace Esnek.BLL
{
    public struct ZoneLocationOptions : IAttributeOptions
    {
        public const int After = 0;
        public const int Before = 1;
        public const int Below = 2;
        public static string Text
        {
            get { return CommonMethods.GetGlobalResource("ZoneLocationView_AttributeName_ZoneLocationOption"); }
        }

        public string GetText(int OptionValue)
        {
            // Builds the key from the number, so Below (2) reads ZoneLocationView_2.
            return CommonMethods.GetGlobalResource("ZoneLocationView_" + OptionValue.ToString());
        }
    }
}
