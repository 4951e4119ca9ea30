/*
 * Checks the BLL helpers in two ways. HelperTests calls CommonMethods, SiteGlobals and the
 * attribute types directly in the test process, and hammers their static caches from four threads
 * at once. HelperSiteTests runs code that needs the hosting environment: it writes an .aspx page
 * holding that code into a fresh folder under the started site's web root, requests the page
 * through the shared site fixture, and compares the body the page writes. Tests that need database
 * rows insert them through site.Sql and delete them again in a finally block, so the shared
 * database ends each test as it began.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using System.Web.UI.WebControls;
using Esnek.BLL;
using Xunit;

namespace Esnek.Tests
{
    public class HelperTests
    {
        [Fact]
        public void EvalWithFormat_formats_a_bound_value_through_the_provider()
        {
            var item = new { Active = true, Date = new DateTime(2020, 5, 1) };
            // The "evet" format on true comes back capitalised as "Evet". The yyyy date format is
            // handled as ordinary date formatting, and a null value gives an empty string rather
            // than null.
            Assert.Equal("Evet", CommonMethods.EvalWithFormat(item, "Active", "{0:evet}", new BoolFormatProvider()));
            Assert.Equal("2020", CommonMethods.EvalWithFormat(item, "Date", "{0:yyyy}", new BoolFormatProvider()));
            Assert.Equal("", CommonMethods.EvalWithFormat(new { Note = (string)null }, "Note", "{0}", new BoolFormatProvider()));
        }

        [Fact]
        public void A_stored_style_refuses_conversion_to_a_type_its_text_cannot_become()
        {
            // Convert.ChangeType throws InvalidCastException when the value does not implement
            // IConvertible, or when its ToType refuses the target type. The test passes either
            // way, so it only pins that no Guid comes out of "width:12px;".
            Assert.Throws<InvalidCastException>(() => Convert.ChangeType(new CssStyle("width:12px;"), typeof(Guid)));
        }

        [Fact]
        public void Captcha_and_ticket_keys_give_back_their_values_until_deleted()
        {
            // A captcha key gives back a value of exactly six digits.
            Assert.Matches("^[0-9]{6}$", CommonMethods.GetCaptchaValue(CommonMethods.GenerateCaptchaKey()));
            string ticket = CommonMethods.GenerateTicket("user-42");
            // A ticket gives back the value it was made from until DeleteTicket is called, and
            // null after that.
            Assert.Equal("user-42", CommonMethods.GetTicketValue(ticket));
            CommonMethods.DeleteTicket(ticket);
            Assert.Null(CommonMethods.GetTicketValue(ticket));
        }

        /// <summary>Runs the body on four threads at once, as concurrent requests do, and gives the first error.</summary>
        static void AtOnce(Action<int> body)
        {
            // The gate that holds every task until all four have been created, so their bodies
            // overlap as much as possible.
            var start = new ManualResetEventSlim();
            // LongRunning gives each task its own thread, so four tasks blocked on the gate cannot
            // starve the thread pool. Each body receives its task index, 0 to 3.
            var tasks = Enumerable.Range(0, 4).Select(t => Task.Factory.StartNew(() => { start.Wait(); body(t); }, TaskCreationOptions.LongRunning)).ToArray();
            start.Set();
            // WaitAll rethrows any failed assertion as an AggregateException, so a failure on any
            // thread fails the test.
            Task.WaitAll(tasks);
        }

        [Fact]
        public void Captcha_keys_and_tickets_serve_concurrent_requests()
        {
            AtOnce(t =>
            {
                // With four threads this makes 1200 captcha keys and 1200 tickets. Each ticket is
                // read back and deleted before the next is made.
                for (int i = 0; i < 300; i++)
                {
                    Assert.NotNull(CommonMethods.GetCaptchaValue(CommonMethods.GenerateCaptchaKey()));
                    string ticket = CommonMethods.GenerateTicket("user-" + i);
                    Assert.Equal("user-" + i, CommonMethods.GetTicketValue(ticket));
                    CommonMethods.DeleteTicket(ticket);
                }
            });
        }

        [Fact]
        public void The_zone_caches_take_what_concurrent_requests_fill()
        {
            // Each request that finds a zone or page missing loads it and adds it.
            AtOnce(t =>
            {
                // All four threads use the same ids, c0 to c19999. Two threads can both see a
                // missing entry and both add it, so the caches must take a second add of an
                // existing key without throwing.
                for (int i = 0; i < 20000; i++)
                {
                    string id = "c" + i;
                    if (SiteGlobals.GetZoneFromCache(id) == null)
                        SiteGlobals.AddToZoneCache(id, new DataRow[0]);
                    if (SiteGlobals.GetChildZonesFromCache(id) == null)
                        SiteGlobals.AddToChildZonesCache(id, new DataRow[0]);
                    if (SiteGlobals.GetBoundIDsFromCache(id) == null)
                        SiteGlobals.AddToBoundIDsCache(id, "1," + i);
                    // Every thread adds the same value for an id, so the assertion holds whichever
                    // add lands first. It fails only if an entry is lost or garbled.
                    Assert.Equal("1," + i, SiteGlobals.GetBoundIDsFromCache(id));
                }
            });
        }

        [Fact]
        public void FindControlRecursive_finds_a_control_below_the_root_by_id_and_by_css_class()
        {
            // The two-argument form is what the editor attributes call on a detached container.
            var root = new Panel();
            // The box sits two levels below the root, so a search that looked only at direct
            // children would miss it.
            var inner = new Panel();
            var box = new TextBox { ID = "title", CssClass = "input wide" };
            inner.Controls.Add(box);
            root.Controls.Add(inner);
            Assert.Same(box, CommonMethods.FindControlRecursive(root, "title"));
            // With the third argument true, the match is made on the CSS class. Here "wide" is the
            // second of two space-separated classes.
            Assert.Same(box, CommonMethods.FindControlRecursive(root, "wide", true));
        }

        [Fact]
        public void IsTemplateAllowed_needs_both_parent_and_child_to_accept()
        {
            var parent = new PageTemplateAttribute { TemplateName = "P", AllowedChildren = new[] { "A" } };
            // A matches the parent's allowed children. B is not in that list, and the third child
            // is refused because it names P among its disallowed parents. A null parent is refused
            // even when the child names P among its allowed parents.
            Assert.True(CommonMethods.IsTemplateAllowed(parent, new PageTemplateAttribute { TemplateName = "A" }));
            Assert.False(CommonMethods.IsTemplateAllowed(parent, new PageTemplateAttribute { TemplateName = "B" }));
            Assert.False(CommonMethods.IsTemplateAllowed(parent, new PageTemplateAttribute { TemplateName = "A", DisallowedParents = new[] { "P" } }));
            Assert.False(CommonMethods.IsTemplateAllowed(null, new PageTemplateAttribute { TemplateName = "A", AllowedParents = new[] { "P" } }));
        }

        [Fact]
        public void SendMailMessage_delivers_to_the_smtp_server_the_site_names()
        {
            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the SMTP receiver can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Runs the aiosmtpd module as a receiving server on that port. The test reads what the
            // server writes to standard output.
            var info = new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + port) { UseShellExecute = false, RedirectStandardOutput = true };
            // Unbuffered output makes the received message reach the pipe at once. Text still held
            // in Python's buffer would be lost when the process is killed.
            info.EnvironmentVariables["PYTHONUNBUFFERED"] = "1";
            using (var receiver = Process.Start(info))
            {
                try
                {
                    // CanConnect sleeps 100 ms after each refused connection, so this waits about
                    // ten seconds at most. It stops early if the receiver has already exited.
                    for (int i = 0; !CanConnect(port); i++)
                        Assert.True(i < 100 && !receiver.HasExited, "SMTP receiver did not start");
                    // The Site object takes its server and port from these two properties, which
                    // point the mail at the local receiver.
                    var site = new Site { SmtpServer = "127.0.0.1", SmtpPort = port };
                    site.SendMailMessage(new MailMessage("site@esnek.test", "editor@esnek.test", "Yeni sayfa", "Sayfa yayında."));
                }
                finally
                {
                    // The receiver never exits by itself, so it is killed in finally; otherwise a
                    // failed send would leave it running.
                    receiver.Kill();
                }
                // Reads everything the receiver printed up to the end of the closed pipe, which
                // includes the received message.
                string received = receiver.StandardOutput.ReadToEnd();
                Assert.Contains("Subject: Yeni sayfa", received);
                Assert.Contains("editor@esnek.test", received);
            }
        }

        static bool CanConnect(int port)
        {
            // Opening and closing a connection is enough to prove the server is listening. The
            // sleep on failure paces the polling loop above.
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { Thread.Sleep(100); return false; }
        }
    }

    /// <summary>
    /// Calls that need the hosting environment, made from a page the test writes into the started
    /// site's web root (and removes again), as a site template would make them.
    /// </summary>
    [Collection("site")]
    public class HelperSiteTests : IDisposable
    {
        readonly SiteFixture site;
        /// <summary>
        /// The random eight-character name keeps these tests' pages and images apart from other
        /// files in the web root.
        /// </summary>
        readonly string folder = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly string directory;

        public HelperSiteTests(SiteFixture site)
        {
            this.site = site;
            // Each test instance gets its own folder under Esnek/web in the site root, created
            // here and deleted in Dispose.
            directory = Path.Combine(site.Root, "Esnek", "web", folder);
            Directory.CreateDirectory(directory);
        }

        /// <summary>
        /// The recursive delete also removes the resized subfolder that the image tests cause to be
        /// written.
        /// </summary>
        public void Dispose() => Directory.Delete(directory, true);

        string Run(string code, string host = null, string query = "")
        {
            // Each call overwrites p.aspx, so the site compiles the new code on the next request.
            // The code runs inline in the page, with Response and Context at hand.
            File.WriteAllText(Path.Combine(directory, "p.aspx"), "<%@ Page Language=\"C#\" %><% " + code + " %>");
            var request = new HttpRequestMessage(HttpMethod.Get, "/" + folder + "/p.aspx" + query);
            // Overriding the Host header lets a test make the request look addressed to a
            // differently written host name.
            if (host != null)
                request.Headers.Host = host;
            var response = site.Client.SendAsync(request).Result;
            string body = response.Content.ReadAsStringAsync().Result;
            // The body is the assertion message, so a compile or runtime error page shows in the
            // failure.
            Assert.True(response.IsSuccessStatusCode, body);
            return body;
        }

        void SaveImage(string name, int width, int height, ImageFormat format)
        {
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Red);
                bitmap.Save(Path.Combine(directory, name), format);
            }
        }

        [Fact]
        public void GetResizedImagePath_writes_and_returns_the_resized_copy()
        {
            SaveImage("foto.jpg", 400, 300, ImageFormat.Jpeg);
            string v = "/" + folder + "/foto.jpg";
            // From a 400×300 source: 200 and 100 give an exact 200×100 copy with the _center
            // suffix, and width alone gives _w100. The flags false and true give the _gray copy.
            // All three are written to a resized folder beside the original.
            Assert.Equal(string.Join("|", "/" + folder + "/resized/foto_w200_h100_center.jpg", "/" + folder + "/resized/foto_w100.jpg", "/" + folder + "/resized/foto_w50_h50_gray.jpg"),
                Run($"Response.Write(CommonMethods.GetResizedImagePath(\"{v}\", 200, 100) + \"|\" + CommonMethods.GetResizedImagePath(\"{v}\", 100) + \"|\" + CommonMethods.GetResizedImagePath(\"{v}\", 50, 50, false, true));"));
            using (var centered = new Bitmap(Path.Combine(directory, "resized", "foto_w200_h100_center.jpg")))
                Assert.Equal(new Size(200, 100), centered.Size);
            using (var width = new Bitmap(Path.Combine(directory, "resized", "foto_w100.jpg")))
                Assert.Equal(new Size(100, 75), width.Size);
            using (var gray = new Bitmap(Path.Combine(directory, "resized", "foto_w50_h50_gray.jpg")))
            {
                Color c = gray.GetPixel(25, 20);
                // Gray pixels have nearly equal red, green and blue channels. The tolerance of 8
                // allows for JPEG rounding.
                Assert.True(Math.Abs(c.R - c.G) < 8 && Math.Abs(c.G - c.B) < 8, c.ToString());
            }
        }

        [Fact]
        public void GetResizedImagePath_takes_an_address_of_this_site_written_in_other_case()
        {
            SaveImage("foto.jpg", 400, 300, ImageFormat.Jpeg);
            string host = "LocalHost:" + site.BaseAddress.Port;
            // The scheme and host are written in other case, and the Host header matches them. The
            // result is still the site-relative path of the resized copy.
            Assert.Equal("/" + folder + "/resized/foto_w100.jpg", Run($"Response.Write(CommonMethods.GetResizedImagePath(\"HTTP://{host}/{folder}/foto.jpg\", 100));", host));
        }

        [Fact]
        public void GetResizedImagePath_shrinks_a_large_original_in_its_own_format_despite_dots_in_its_name()
        {
            SaveImage("yaz.2020.png", 2000, 1000, ImageFormat.Png);
            // Only the call's side effect on the original file is checked here, so its return
            // value is ignored.
            Run($"CommonMethods.GetResizedImagePath(\"/{folder}/yaz.2020.png\", 100);");
            using (var original = new Bitmap(Path.Combine(directory, "yaz.2020.png")))
            {
                // The original itself is rewritten, still as PNG even though its name contains
                // extra dots. It becomes 1680×840, keeping the source's 2:1 shape.
                Assert.Equal(ImageFormat.Png.Guid, original.RawFormat.Guid);
                Assert.Equal(new Size(1680, 840), original.Size);
            }
        }

        [Fact]
        public void LoadPage_inside_a_loading_page_gives_the_outer_page_id_back()
        {
            // A template whose construction loads another page, loaded while the request has a PageID.
            File.WriteAllText(Path.Combine(directory, "Outer.aspx"), "<%@ Page Language=\"C#\" Inherits=\"Esnek.BLL.Page\" %>"
                + "<script runat=\"server\">Esnek.BLL.Page inner = CommonMethods.LoadPage(\"11\", \"Default\", \"~/Templates\");</script>");
            // Outer's construction loads page 11 while page 10 is loading. The call must still
            // return page 10 and leave Context.Items["PageID"] as "request", as it was before.
            Assert.Equal("10|request", Run($"Context.Items[\"PageID\"] = \"request\"; var p = CommonMethods.LoadPage(\"10\", \"Outer\", \"~/{folder}\"); Response.Write(p.ID + \"|\" + Context.Items[\"PageID\"]);"));
        }

        [Fact]
        public void A_tree_built_by_its_constructor_renders_once_when_added_to_a_page()
        {
            File.WriteAllText(Path.Combine(directory, "Tree.aspx"), "<%@ Page Language=\"C#\" %><script runat=\"server\">"
                + "void Page_Load(object s, EventArgs e) { Controls.Add(new Esnek.BLL.WebControls.FilesTreeView(\"belgeler\", null)); }</script>");
            // The exact match means the tree's markup appears only once, even though it was built
            // in the constructor and then added to the page.
            Assert.Equal("<div><span></span><a class=\"fruit\" href=\"?page=belgeler/ornek.txt\" title=\"belgeler/ornek.txt\">- ornek.txt</a></div>",
                site.Get("/" + folder + "/Tree.aspx").Body);
        }

        [Fact]
        public void A_zone_on_a_page_inits_once_keeps_its_position_and_places_text_after_other_parts()
        {
            // A zone of two parts; a zone's stored width; then a zone of the drag template, whose text part follows an ordinary part.
            File.WriteAllText(Path.Combine(directory, "z.aspx"), "<%@ Page Language=\"C#\" Inherits=\"Esnek.BLL.Page\" %><%@ Import Namespace=\"System.Collections.Generic\" %><% "
                + "int inits = 0; var zone = new Esnek.BLL.Zone { Parts = new List<Esnek.BLL.Part> { new Esnek.BLL.Part(), new Esnek.BLL.Part() } }; zone.Init += (s, e) => inits++; Controls.Add(zone); "
                + "var sized = new Esnek.BLL.Zone(); sized.Width = new Esnek.BLL.CssStyle(\"width:100px\"); sized.LoadZoneData(true); "
                + "TemplateName = \"DrageZoneControl\"; var drag = new Esnek.BLL.Zone { FormatText = \"<%metin\", Parts = new List<Esnek.BLL.Part> { new Esnek.BLL.Part(), "
                + "new Esnek.BLL.BasicContent { PartType = \"BasicContent\", ContentText = \"<b>Ali'nin yazısı</b>\" } } }; Controls.Add(drag); "
                + "Response.Write(inits + \"|\" + sized.Container.Attributes[\"style\"] + \"|\" + drag.Container.Controls.Count + \"|\" + ((LiteralControl)drag.Container.Controls[1]).Text); %>");
            var response = site.Get("/" + folder + "/z.aspx");
            // The expected body reads field by field. Init fired once for the zone added to
            // Controls. The sized zone's container style puts position:relative before the stored
            // width. The drag zone's container holds two controls, and the second is the literal
            // holding the content part's text without its b tags, after the ordinary part.
            Assert.Equal("1|position:relative;width:100px;|2|Ali'nin yazısı", response.Body);
        }

        [Fact]
        public void RenderControl_and_ModifyValue_serve_the_editors()
        {
            // RenderControl may put whitespace around the literal's text, hence the pattern.
            // ModifyValue<int> turns "42" into 42.
            Assert.Matches("^<div class=\"box\">\\s*merhaba\\s*</div>\\|42$",
                Run("var panel = new Panel { CssClass = \"box\" }; panel.Controls.Add(new Literal { Text = \"merhaba\" }); "
                    + "Response.Write(CommonMethods.RenderControl(panel) + \"|\" + CommonMethods.ModifyValue<int>(\"42\"));"));
        }

        [Fact]
        public void Query_string_helpers_read_and_rewrite_the_request_address()
        {
            // The page is requested with ?id=5&q=ara. That gives "ara" and 5, and page falls back
            // to its default of 7. ModifyQueryString replaces q, appends page=2 and adds the
            // #liste fragment. GetThisPageURL(true) gives the full address with the query kept.
            Assert.Equal("ara|5|7|/haber.aspx?id=5&q=bul&page=2#liste|" + site.BaseAddress + folder + "/p.aspx?id=5&q=ara",
                Run("Response.Write(string.Join(\"|\", CommonMethods.QueryString(\"q\"), CommonMethods.QueryStringInt(\"id\"), CommonMethods.QueryStringInt(\"page\", 7), "
                    + "CommonMethods.ModifyQueryString(\"/haber.aspx?id=5&q=ara\", \"q=bul&page=2\", \"liste\"), CommonMethods.GetThisPageURL(true)));", query: "?id=5&q=ara"));
        }

        [Fact]
        public void Css_style_editor_shows_the_stored_number_and_posts_the_stored_style_back_unchanged()
        {
            string html = Run("var e = new Esnek.BLL.CssStylePropertyAttribute { CssStyleName = \"width\", ScriptBag = new System.Collections.Generic.List<string>() }; "
                + "Response.Write(CommonMethods.RenderControl(e.CreateControl(null, new Esnek.BLL.CssStyle(\"width:12px;\"), \"prop_7\")));");
            // The text box shows only the number taken from the stored style, 12 from width:12px.
            Assert.Contains("value=\"12\" name=\"txtprop_7\"", html);
            // The hidden field named after the property posts the stored style back exactly as it
            // was given.
            Assert.Contains("id=\"prop_7\" name=\"prop_7\" value=\"width:12px;\"", html);
        }

        [Fact]
        public void Page_path_editor_encodes_the_folder_and_writes_a_valid_call()
        {
            string html = Run("var e = new Esnek.BLL.PagePathAttribute { ScriptBag = new System.Collections.Generic.List<string>() }; "
                + "Response.Write(CommonMethods.RenderControl(e.CreateControl(null, \"~/ali'nin-sayfasi/haber.aspx\", \"Path\")) + e.ScriptBag[1]);");
            // In the shown HTML the apostrophe is HTML-encoded as &#39;.
            Assert.Contains("~/ali&#39;nin-sayfasi/&nbsp;", html);
            Assert.Contains("getPageEditButton('DESC','',", html);
            Assert.Contains("\"~/ali\\u0027nin-sayfasi/\"", html);
        }

        [Fact]
        public void HtmlForm_writes_the_requested_address_attribute_encoded()
        {
            File.WriteAllText(Path.Combine(directory, "f.aspx"), "<%@ Page Language=\"C#\" %><%@ Register TagPrefix=\"e\" Namespace=\"Esnek.Web.UI\" Assembly=\"Esnek\" %><e:HtmlForm runat=\"server\" ID=\"main\" />");
            // The form's address attribute keeps the query, with & encoded as &amp;.
            Assert.Contains("\"/" + folder + "/f.aspx?x=1&amp;y=2\"", site.Client.GetStringAsync("/" + folder + "/f.aspx?x=1&y=2").Result);
        }

        [Fact]
        public void IsUserInRole_reads_the_users_roles_through_the_site_provider()
        {
            // User 900 in the fixture's database holds Editor but not Admin.
            Assert.Equal("True|False", Run("Response.Write(CommonMethods.IsUserInRole(\"900\", \"Editor\") + \"|\" + CommonMethods.IsUserInRole(\"900\", \"Admin\"));"));
        }

        [Fact]
        public void Signing_in_and_updating_a_user_keep_its_stored_dates_and_it_counts_as_online()
        {
            var client = site.NewClient();
            string name = site.Register(client, "Users");
            site.SignIn(client, name, "Gizli-1");
            // The user signed in above, so at least one user counts as online after UpdateUser.
            Assert.NotEqual("0", Run($"Membership.UpdateUser(Membership.GetUser(\"{name}\", false)); Response.Write(Membership.GetNumberOfUsersOnline());"));
            // The two SQLite comparisons each give 1 or 0. The row says UpdateUser left the
            // password-change date equal to the creation date, and that the login date moved past
            // it.
            Assert.Equal("1|1", site.Sql($"SELECT LastPasswordChangedDate = CreationDate, LastLoginDate > CreationDate FROM Users WHERE user_name = '{name}'"));
        }

        [Fact]
        public void GetZone_with_descendants_builds_each_child_zone_from_its_own_rows()
        {
            // Zone 7100 holds zone 7101.
            site.Sql("INSERT INTO Zone (ID, ParentID, ParentModule, ObjectID, OwnerID, PropertyName, PropertyValue, DataType, EventDateTime) VALUES "
                + "(7100, NULL, 'PageModule', 7100, 7100, 'ID', '7100', 'String', '2026-02-01 10:00:00'), (7101, 7100, 'ZoneModule', 7101, 7101, 'ID', '7101', 'String', '2026-02-01 10:00:01')");
            try
            {
                // The child zone must come from its own row (7101), not be a copy of the parent's
                // row.
                Assert.Equal("7101", Run("Response.Write(new Esnek.DAL.ContentDataAccess().GetZone(\"7100\", true).ChildZones[0].ID);"));
            }
            finally
            {
                site.Sql("DELETE FROM Zone WHERE ID IN (7100, 7101)");
            }
        }

        [Fact]
        public void DeletePage_removes_the_published_and_then_the_draft_rows_of_a_page()
        {
            site.Sql("INSERT INTO PublishedPages VALUES ('7200', '11', 'Title', 'Deneme', ''); INSERT INTO Pages VALUES ('7200', '11', 'Title', 'Deneme', '_Draft')");
            string counts = "SELECT (SELECT COUNT(*) FROM PublishedPages WHERE PageID = '7200'), (SELECT COUNT(*) FROM Pages WHERE PageID = '7200')";
            try
            {
                // In Published mode only the published row goes: 0 published and 1 draft remain.
                Run("new Esnek.DAL.ContentDataAccess().DeletePage(\"7200\", Esnek.BLL.ViewMode.Published, false, false, false);");
                Assert.Equal("0|1", site.Sql(counts));
                // Preview mode then removes the draft row as well.
                Run("new Esnek.DAL.ContentDataAccess().DeletePage(\"7200\", Esnek.BLL.ViewMode.Preview, false, false, false);");
                Assert.Equal("0|0", site.Sql(counts));
            }
            finally
            {
                site.Sql("DELETE FROM PublishedPages WHERE PageID = '7200'; DELETE FROM Pages WHERE PageID = '7200'");
            }
        }

        [Fact]
        public void GetObjectProperty_gives_the_stored_value_of_a_property()
        {
            // Compares against whatever value the database holds, so the test does not depend on
            // that value.
            Assert.Equal(site.Sql("SELECT Value FROM Zone_Property WHERE OwnerID = '611' AND Name = 'HasClft'"),
                Run("Response.Write(new Esnek.DAL.ContentDataAccess().GetObjectProperty(\"611\", \"HasClft\", Esnek.BLL.ObjectTypes.Zone));"));
        }

        [Fact]
        public void SaveBase64String_passes_over_an_image_without_src()
        {
            // An img without src is left as it was, and the out flag reports that nothing changed.
            Assert.Equal("<p><img alt=\"logo\"></p>|False", Run("bool changed; Response.Write(new Esnek.DAL.ContentDataAccess().SaveBase64String(null, Esnek.BLL.ObjectTypes.GuestObject, "
                + "\"<p><img alt=\\\"logo\\\"></p>\", Context, out changed) + \"|\" + changed);"));
        }

        [Fact]
        public void GetBoundIDs_takes_two_pages_bound_to_each_other_once()
        {
            // Pages 701 and 702 are bound in both directions under one memory record. Going down
            // from 701 must give 702 only once, and must not give 701 back.
            site.Sql("INSERT INTO McMemories VALUES (1, 'Page'); INSERT INTO McRelations VALUES (50, 0, '1'); "
                + "INSERT INTO PageAssets VALUES (50, 701, 702, 'Scope_Page'), (50, 702, 701, 'Scope_Page');");
            try
            {
                Assert.Equal("702", Run("Response.Write(string.Join(\",\", new Esnek.DAL.ContentDataAccess().GetBoundIDs(701, Esnek.BLL.ObjectTypes.Page, Esnek.BLL.BoundIDDirection.Down, Esnek.BLL.ViewMode.Published)));"));
            }
            finally
            {
                site.Sql("DELETE FROM McMemories WHERE MemoryRecordID = 1; DELETE FROM McRelations WHERE MemoryID = 50; DELETE FROM PageAssets WHERE MemoryRecordID = 50;");
            }
        }

        [Fact]
        public void The_sites_sqlite_functions_compare_text_the_turkish_way()
        {
            // SQLite's own LIKE folds only ASCII letters; match splits its terms on '|'.
            // I pairs with ı and İ with i, so 'istanbul' is not 'ISTANBUL' (ıstanbul).
            Assert.Equal("1|0|1|1|1|1|1|1|0", Run("Response.Write(string.Join(\"|\", Esnek.DAL.ContentDataAccess.GetTabularData(\"SELECT match('ara|bul', '<p>BUL ve Ara</p>'), match('ara|yok', 'ara'), 'ŞEKER' LIKE 'şeker', 'şeker' = 'ŞEKER' COLLATE turkish_insensitive, "
                + "'Istanbul' LIKE 'ıstanbul', 'İzmir' LIKE 'izmir%', 'ılık' = 'ILIK' COLLATE turkish_insensitive, match('izmir|ılık', '<b>İZMİR</b> ILIK'), 'istanbul' LIKE 'ISTANBUL'\").Rows[0].ItemArray));"));
        }
    }
}
