/*
 * Checks the home page's zone markup through the shared site, and that the published view keeps
 * serving cached zone rows after the database changes.
 */
using Xunit;

namespace Esnek.Tests
{
    [Collection("site")]
    public class ZoneTests
    {
        readonly SiteFixture site;
        public ZoneTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void A_page_shows_its_zones_with_their_parts()
        {
            var body = site.Get("/").Body;
            // Part 1000's markup must appear inside the header zone's div.
            Assert.Contains("<div class=\" zone header\"><div id='1000' limiters='' parttype='BasicContent'><p>Esnek'e hoş geldiniz.</p>", body);
            // Zone 102 lies in zone 101; its parts come in their SortNo order.
            Assert.Matches("<div class=\" zone content\"><div class=\" zone column\"><div id='1002'[^>]*><p>Birinci parça</p>\\s*</div><div id='1001'", body);
        }

        [Fact]
        public void The_published_view_serves_a_zone_from_the_zone_cache()
        {
            // Server.resx turns caching on: once loaded, a zone's rows come from SiteGlobals' cache.
            Assert.Contains("zone header", site.Get("/").Body);
            // The header zone's CssClass changes to 'ust' in the database, yet the page must still
            // show 'header' from the cache.
            site.Sql("UPDATE Zone SET PropertyValue = 'ust' WHERE ID = 100 AND PropertyName = 'CssClass'");
            try
            {
                Assert.Contains("zone header", site.Get("/").Body);
            }
            finally
            {
                // Restores the original class in finally, so later tests read the seeded row.
                site.Sql("UPDATE Zone SET PropertyValue = 'header' WHERE ID = 100 AND PropertyName = 'CssClass'");
            }
        }
    }
}
