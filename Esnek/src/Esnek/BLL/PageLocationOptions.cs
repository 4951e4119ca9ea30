namespace Esnek.BLL
{
    /// <summary>
    /// Where a new page goes, relative to the page it is created from: beside it (after or before)
    /// or below it, as NewHandler builds its path.
    /// </summary>
    public struct PageLocationOptions : IAttributeOptions
    {
        public const int After = 0;
        public const int Before = 1;
        public const int Below = 2;

        public static string Text
        {
            get { return CommonMethods.GetGlobalResource("PageLocationView_AttributeName_PageLocationOption"); }
        }

        public string GetText(int OptionValue)
        {
            return CommonMethods.GetGlobalResource("PageLocationView_" + OptionValue.ToString());
        }
    }
}
