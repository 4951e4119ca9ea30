/*
 * Requests the site's editing handlers through the shared site fixture and checks fragments of the
 * HTML they write. Plain requests go through site.Get, and editor requests sign in first through
 * AsEditor. Several expected values echo the query string, while the form of zone 20 comes from
 * the fixture's database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Esnek.Tests
{
    [Collection("site")]
    public class EditingTests
    {
        readonly SiteFixture site;
        public EditingTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Signs in through the fixture with these names and reads the page as a string.
        /// GetStringAsync throws on a non-success status, so a refused editor request fails the
        /// test instead of returning an error page.
        /// </summary>
        string AsEditor(string path) => site.SignedIn("Administrator", "Administrators", "Admins", "edit", "Users").GetStringAsync(path).Result;

        [Fact]
        public void ControlFactoryHandler_writes_the_editor_block_of_an_output()
        {
            // FormInputV2's field type is a drop-down fed with the output's value under "Value".
            var body = site.Get("/ControlFactoryHandler.ashx?class=FormInputV2&owner=prop_12&containerid=20&objectID=7&num=3").Body;
            // The block id ends in the num value 3, and the body must start with it, so nothing
            // may be written before the block.
            Assert.StartsWith("<div id=\"GenericDataBrowse_Control_3\" class=\"ControlFactory\">", body);
            // The hidden value joins the query's class, containerid, owner and objectID with
            // semicolons: FormInputV2;20;prop_12;7.
            Assert.Contains("value=\"FormInputV2;20;prop_12;7\"", body);
            Assert.Contains("<select name=\"Input_5\" id=\"Input_5\" class=\"yEditBoxData\">", body);
            // The script registers the block under the owner passed as owner=prop_12.
            Assert.Contains("registerOwner('GenericDataBrowse_Control_3', 'prop_12');", body);
        }

        [Fact]
        public void Editing_handlers_answer_a_visitor_without_the_role_with_nothing()
        {
            // A plain request still gets status 200, with an empty body rather than an error
            // status.
            var r = site.Get("/NewHandler.ashx?mode=zone");
            Assert.Equal(200, (int)r.Status);
            Assert.Equal("", r.Body);
            // EditHandler answers such a request with an empty body too.
            Assert.Equal("", site.Get("/EditHandler.ashx?action=edit&objectType=2&ID=20").Body);
        }

        [Fact]
        public void NewHandler_writes_the_new_zone_form()
        {
            var body = AsEditor("/NewHandler.ashx?mode=zone&zone_container_id=20&location=before&ctx=c&oid=o");
            Assert.Contains("<input type=\"radio\" value=\"1\" name=\"Zone\" checked=\"checked\"></input>", body);
            // Tab captions and option labels come from App_GlobalResources/Server.resx.
            Assert.Contains("<caption: for=\"#c_o_0\">Genel</caption:>", body);
            Assert.Contains("<span class=\"radiobuttons-title\">Alan Konumu :</span><div class=\"radiobutton\"><span>Sonrasına</span>", body);
            Assert.Contains("<span class=\"radiobuttons-title\">Devralma :</span><div class=\"radiobutton\"><span>Devralma Yok</span>", body);
            // The zone_container_id of 20 from the query is carried in this field's value.
            Assert.Contains("value=\"ZoneContainerID||String|||20\"", body);
            // mode=zone is echoed as the objectType the client script reads.
            Assert.Contains("<input type=\"hidden\" id=\"objectType\" value=\"zone\" />", body);
            Assert.Contains("<div style=\"clear:both\"></div></div>", body);
        }

        [Fact]
        public void NewHandler_writes_the_new_part_form_from_its_template()
        {
            var body = AsEditor("/NewHandler.ashx?mode=part&partType=BasicContent&container_id=20&ctx=c&oid=o");
            Assert.Contains("<span class=\"radiobuttons-title\">Parça Konumu :</span><div class=\"radiobutton\"><span>Alanın İçine</span><input type=\"radio\" value=\"2\" name=\"Part\" checked=\"checked\"></input>", body);
            // The requested partType and container_id reappear in the part form's value.
            Assert.Contains("value=\"PartType|20|String|||BasicContent\"", body);
            Assert.Contains("value=\"ContentText|20|String||\"", body);
        }

        [Fact]
        public void NewHandler_writes_the_form_of_a_part_with_zones_for_its_zone()
        {
            var body = AsEditor("/NewHandler.ashx?mode=part&partType=PartWithZones&zone_id=102&container_id=20&ctx=c&oid=o");
            // zone_id=102 is carried as the part's zone, together with container 20.
            Assert.Contains("value=\"ZoneID|20|String|||102\"", body);
            Assert.Contains("value=\"PartType|20|String|||PartWithZones\"", body);
        }

        [Fact]
        public void EditHandler_writes_the_form_of_a_stored_zone()
        {
            var body = AsEditor("/EditHandler.ashx?action=edit&objectType=2&ID=20&containerID=c&objectID=20");
            // The objectID from the query is echoed in a hidden field.
            Assert.Contains("<input type=\"hidden\" id=\"objectID\" name=\"objectID\" value=\"20\" />", body);
            // This value is read from the stored data of zone 20 in the fixture's database.
            Assert.Contains("value=\"icerik\"", body);
            Assert.Contains("value=\"HtmlID::String:20\"", body);
            Assert.Contains("editForm.objectType = 'zone';", body);
        }
    }
}
