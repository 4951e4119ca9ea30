namespace Esnek.BLL
{
    /// <summary>
    /// Actions that are checked against the user's permissions.
    /// </summary>
    public enum ActionTypes
    {
        PageNew, PageDelete, PageRestore, PagePublish, PageUnpublish,
        ZoneNew, ZoneDelete, ZoneRestore,
        PartNew, PartDelete, PartRestore, PartEdit, PartGet, PartSave,
        UserGet, UserCancel, UserSave, NewUserGet,
        VersionSave, VersionGet, VersionDelete, VersionRestore,
        ObjectRoles
    }
}
