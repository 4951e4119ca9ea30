/*
 * Checks registration, sign-in, roles, profiles and the admin user forms in two ways.
 * UserSiteTests sends HTTP requests to the running site shared through the "site" collection, then
 * reads the SQLite file that site writes. UserApiTests calls the membership, role and profile
 * providers directly against a throwaway database that UserDatabase builds from schema.sql and
 * seed.sql and points DataDirectory at. UserDb supplies the repository root and a one-statement
 * scalar query for both. xUnit builds the test class anew for each test, so each UserApiTests
 * constructor creates its own randomly named user while every test shares the class fixture's
 * database.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Web.Profile;
using System.Web.Security;
using Esnek.Admin;
using Esnek.BLL;
using Esnek.DAL;
using Esnek.DAL.Membership;
using SubSonic.Query;
using Xunit;

namespace Esnek.Tests
{
    static class UserDb
    {
        /// <summary>
        /// Finds the repository root by climbing from the test binaries' directory one parent at a
        /// time until a directory holds start.sh; every data path in these tests is built from the
        /// result.
        /// </summary>
        public static string Root()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            return root;
        }

        public static object Scalar(string file, string sql, string value = null)
        {
            using (var c = new SQLiteConnection("Data Source=" + file))
            using (var cmd = new SQLiteCommand(sql, c))
            {
                c.Open();
                cmd.Parameters.AddWithValue("@v", value);
                return cmd.ExecuteScalar();
            }
        }
    }

    // Registration, sign-in and the permission check through the started site.
    [Collection("site")]
    public class UserSiteTests
    {
        readonly SiteFixture site;
        readonly HttpClient client;
        /// <summary>
        /// The running site's own database file, which the site tests read to see what a request
        /// stored.
        /// </summary>
        readonly string db = Path.Combine(UserDb.Root(), "Esnek/web/App_Data/Esnek.db");
        public UserSiteTests(SiteFixture site)
        {
            this.site = site;
            // Redirects are not followed so a test can see the 302 and its Location header; the
            // cookie container keeps the sign-in cookie, so later requests through this client
            // count as signed in.
            client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
                { BaseAddress = site.BaseAddress };
        }

        string Register(string role) => site.Register(client, role);

        HttpResponseMessage SignIn(string name, string password) => site.SignIn(client, name, password);

        [Fact]
        public void The_wizard_registers_a_user_with_its_email_and_roles()
        {
            string name = Register("Editor");
            // The lookup also filters on title='britero_users', so the row must be stored under
            // that title for the email to be found.
            Assert.Equal(name + "@example.org", UserDb.Scalar(db, "SELECT Email FROM Users WHERE user_name=@v AND title='britero_users'", name));
            Assert.Equal("Editor", UserDb.Scalar(db, "SELECT Roles.title FROM UsersInRoles JOIN Roles ON Roles.id=roleID JOIN Users ON Users.id=memberID WHERE user_name=@v", name));
        }

        [Fact]
        public void The_registration_page_tells_of_success_and_of_a_taken_name()
        {
            // Ticks make a name no earlier run used; registering it a second time must then give
            // the taken-name message.
            string name = "w" + DateTime.Now.Ticks;
            Assert.Contains("Kaydınız yapıldı.", site.RegisterAs(client, name));
            Assert.Contains("<ul><li>Bu kullanıcı adı alınmış.</li></ul>", site.RegisterAs(client, name));
        }

        [Fact]
        public void Sign_in_accepts_only_the_right_password()
        {
            string name = Register("Users");
            // A wrong password leaves the sign-in page answering 200; only the right one redirects
            // with 302.
            Assert.Equal(HttpStatusCode.OK, SignIn(name, "yanlis").StatusCode);
            var r = SignIn(name, "Gizli-1");
            Assert.Equal(HttpStatusCode.Found, r.StatusCode);
            Assert.Equal("/hakkimizda.aspx", r.Headers.Location.OriginalString);
            Assert.Contains("<title>Hakkımızda</title>", client.GetStringAsync("/hakkimizda.aspx").Result);
        }

        [Fact]
        public void A_permission_check_goes_to_the_admin_provider()
        {
            SignIn(Register("ContentManagers"), "Gizli-1");
            // The user's roles come from GetUserProfile, whose SQL is hidden, so the provider grants nothing.
            Assert.Equal("You are not authorized to delete the selected pages.",
                client.GetStringAsync("/BulkHandler.ashx?NewSelection=ActiveFilePageDelete&GuidList=99999").Result);
            // Counts ActionTypes rows against the enum's member count, so the seed must hold one
            // row for each BLL.ActionTypes name.
            Assert.Equal((long)Enum.GetNames(typeof(BLL.ActionTypes)).Length, UserDb.Scalar(db, "SELECT count(*) FROM ActionTypes"));
        }

        [Fact]
        public void The_registration_page_opens_with_no_roles_stored()
        {
            // Roles rows are parked in RolesKept and restored in finally, so later tests in the
            // same collection, which xUnit runs one after another, find them again even if this
            // request fails.
            site.Sql("CREATE TABLE RolesKept AS SELECT * FROM Roles; DELETE FROM Roles;");
            try { Assert.Equal(HttpStatusCode.OK, client.GetAsync("/Register.aspx").Result.StatusCode); }
            finally { site.Sql("INSERT INTO Roles SELECT * FROM RolesKept; DROP TABLE RolesKept;"); }
        }
    }

    // A fresh database from the shipped schema and seed, for the jobs that need no request; the
    // test assembly runs with the site's web.config.
    public class UserDatabase : IDisposable
    {
        /// <summary>
        /// A unique temporary directory per fixture keeps runs from sharing a database file.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "esnek-users-" + Guid.NewGuid().ToString("N"));

        public UserDatabase()
        {
            Directory.CreateDirectory(dir);
            string data = Path.Combine(UserDb.Root(), "Esnek/web/App_Data");
            using (var c = new SQLiteConnection("Data Source=" + Path.Combine(dir, "Esnek.db")))
            using (var cmd = new SQLiteCommand(File.ReadAllText(Path.Combine(data, "schema.sql")) + File.ReadAllText(Path.Combine(data, "seed.sql")), c))
            {
                c.Open();
                cmd.ExecuteNonQuery();
            }
            // The Roles test reads DataDirectory back to reach this same file.
            AppDomain.CurrentDomain.SetData("DataDirectory", dir);
        }

        /// <summary>
        /// Removes the directory with the database file inside it.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);
    }

    // The providers as web.config names them; outside the site ASP.NET's static Membership, Roles
    // and ProfileManager read the machine's defaults, not the site's configuration.
    public class UserApiTests : IClassFixture<UserDatabase>
    {
        /// <summary>
        /// Eight hex characters from a new GUID give each test's user its own name within the
        /// shared fixture database.
        /// </summary>
        readonly string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly BriteroMembershipProvider membership = new BriteroMembershipProvider();
        readonly BriteroRoleProvider roles = new BriteroRoleProvider();
        readonly BriteroProfileProvider profiles = new BriteroProfileProvider();

        public UserApiTests(UserDatabase db)
        {
            // Only the membership provider is initialised; the role and profile providers are used
            // as constructed.
            membership.Initialize("BriteroMembershipProvider", new NameValueCollection());
            // Any status other than Success fails the test in its constructor, before the test
            // body runs.
            membership.CreateUser(name, "Parola.1", name + "@example.org", null, null, true, null, out MembershipCreateStatus status);
            Assert.Equal(MembershipCreateStatus.Success, status);
        }

        [Fact]
        public void A_created_user_signs_in_with_its_password()
        {
            Assert.True(membership.ValidateUser(name, "Parola.1"));
            Assert.False(membership.ValidateUser(name, "parola.1"));
            // Passing the stored password value must fail, which shows ValidateUser hashes its
            // input rather than comparing it as it is.
            Assert.False(membership.ValidateUser(name, BriteroMembershipDataAccess.GetUser(name).Password));
            Assert.Equal(name, membership.GetUser(name, false).UserName);
        }

        [Fact]
        public void Sign_in_is_refused_after_the_allowed_failures()
        {
            // After MaxInvalidPasswordAttempts wrong tries the account refuses even the correct
            // password.
            for (int i = 0; i < membership.MaxInvalidPasswordAttempts; i++)
                Assert.False(membership.ValidateUser(name, "yanlis"));
            Assert.False(membership.ValidateUser(name, "Parola.1"));
        }

        [Fact]
        public void Passwords_are_neither_retrieved_nor_reset()
        {
            Assert.Throws<NotSupportedException>(() => membership.GetPassword(name, null));
            Assert.Throws<NotSupportedException>(() => membership.ResetPassword(name, "cevap"));
        }

        [Fact]
        public void A_changed_password_replaces_the_old_one()
        {
            Assert.True(membership.ChangePassword(name, "Parola.1", "Yeni-2"));
            Assert.False(membership.ValidateUser(name, "Parola.1"));
            Assert.True(membership.ValidateUser(name, "Yeni-2"));
            // The stored value is refused as the old password, just as it is at sign-in.
            Assert.False(membership.ChangePassword(name, BriteroMembershipDataAccess.GetUser(name).Password, "Yeni-3"));
            var user = BriteroMembershipDataAccess.GetUser(name);
            // A plain password saved through SaveUserData is then accepted by ValidateUser, so
            // SaveUserData hashes it before storing.
            user.Password = "Yeni3";
            BriteroMembershipDataAccess.SaveUserData(user);
            Assert.True(membership.ValidateUser(name, "Yeni3"));
        }

        [Fact]
        public void Users_are_found_by_email_and_name()
        {
            Assert.Equal(name, membership.GetUserNameByEmail(name + "@example.org"));
            Assert.Null(membership.GetUserNameByEmail("kimse@example.org"));
            // An email with no user gives an empty collection, not null.
            Assert.Empty(membership.FindUsersByEmail("kimse@example.org", 0, 10, out int none));
            Assert.Equal(1, membership.FindUsersByName(name, 0, 10, out int total).Count);
        }

        [Fact]
        public void Roles_given_to_a_user_are_read_back()
        {
            roles.AddUsersToRoles(new[] { name }, new[] { "Editor", "Users" });
            // Adding Editor and Users and then removing Users leaves only Editor.
            roles.RemoveUsersFromRoles(new[] { name }, new[] { "Users" });
            Assert.Equal(new[] { "Editor" }, roles.GetRolesForUser(name));
            Assert.True(roles.IsUserInRole(name, "Editor"));
            Assert.False(roles.IsUserInRole(name, "Users"));
            Assert.Contains(name, roles.GetUsersInRole("Editor"));
            // After the user's title becomes 'britero_admins' it is still listed in the role, so
            // GetUsersInRole does not filter on title.
            UserDb.Scalar(Path.Combine((string)AppDomain.CurrentDomain.GetData("DataDirectory"), "Esnek.db"), "UPDATE Users SET title='britero_admins' WHERE user_name=@v", name);
            Assert.Contains(name, roles.GetUsersInRole("Editor"));
        }

        [Fact]
        public void A_profile_reads_and_saves_the_users_own_values()
        {
            membership.ValidateUser(name, "Parola.1");
            var context = new SettingsContext { ["UserName"] = name, ["IsAuthenticated"] = true };
            var properties = new SettingsPropertyCollection { new SettingsProperty("Email") { PropertyType = typeof(string) },
                new SettingsProperty("ViewMode") { PropertyType = typeof(ViewMode) } };
            var values = profiles.GetPropertyValues(context, properties);
            Assert.Equal(name + "@example.org", values["Email"].PropertyValue);
            // A newly created user reads back ViewMode.Part.
            Assert.Equal(ViewMode.Part, values["ViewMode"].PropertyValue);
            values["Email"].PropertyValue = "yeni-" + name + "@example.org";
            profiles.SetPropertyValues(context, values);
            // Saving the Email profile property changes the email the membership provider reports.
            Assert.Equal("yeni-" + name + "@example.org", membership.GetUser(name, false).Email);
        }

        [Fact]
        public void The_hash_helpers_give_the_hex_digest()
        {
            // These are the SHA-1 and SHA-256 digests of "abc" as upper-case hex without
            // separators.
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", BriteroMembershipDataAccess.HashStringSHA1("abc"));
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", BriteroMembershipDataAccess.HashStringSHA256("abc"));
        }

        [Fact]
        public void Search_criteria_join_the_previous_one_with_their_own_operator()
        {
            var builder = new SearchQueryBuilder();
            builder.Add(new SearchCriteria("Name", "Ali"));
            // Each criterion's operator joins it to the one before, and the first one's is not
            // written. Parameter names are field plus a running index: Name0, Surname1, Email2. No
            // parentheses are added, so SQL evaluates the and before the or.
            builder.Add(new SearchCriteria("Surname", "Veli", ComparisonType.Eq, null, LogicalOperator.Or));
            builder.Add(new SearchCriteria("Email", "ali@example.org", ComparisonType.Eq, null, LogicalOperator.And));
            Assert.Equal("Name = @Name0 or Surname = @Surname1 and Email = @Email2", builder.GetQuery(new QueryCommand("", (SubSonic.DataProviders.IDataProvider)null)));
        }

        [Fact]
        public void A_profile_is_found_for_its_user_and_deleted_with_it()
        {
            var found = profiles.FindProfilesByUserName(ProfileAuthenticationOption.All, name, 0, 10, out int total);
            Assert.Equal(name, found.Cast<ProfileInfo>().Single().UserName);
            // DeleteProfiles reports one deletion, and the user is gone as well.
            Assert.Equal(1, profiles.DeleteProfiles(new[] { name }));
            Assert.Null(membership.GetUser(name, false));
        }

        [Fact]
        public void The_admin_forms_add_a_user_and_edit_it()
        {
            var form = new NewUser { Name = "Ali", Surname = "Veli", Email = name + "@example.org", Password = "Sifre.1" };
            // HandleObject stores the form's user, which assigns the ID the edit form then loads.
            DBMapper.HandleObject(form.CurrentUser);
            var edit = new User { ID = form.CurrentUser.ID.ToString() };
            // A User form built from an ID string shows the stored values, here the surname saved
            // above.
            Assert.Equal("Veli", edit.Surname);
            edit.Email = "yeni-" + name + "@example.org";
            DBMapper.HandleObject(edit.CurrentUser);
            makm_user stored = Database.GetUser(edit.ID);
            Assert.Equal("yeni-" + name + "@example.org", stored.Email);
            // The password is stored in the same upper-case hex SHA-1 form as HashStringSHA1.
            Assert.Equal("B4D0FB6A22967077A3052FB674E7D08AD7B20B51", stored.Password); // SHA1 of "Sifre.1"
        }
    }
}
