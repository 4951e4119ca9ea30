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

-- Editing handlers: zone 20 on the default page, holding the text part 30.
INSERT INTO Zone (ID, ParentID, ParentModule, PageID, EventDateTime, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES
  (20, NULL, 'PageModule', 10, '2026-01-01 00:00:00', 20, 20, 'ID', '20', 'String'),
  (20, NULL, 'PageModule', 10, '2026-01-01 00:00:00', 20, 20, 'PageID', '10', 'String'),
  (20, NULL, 'PageModule', 10, '2026-01-01 00:00:00', 20, 20, 'HtmlID', 'icerik', 'String'),
  (20, NULL, 'PageModule', 10, '2026-01-01 00:00:00', 20, 20, 'CssClass', 'ana-bolge', 'String');
INSERT INTO ZoneParts (ZoneID, PartID, SortNo, EventDateTime) VALUES (20, 30, 1, '2026-01-01 00:00:00');
INSERT INTO Part (ID, PageID) VALUES (30, 10);
