-- Esnek's SQLite schema. Objects keep their settings as property rows: one row a property
-- (PropertyName, PropertyValue, DataType), owned by ObjectID; OwnerID equals ObjectID for the
-- object's own properties.

-- Sites: a root row (ParentID NULL) and its property rows (FatherPageZoneID = the root's ID).
CREATE TABLE Site (ID INTEGER PRIMARY KEY, ParentID INTEGER, FatherPageZoneID INTEGER, ObjectID INTEGER,
  OwnerID INTEGER, PropertyName TEXT, PropertyValue TEXT, DataType TEXT);
CREATE TABLE Translation (ID INTEGER PRIMARY KEY, SiteID INTEGER, FatherPageZoneID INTEGER, ObjectID INTEGER,
  OwnerID INTEGER, PropertyName TEXT, PropertyValue TEXT, DataType TEXT);

-- The page tree (draft) and its published copy. Path has no extension: "/default", "/about".
-- AggregatedRights: NULL or '*' for everyone, else role names joined by '$'. Status 1 = published.
CREATE TABLE PageZone (ID INTEGER PRIMARY KEY, ParentID INTEGER, Type TEXT, Name TEXT, Title TEXT, Path TEXT,
  TemplateName TEXT, PageTemplatePath TEXT, DataPath TEXT, RedirectUrl TEXT, AggregatedRights TEXT,
  SortNo INTEGER DEFAULT 0, Status INTEGER DEFAULT 0);
CREATE TABLE PageZonePublished (ID INTEGER PRIMARY KEY, ParentID INTEGER, Type TEXT, Name TEXT, Title TEXT, Path TEXT,
  TemplateName TEXT, PageTemplatePath TEXT, DataPath TEXT, RedirectUrl TEXT, AggregatedRights TEXT,
  SortNo INTEGER DEFAULT 0, Status INTEGER DEFAULT 0);

-- Page properties: Property holds the live values, PropertyDraft the edited ones.
CREATE TABLE Property (ID INTEGER PRIMARY KEY, FatherPageZoneID INTEGER, ObjectID INTEGER, OwnerID INTEGER,
  PropertyName TEXT, PropertyValue TEXT, DataType TEXT);
CREATE TABLE PropertyDraft (ID INTEGER PRIMARY KEY, FatherPageZoneID INTEGER, ObjectID INTEGER, OwnerID INTEGER,
  PropertyName TEXT, PropertyValue TEXT, DataType TEXT);

CREATE TABLE Trash (ID INTEGER PRIMARY KEY, ItemId TEXT, PageID TEXT, Version TEXT);
CREATE TABLE Objects (ID INTEGER PRIMARY KEY, Type TEXT, OwnerID TEXT, ContainerID TEXT);
CREATE TABLE DataSets (ID INTEGER PRIMARY KEY, Name TEXT);
CREATE TABLE UserClipboard (UserName TEXT PRIMARY KEY, ClipboardData TEXT);

-- Object operations (GenericHandler, MoveHandler, TrashHandler, BulkHandler): the zone rows
-- DeleteZone2 and SetZoneLocation work on (a zone is a child of the zone in OwnerID; one in the
-- trash carries the trashed root's ID in ReferenceID), the property rows of zones and control
-- factories, the part rows DeletePart and the page look-ups read, and the zone and part property
-- tables named by GetTableName ("Mc" + type).
CREATE TABLE Zone (ID INTEGER PRIMARY KEY, PageID INTEGER, Type TEXT, ReferenceID TEXT, OwnerID INTEGER,
  Location INTEGER, SortNo INTEGER, CreationDate TEXT);
CREATE TABLE Zone_Property (Name TEXT, Value TEXT, ValueType TEXT, ContainerID TEXT, OwnerID TEXT, ObjectID TEXT);
CREATE TABLE ControlFactory_Property (ID INTEGER PRIMARY KEY, Value TEXT);
CREATE TABLE Part (ID INTEGER PRIMARY KEY, PageID INTEGER);
CREATE TABLE parts (controlID TEXT, status TEXT, trashDate TEXT);
ALTER TABLE Trash ADD COLUMN controlID TEXT;
-- The draft and published page rows the bulk publish copies between (SwapPublished), and the
-- related objects left out of a copy.
CREATE TABLE Pages (PageID TEXT, ParentID TEXT, PropertyName TEXT, PropertyValue TEXT, ViewScope TEXT);
CREATE TABLE PublishedPages (PageID TEXT, ParentID TEXT, PropertyName TEXT, PropertyValue TEXT, ViewScope TEXT);
CREATE TABLE PageRelations (PageID TEXT, PropertyValue TEXT);
CREATE TABLE McZone (ID INTEGER PRIMARY KEY, PartID TEXT, NewPartID TEXT, DataType TEXT, ParentID TEXT,
  ContainerID TEXT, SortNo INTEGER, PropertyName TEXT, PropertyValue TEXT, GuestObjectID TEXT);
CREATE TABLE McPart (ID INTEGER PRIMARY KEY, PartID TEXT, NewPartID TEXT, DataType TEXT, ParentID TEXT,
  ContainerID TEXT, SortNo INTEGER, PropertyName TEXT, PropertyValue TEXT, GuestObjectID TEXT);
