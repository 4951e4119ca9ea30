using Xunit;

namespace Esnek.Tests
{
    [Collection("site")]
    public class SiteTests
    {
        readonly SiteFixture site;
        public SiteTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void Site_answers_through_the_module()
        {
            // A module that fails to load or to hook into the pipeline turns every answer into a 500.
            var r = site.Get("/missing-page.aspx");
            Assert.Equal(404, (int)r.Status);
            Assert.True(r.Response.Headers.Contains("X-AspNet-Version"), r.Body);
        }
    }
}
