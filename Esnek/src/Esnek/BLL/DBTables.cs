using Esnek.DAL;

namespace Esnek.BLL
{
    /// <summary>
    /// Column names of the stored rows a control-factory output is built from (see
    /// ControlFactoryOutputBase). They name the columns of the data layer's property rows, so an
    /// output reads the same rows ContentDataAccess writes.
    /// </summary>
    public static class DBTables
    {
        public static class OBJECTS
        {
            public const string F_ID = Constants.PROPERTY_PUBLIC_ID_COLUMN_NAME;
            public const string F_CONTROL_ID = "ControlID";
            public const string F_CONTAINER_ID = "ContainerID";
            public const string F_OWNER_ID = Constants.PROPERTY_OWNER_COLUMN_NAME;
        }

        public static class OBJECTSPROPERTIES
        {
            public const string F_OBJECTSID = Constants.PROPERTY_PUBLIC_ID_COLUMN_NAME;
            public const string F_VALUE = Constants.PROPERTY_VALUE_COLUMN_NAME;
            public const string F_PROPERTIES_NAME = Constants.PROPERTY_NAME_COLUMN_NAME;
            // The row's own ID, which is what PropertyIDs holds everywhere else.
            public const string F_PROPERYTYPE_ID = Constants.PROPERTY_ID_COLUMN_NAME;
        }

        public static class PROPERTYTYPES
        {
            public const string F_TYPE_NAME = Constants.PROPERTY_TYPE_COLUMN_NAME;
        }
    }
}
