namespace Esnek.BLL
{
    /// <summary>
    /// Kinds of content objects. The names are used as class names, table names and request values.
    /// </summary>
    public enum ObjectTypes
    {
        Page, Zone, Part, User, NewUser, UserBase, File, Folder, GuestObject, Property, Site, Mapping, Translation
    }
}
