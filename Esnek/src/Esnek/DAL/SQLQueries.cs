/*
 * Holds composite-format SQL templates whose {n} placeholders are filled in order. Where a table
 * is written PageZone{0}, an empty {0} selects the draft tree and the Published suffix selects
 * PageZonePublished.
 */
namespace Esnek.DAL
{
    /// <summary>
    /// SQL of the page look-ups. Pages are the PageZone rows of Type 'Page'; the published copy of
    /// the tree is PageZonePublished. Values are escaped by the callers.
    /// </summary>
    internal static class SQLQueries
    {
        internal static class Pages
        {
            /// <summary>
            /// Despite its name, this query returns the page's draft property rows from
            /// PropertyDraft, not its PageZone row.
            /// </summary>
            public const string GetPage = "SELECT * FROM PropertyDraft WHERE FatherPageZoneID = '{0}'";
            public const string GetChildPages = "SELECT ID AS PageID FROM PageZone WHERE Type = 'Page' AND ParentID = '{0}' ORDER BY SortNo";
            /// <summary>
            /// {0} is empty or PublishedSuffix, and {1} is the stored page path.
            /// </summary>
            public const string GetPageByPath = "SELECT * FROM PageZone{0} WHERE Type = 'Page' AND Path = '{1}'";
            public const string GetPageTemplateName = "SELECT TemplateName FROM PageZone WHERE ID = '{0}'";
            public const string GetPageRedirectUrl = "SELECT RedirectUrl FROM PageZone{0} WHERE ID = '{1}'";
            public const string PublishedSuffix = "Published";
            public const string RedirectUrlPublishedSuffix = "Published";
        }

        internal static class Identification
        {
            public const string GetPageIDByPath = "SELECT ID FROM PageZone WHERE Type = 'Page' AND Path = '{0}'";
            /// <summary>
            /// These look-ups read the PageID column of Part and Zone and have no published
            /// variant.
            /// </summary>
            public const string GetPageIDByPart = "SELECT PageID FROM Part WHERE ID = '{0}'";
            public const string GetPageIDByZone = "SELECT PageID FROM Zone WHERE ID = '{0}'";
            public const string PublishedSuffix = "Published";
            /// <summary>
            /// Goes in as {2} of GetPageIDByPathAndFilter with the same suffix as {0}, so the ID
            /// column belongs to the queried table (for example, PageZonePublished.ID). Pages whose
            /// ID appears in Trash are dropped.
            /// </summary>
            public const string TrashFilter = " AND PageZone{0}.ID NOT IN (SELECT ItemId FROM Trash)";
            public const string GetPageIDByPathAndFilter = "SELECT ID FROM PageZone{0} WHERE Type = 'Page' AND Path = '{1}'{2}";
        }
    }
}
