using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;
using Xunit.Abstractions;

namespace Esnek.Tests
{
    [Collection("site")]
    public class PickerTests
    {
        // A user in the roles the pickers ask for (Administrators, Administrator); the seed of the
        // users issue must hold it.
        const string AdminUser = "admin", AdminPassword = "admin";

        readonly SiteFixture site;
        readonly ITestOutputHelper output;
        public PickerTests(SiteFixture site, ITestOutputHelper output) { this.site = site; this.output = output; }

        /// <summary>
        /// The picker's answer for a signed-in administrator, or null after checking that an
        /// anonymous caller gets an empty 200 when web.config has no forms authentication yet.
        /// </summary>
        string AsAdmin(string path)
        {
            var anonymous = site.Get(path);
            Assert.Equal(200, (int)anonymous.Status);
            Assert.Equal("", anonymous.Body);

            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            string config = File.ReadAllText(Path.Combine(root, "001_Esnek/web/web.config"));
            if (!Regex.IsMatch(config, "<authentication[^>]*mode=\"Forms\""))
            {
                output.WriteLine("web.config has no forms authentication: " + path + " not run signed in");
                return null;
            }

            // Signs in through the ASP.NET Login control of the forms login page.
            string loginUrl = Regex.Match(config, "<forms[^>]*loginUrl=\"~?/?([^\"]*)\"").Groups[1].Value;
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = site.BaseAddress };
            string page = client.GetStringAsync(loginUrl == "" ? "login.aspx" : loginUrl).Result;
            var fields = Regex.Matches(page, "<input[^>]*>").Cast<Match>()
                .Select(m => (Name: Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value, Value: Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value))
                .Where(f => f.Name != "")
                .Select(f => new System.Collections.Generic.KeyValuePair<string, string>(f.Name,
                    f.Name.EndsWith("UserName") ? AdminUser : f.Name.EndsWith("Password") ? AdminPassword : WebUtility.HtmlDecode(f.Value)));
            client.PostAsync(loginUrl == "" ? "login.aspx" : loginUrl, new FormUrlEncodedContent(fields)).Wait();
            return client.GetStringAsync(path).Result;
        }

        [Fact]
        public void Image_picker_shows_the_files_folder_in_a_tab()
        {
            string html = AsAdmin("/ImageUrlPropertyHandler.ashx?update=tabs&controlID=resimler");
            if (html == null) return;
            Assert.StartsWith("<div id=\"resimler\"><otabs>", html);
            Assert.Contains("<a class=\"trunk\" href=\"?page=/belgeler\">+ belgeler</a>", html);
            Assert.Contains("<a class=\"fruit\" href=\"?page=/hosgeldiniz.txt\" title=\"/hosgeldiniz.txt\">- hosgeldiniz.txt</a>", html);
            Assert.Contains("<style type=\"text/css\">", html);
        }

        [Fact]
        public void Url_picker_lists_the_files_of_a_folder()
        {
            string html = AsAdmin("/UrlPropertyHandler.ashx?callback=getPages&RootFileNameWithPath=belgeler&RootFileUrlName=belgeler/ornek.txt");
            if (html == null) return;
            Assert.Equal("<div><span></span><a class=\"fruit\" href=\"?page=belgeler/ornek.txt\" title=\"belgeler/ornek.txt\">- ornek.txt</a></div>", html);
        }

        [Fact]
        public void Link_picker_opens_the_folder_that_holds_the_current_file()
        {
            string html = AsAdmin("/LinkHandler.ashx?t=file&tn=belgeler/ornek.txt");
            if (html == null) return;
            Assert.Contains("<a class=\"trunk open\" href=\"?page=/belgeler\">", html);
        }
    }
}
