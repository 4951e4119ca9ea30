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

-- CommonMethods.IsUserInRole (provider "sitesqlprovider"): users, the roles each has, and the
-- value that names a role.
CREATE TABLE [User] (UserID INTEGER PRIMARY KEY);
CREATE TABLE UserRole (UserID INTEGER, RoleID INTEGER);
CREATE TABLE Role (RoleID INTEGER PRIMARY KEY, Value TEXT);

-- Users, roles and role links of the Britero membership, role and profile providers.
-- Users.title is the user's container: 'britero_users' for users, 'britero_admins' for super users.
CREATE TABLE Users (id INTEGER PRIMARY KEY, name TEXT, title TEXT, user_name TEXT, password TEXT, Email TEXT,
  IsApproved BOOLEAN, comment TEXT, LastLoginDate DATETIME, LastActivityDate DATETIME,
  LastPasswordChangedDate DATETIME, CreationDate DATETIME, LastLockoutDate DATETIME, ViewMode INTEGER,
  ClipboardData TEXT);
CREATE TABLE Roles (id INTEGER PRIMARY KEY, title TEXT);
CREATE TABLE UsersInRoles (memberID INTEGER, roleID INTEGER);

-- The action names the permission provider (Esnek.Admin.Security) fills in on its first check.
CREATE TABLE ActionTypes (Value TEXT PRIMARY KEY NOT NULL);

-- Zones and parts of the pages (ContentDataAccess.GetZonesRecursively). The published view reads
-- Zone and ZoneParts; the other views read ZonePublished and ZonePublishedParts.
-- Zone holds two kinds of rows:
--  * a binding row (ID NULL) puts zone TargetZoneID, at RowIndex, into container
--    ParentPageContainerID of page ParentPageID; nested zones are bound to their top zone's container;
--  * a property row holds one property of a zone: ID, FatherPageZoneID, ObjectID and OwnerID are the
--    zone's ID, ParentPageID its page. On the zone's 'ID' row, ParentID is the parent zone of a nested
--    zone, and TargetPageID equals ParentPageID for a zone lying directly in the container; other rows
--    have TargetPageID 0. ParentPageContainerID, the tenth column (read by position), is NULL on them.
CREATE TABLE Zone (ID INTEGER, ParentID INTEGER, FatherPageZoneID INTEGER, ObjectID INTEGER, OwnerID INTEGER,
  PropertyName TEXT, PropertyValue TEXT, DataType TEXT, ParentPageID INTEGER, ParentPageContainerID INTEGER,
  TargetPageID INTEGER DEFAULT 0, TargetZoneID INTEGER, RowIndex INTEGER, EventDateTime TEXT,
  PageID INTEGER, Type TEXT, ReferenceID TEXT, Location TEXT, SortNo INTEGER, CreationDate TEXT, ParentModule TEXT,
  ContainerID INTEGER);
CREATE TABLE ZonePublished (ID INTEGER, ParentID INTEGER, FatherPageZoneID INTEGER, ObjectID INTEGER, OwnerID INTEGER,
  PropertyName TEXT, PropertyValue TEXT, DataType TEXT, ParentPageID INTEGER, ParentPageContainerID INTEGER,
  TargetPageID INTEGER DEFAULT 0, TargetZoneID INTEGER, RowIndex INTEGER, EventDateTime TEXT,
  PageID INTEGER, Type TEXT, ReferenceID TEXT, Location TEXT, SortNo INTEGER, CreationDate TEXT, ParentModule TEXT,
  ContainerID INTEGER);
-- A part row (Type '38') puts part ChildID into zone ZoneID (its ContainerID); the part's property
-- rows have ContainerID, ObjectID and OwnerID = the part's ID. Property 'Factories_BLL_Part_Type'
-- names its template (<TemplatesPath>/<type>.ascx). A part with a role row (Type '39', ParentID = ID,
-- ChildID = role IDs joined by '$', '7501' for everyone) is shown only to those roles.
CREATE TABLE ZoneParts (ID INTEGER PRIMARY KEY, ZoneID INTEGER, Type TEXT, ChildID INTEGER, ContainerID INTEGER,
  ParentID INTEGER, ObjectID INTEGER, OwnerID INTEGER, PropertyName TEXT, PropertyValue TEXT, DataType TEXT,
  EventDateTime TEXT, PartID TEXT, SortNo INTEGER DEFAULT 0);
CREATE TABLE ZonePublishedParts (ID INTEGER PRIMARY KEY, ZoneID INTEGER, Type TEXT, ChildID INTEGER, ContainerID INTEGER,
  ParentID INTEGER, ObjectID INTEGER, OwnerID INTEGER, PropertyName TEXT, PropertyValue TEXT, DataType TEXT,
  EventDateTime TEXT, PartID TEXT, SortNo INTEGER DEFAULT 0);
-- Pages whose zones another page shows too (ContentDataAccess.GetBoundIDs); no rows: none.
CREATE TABLE McRelations (MemoryID INTEGER, MemoryRecordParentID INTEGER, AttributeString TEXT);
CREATE TABLE PageAssets (MemoryRecordID INTEGER, MemoryID INTEGER, MemoryRecordParentID INTEGER, Type TEXT);
CREATE TABLE McMemories (MemoryRecordID INTEGER, Type TEXT);

-- Live edit (the module's page, zone, part and version actions).
-- Zones as DeleteZone2 keeps them are Zone rows too (columns at the end of Zone): Location is the
-- zone a zone sits in, OwnerID its page region (a row of Type 'Page'); ReferenceID and CreationDate
-- are set when it goes to the trash. PageID is the PageZone page the zone shows on.
-- Parts as DeletePart keeps them: a set trashDate puts a part in the trash, status 'locked' keeps
-- a trash item. The parts of one CollectionKey are the versions of one part; Owner is its user.
CREATE TABLE parts (controlID TEXT PRIMARY KEY, CollectionKey TEXT, Owner TEXT, status TEXT, trashDate TEXT);
-- A user's editing state (2: changes not yet published).
CREATE TABLE UserState (UserName TEXT PRIMARY KEY, State INTEGER);

-- Editing handlers: the zone and part rows the edit forms load. A zone is stored as property rows
-- (ID = the zone's ID, one row a property, OwnerID = ObjectID for its own properties), with its
-- page (PageID), parent (ParentID, ParentModule 'ZoneModule' under a zone) and time of change
-- (EventDateTime, which orders the rows): the Zone rows above. ZoneStructure is the name GetZone
-- reads them under. ZoneParts rows with a PartID place that part in zone ZoneID; Part gives a part's page.
CREATE VIEW IF NOT EXISTS ZoneStructure AS SELECT * FROM Zone;
CREATE TABLE IF NOT EXISTS Part (ID INTEGER PRIMARY KEY, PageID INTEGER);

-- Object operations (GenericHandler, MoveHandler, TrashHandler, BulkHandler) work on the Zone rows
-- DeleteZone2 and SetZoneLocation keep (a zone is a child of the zone in OwnerID; one in the trash
-- carries the trashed root's ID in ReferenceID; ContainerID is its page region, which a property
-- UpdateInsertObjectProperty adds takes), the Part and parts rows above, the property rows of
-- zones and control factories, and the zone and part property tables named by GetTableName
-- ("Mc" + type).
CREATE TABLE Zone_Property (Name TEXT, Value TEXT, ValueType TEXT, ContainerID TEXT, OwnerID TEXT, ObjectID TEXT);
CREATE TABLE ControlFactory_Property (ID INTEGER PRIMARY KEY, Value TEXT);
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
