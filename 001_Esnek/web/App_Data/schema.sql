-- Esnek schema (filled in later)
CREATE TABLE IF NOT EXISTS SiteInfo(Name TEXT);
