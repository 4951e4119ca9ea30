namespace Esnek.DAL
{
    /// <summary>
    /// Columns, property names and SQL pieces of the zone tables.
    /// </summary>
    internal static class DatabaseFields
    {
        public const string ZoneTable = "Zone";
        public const string ZoneId = "ID";
        // The zone a zone-table row belongs to (a property row's father zone, as in the page and
        // site property tables); a nested zone's parent zone is in ParentID.
        public const string ZoneParentId = "FatherPageZoneID";
        public const string ZoneContainerId = "ZoneContainerID";
        public const string ContainerId = "ContainerID";
        public const string PropertyName = "PropertyName";
        public const string PropertyValue = "PropertyValue";

        public const string ContainerIdProperty = "ContainerID";
        public const string ZoneContainerIdProperty = "ZoneContainerID";
        public const string ParentZoneIdProperty = "ParentZoneID";
        public const string SortNumberProperty = "SortNo";
        public const string PageIdProperty = "PageID";
        public const string ContainerProperty = "Container";

        public const string PartFieldName = "SELECT ZoneID FROM ZoneParts WHERE PartID = '{0}'";
        public const string ListOfZonesIdForPages = "SELECT ID, ParentID FROM {0} WHERE ParentPageID IN ({1})";
        public const string ListOfZoneIdForZones = "SELECT ID, ParentID FROM {0} WHERE ParentID = '{1}'";
        public const string ParentItemQuery = "SELECT ParentID FROM Zone WHERE ID = '";
        public const string ParentItemQuery2 = "'";

        // MoveZone's GetTable filter: the property IDs, then the zone.
        public const string PartIdSeparator = ",";
        public const string ZoneIdCondition = ":ZONE:";
        public const string ZoneQueryEnd = ";";
    }
}
