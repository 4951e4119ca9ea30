using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Esnek.Tests
{
    /// <summary>
    /// Runs only when web.config signs users in with ASP.NET forms authentication, which the
    /// editing handlers need for their roles.
    /// </summary>
    public sealed class EditorFactAttribute : FactAttribute
    {
        public EditorFactAttribute()
        {
            if (Editor.LoginUrl == null)
                Skip = "web.config has no forms authentication to sign an editor in";
        }
    }

    /// <summary>
    /// An editor signed in through the site's forms-authentication login page: the user "editor"
    /// (password "editor") in the roles Administrator, Administrators, Admins, edit and Users.
    /// </summary>
    public static class Editor
    {
        public const string UserName = "editor", Password = "editor";

        public static readonly string LoginUrl = ReadLoginUrl();

        static string ReadLoginUrl()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            var auth = XDocument.Load(Path.Combine(root, "001_Esnek/web/web.config")).Descendants("authentication").FirstOrDefault();
            if (auth == null || (string)auth.Attribute("mode") != "Forms")
                return null;
            return ((string)auth.Element("forms")?.Attribute("loginUrl") ?? "login.aspx").TrimStart('~');
        }

        public static HttpClient SignIn(SiteFixture site)
        {
            var cookies = new CookieContainer();
            var client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { BaseAddress = site.BaseAddress };
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(client.GetStringAsync(LoginUrl).Result, "<input[^>]*>"))
            {
                var name = Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                var value = WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
                if (name.EndsWith("UserName")) value = UserName;
                if (name.EndsWith("Password")) value = Password;
                if (name != "") fields[name] = value;
            }
            client.PostAsync(LoginUrl, new FormUrlEncodedContent(fields)).Wait();
            Assert.Contains(cookies.GetCookies(site.BaseAddress).Cast<Cookie>(), c => c.Name.EndsWith("AUTH")); // .ASPXAUTH, .MONOAUTH
            return client;
        }
    }

    [Collection("site")]
    public class EditingTests
    {
        readonly SiteFixture site;
        public EditingTests(SiteFixture site) { this.site = site; }

        string AsEditor(string path) => Editor.SignIn(site).GetStringAsync(path).Result;

        [Fact]
        public void ControlFactoryHandler_writes_the_editor_block_of_an_output()
        {
            // FormInputV2's field type is a drop-down fed with the output's value under "Value".
            var body = site.Get("/ControlFactoryHandler.ashx?class=FormInputV2&owner=prop_12&containerid=20&objectID=7&num=3").Body;
            Assert.StartsWith("<div id=\"GenericDataBrowse_Control_3\" class=\"ControlFactory\">", body);
            Assert.Contains("value=\"FormInputV2;20;prop_12;7\"", body);
            Assert.Contains("<select name=\"Input_5\" id=\"Input_5\" class=\"yEditBoxData\">", body);
            Assert.Contains("registerOwner('GenericDataBrowse_Control_3', 'prop_12');", body);
        }

        [Fact]
        public void Editing_handlers_answer_a_visitor_without_the_role_with_nothing()
        {
            var r = site.Get("/NewHandler.ashx?mode=zone");
            Assert.Equal(200, (int)r.Status);
            Assert.Equal("", r.Body);
            Assert.Equal("", site.Get("/EditHandler.ashx?action=edit&objectType=2&ID=20").Body);
        }

        [EditorFact]
        public void NewHandler_writes_the_new_zone_form()
        {
            var body = AsEditor("/NewHandler.ashx?mode=zone&zone_container_id=20&location=before&ctx=c&oid=o");
            Assert.Contains("<input type=\"radio\" value=\"1\" name=\"Zone\" checked=\"checked\"></input>", body);
            Assert.Contains("value=\"ZoneContainerID||String|||20\"", body);
            Assert.Contains("<input type=\"hidden\" id=\"objectType\" value=\"zone\" />", body);
            Assert.Contains("<div style=\"clear:both\"></div></div>", body);
        }

        [EditorFact]
        public void NewHandler_writes_the_new_part_form_from_its_template()
        {
            var body = AsEditor("/NewHandler.ashx?mode=part&partType=BasicContent&container_id=20&ctx=c&oid=o");
            Assert.Contains("<input type=\"radio\" value=\"2\" name=\"Part\" checked=\"checked\"></input>", body);
            Assert.Contains("value=\"PartType|20|String|||BasicContent\"", body);
            Assert.Contains("value=\"ContentText|20|String||\"", body);
        }

        [EditorFact]
        public void EditHandler_writes_the_form_of_a_stored_zone()
        {
            var body = AsEditor("/EditHandler.ashx?action=edit&objectType=2&ID=20&containerID=c&objectID=20");
            Assert.Contains("<input type=\"hidden\" id=\"objectID\" name=\"objectID\" value=\"20\" />", body);
            Assert.Contains("value=\"icerik\"", body);
            Assert.Contains("value=\"HtmlID::String:20\"", body);
            Assert.Contains("editForm.objectType = 'zone';", body);
        }
    }
}
