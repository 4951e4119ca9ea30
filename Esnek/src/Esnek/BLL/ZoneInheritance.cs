namespace Esnek.BLL
{
    /// <summary>
    /// How a zone takes the zones of its parent page; 0 is no inheritance (InheritanceOptions.NoneInherit).
    /// </summary>
    public enum ZoneInheritance
    {
        Extend = 1, Overwrite = 2, Reset = 3
    }
}
