using Xunit;

namespace Esnek.Tests
{
    [Collection("site")]
    public class SiteViewTests
    {
        readonly SiteFixture site;
        public SiteViewTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void A_stored_page_is_rendered_through_its_template()
        {
            Assert.Contains("<h1>Ana Sayfa</h1>", site.Get("/").Body);
            Assert.Contains("<title>Hakkımızda</title>", site.Get("/hakkimizda.aspx").Body);
            Assert.Equal(404, (int)site.Get("/yok.aspx").Status);
            // A page whose rights name only roles the visitor lacks is not found for that visitor.
            Assert.Equal(404, (int)site.Get("/yonetim.aspx").Status);
        }
    }
}
