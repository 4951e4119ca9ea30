/*
 * Fetches the nested page /hakkimizda/ekibimiz.aspx through the shared fixture and checks that its
 * body contains the exact breadcrumb list.
 */
using Xunit;

namespace Esnek.Tests
{
    [Collection("site")]
    public class MenuTests
    {
        readonly SiteFixture site;
        public MenuTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void Breadcrumbs_show_the_trail_of_stored_pages_down_to_the_current_one()
        {
            // The text must match exactly, including each title, each href and the divider item
            // nested in the second entry.
            Assert.Contains("<ol class=\"breadcrumb\"><li title=\"Hakkımızda\"><a href=\"/hakkimizda.aspx\">Hakkımızda</a></li>"
                + "<li title=\"Ekibimiz\"><li class=\"divider\">/</li><a href=\"/hakkimizda/ekibimiz.aspx\">Ekibimiz</a></li></ol>",
                site.Get("/hakkimizda/ekibimiz.aspx").Body);
        }
    }
}
