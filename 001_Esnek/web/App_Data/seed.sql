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

-- Live edit tests: zones of the child page (4101 sits in 4100), a zone of a page that no longer
-- exists, and parts (le-1 and le-2 are two versions of one part).
INSERT INTO Zone (ID, PageID, Type, Location, SortNo) VALUES
  (4100, 11, 'Zone', NULL, 1), (4101, 11, 'Zone', '4100', 1), (4102, 99, 'Zone', NULL, 1);
INSERT INTO parts (controlID, CollectionKey, Owner) VALUES
  ('le-1', 'le-1', 'editor'), ('le-2', 'le-1', 'editor'), ('le-3', 'le-3', 'editor');
