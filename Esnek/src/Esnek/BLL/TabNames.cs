namespace Esnek.BLL
{
    /// <summary>
    /// Editor tabs, in the order they are shown; General is the default tab.
    /// </summary>
    public enum TabNames
    {
        General = 0, SEO, Security, CssStyles, MobileProperties, TargetedTemplates, Files, Pages
    }
}
