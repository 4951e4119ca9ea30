-- Esnek's seed data: one site, a default page and a child page.
INSERT INTO Site (ID, ParentID) VALUES (1, NULL);
INSERT INTO Site (ParentID, FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (1, 1, 1, 1, 'ID', '1', 'String'),
  (1, 1, 1, 1, 'Name', 'Esnek', 'String'),
  (1, 1, 1, 1, 'Path', '/', 'String'),
  (1, 1, 1, 1, 'TemplatesPath', '~/Templates', 'String');

INSERT INTO PageZone (ID, ParentID, Type, Name, Title, Path, TemplateName, AggregatedRights, SortNo, Status) VALUES
  (10, 0, 'Page', 'default', 'Ana Sayfa', '/default', 'Default', '*', 1, 1),
  (11, 10, 'Page', 'hakkimizda', 'Hakkımızda', '/hakkimizda', 'Default', NULL, 2, 1),
  (12, 10, 'Page', 'yonetim', 'Yönetim', '/yonetim', 'Default', 'Administrators', 3, 1);
INSERT INTO PageZonePublished SELECT * FROM PageZone;

INSERT INTO PropertyDraft (FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (10, 10, 10, 'ID', '10', 'String'),
  (10, 10, 10, 'Title', 'Ana Sayfa', 'String'),
  (10, 10, 10, 'Path', '/default', 'String'),
  (10, 10, 10, 'TemplateName', 'Default', 'String'),
  (11, 11, 11, 'ID', '11', 'String'),
  (11, 11, 11, 'Title', 'Hakkımızda', 'String'),
  (11, 11, 11, 'Path', '/hakkimizda', 'String'),
  (11, 11, 11, 'TemplateName', 'Default', 'String');
INSERT INTO Property SELECT * FROM PropertyDraft;

-- Pickers and trees: the site's translation (a root row for the site, and its property rows).
INSERT INTO Translation (ID, SiteID) VALUES (1, 1);
INSERT INTO Translation (FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (1, 1, 1, 'ID', '1', 'String'),
  (1, 1, 1, 'Name', 'Türkçe', 'String'),
  (1, 1, 1, 'SiteID', '1', 'String');

-- A user with the role "Editor" (CommonMethods.IsUserInRole).
INSERT INTO [User] (UserID) VALUES (900);
INSERT INTO Role (RoleID, Value) VALUES (900, 'Editor'), (901, 'Admin');
INSERT INTO UserRole (UserID, RoleID) VALUES (900, 900);

-- A page under the child page, whose path shows a breadcrumb trail of two pages.
INSERT INTO PageZone (ID, ParentID, Type, Name, Title, Path, TemplateName, AggregatedRights, SortNo, Status) VALUES
  (1200, 11, 'Page', 'ekibimiz', 'Ekibimiz', '/hakkimizda/ekibimiz', 'Default', NULL, 1, 1);
INSERT INTO PageZonePublished SELECT * FROM PageZone WHERE ID = 1200;
INSERT INTO PropertyDraft (FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (1200, 1200, 1200, 'ID', '1200', 'String'),
  (1200, 1200, 1200, 'Title', 'Ekibimiz', 'String'),
  (1200, 1200, 1200, 'Path', '/hakkimizda/ekibimiz', 'String'),
  (1200, 1200, 1200, 'TemplateName', 'Default', 'String');
INSERT INTO Property SELECT * FROM PropertyDraft WHERE FatherPageZoneID = 1200;

-- Roles the code checks (IsInRole, the admin role of Esnek.BLL.Security, the default role list).
INSERT INTO Roles (title) VALUES ('Administrators'), ('Administrator'), ('Editor'), ('Admins'), ('Management'),
  ('ContentManagers'), ('TrashManagers'), ('Users'), ('System.Users'), ('KomutApp'), ('edit'), ('template');
