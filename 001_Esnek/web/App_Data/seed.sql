-- Esnek's seed data: one site, a default page and a child page.
INSERT INTO Site (ID, ParentID) VALUES (1, NULL);
INSERT INTO Site (ParentID, FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (1, 1, 1, 1, 'ID', '1', 'String'),
  (1, 1, 1, 1, 'Name', 'Esnek', 'String'),
  (1, 1, 1, 1, 'Path', '/', 'String'),
  (1, 1, 1, 1, 'TemplatesPath', '~/Templates', 'String');

INSERT INTO PageZone (ID, ParentID, Type, Name, Title, Path, TemplateName, AggregatedRights, SortNo, Status) VALUES
  (10, 0, 'Page', 'default', 'Ana Sayfa', '/default', 'Default', '*', 1, 1),
  (11, 10, 'Page', 'hakkimizda', 'Hakkımızda', '/hakkimizda', 'Default', NULL, 2, 1);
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

-- Object operations: a page under "hakkimizda" whose page zone (610) holds three zones (611-613),
-- one of them with a child zone (614) and a stored "clft" setting; parts 620-622 of the page
-- (622 locked); the page's draft row for publishing, under a published parent; a zone on the
-- editor's clipboard.
INSERT INTO PageZone (ID, ParentID, Type, Name, Title, Path, TemplateName, DataPath, AggregatedRights, SortNo, Status) VALUES
  (600, 11, 'Page', 'nesneler', 'Nesneler', '/hakkimizda/nesneler', 'Default', '/hakkimizda/nesneler', NULL, 1, 0);
INSERT INTO PropertyDraft (FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (600, 600, 600, 'ID', '600', 'String'),
  (600, 600, 600, 'Title', 'Nesneler', 'String');
INSERT INTO Zone (ID, PageID, Type, ReferenceID, OwnerID, Location, SortNo, CreationDate) VALUES
  (610, 600, 'Page', '600', NULL, NULL, 1, '2026-01-01 00:00:00'),
  (611, 600, 'Zone', NULL, 610, 610, 1, '2026-01-01 00:00:00'),
  (612, 600, 'Zone', NULL, 610, 610, 2, '2026-01-01 00:00:00'),
  (613, 600, 'Zone', NULL, 610, 610, 3, '2026-01-01 00:00:00'),
  (614, 600, 'Zone', NULL, 613, 613, 1, '2026-01-01 00:00:00');
INSERT INTO Zone_Property (Name, Value, ValueType, ContainerID, OwnerID, ObjectID) VALUES
  ('HasClft', 'False', 'Boolean', '610', '611', '611');
INSERT INTO Part (ID, PageID) VALUES (620, 600), (621, 600), (622, 600);
INSERT INTO parts (controlID, status, trashDate) VALUES ('620', NULL, NULL), ('621', NULL, NULL), ('622', 'locked', NULL);
INSERT INTO McPart (ID, PartID, DataType, ContainerID, SortNo, PropertyName, PropertyValue) VALUES
  (630, '620', 'Part', '611', 1, 'ContentText', 'Eski metin');
INSERT INTO Pages (PageID, ParentID, PropertyName, PropertyValue, ViewScope) VALUES
  ('600', '11', 'Title', 'Nesneler', '_Draft');
INSERT INTO PublishedPages (PageID, ParentID, PropertyName, PropertyValue, ViewScope) VALUES
  ('11', '10', 'Title', 'Hakkımızda', '');
INSERT INTO UserClipboard (UserName, ClipboardData) VALUES ('nesne-editor', 'CopyZone612');
