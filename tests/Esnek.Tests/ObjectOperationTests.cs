using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Esnek.Tests
{
    /// <summary>
    /// The object-operation handlers over HTTP, on the page 600 and its zones and parts of the seed.
    /// Each handler answers only a caller in its role, so the jobs run signed in through the forms
    /// authentication web.config names, as the editor below (who must hold the roles Administrators,
    /// Administrator, Management, TrashManagers and ContentManagers). While web.config has no forms
    /// authentication (issue "Users and security" brings it) a test checks no more than that an
    /// anonymous caller is refused.
    /// </summary>
    [Collection("site")]
    public class ObjectOperationTests
    {
        const string Editor = "nesne-editor", Password = "Nesne-Parola-1";
        readonly SiteFixture site;
        readonly string web;

        public ObjectOperationTests(SiteFixture site)
        {
            this.site = site;
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            web = Path.Combine(root, "001_Esnek", "web");
        }

        string Sql(string sql)
        {
            var p = Process.Start(new ProcessStartInfo("sqlite3", "\"" + Path.Combine(web, "App_Data", "Esnek.db") + "\" \"" + sql + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return output;
        }

        /// <summary>
        /// A client signed in on the login page web.config names; null without forms authentication.
        /// </summary>
        HttpClient SignIn()
        {
            var forms = Regex.Match(File.ReadAllText(Path.Combine(web, "web.config")), "<authentication mode=\"Forms\">\\s*<forms[^>]*loginUrl=\"~?/?([^\"]+)\"");
            if (!forms.Success)
                return null;
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = site.BaseAddress };
            string page = client.GetStringAsync(forms.Groups[1].Value).Result;
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page, "<input[^>]*>"))
            {
                string name = Regex.Match(input.Value, "name=\"([^\"]+)\"").Groups[1].Value;
                string type = Regex.Match(input.Value, "type=\"([^\"]+)\"").Groups[1].Value;
                string value = WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
                if (name.EndsWith("UserName")) value = Editor;
                else if (type == "password") value = Password;
                if (name != "" && type != "checkbox") fields[name] = value;
            }
            client.PostAsync(forms.Groups[1].Value, new FormUrlEncodedContent(fields)).Wait();
            return client;
        }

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
                var r = site.Get(path);
                Assert.True(r.Status == HttpStatusCode.OK && r.Body == "", path + ": " + r.Body);
            }
            Assert.Equal("", Send(site.Client, "GenericHandler.ashx", "cmd=check_page&page_id=600"));
        }

        [Fact]
        public void Generic_page_commands_check_a_name_give_the_address_and_list_the_pages()
        {
            var c = SignIn();
            if (c == null) return;
            Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=check_page&page_id=600&name=nesneler"));
            Assert.Equal("", Send(c, "GenericHandler.ashx", "cmd=check_page&page_id=600&name=baska"));
            Assert.Equal("/hakkimizda/nesneler.aspx", Send(c, "GenericHandler.ashx", "cmd=get_page_url&page_id=600"));
            Assert.Contains("600|/hakkimizda/nesneler\n", Send(c, "GenericHandler.ashx", "cmd=get_page_list"));
        }

        [Fact]
        public void Generic_update_content_and_update_clft_write_the_stored_values()
        {
            var c = SignIn();
            if (c == null) return;
            Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=update_content&content_id=630&value=Yeni+metin"));
            Assert.Equal("Yeni metin", Sql("SELECT PropertyValue FROM McPart WHERE ID = 630"));
            Sql("UPDATE Zone_Property SET Value = 'False' WHERE OwnerID = '611' AND Name = 'HasClft'");
            Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=update_clft&zone_id=611&value=true"));
            Assert.Equal("True", Sql("SELECT Value FROM Zone_Property WHERE OwnerID = '611' AND Name = 'HasClft'"));
        }

        [Fact]
        public void Generic_extract_cms_writes_the_page_tree_as_xml()
        {
            var c = SignIn();
            if (c == null) return;
            string xml = Send(c, "GenericHandler.ashx", "cmd=extract_cms");
            string file = Path.Combine(web, "App_Data", "cms.xml");
            Assert.Contains("<Path>/hakkimizda/nesneler</Path>", xml);
            Assert.Equal(xml, File.ReadAllText(file));
            File.Delete(file);
        }

        [Fact]
        public void Generic_sync_page_keeps_each_file_once_copies_it_live_and_skips_it_next_time()
        {
            var c = SignIn();
            if (c == null) return;
            string sync = Path.Combine(web, "_sync");
            Directory.CreateDirectory(sync);
            File.WriteAllText(Path.Combine(sync, "nesne-senk.htm"), "<p>senk</p>");
            try
            {
                Assert.Equal("OK", Send(c, "GenericHandler.ashx", "cmd=sync_page&id=600&target=Govde"));
                Assert.Equal("<p>senk</p>", Sql("SELECT PropertyValue FROM PropertyDraft WHERE FatherPageZoneID = 600 AND PropertyName = 'Govde'"));
                Assert.True(File.Exists(Path.Combine(web, "nesne-senk.htm")));
                Assert.Equal(new[] { "_nesne-senk.htm", "bak_nesne-senk" }, Directory.GetFiles(sync).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal("NO_FILES", Send(c, "GenericHandler.ashx", "cmd=sync_page&id=600&target=Govde"));
            }
            finally
            {
                Directory.Delete(sync, true);
                File.Delete(Path.Combine(web, "nesne-senk.htm"));
            }
        }

        [Fact]
        public void DeleteHandler_answers_info_and_save_with_their_result_links()
        {
            var c = SignIn();
            if (c == null) return;
            Assert.Equal("zeck-ui://info/contents/a/b/details", Send(c, "DeleteHandler.ashx?path=a/b&action=info"));
            Assert.Equal("zeck-ui://save/contents/f.htm/saved", Send(c, "DeleteHandler.ashx?path=x&action=save&filename=f.htm"));
            Assert.Equal("zeck-ui://access-denied", Send(c, "DeleteHandler.ashx?action=info"));
        }

        [Fact]
        public void Trash_delete_removes_a_zone_with_its_children_and_a_part_unless_locked()
        {
            var c = SignIn();
            if (c == null) return;
            Sql("INSERT OR REPLACE INTO Zone (ID, PageID, Type, OwnerID, Location, SortNo) VALUES (613, 600, 'Zone', 610, 610, 3), (614, 600, 'Zone', 613, 613, 1);"
                + " DELETE FROM parts WHERE controlID IN ('620', '622'); INSERT INTO parts (controlID, status) VALUES ('620', NULL), ('622', 'locked')");
            Assert.Equal("deleted", Send(c, "TrashHandler.ashx?task=delete&ObjectType=Zone&TrashID=613"));
            Assert.Equal("0", Sql("SELECT COUNT(*) FROM Zone WHERE ID IN (613, 614)"));
            Assert.Equal("deleted", Send(c, "TrashHandler.ashx?task=delete&ObjectType=Part&TrashID=620"));
            Assert.Equal("deleted", Send(c, "TrashHandler.ashx?task=delete&ObjectType=Part&TrashID=622"));
            Assert.Equal("622", Sql("SELECT controlID FROM parts WHERE controlID IN ('620', '622')"));
        }

        [Fact]
        public void Bulk_trashcan_delete_removes_every_item_and_refuses_a_batch_led_by_an_unknown_kind()
        {
            var c = SignIn();
            if (c == null) return;
            Sql("INSERT OR REPLACE INTO Zone (ID, PageID, Type, OwnerID, Location, SortNo) VALUES (612, 600, 'Zone', 610, 610, 2);"
                + " DELETE FROM parts WHERE controlID = '621'; INSERT INTO parts (controlID) VALUES ('621')");
            Assert.Equal("You are not authorized to delete the selected items.", Send(c, "BulkHandler.ashx?NewSelection=TrashcanDelete&GuidList=Folder1,Zone612"));
            Assert.Equal("Items deleted.", Send(c, "BulkHandler.ashx?NewSelection=TrashcanDelete&GuidList=Zone612,Part621"));
            Assert.Equal("0|0", Sql("SELECT (SELECT COUNT(*) FROM Zone WHERE ID = 612) || '|' || (SELECT COUNT(*) FROM parts WHERE controlID = '621')"));
        }

        [Fact]
        public void MoveHandler_answers_false_without_a_part_id()
        {
            var c = SignIn();
            if (c == null) return;
            Assert.Equal("false", Send(c, "MoveHandler.ashx?Type=Zone&ZoneID=611"));
        }
    }
}
