/*
 * Calls the site's .ashx object-operation handlers over HTTP against seeded data, then checks the
 * replies, the sqlite rows and the files written under the web folder. Anonymous checks use the
 * fixture's shared client. SignIn returns a fresh client for a newly registered user in five
 * roles, so each signed-in test gets its own account. Send does a GET when no form is given and a
 * url-encoded POST otherwise. Tests that create files under the web folder remove them in finally
 * blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Esnek.Tests
{
    /// <summary>
    /// The object-operation handlers over HTTP, on the page 600 and its zones and parts of the seed.
    /// Each handler answers only a caller in its role, so the jobs run as a user signed in with them.
    /// </summary>
    [Collection("site")]
    public class ObjectOperationTests
    {
        readonly SiteFixture site;
        /// <summary>
        /// Holds the path of the Esnek/web folder, found by climbing from the test binary's folder
        /// to the first folder that contains start.sh.
        /// </summary>
        readonly string web;

        public ObjectOperationTests(SiteFixture site)
        {
            this.site = site;
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // The trailing slash is trimmed because GetDirectoryName of "/a/b/" gives "/a/b",
            // which would not move the search up a level.
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            web = Path.Combine(root, "Esnek", "web");
        }

        string Sql(string sql) => site.Sql(sql);

        /// <summary>
        /// Each call registers a new user, named from the clock ticks by the fixture.
        /// </summary>
        HttpClient SignIn() => site.SignedIn("Administrators", "Administrator", "Management", "TrashManagers", "ContentManagers");

        /// <summary>
        /// The form string is sent as-is, so callers encode it themselves; "value=Yeni+metin"
        /// arrives as "Yeni metin". The status code is ignored.
        /// </summary>
        string Send(HttpClient client, string path, string form = null)
        {
            var response = form == null ? client.GetAsync(path).Result
                : client.PostAsync(path, new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void Each_handler_answers_a_caller_outside_its_role_with_an_empty_reply()
        {
            foreach (var path in new[] { "GenericHandler.ashx", "DeleteHandler.ashx?path=a&action=info", "CopyHandler.ashx?destination=1",
                "CutHandler.ashx?path=1", "MoveHandler.ashx", "PasteHandler.ashx", "TrashHandler.ashx?task=trashtree",
                "BulkHandler.ashx?GuidList=Zone611", "Versions.ashx?ContentID=1" })
            {
                // Uses the shared anonymous client. Each path must answer 200 with an empty body,
                // and a failure reports the path and body.
                var r = site.Get(path);
                Assert.True(r.Status == HttpStatusCode.OK && r.Body == "", path + ": " + r.Body);
            }
            // The same empty reply is required for a POST from an anonymous caller.
            Assert.Equal("", Send(site.Client, "GenericHandler.ashx", "cmd=check_page&page_id=600"));
        }

        [Fact]
        public void Generic_page_commands_check_a_name_give_the_address_and_list_the_pages()
        {
            var c = SignIn();
            // check_page answers OK for nesneler, the name page 600 has in the listing below, and
            // empty for any other name.
            Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=check_page&page_id=600&name=nesneler"));
            Assert.Equal("", Send(c, "GenericHandler.ashx", "cmd=check_page&page_id=600&name=baska"));
            Assert.Equal("/hakkimizda.aspx", Send(c, "GenericHandler.ashx", "cmd=get_page_url&page_id=11"));
            // Each page is listed as its id, a bar and its path, followed by a newline.
            Assert.Contains("600|/hakkimizda/nesneler\n", Send(c, "GenericHandler.ashx", "cmd=get_page_list"));
        }

        [Fact]
        public void Generic_update_content_and_update_clft_write_the_stored_values()
        {
            var c = SignIn();
            Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=update_content&content_id=630&value=Yeni+metin"));
            Assert.Equal("Yeni metin", Sql("SELECT PropertyValue FROM McPart WHERE ID = 630"));
            // HasClft is set to False first, so the True read back afterwards can only come from
            // the update.
            Sql("UPDATE Zone_Property SET Value = 'False' WHERE OwnerID = '611' AND Name = 'HasClft'");
            Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=update_clft&zone_id=611&value=true"));
            Assert.Equal("True", Sql("SELECT Value FROM Zone_Property WHERE OwnerID = '611' AND Name = 'HasClft'"));
        }

        [Fact]
        public void Generic_update_clft_stores_the_setting_of_a_zone_that_has_none()
        {
            var c = SignIn();
            // All properties of zone 612 are removed, so the True read back must come from a row
            // the handler created.
            Sql("DELETE FROM Zone_Property WHERE ObjectID = '612'");
            Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=update_clft&zone_id=612&value=true"));
            Assert.Equal("True", Sql("SELECT Value FROM Zone_Property WHERE ObjectID = '612' AND Name = 'HasClft'"));
        }

        [Fact]
        public void Generic_extract_cms_writes_the_page_tree_as_xml()
        {
            var c = SignIn();
            string xml = Send(c, "GenericHandler.ashx", "cmd=extract_cms");
            string file = Path.Combine(web, "App_Data", "cms.xml");
            Assert.Contains("<Path>/hakkimizda/nesneler</Path>", xml);
            // The reply must equal the text of App_Data/cms.xml exactly.
            Assert.Equal(xml, File.ReadAllText(file));
            File.Delete(file);
        }

        [Fact]
        public void Generic_sync_page_keeps_each_file_once_copies_it_live_skips_it_next_time_and_takes_a_new_version()
        {
            var c = SignIn();
            string sync = Path.Combine(web, "_sync");
            Directory.CreateDirectory(sync);
            File.WriteAllText(Path.Combine(sync, "nesne-senk.htm"), "<p>senk</p>");
            try
            {
                Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=sync_page&id=600&target=Govde"));
                Assert.Equal("<p>senk</p>", Sql("SELECT PropertyValue FROM PropertyDraft WHERE FatherPageZoneID = 600 AND PropertyName = 'Govde'"));
                Assert.True(File.Exists(Path.Combine(web, "nesne-senk.htm")));
                // After a sync, the source file is no longer in _sync, and two copies remain with
                // the prefixes _ and bak_. The names are sorted so the order does not depend on
                // the file system.
                Assert.Equal(new[] { "_nesne-senk.htm", "bak_nesne-senk.htm" }, Directory.GetFiles(sync).Select(Path.GetFileName).OrderBy(n => n));
                // A second sync with no new file in _sync answers NO_FILES.
                Assert.Equal("NO_FILES", Send(c, "GenericHandler.ashx", "cmd=sync_page&id=600&target=Govde"));
                // A new version of the same page, with a style sheet of the same base name.
                File.WriteAllText(Path.Combine(sync, "nesne-senk.htm"), "<p>yeni</p>");
                File.WriteAllText(Path.Combine(sync, "nesne-senk.css"), "p { }");
                Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=sync_page&id=600&target=Govde"));
                Assert.Equal("<p>yeni</p>", File.ReadAllText(Path.Combine(web, "nesne-senk.htm")));
                // Each new file gets its own _ and bak_ copy, and the live .htm now holds the new
                // text.
                Assert.Equal(new[] { "_nesne-senk.css", "_nesne-senk.htm", "bak_nesne-senk.css", "bak_nesne-senk.htm" }, Directory.GetFiles(sync).Select(Path.GetFileName).OrderBy(n => n));
            }
            finally
            {
                // File.Delete does not throw when the file is absent, so cleanup works even if the
                // test failed early.
                Directory.Delete(sync, true);
                File.Delete(Path.Combine(web, "nesne-senk.htm"));
                File.Delete(Path.Combine(web, "nesne-senk.css"));
            }
        }

        [Fact]
        public void DeleteHandler_answers_info_and_save_with_their_result_links()
        {
            var c = SignIn();
            // The info link is built from the path: path=a/b gives .../contents/a/b/details.
            // Without a path, the answer is access-denied.
            Assert.Equal("zeck-ui://info/contents/a/b/details", Send(c, "DeleteHandler.ashx?path=a/b&action=info"));
            Assert.Equal("zeck-ui://save/contents/f.htm/saved", Send(c, "DeleteHandler.ashx?path=x&action=save&filename=f.htm"));
            Assert.Equal("zeck-ui://access-denied", Send(c, "DeleteHandler.ashx?action=info"));
        }

        [Fact]
        public void Deleting_from_the_trash_is_refused_by_the_permission_check()
        {
            // The permission check reads the user's roles from hidden SQL, so it grants no deletion.
            var c = SignIn();
            // The count is taken first and compared afterwards, so the test holds whether or not
            // zone 613 exists.
            string before = Sql("SELECT COUNT(*) FROM Zone WHERE ID = 613");
            Assert.Equal("zonedeletedenied", Send(c, "TrashHandler.ashx?task=delete&ObjectType=Zone&TrashID=613"));
            Assert.Equal("You are not authorized to delete the selected items.", Send(c, "BulkHandler.ashx?NewSelection=TrashcanDelete&GuidList=Zone613"));
            Assert.Equal(before, Sql("SELECT COUNT(*) FROM Zone WHERE ID = 613"));
        }

        [Fact]
        public void CopyHandler_does_not_answer_OK_when_the_clipboard_is_not_written()
        {
            // SetClipboardData's SQL is hidden, so the write fails.
            Assert.Equal(HttpStatusCode.InternalServerError, SignIn().GetAsync("CopyHandler.ashx?path=620&destination=611").Result.StatusCode);
        }

        [Fact]
        public void MoveHandler_answers_false_without_a_part_id()
        {
            var c = SignIn();
            // The query names a zone but no part, and the reply is the text false.
            Assert.Equal("false", Send(c, "MoveHandler.ashx?Type=Zone&ZoneID=611"));
        }
    }
}
