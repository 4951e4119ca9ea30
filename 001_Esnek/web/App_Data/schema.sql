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

-- Live edit (the module's page, zone, part and version actions).
-- Zones as DeleteZone2 keeps them: Location is the zone a zone sits in, OwnerID its page region
-- (a row of Type 'Page'); ReferenceID and CreationDate are set when it goes to the trash. PageID
-- is the PageZone page the zone shows on.
CREATE TABLE Zone (ID INTEGER PRIMARY KEY, PageID INTEGER, Type TEXT, ReferenceID TEXT, OwnerID TEXT,
  Location TEXT, SortNo INTEGER, CreationDate TEXT);
-- Parts as DeletePart keeps them: a set trashDate puts a part in the trash, status 'locked' keeps
-- a trash item. The parts of one CollectionKey are the versions of one part; Owner is its user.
CREATE TABLE parts (controlID TEXT PRIMARY KEY, CollectionKey TEXT, Owner TEXT, status TEXT, trashDate TEXT);
-- A user's editing state (2: changes not yet published).
CREATE TABLE UserState (UserName TEXT PRIMARY KEY, State INTEGER);
