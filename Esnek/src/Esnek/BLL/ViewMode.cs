namespace Esnek.BLL
{
    /// <summary>
    /// How a visitor sees the site; stored as its number in the user's row.
    /// </summary>
    public enum ViewMode
    {
        Published, Preview, Development, Page, Part, Zone, Version, Presentation, Live
    }
}
