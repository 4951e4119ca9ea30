namespace Esnek.DAL
{
    /// <summary>
    /// Names, path pieces and SQL templates of the property tables, breadcrumbs and sub-page lists.
    /// A property row belongs to its object itself when its OwnerID equals its ObjectID.
    /// </summary>
    internal static class Constants
    {
        public const string PAGE_NAME = ".aspx";
        public const string SLASH = "/";
        public const string STORE_ROOT_PATH = "/";
        public const string PAGES_DIRECTORY_NAME = "Pages";
        public const string PATH_WILDCARD = "%";
        public const string PATH_LEVEL_WILDCARD = "/%";

        public const string BREADCRUMB_ROOT_OLD_VALUE = "\\";
        public const string BREADCRUMB_ROOT_NEW_VALUE = "/";
        public const string BREADCRUMB_SEGMENT_OLD_VALUE = "\\";
        public const string BREADCRUMB_SEGMENT_NEW_VALUE = "/";
        public const string BREADCRUMB_ITEM_PREFIX = "'";
        public const string BREADCRUMB_ITEM_SUFFIX = "',";
        public const string BREADCRUMB_ITEM_SEPARATOR = ",";

        // {0} is empty for the published view, which lists published pages only. A crumb links its
        // path (Name), is ordered by its path (Rank) and lies as deep as its path has slashes.
        public const string GET_BREADCRUMBS_COMMAND_TEMPLATE = "SELECT Path AS Name, Title, Path AS Rank, LENGTH(Path) - LENGTH(REPLACE(Path, '/', '')) AS Depth FROM PageZone WHERE Type = 'Page' AND ('{0}' <> '' OR Status = 1) AND Path IN ({1}) ORDER BY LENGTH(Path)";
        public const string SELECT_SUB_PAGES_COMMAND_BASE = "SELECT * FROM PageZone WHERE Type = 'Page' AND ('{0}' <> '' OR Status = 1) AND Path LIKE '{1}' AND Path NOT LIKE '{2}' ORDER BY SortNo";
        public const string GET_LIST_ITEMS_SPECIFIC_TEMPLATE = "SELECT * FROM PageZone WHERE Type = 'Page' AND ('{0}' <> '' OR Status = 1) AND Path LIKE '{1}' ORDER BY SortNo";

        public const string PROPERTY_ID_COLUMN_NAME = "ID";
        public const string PROPERTY_OWNER_COLUMN_NAME = "OwnerID";
        public const string PROPERTY_PUBLIC_ID_COLUMN_NAME = "ObjectID";
        public const string PROPERTY_NAME_COLUMN_NAME = "PropertyName";
        public const string PROPERTY_VALUE_COLUMN_NAME = "PropertyValue";
        public const string PROPERTY_TYPE_COLUMN_NAME = "DataType";
        public const string SYSTEM_TYPE_PREFIX_NAME = "System.";
        public const string PROPERTY_TYPE_PREFIX_NAME = "Esnek.BLL.";

        // {0} is the object's property table, {1} its type, then its owner and container.
        public const string ADD_INSTANCE_COMMAND_TEMPLATE = "INSERT INTO Objects (Type, OwnerID, ContainerID) VALUES ('{1}', '{2}', '{3}'); SELECT last_insert_rowid();";
        public const string ADD_ROOT_INSTANCE_COMMAND_TEMPLATE = "INSERT INTO Objects (Type, ContainerID) VALUES ('{1}', '{2}'); SELECT last_insert_rowid();";
        public const string SET_ROOT_OWNER_COMMAND_TEMPLATE = "UPDATE Objects SET OwnerID = ID WHERE ID = {1}";
    }
}
