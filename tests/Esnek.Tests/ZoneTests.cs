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
            Assert.Contains("<div class=\" zone header\"><div id='1000' limiters='' parttype='BasicContent'><p>Esnek'e hoş geldiniz.</p>", body);
            // Zone 102 lies in zone 101; its parts come in their SortNo order.
            Assert.Matches("<div class=\" zone content\"><div class=\" zone column\"><div id='1002'[^>]*><p>Birinci parça</p>\\s*</div><div id='1001'", body);
        }
    }
}
