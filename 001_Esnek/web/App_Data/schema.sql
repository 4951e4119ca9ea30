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

-- Editing handlers: the zone and part rows the edit forms load. A zone is stored as property rows
-- (ID = the zone's ID, one row a property, OwnerID = ObjectID for its own properties), with its
-- page (PageID), parent (ParentID, ParentModule 'ZoneModule' under a zone) and time of change
-- (EventDateTime, which orders the rows). ZoneStructure is the name GetZone reads them under.
-- ZoneParts places parts in zones; Part gives a part's page.
CREATE TABLE IF NOT EXISTS Zone (ID INTEGER, ParentID INTEGER, ParentModule TEXT, PageID INTEGER, EventDateTime TEXT,
  ObjectID INTEGER, OwnerID INTEGER, PropertyName TEXT, PropertyValue TEXT, DataType TEXT);
CREATE VIEW IF NOT EXISTS ZoneStructure AS SELECT * FROM Zone;
CREATE TABLE IF NOT EXISTS ZoneParts (ZoneID TEXT, PartID TEXT, SortNo INTEGER DEFAULT 0, EventDateTime TEXT);
CREATE TABLE IF NOT EXISTS Part (ID INTEGER PRIMARY KEY, PageID INTEGER);
