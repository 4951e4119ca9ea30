-- Esnek's seed data: one site, a default page and a child page.
INSERT INTO Site (ID, ParentID) VALUES (1, NULL);
INSERT INTO Site (ParentID, FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (1, 1, 1, 1, 'ID', '1', 'String'),
  (1, 1, 1, 1, 'Name', 'Esnek', 'String'),
  (1, 1, 1, 1, 'Path', '/', 'String'),
  (1, 1, 1, 1, 'TemplatesPath', '~/Templates', 'String');

INSERT INTO PageZone (ID, ParentID, Type, Name, Title, Path, TemplateName, DataPath, AggregatedRights, SortNo, Status) VALUES
  (10, 0, 'Page', 'default', 'Ana Sayfa', '/default', 'Default', '/default', '*', 1, 1),
  (11, 10, 'Page', 'hakkimizda', 'Hakkımızda', '/hakkimizda', 'Default', '/hakkimizda', NULL, 2, 1),
  (12, 10, 'Page', 'yonetim', 'Yönetim', '/yonetim', 'Default', '/yonetim', 'Administrators', 3, 1);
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
INSERT INTO PageZone (ID, ParentID, Type, Name, Title, Path, TemplateName, DataPath, AggregatedRights, SortNo, Status) VALUES
  (1200, 11, 'Page', 'ekibimiz', 'Ekibimiz', '/hakkimizda/ekibimiz', 'Default', '/hakkimizda/ekibimiz', NULL, 1, 1);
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
-- Zones and parts. Default page, container 1: zone 100 (header, part 1000) and zone 101 (content)
-- holding zone 102 (parts 1001, 1002). Child page, container 1: zone 110 (part 1010). Every row of a
-- zone carries its page and sort number (SetZoneLocation reads SortNo; a binding row's is its RowIndex).
INSERT INTO Zone (ParentPageID, ParentPageContainerID, TargetPageID, TargetZoneID, RowIndex, SortNo) VALUES
  (10, 1, 10, 100, 1, 1), (10, 1, 10, 101, 2, 2), (10, 1, 10, 102, 3, 3), (11, 1, 11, 110, 1, 1);
INSERT INTO Zone (ID, ParentID, FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType,
  ParentPageID, TargetPageID, EventDateTime, PageID, SortNo) VALUES
  (100, NULL, 100, 100, 100, 'ID', '100', 'String', 10, 10, '2026-01-01 10:00:00', 10, 1),
  (100, NULL, 100, 100, 100, 'SortNo', '1', 'Int32', 10, 0, '2026-01-01 10:00:00', 10, 1),
  (100, NULL, 100, 100, 100, 'CssClass', 'header', 'String', 10, 0, '2026-01-01 10:00:00', 10, 1),
  (100, NULL, 100, 100, 100, 'PageID', '10', 'String', 10, 0, '2026-01-01 10:00:00', 10, 1),
  (101, NULL, 101, 101, 101, 'ID', '101', 'String', 10, 10, '2026-01-01 10:00:01', 10, 2),
  (101, NULL, 101, 101, 101, 'SortNo', '2', 'Int32', 10, 0, '2026-01-01 10:00:01', 10, 2),
  (101, NULL, 101, 101, 101, 'CssClass', 'content', 'String', 10, 0, '2026-01-01 10:00:01', 10, 2),
  (101, NULL, 101, 101, 101, 'PageID', '10', 'String', 10, 0, '2026-01-01 10:00:01', 10, 2),
  (102, 101, 102, 102, 102, 'ID', '102', 'String', 10, 0, '2026-01-01 10:00:02', 10, 1),
  (102, NULL, 102, 102, 102, 'SortNo', '1', 'Int32', 10, 0, '2026-01-01 10:00:02', 10, 1),
  (102, NULL, 102, 102, 102, 'CssClass', 'column', 'String', 10, 0, '2026-01-01 10:00:02', 10, 1),
  (102, NULL, 102, 102, 102, 'PageID', '10', 'String', 10, 0, '2026-01-01 10:00:02', 10, 1),
  (110, NULL, 110, 110, 110, 'ID', '110', 'String', 11, 11, '2026-01-01 10:00:03', 11, 1),
  (110, NULL, 110, 110, 110, 'SortNo', '1', 'Int32', 11, 0, '2026-01-01 10:00:03', 11, 1),
  (110, NULL, 110, 110, 110, 'CssClass', 'content', 'String', 11, 0, '2026-01-01 10:00:03', 11, 1),
  (110, NULL, 110, 110, 110, 'PageID', '11', 'String', 11, 0, '2026-01-01 10:00:03', 11, 1);
INSERT INTO ZonePublished SELECT * FROM Zone;

INSERT INTO ZoneParts (ZoneID, Type, ChildID, ContainerID, EventDateTime, PartID) VALUES
  (100, '38', 1000, 100, '2026-01-01 10:00:00', '1000'), (102, '38', 1001, 102, '2026-01-01 10:00:02', '1001'),
  (102, '38', 1002, 102, '2026-01-01 10:00:02', '1002'), (110, '38', 1010, 110, '2026-01-01 10:00:03', '1010');
INSERT INTO ZoneParts (ZoneID, ContainerID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType, EventDateTime) VALUES
  (100, 1000, 1000, 1000, 'ID', '1000', 'String', '2026-01-01 10:00:00'),
  (100, 1000, 1000, 1000, 'Factories_BLL_Part_Type', 'BasicContent', 'String', '2026-01-01 10:00:00'),
  (100, 1000, 1000, 1000, 'PartType', 'BasicContent', 'String', '2026-01-01 10:00:00'),
  (100, 1000, 1000, 1000, 'ContentText', '<p>Esnek''e hoş geldiniz.</p>', 'String', '2026-01-01 10:00:00'),
  (102, 1001, 1001, 1001, 'ID', '1001', 'String', '2026-01-01 10:00:02'),
  (102, 1001, 1001, 1001, 'Factories_BLL_Part_Type', 'BasicContent', 'String', '2026-01-01 10:00:02'),
  (102, 1001, 1001, 1001, 'PartType', 'BasicContent', 'String', '2026-01-01 10:00:02'),
  (102, 1001, 1001, 1001, 'SortNo', '2', 'Int32', '2026-01-01 10:00:02'),
  (102, 1001, 1001, 1001, 'ContentText', '<p>İkinci parça</p>', 'String', '2026-01-01 10:00:02'),
  (102, 1002, 1002, 1002, 'ID', '1002', 'String', '2026-01-01 10:00:02'),
  (102, 1002, 1002, 1002, 'Factories_BLL_Part_Type', 'BasicContent', 'String', '2026-01-01 10:00:02'),
  (102, 1002, 1002, 1002, 'PartType', 'BasicContent', 'String', '2026-01-01 10:00:02'),
  (102, 1002, 1002, 1002, 'SortNo', '1', 'Int32', '2026-01-01 10:00:02'),
  (102, 1002, 1002, 1002, 'ContentText', '<p>Birinci parça</p>', 'String', '2026-01-01 10:00:02'),
  (110, 1010, 1010, 1010, 'ID', '1010', 'String', '2026-01-01 10:00:03'),
  (110, 1010, 1010, 1010, 'Factories_BLL_Part_Type', 'BasicContent', 'String', '2026-01-01 10:00:03'),
  (110, 1010, 1010, 1010, 'PartType', 'BasicContent', 'String', '2026-01-01 10:00:03'),
  (110, 1010, 1010, 1010, 'ContentText', '<p>Biz kimiz?</p>', 'String', '2026-01-01 10:00:03');
INSERT INTO ZonePublishedParts SELECT * FROM ZoneParts;

-- Live edit tests: zones of the child page (4101 sits in 4100), a zone of a page that no longer
-- exists, and parts (le-1 and le-2 are two versions of one part).
INSERT INTO Zone (ID, PageID, Type, Location, SortNo) VALUES
  (4100, 11, 'Zone', NULL, 1), (4101, 11, 'Zone', '4100', 1), (4102, 99, 'Zone', NULL, 1);
INSERT INTO parts (controlID, CollectionKey, Owner) VALUES
  ('le-1', 'le-1', 'editor'), ('le-2', 'le-1', 'editor'), ('le-3', 'le-3', 'editor');

-- Editing handlers: zone 20 on the default page, holding the text part 30.
INSERT INTO Zone (ID, ParentID, ParentModule, PageID, EventDateTime, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (20, NULL, 'PageModule', 10, '2026-01-01 00:00:00', 20, 20, 'ID', '20', 'String'),
  (20, NULL, 'PageModule', 10, '2026-01-01 00:00:00', 20, 20, 'PageID', '10', 'String'),
  (20, NULL, 'PageModule', 10, '2026-01-01 00:00:00', 20, 20, 'HtmlID', 'icerik', 'String'),
  (20, NULL, 'PageModule', 10, '2026-01-01 00:00:00', 20, 20, 'CssClass', 'ana-bolge', 'String');
INSERT INTO ZoneParts (ZoneID, PartID, SortNo, EventDateTime) VALUES (20, 30, 1, '2026-01-01 00:00:00');
INSERT INTO Part (ID, PageID) VALUES (30, 10);

-- Object operations: a page under "hakkimizda" whose page zone (610) holds three zones (611-613),
-- one of them with a child zone (614) and a stored "clft" setting; parts 620-622 of the page in
-- zone 611 (622 locked); the page's draft row for publishing, under a published parent.
INSERT INTO PageZone (ID, ParentID, Type, Name, Title, Path, TemplateName, DataPath, AggregatedRights, SortNo, Status) VALUES
  (600, 11, 'Page', 'nesneler', 'Nesneler', '/hakkimizda/nesneler', 'Default', '/hakkimizda/nesneler', NULL, 1, 0);
INSERT INTO PropertyDraft (FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (600, 600, 600, 'ID', '600', 'String'),
  (600, 600, 600, 'Title', 'Nesneler', 'String'),
  (600, 600, 600, 'Path', '/hakkimizda/nesneler', 'String');
INSERT INTO Zone (ID, PageID, Type, ReferenceID, OwnerID, Location, SortNo, CreationDate, ContainerID) VALUES
  (610, 600, 'Page', '600', NULL, NULL, 1, '2026-01-01 00:00:00', NULL),
  (611, 600, 'Zone', NULL, 610, 610, 1, '2026-01-01 00:00:00', 610),
  (612, 600, 'Zone', NULL, 610, 610, 2, '2026-01-01 00:00:00', 610),
  (613, 600, 'Zone', NULL, 610, 610, 3, '2026-01-01 00:00:00', 610),
  (614, 600, 'Zone', NULL, 613, 613, 1, '2026-01-01 00:00:00', 610);
-- Their property rows (GetZone), after the rows above, which SetZoneLocation reads first.
INSERT INTO Zone (ID, FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType, PageID, SortNo,
  ContainerID, EventDateTime) VALUES
  (611, 611, 611, 611, 'ID', '611', 'String', 600, 1, 610, '2026-01-01 00:00:00'),
  (611, 611, 611, 611, 'PageID', '600', 'String', 600, 1, 610, '2026-01-01 00:00:00'),
  (611, 611, 611, 611, 'OwnerID', '610', 'String', 600, 1, 610, '2026-01-01 00:00:00'),
  (612, 612, 612, 612, 'ID', '612', 'String', 600, 2, 610, '2026-01-01 00:00:00'),
  (612, 612, 612, 612, 'PageID', '600', 'String', 600, 2, 610, '2026-01-01 00:00:00'),
  (612, 612, 612, 612, 'OwnerID', '610', 'String', 600, 2, 610, '2026-01-01 00:00:00'),
  (613, 613, 613, 613, 'ID', '613', 'String', 600, 3, 610, '2026-01-01 00:00:00'),
  (613, 613, 613, 613, 'PageID', '600', 'String', 600, 3, 610, '2026-01-01 00:00:00'),
  (613, 613, 613, 613, 'OwnerID', '610', 'String', 600, 3, 610, '2026-01-01 00:00:00'),
  (614, 614, 614, 614, 'ID', '614', 'String', 600, 1, 610, '2026-01-01 00:00:00'),
  (614, 614, 614, 614, 'PageID', '600', 'String', 600, 1, 610, '2026-01-01 00:00:00'),
  (614, 614, 614, 614, 'OwnerID', '613', 'String', 600, 1, 610, '2026-01-01 00:00:00');
INSERT INTO Zone_Property (Name, Value, ValueType, ContainerID, OwnerID, ObjectID) VALUES
  ('HasClft', 'False', 'Boolean', '610', '611', '611');
INSERT INTO Part (ID, PageID) VALUES (620, 600), (621, 600), (622, 600);
INSERT INTO ZoneParts (ZoneID, PartID, SortNo, EventDateTime) VALUES
  (611, '620', 1, '2026-01-01 00:00:00'), (611, '621', 2, '2026-01-01 00:00:00'), (611, '622', 3, '2026-01-01 00:00:00');
INSERT INTO parts (controlID, status, trashDate) VALUES ('620', NULL, NULL), ('621', NULL, NULL), ('622', 'locked', NULL);
INSERT INTO McPart (ID, PartID, DataType, ContainerID, SortNo, PropertyName, PropertyValue) VALUES
  (630, '620', 'Part', '611', 1, 'ContentText', 'Eski metin');
INSERT INTO Pages (PageID, ParentID, PropertyName, PropertyValue, ViewScope) VALUES
  ('600', '11', 'Title', 'Nesneler', '_Draft');
INSERT INTO PublishedPages (PageID, ParentID, PropertyName, PropertyValue, ViewScope) VALUES
  ('11', '10', 'Title', 'Hakkımızda', '');
