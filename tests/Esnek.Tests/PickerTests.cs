/*
 * Checks the file and link pickers. Each request is made first anonymously, which must give an
 * empty 200, and then as a newly signed-in administrator. The administrator's HTML is matched
 * against the seeded Files folder. One test adds a sibling folder to check which folder is marked
 * open, and deletes it afterwards.
 */
using Xunit;

namespace Esnek.Tests
{
    [Collection("site")]
    public class PickerTests
    {
        readonly SiteFixture site;
        public PickerTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// The picker's answer for a signed-in administrator, after checking that an anonymous
        /// caller gets an empty 200.
        /// </summary>
        string AsAdmin(string path)
        {
            // The anonymous call uses the shared client. The administrator call uses a new client
            // each time, so every call registers another user.
            var anonymous = site.Get(path);
            Assert.Equal(200, (int)anonymous.Status);
            Assert.Equal("", anonymous.Body);
            return site.SignedIn("Administrators", "Administrator").GetStringAsync(path).Result;
        }

        [Fact]
        public void Image_picker_shows_the_files_folder_in_a_tab()
        {
            string html = AsAdmin("/ImageUrlPropertyHandler.ashx?update=tabs&controlID=resimler");
            // StartsWith requires the tab markup, with the Dosyalar caption, to come first in the
            // reply.
            Assert.StartsWith("<div id=\"resimler\"><otabs><label><caption: for=\"#resimler_6\">Dosyalar</caption:></label>", html);
            Assert.Contains("<a class=\"trunk\" href=\"?page=/belgeler\">+ belgeler</a>", html);
            Assert.Contains("<a class=\"fruit\" href=\"?page=/hosgeldiniz.txt\" title=\"/hosgeldiniz.txt\">- hosgeldiniz.txt</a>", html);
            Assert.Contains("<style type=\"text/css\">", html);
        }

        [Fact]
        public void Url_picker_lists_the_files_of_a_folder()
        {
            string html = AsAdmin("/UrlPropertyHandler.ashx?callback=getPages&RootFileNameWithPath=belgeler&RootFileUrlName=belgeler/ornek.txt");
            Assert.Equal("<div><span></span><a class=\"fruit\" href=\"?page=belgeler/ornek.txt\" title=\"belgeler/ornek.txt\">- ornek.txt</a></div>", html);
        }

        [Fact]
        public void Link_picker_opens_the_folder_that_holds_the_current_file_and_no_other()
        {
            // The folder belge is a prefix of belgeler, where the current file lives. Only
            // /belgeler may carry the open class, never a folder whose name merely begins the same
            // way.
            string other = System.IO.Path.Combine(site.Root, "Esnek", "web", "Files", "belge");
            System.IO.Directory.CreateDirectory(other);
            try
            {
                string html = AsAdmin("/LinkHandler.ashx?t=file&tn=belgeler/ornek.txt");
                Assert.Contains("<a class=\"trunk open\" href=\"?page=/belgeler\">", html);
                Assert.Contains("<a class=\"trunk\" href=\"?page=/belge\">", html);
            }
            finally { System.IO.Directory.Delete(other); }
        }
    }
}
