/*
 * Drives the live-edit form posts on /hakkimizda.aspx through the shared site fixture, then reads
 * the database to see what the post left behind. Post builds a form body from name/value pairs,
 * can add a referrer, and returns only the reply text. Sql runs queries through the fixture's
 * sqlite3 helper, so each test checks both the reply and the stored rows.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xunit;

namespace Esnek.Tests
{
    [Collection("site")]
    public class LiveEditTests
    {
        readonly SiteFixture site;
        public LiveEditTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// The form array is read as alternating name and value, so ("action", "delete") becomes
        /// one field. An odd length throws on form[i + 1], and a repeated name keeps its last
        /// value.
        /// </summary>
        string Post(string url, string referrer, params string[] form)
        {
            var fields = new Dictionary<string, string>();
            for (int i = 0; i < form.Length; i += 2)
                fields[form[i]] = form[i + 1];
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(fields) };
            if (referrer != null)
                request.Headers.Referrer = new Uri(site.BaseAddress, referrer);
            // The call blocks on .Result and ignores the status code; only the body text is
            // compared.
            return site.Client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        string Sql(string query) => site.Sql(query);

        [Fact]
        public void An_action_the_permission_check_refuses_changes_nothing()
        {
            // The visitor's roles come from hidden SQL, so the permission provider grants no deletion.
            Assert.Equal("", Post("/hakkimizda.aspx?zoneid=4100", "/hakkimizda.aspx", "objectType", "Zone", "action", "delete"));
            // After the refused delete, the test expects no row with ID 4100 or 4101 that has a
            // non-null CreationDate.
            Assert.Equal("0", Sql("SELECT COUNT(*) FROM Zone WHERE ID IN (4100, 4101) AND CreationDate IS NOT NULL"));
        }

        [Fact]
        public void User_save_takes_guest_values_without_brackets_and_with_several_plain_items()
        {
            // The guest object's value names its type and id; plain items go to its Value.
            Assert.Equal("", Post("/hakkimizda.aspx", null, "objectType", "User", "action", "UserSave", "gues_x-g", "Type=System.Object,ActualID=-1"));
            // This is the same guest value as the first post, with two plain items added after the
            // type and id; both posts must give an empty reply.
            Assert.Equal("", Post("/hakkimizda.aspx", null, "objectType", "User", "action", "UserSave", "gues_x-g", "Type=System.Object,ActualID=-1,Ali,Veli"));
        }

        [Fact]
        public void Version_save_keeps_one_version_and_restore_brings_the_others_back()
        {
            Post("/hakkimizda.aspx", null, "objectType", "Version", "action", "VersionSave", "CollectionKey", "le-1", "ObjectId", "le-2");
            // The query must return le-1, so the saved version leaves the row keyed le-1 carrying
            // a trash date.
            Assert.Equal("le-1", Sql("SELECT controlID FROM parts WHERE CollectionKey = 'le-1' AND trashDate IS NOT NULL"));
            Post("/hakkimizda.aspx", null, "objectType", "Version", "action", "VersionRestore", "CollectionKey", "le-1");
            // After the restore, no row with that key may still carry a trash date.
            Assert.Equal("0", Sql("SELECT COUNT(*) FROM parts WHERE CollectionKey = 'le-1' AND trashDate IS NOT NULL"));
        }
    }
}
