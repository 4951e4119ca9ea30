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
