/*
 * Reads and writes membership users and their role links in a SQLite database whose connection
 * string comes from the "SqlServices" entry in configuration. The public static methods build
 * parameterized SQL and pass it to a few private helpers. Each helper opens its own connection,
 * runs one command and closes it, so no connection or transaction spans two calls. The static
 * fields set in the static constructor are shared by every caller. UserContainerName narrows the
 * queries that filter on the Users title column, and each of those queries also accepts rows
 * titled 'britero_admins'. Read helpers turn an empty result into null, scalar helpers turn a null
 * result into an empty string, and callers test for those values.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Configuration.Provider;
using System.Data.SQLite;
using System.Security.Cryptography;
using System.Text;
using Esnek.DAL.Membership.Items;
using Esnek.BLL;

namespace Esnek.DAL.Membership
{
    public static class BriteroMembershipDataAccess
    {
        //variables
        private static string UserContainerName_Field;
        /// <summary>
        /// Fallback role list returned by DefaultRoles when the "UseDatabaseRoles" resource is
        /// absent.
        /// </summary>
        private static string[] DefaultRoles_Field;
        private static string[] UserCondition;
        private static string[] SuperUserCondition;
        /// <summary>
        /// Read once in the static constructor, and reused by every helper to open a new connection
        /// per call.
        /// </summary>
        private static string ConnectionString;

        /// <summary>
        /// Runs once, before the first member of the class is used. If the "SqlServices" entry is
        /// missing, indexing ConnectionStrings yields null and reading ConnectionString throws.
        /// That surfaces as a TypeInitializationException, and the class cannot be used afterwards.
        /// </summary>
        static BriteroMembershipDataAccess()
        {
            UserContainerName = "britero_users";
            DefaultRoles_Field = new string[] { "Administrator", "Administrator", "Editor" };
            UserCondition = new string[] { "1" };
            SuperUserCondition = new string[] { "1" };
            ConnectionString = ConfigurationManager.ConnectionStrings["SqlServices"].ConnectionString.ToString();
        }

        /// <summary>
        /// Backed by a static field, so setting it changes the container filter for every later
        /// query from every caller, not just the current one.
        /// </summary>
        public static string UserContainerName
        {
            get { return UserContainerName_Field; }
            set { UserContainerName_Field = value; }
        }
        /// <summary>
        /// Computed on each read rather than cached, so a change to the Roles table or to the
        /// resource shows on the next access.
        /// </summary>
        public static string[] DefaultRoles
        {
            get
            {
                string[] result;
                DataTable dt;
                // Only the presence of the resource is tested. Any non-null value, whatever its
                // text, switches to database roles.
                if (CommonMethods.GetGlobalResource("UseDatabaseRoles") != null)
                {
                    // ExecuteTable returns null when Roles has no rows. The ?? replaces that with
                    // an empty table, so the result is a zero-length array rather than null.
                    dt = ExecuteTable(@"SELECT Roles.[title] FROM Roles") ?? new DataTable();
                    result = new string[dt.Rows.Count];
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        result[i] = dt.Rows[i]["title"].ToString();
                    }
                }
                else
                {
                    // Returns the static array itself, not a copy, so a caller that changes an
                    // element changes what every later call sees.
                    result = DefaultRoles_Field;
                }
                return result;
            }
        }

        //methods
        #region "users"

        //Users
        public  static Esnek.DAL.Membership.Items.User CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey)
        {
            // One timestamp is taken so that the login, activity, password-change and creation
            // dates of a new user are identical.
            DateTime ts = DateTime.Now;
            Esnek.DAL.Membership.Items.User item;
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            string queryStr;
            if (CheckForDBExistence(username))
            {
                throw new ArgumentException("The user name is not valid.", "username");
            }
            item = new Esnek.DAL.Membership.Items.User();
            item.Title = username;
            item.Name = username;
            // The hash comes back as hex text. An MD5 digest is 16 bytes, which is 32 hex
            // characters, and that is the form SaveUserData's regex treats as already hashed.
            item.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5");
            item.Email = email;
            item.PasswordQuestion = passwordQuestion;
            item.PasswordAnswer = passwordAnswer;
            item.IsApproved = isApproved;
            // The title column receives the container name, while @user_name fills both name and
            // user_name. The trailing SELECT last_insert_rowid() runs in the same command and on
            // the same connection as the INSERT, so it returns the id of this new row.
            queryStr = @"INSERT INTO [Users]([title],[name],[user_name],[password],[Email],[LastLoginDate],[LastActivityDate],[LastPasswordChangedDate],[CreationDate],[LastLockoutDate]) VALUES(@title,@user_name,@user_name,@password,@Email,@LastLoginDate,@LastActivityDate,@LastPasswordChangedDate,@CreationDate,@LastLockoutDate); SELECT last_insert_rowid();";
            parameters.Add(new SQLiteParameter("@title", UserContainerName));
            parameters.Add(new SQLiteParameter("@user_name", username));
            parameters.Add(new SQLiteParameter("@password", item.Password));
            parameters.Add(new SQLiteParameter("@Email", email));
            parameters.Add(new SQLiteParameter("@LastLoginDate", ts));
            parameters.Add(new SQLiteParameter("@LastActivityDate", ts));
            parameters.Add(new SQLiteParameter("@LastPasswordChangedDate", ts));
            parameters.Add(new SQLiteParameter("@CreationDate", ts));
            // The lockout date is stored as DateTime.MinValue rather than the creation timestamp.
            parameters.Add(new SQLiteParameter("@LastLockoutDate", DateTime.MinValue));
            // ExecuteScalar returns the new row id as text, or "" if the batch produced no value.
            item.ID = ExecuteScalar(queryStr, parameters);
            // An empty id means no row id came back, and the caller receives null instead of a
            // half-filled user.
            return item.ID != "" ? item : null;
        }
        public static Esnek.DAL.Membership.Items.User GetUser(string username)
        {
            // Defaults userIsOnline to true, so a plain lookup by name also stamps
            // LastActivityDate.
            return GetUser(username, true);
        }
        public static Esnek.DAL.Membership.Items.User GetUser(string username, bool userIsOnline)
        {
            Esnek.DAL.Membership.Items.User item;
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            string queryStr;
            DataRow dr;
            queryStr = string.Empty;
            parameters.Add(new SQLiteParameter("@username", username));
            // The UPDATE is placed before the SELECT in the same command text, so the row that is
            // read back already carries the new activity time.
            if (userIsOnline)
            {
                parameters.Add(new SQLiteParameter("@LastActivityDate", DateTime.Now));
                queryStr = @"UPDATE Users SET [LastActivityDate]=@LastActivityDate WHERE Users.[user_name]=@username;";
            }
            // Appended with +=, so it follows the UPDATE when there is one. Unlike the other
            // lookups, this query has no container filter.
            queryStr += @"SELECT Users.* FROM Users WHERE Users.[user_name]=@username";
            // ExecuteRow gives only the first matching row, or null when there is none.
            dr = ExecuteRow(queryStr, parameters);
            if (dr != null)
            {
                item = new Esnek.DAL.Membership.Items.User();
                item.ID = dr["id"].ToString();
                item.Name = dr["name"].ToString();
                item.Email = dr["Email"].ToString();
                item.Password = dr["password"].ToString();
                // The four date columns must hold values. Convert.ToDateTime on a DBNull throws
                // InvalidCastException.
                item.LastActivityDate = Convert.ToDateTime(dr["LastActivityDate"]);
                item.LastLoginDate = Convert.ToDateTime(dr["LastLoginDate"]);
                item.LastPasswordChangedDate = Convert.ToDateTime(dr["LastPasswordChangedDate"]);
                item.LastLockoutDate = Convert.ToDateTime(dr["LastLockoutDate"]);
                // A NULL ViewMode falls back to Published. Otherwise the stored integer is cast
                // directly to the enum.
                item.ViewMode = dr["ViewMode"] == DBNull.Value ? ViewMode.Published : (ViewMode)Convert.ToInt32(dr["ViewMode"]);
                item.ClipboardData = dr["ClipboardData"].ToString();
                // Role rows are found through the link table using the numeric id just read, not
                // the user name.
                queryStr = @"SELECT Roles.*, user_name, [password] FROM UsersInRoles LEFT JOIN Roles ON Roles.id=UsersInRoles.roleID LEFT JOIN Users ON Users.id=UsersInRoles.memberID WHERE Users.id=@id";
                parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter("@id", item.ID));
                DataTable dt = ExecuteTable(queryStr, parameters);
                // ExecuteTable returns null for a user with no role links, in which case Roles is
                // left untouched.
                if (dt != null)
                {
                    foreach (DataRow drTmp in dt.Rows)
                    {
                        item.Roles.Add(drTmp["title"].ToString());
                    }
                }
            }
            else
            {
                item = null;
            }
            return item;
        }
        /// <summary>
        /// Looks a user up by numeric id without updating LastActivityDate. ViewMode and
        /// ClipboardData are not set here, unlike the name overload.
        /// </summary>
        public static Esnek.DAL.Membership.Items.User GetUser(int _userId)
        {
            Esnek.DAL.Membership.Items.User item;
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            string queryStr;
            DataRow dr;
            queryStr = @"SELECT Users.* FROM Users WHERE Users.[id]=@_userId";
            // The id is bound as text, and SQLite's type affinity lets it compare against the id
            // column.
            parameters.Add(new SQLiteParameter("@_userId", _userId.ToString()));
            dr = ExecuteRow(queryStr, parameters);
            if (dr != null)
            {
                item = new Esnek.DAL.Membership.Items.User();
                item.ID = dr["id"].ToString();
                item.Name = dr["name"].ToString();
                item.Email = dr["Email"].ToString();
                item.Password = dr["password"].ToString();
                item.LastActivityDate = Convert.ToDateTime(dr["LastActivityDate"]);
                item.LastLoginDate = Convert.ToDateTime(dr["LastLoginDate"]);
                item.LastPasswordChangedDate = Convert.ToDateTime(dr["LastPasswordChangedDate"]);
                item.LastLockoutDate = Convert.ToDateTime(dr["LastLockoutDate"]);
                queryStr = @"SELECT Roles.*, user_name, [password] FROM UsersInRoles LEFT JOIN Roles ON Roles.id=UsersInRoles.roleID LEFT JOIN Users ON Users.id=UsersInRoles.memberID WHERE Users.id=@_userId";
                parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter("@_userId", item.ID));
                DataTable dt = ExecuteTable(queryStr, parameters);
                if (dt != null)
                {
                    foreach (DataRow drTmp in dt.Rows)
                    {
                        item.Roles.Add(drTmp["title"].ToString());
                    }
                }
            }
            else
            {
                item = null;
            }
            return item;
        }
        public static IList<Esnek.DAL.Membership.Items.User> GetUsers(string username)
        {
            return null;
        }
        /// <summary>
        /// Matches e-mail without regard to case by applying SQLite lower() to both sides. That
        /// built-in function folds only ASCII letters.
        /// </summary>
        public static IList<Esnek.DAL.Membership.Items.User> GetUsersByEmail(string email)
        {
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("@email", email));
            parameters.Add(new SQLiteParameter("@containerUserName", UserContainerName));
            string queryStr = @"SELECT * FROM Users WHERE lower(Email)=lower(@email) AND (Users.[title]=@containerUserName OR (Users.[title]='britero_admins'))"; 
            DataTable dt = ExecuteTable(queryStr, parameters);
            IList<Esnek.DAL.Membership.Items.User> list;
            // Returns an empty list, never null, when nothing matches.
            if (dt!=null)
            {
                list = new List<Esnek.DAL.Membership.Items.User>();
                foreach (DataRow drTmp in dt.Rows)
                {
                    Esnek.DAL.Membership.Items.User item = new Esnek.DAL.Membership.Items.User();
                    item.ID = drTmp["id"].ToString();
                    item.Name = drTmp["name"].ToString();
                    item.Email = drTmp["Email"].ToString();
                    item.Password = drTmp["password"].ToString();
                    list.Add(item);
                }
            }
            else
            {
                list = new List<Esnek.DAL.Membership.Items.User>();
            }
            return list;
        }
        /// <summary>
        /// Builds MembershipUser objects for every user in the container or titled
        /// 'britero_admins', tagging each one with the given provider name.
        /// </summary>
        public static MembershipUserCollection GetAllUsers(string providerName)
        {
            MembershipUserCollection users;
            string queryStr;
            DataTable dt;
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            queryStr = @"SELECT Users.id, Users.name, Users.user_name,Users.IsApproved, Users.comment,
LastLoginDate, LastActivityDate, CreationDate, [password], Email,Users.lastlockoutdate FROM Users WHERE Users.[title]=@containerUserName or (Users.[title]='britero_admins')";
            parameters.Add(new SQLiteParameter("@containerUserName", UserContainerName));
            dt = ExecuteTable(queryStr, parameters);
            // Created before the null check, so the caller receives an empty collection when the
            // query returns no rows.
            users = new MembershipUserCollection();
            if (dt != null)
            {
                users = new MembershipUserCollection();
                foreach (DataRow dr in dt.Rows)
                {
                    Esnek.DAL.Membership.Items.User user = new Esnek.DAL.Membership.Items.User();
                    user.ID = dr["id"].ToString();
                    // Name is filled from the user_name column here, whereas the GetUser overloads
                    // read the name column.
                    user.Name = dr["user_name"].ToString();
                    user.Email = dr["Email"].ToString();
                    user.Password = dr["password"].ToString();
                    user.LastLoginDate = Convert.ToDateTime(dr["LastLoginDate"]);
                    user.LastActivityDate = Convert.ToDateTime(dr["LastActivityDate"]);
                    user.LastLockoutDate = Convert.ToDateTime(dr["LastLockoutDate"]);
                    // Each row is converted through User.GetMembershipUser before it is added.
                    // Only the columns selected above are filled before that conversion.
                    users.Add(user.GetMembershipUser(providerName));
                }
            }
            return users;
        }
        public static string[] GetRolesForUser(string username)
        {
            List<string> roles;
            string queryStr;
            DataTable dt;
            string[] list;
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            roles = new List<string>();
            // Inner joins drop link rows whose role or user no longer exists, so only resolvable
            // role titles come back. The title is aliased as RoleTitle.
            queryStr = @"SELECT Users.user_name, Users.password, Roles.title AS RoleTitle
FROM UsersInRoles INNER JOIN Roles ON Roles.id = UsersInRoles.roleID INNER JOIN Users ON Users.id = UsersInRoles.memberID WHERE Users.user_name =@_username And (Users.[title]=@containerUserName Or (Users.[title]='britero_admins'))";
            parameters.Add(new SQLiteParameter("@_username", username));
            parameters.Add(new SQLiteParameter("@containerUserName", UserContainerName));
            dt = ExecuteTable(queryStr, parameters);
            if (dt != null)
            {
                foreach (DataRow drTmp in dt.Rows)
                {
                    roles.Add(drTmp["RoleTitle"].ToString());
                }
            }
            // An empty array is returned, not null, when the user has no roles or is outside the
            // container.
            list = roles.ToArray();
            return list;
        }
        public static string[] GetUsersInRole(string roleName)
        {
            List<string> userNames;
            string queryStr;
            string[] list;
            DataTable dt;
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            userNames = new List<string>();
            // Returns the user_name of every linked user whose title is the container name or
            // 'britero_admins', for the single role title given.
            queryStr = @"SELECT Users.user_name FROM UsersInRoles INNER JOIN Roles ON Roles.ID = UsersInRoles.roleid INNER JOIN Users ON Users.ID = UsersInRoles.memberid WHERE ((Roles.title =@roleName)) AND ((Users.[title]=@containerUserName) OR ((Users.[title]='britero_admins')))";
            parameters.Add(new SQLiteParameter("@roleName", roleName));
            parameters.Add(new SQLiteParameter("@containerUserName", UserContainerName));
            dt = ExecuteTable(queryStr, parameters);
            if (dt != null)
            {
                foreach (DataRow drTmp in dt.Rows)
                {
                    userNames.Add(drTmp["user_name"].ToString());
                }
            }
            if(userNames.Count==0)
            {
                // The caller gets an empty array rather than null when the role has no members.
                list = new string[0];
            }
            else
            {
                list = userNames.ToArray();
            }
            return list;
        }
        /// <summary>
        /// The Users row is removed first. ExecuteQuery throws if no user row matched the id, and
        /// in that case the role links are not touched.
        /// </summary>
        public static void Delete(Esnek.DAL.Membership.Items.User user)
        {
            string queryStr;
            List<SQLiteParameter> parameters;
            queryStr = @"DELETE FROM Users WHERE id = @id;";
            parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("@id", user.ID));
            ExecuteQuery(queryStr, parameters);
            queryStr = @"DELETE FROM UsersInRoles WHERE memberId = @id;";
            parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("@id", user.ID));
            // Passing ignoreResult true means a user with no role links does not cause an
            // exception.
            ExecuteNonQuery(queryStr, parameters, true);
        }
        public static void SaveUserData(Esnek.DAL.Membership.Items.User item)
        {
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            string queryStr;
            Regex r;
            // Exactly 32 hex digits, the shape of the hex MD5 text produced elsewhere in this
            // class. A password already in that form is stored as is, and anything else is hashed
            // first.
            r = new Regex(@"^[0-9a-fA-F]{32}$");
            if (!r.IsMatch(item.Password))
            {
                // The caller's item is changed in place, so after saving, item.Password holds the
                // hash and no longer the plain text.
                item.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(item.Password, "MD5");
            }
            parameters.Add(new SQLiteParameter("@id", item.ID));
            parameters.Add(new SQLiteParameter("@name", item.Name));
            parameters.Add(new SQLiteParameter("@password", item.Password));
            parameters.Add(new SQLiteParameter("@Email", item.Email));
            parameters.Add(new SQLiteParameter("@LastActivityDate", item.LastActivityDate));
            parameters.Add(new SQLiteParameter("@LastLoginDate", item.LastLoginDate));
            parameters.Add(new SQLiteParameter("@LastPasswordChangedDate", item.LastPasswordChangedDate));
            parameters.Add(new SQLiteParameter("@LastLockoutDate", item.LastLockoutDate));
            parameters.Add(new SQLiteParameter("@ViewMode", item.ViewMode));
            parameters.Add(new SQLiteParameter("@ClipboardData", item.ClipboardData));
            queryStr = @"UPDATE [Users] SET [name]=@name,[password]=@password,[Email]=@Email,[LastActivityDate]=@LastActivityDate,[LastLoginDate]=@LastLoginDate,[LastPasswordChangedDate]=@LastPasswordChangedDate,[LastLockoutDate]=@LastLockoutDate,[ViewMode]=@ViewMode,[ClipboardData]=@ClipboardData WHERE [id]=@id";
            // ExecuteQuery throws SQLiteException when no row has the given id, so saving an
            // unsaved user fails rather than inserting one.
            ExecuteQuery(queryStr, parameters);
        }
        #endregion
        #region "roles"
        //Roles
        public static void SaveUserRoles(Esnek.DAL.Membership.Items.User item)
        {
            string queryStr;
            IList<string> roleNames;
            List<SQLiteParameter> parameters;
            int i = 0;
            queryStr = "DELETE FROM UsersInRoles WHERE memberid = @id";
            parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("@id", item.ID));
            // With ignoreResult true, a user who had no links does not throw.
            ExecuteNonQuery(queryStr, parameters, true);
            queryStr = "";
            parameters = new List<SQLiteParameter>();
            // @id is added once and shared by every INSERT in the batch.
            parameters.Add(new SQLiteParameter("@id", item.ID));
            roleNames = item.Roles;
            foreach (string t in roleNames)
            {
                // The counter numbers each role parameter. For Roles ["Editor","Admin"] the batch
                // holds two INSERTs that use @roleName1 and @roleName2.
                i++;
                // INSERT…SELECT links only titles that exist in Roles. An unknown title inserts
                // nothing instead of failing on its own.
                queryStr += @"INSERT INTO UsersInRoles (memberid, roleid) SELECT @id, Roles.id FROM Roles WHERE Roles.[title]=@roleName" + i.ToString() + ";";
                parameters.Add(new SQLiteParameter("@roleName" + i.ToString(), t));
            }
            // An empty role list leaves queryStr empty, so the user simply ends up with no roles.
            if (queryStr != "")
            {
                // ExecuteQuery counts rows across the whole batch and throws if none was inserted,
                // which happens when no name matched a role. The delete above already ran on a
                // separate connection, so the two steps are not one transaction.
                ExecuteQuery(queryStr, parameters);
            }
        }
        public static bool IsUserInRole(string username, string roleName)
        {
            string queryStr;
            queryStr = @"SELECT Roles.[title] from Roles left join UsersInRoles on UsersInRoles.roleId=Roles.id left join Users on Users.id = UsersInRoles.memberid WHERE Users.[user_name]=@username AND Roles.[title]=@roleName AND (Users.[title]=@containerUserName Or (Users.[title]='britero_admins'))";

            string result= ExecuteScalar(queryStr, new List<SQLiteParameter>() {
                new SQLiteParameter("@username", username),
                new SQLiteParameter("@roleName", roleName),
                new SQLiteParameter("@containerUserName", UserContainerName)
            });
            // ExecuteScalar returns "" when no row matched, so any returned title means the user
            // holds the role.
            return result != "";
        }
        public static void AddUsersToRoles(string[] usernames, string[] roleNames)
        {

        }
        /// <summary>
        /// Removes every pairing of the given users with the given roles in one DELETE, covering
        /// the full cross product of the two lists.
        /// </summary>
        public static void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            StringBuilder sb;
            StringBuilder sw;
            string queryStr;
            List<SQLiteParameter> parameters;
            int i;
            // Both lists must be non-empty. This guard also ensures each loop below appends at
            // least once before its trailing ", " is cut off.
            if (usernames.Length != 0 && roleNames.Length != 0)
            {
                parameters = new List<SQLiteParameter>();
                // One counter serves both loops so that every parameter name is unique. Usernames
                // ["a","b"] and roles ["r"] give @username1, @username2 and @roleName3.
                i = 0;
                sb = new StringBuilder();
                sw = new StringBuilder();
                foreach (String u in usernames)
                {
                    i++;
                    parameters.Add(new SQLiteParameter("@username" + i.ToString(), u));
                    sb.Append("@username" + i.ToString() + ", ");
                }
                // Drops the final ", ", turning "@username1, @username2, " into "@username1,
                // @username2".
                sb.Length -= 2;
                foreach (String r in roleNames)
                {
                    i++;
                    parameters.Add(new SQLiteParameter("@roleName" + i.ToString(), r));
                    sw.Append("@roleName" + i.ToString() + ", ");
                }
                sw.Length -= 2;
                // Only placeholder names are formatted into the SQL. The user and role values
                // themselves travel as parameters.
                queryStr = string.Format("DELETE FROM UsersInRoles WHERE memberId IN (SELECT Users.id FROM Users WHERE Users.[user_name] IN ({0})) AND roleId IN (SELECT Roles.id FROM Roles WHERE Roles.[title] IN ({1}))", sb.ToString(), sw.ToString());
                // Throws SQLiteException if no link row was deleted.
                ExecuteQuery(queryStr, parameters);
            }
        }
        #endregion

        //helper methods
        public static String HashStringSHA1(String plainText)
        {
            byte[] b;
            String result;
            HashAlgorithm hash = new SHA1CryptoServiceProvider();
            b = Encoding.UTF8.GetBytes(plainText);
            b = hash.ComputeHash(b);
            // BitConverter writes bytes as uppercase pairs joined by dashes, such as "AB-CD".
            // Removing the dashes leaves 40 hex characters for SHA-1.
            result = BitConverter.ToString(b).Replace("-", "");
            return result;
        }
        public static String HashStringSHA256(String plainText)
        {
            byte[] b;
            String result;
            HashAlgorithm hash = new SHA256Managed();
            b = Encoding.UTF8.GetBytes(plainText);
            b = hash.ComputeHash(b);
            // Gives 64 uppercase hex characters, since a SHA-256 digest is 32 bytes.
            result = BitConverter.ToString(b).Replace("-", "");
            return result;
        }
        static string[] GetStringArray(StringCollection col)
        {
            string[] result;
            // A null collection yields an empty array rather than null.
            if (col != null)
            {
                result = new string[col.Count];
                for (int i = 0; i < col.Count; i++)
                {
                    result[i]=col[i];
                }
            }
            else
            {
                result = new string[] { };
            }
            return result;
        }
        static bool CheckForDBExistence(string providerName)
        {
            bool databaseExists = false;
            return databaseExists;
        }
        /// <summary>
        /// Every helper from here down opens and disposes its own connection, so a call never sees
        /// uncommitted work from another call.
        /// </summary>
        static DataTable ExecuteTable(string queryStr)
        {
            DataTable dt = new DataTable();
            using (SQLiteConnection con = new SQLiteConnection(ConnectionString))
            {
                con.Open();
                using (SQLiteDataAdapter adp = new SQLiteDataAdapter(queryStr, con))
                {
                    adp.Fill(dt);
                }
            }
            // Zero rows become null rather than an empty table, so each caller has to check for
            // null.
            return dt.Rows.Count == 0 ? null : dt;
        }
        static DataRow ExecuteRow(string queryStr)
        {
            DataTable dt = new DataTable();
            using (SQLiteConnection con = new SQLiteConnection(ConnectionString))
            {
                con.Open();
                using (SQLiteDataAdapter adp = new SQLiteDataAdapter(queryStr, con))
                {
                    adp.Fill(dt);
                }
            }
            // Only the first row is returned, and any further rows are discarded.
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }
        static DataTable ExecuteTable(string queryStr, List<SQLiteParameter> parameters)
        {
            DataTable dt = new DataTable();
            using (SQLiteConnection con = new SQLiteConnection(ConnectionString))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    // The caller's parameter objects are attached to this command, and the list is
                    // built fresh for each query.
                    cmd.Parameters.AddRange(parameters.ToArray());
                    cmd.CommandText = queryStr;
                    using (SQLiteDataAdapter adp = new SQLiteDataAdapter(cmd))
                    {
                        adp.Fill(dt);
                    }
                }
            }
            // Like the overload without parameters, this returns null when there are no rows.
            return dt.Rows.Count == 0 ? null : dt;
        }
        static DataRow ExecuteRow(string queryStr, List<SQLiteParameter> parameters)
        {
            DataTable dt = new DataTable();
            using (SQLiteConnection con = new SQLiteConnection(ConnectionString))
            {
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.Parameters.AddRange(parameters.ToArray());
                    cmd.CommandText = queryStr;
                    using (SQLiteDataAdapter adp = new SQLiteDataAdapter(cmd))
                    {
                        adp.Fill(dt);
                    }
                }
            }
            // Returns null when no row matched, which the GetUser overloads use to mean no such
            // user.
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }
        static void ExecuteQuery(string queryStr)
        {
            using (SQLiteConnection con = new SQLiteConnection(ConnectionString))
            {
                con.Open();
                SQLiteCommand cmd;
                cmd = new SQLiteCommand(queryStr, con);
                // An affected count below 1 is treated as failure. For a multi-statement batch the
                // count is the sum across all statements.
                if (cmd.ExecuteNonQuery() < 1)
                {
                    throw new SQLiteException();
                }
            }
        }
        static void ExecuteQuery(string queryStr, List<SQLiteParameter> parameters)
        {
            using (SQLiteConnection con = new SQLiteConnection(ConnectionString))
            {
                con.Open();
                SQLiteCommand cmd;
                cmd = new SQLiteCommand(queryStr, con);
                cmd.Parameters.AddRange(parameters.ToArray());
                // Same rule as above: a statement or batch that changes no rows throws
                // SQLiteException.
                if (cmd.ExecuteNonQuery() < 1)
                {
                    throw new SQLiteException();
                }
            }
        }
        /// <summary>
        /// With ignoreResult true, the affected count is not checked. With false, it delegates to
        /// ExecuteQuery, which throws when no row changed.
        /// </summary>
        static void ExecuteNonQuery(string queryStr, List<SQLiteParameter> parameters, bool ignoreResult)
        {
            if (ignoreResult)
            {
                using (SQLiteConnection con = new SQLiteConnection(ConnectionString))
                {
                    con.Open();
                    SQLiteCommand cmd;
                    cmd = con.CreateCommand();
                    cmd.CommandText = queryStr;
                    cmd.Parameters.AddRange(parameters.ToArray());
                    cmd.ExecuteNonQuery();
                }
            }
            else
            {
                ExecuteQuery(queryStr, parameters);
            }
        }
        static string ExecuteScalar(string queryStr)
        {
            object o;
            using (SQLiteConnection con = new SQLiteConnection(ConnectionString))
            {
                SQLiteCommand cmd;
                con.Open();
                cmd = new SQLiteCommand(queryStr, con);
                o = cmd.ExecuteScalar();
                // ExecuteScalar yields the first column of the first row. No row gives "", and a
                // DBNull value also prints as "".
                return o == null ? "" : o.ToString();
            }
        }
        static string ExecuteScalar(string queryStr, List<SQLiteParameter> parameters)
        {
            object o;
            using (SQLiteConnection con = new SQLiteConnection(ConnectionString))
            {
                SQLiteCommand cmd;
                con.Open();
                cmd = new SQLiteCommand(queryStr, con);
                cmd.Parameters.AddRange(parameters.ToArray());
                o = cmd.ExecuteScalar();
                // The value is read and converted before the using block disposes the connection.
                return o == null ? "" : o.ToString();
            }
        }
    }
}
