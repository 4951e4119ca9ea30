/*
 * Reads and writes site data through AdminDa: a site version ID built from clock ticks, a
 * visitor's profile with roles and permissions, authorization data for pages, zones and parts, the
 * last sort number, and clipboard entries. Each query is stored text taken from HiddenStrings and
 * filled in with string.Format or string.Concat. String arguments placed in a query first pass
 * through EscapeSqlText. GetUserProfile depends on the other two user methods: it calls
 * GetUserRoles, may fill each role through GetRolePermissions, and then calls SetPermission to
 * pick the view mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using System.IO.Compression;
using System.Web.Hosting;
using System.Web;
using HtmlAgilityPack;
using System.Web.Security;
using Esnek.BLL;
using System.Configuration;
using System.Configuration.Provider;
using System.Security.Principal;
using System.Drawing.Imaging;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using SubSonic;
using System.Runtime.CompilerServices;

namespace Esnek.DAL
{

    public partial class ContentDataAccess
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSiteVersionID()
        {
            string query = HiddenStrings.Get(7458);
            // A null or empty result means no version ID is stored yet, so one is created and
            // written before it is returned.
            string result = (string)AdminDa.GetValue(query);

            if (string.IsNullOrEmpty(result))
            {
                DateTime dtNow = DateTime.Now;

                // Ticks count 100-nanosecond intervals, so the ID is a decimal digit string that
                // grows with local time.
                long currentVersion = dtNow.Ticks;

                result = currentVersion.ToString();
                query = string.Format(HiddenStrings.Get(7618), result);
                // Once the new ID is written, later calls read it back instead of making another.
                AdminDa.InsertData(query);
            }

            return result;
        }
		
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSiteVersionID()
        {
            // Unlike GetSiteVersionID, this writes a fresh tick-based ID on every call, without
            // reading first.
            DateTime dtNow = DateTime.Now;

            long currentVersion = dtNow.Ticks;

            string versionID = currentVersion.ToString();

            string query = string.Format(HiddenStrings.Get(7792), versionID);

            AdminDa.InsertData(query);
        }

        /// <summary>
        /// Get user's profile from the data source.
        /// </summary>
        /// <param name="UserName">Name of the user to get profile from</param>
        /// <returns>User profile object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserProfile GetUserProfile(string UserName)
        {
            // Every path returns a new profile. Anonymous and unknown users get Published mode and
            // one role whose permission set is empty.
            UserProfile userProfile = new UserProfile();

            // A null or empty name is treated as an anonymous visitor.
            if (UserName == null || UserName.Equals(""))
            {
                SetPermission(userProfile, ViewMode.Published);
                userProfile.Roles.Add(HiddenStrings.Get(8002), new HashSet<string>());
                return userProfile;
            }

            DataRow drUser = AdminDa.GetDataRow(string.Format(HiddenStrings.Get(8024), EscapeSqlText(UserName)));

            // GetDataRow gives null when no row matches the escaped name.
            if (drUser == null)
            {
                SetPermission(userProfile, ViewMode.Published);
                userProfile.Roles.Add(HiddenStrings.Get(8176), new HashSet<string>());
                return userProfile;
            }

            userProfile.UserSID = AdminDa.GetValue(drUser, HiddenStrings.Get(8198)).ToString();
            userProfile.UserName = UserName;
            userProfile.FullName = AdminDa.GetValue(drUser, HiddenStrings.Get(8206)).ToString();
            userProfile.Email = AdminDa.GetValue(drUser, HiddenStrings.Get(8218)).ToString();

            // With the configuration section present, each role's permission set is filled.
            // Without it, the sets from GetUserRoles stay empty.
            if (ConfigurationManager.GetSection(HiddenStrings.Get(8236)) != null)
            {
                userProfile.Roles = GetUserRoles(userProfile.UserSID);

                foreach (string role in userProfile.Roles.Keys)
                {
                    // This changes only the set a key points to, not the dictionary, so
                    // enumerating Keys is not disturbed.
                    userProfile.Roles[role].UnionWith(GetRolePermissions(role));
                }

                // Only users who hold one of these two roles get the view mode stored on their
                // row. Every other user is forced to Published.
                if ((userProfile.Roles.ContainsKey(HiddenStrings.Get(8342))) ||
                    (userProfile.Roles.ContainsKey(HiddenStrings.Get(8376))))
                {
                    // Enum.Parse throws ArgumentException when the stored text is not a ViewMode
                    // name.
                    SetPermission(userProfile, (ViewMode)Enum.Parse(typeof(ViewMode), AdminDa.GetValue(drUser, HiddenStrings.Get(8400)).ToString()));
                }
                else
                {
                    SetPermission(userProfile, ViewMode.Published);
                }
            }
            else
            {
                // Roles here keep empty permission sets, because GetRolePermissions is not called.
                userProfile.Roles = GetUserRoles(userProfile.UserSID);

                if ((userProfile.Roles.ContainsKey(HiddenStrings.Get(8264))) ||
                    (userProfile.Roles.ContainsKey(HiddenStrings.Get(8298))))
                {
                    SetPermission(userProfile, (ViewMode)Enum.Parse(typeof(ViewMode), AdminDa.GetValue(drUser, HiddenStrings.Get(8322)).ToString()));
                }
                else
                {
                    SetPermission(userProfile, ViewMode.Published);
                }
            }

            return userProfile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, HashSet<string>> GetUserRoles(string UserID)
        {
            string query = string.Format(HiddenStrings.Get(8420), EscapeSqlText(UserID));

            DataTable dtRoles = GetTabularData(query);

            // A null table or zero rows gives an empty dictionary, never null.
            if (dtRoles != null && dtRoles.Rows.Count > 0)
            {
                Dictionary<string, HashSet<string>> roles = new Dictionary<string, HashSet<string>>();

                foreach(DataRow roleDR in dtRoles.Rows)
                {
                    // Dictionary.Add throws ArgumentException if two rows carry the same role
                    // name.
                    roles.Add(roleDR[HiddenStrings.Get(8530)].ToString(), new HashSet<string>());
                }

                return roles;
            }

            return new Dictionary<string, HashSet<string>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HashSet<string> GetRolePermissions(string RoleName)
        {
            string query = string.Format(HiddenStrings.Get(8542), EscapeSqlText(RoleName));

            DataTable dtRolePermissions = GetTabularData(query);

            if (dtRolePermissions != null && dtRolePermissions.Rows.Count > 0)
            {
                HashSet<string> permissions = new HashSet<string>();

                foreach(DataRow drPermission in dtRolePermissions.Rows)
                {
                    // HashSet.Add ignores a permission already present, so duplicate rows
                    // collapse.
                    permissions.Add(drPermission[HiddenStrings.Get(8680)].ToString());
                }

                return permissions;
            }

            return new HashSet<string>();
        }

		#region ----------------------- CONTENT SECURITY --------------------------

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetObjectAuthorizationString(ObjectTypes ObjectType, string ObjectID)
		{
			string query = string.Empty;

			// Page, Zone and Part each build an escaped query. User returns fixed stored text
			// without querying. Any other value leaves the query empty before GetValue.
			switch (ObjectType)
			{
				case ObjectTypes.Page:
					query = string.Format(HiddenStrings.Get(8704), EscapeSqlText(ObjectID));
					break;
				case ObjectTypes.Zone:
					query = string.Format(HiddenStrings.Get(8896), EscapeSqlText(ObjectID));
					break;
				case ObjectTypes.Part:
					query = string.Format(HiddenStrings.Get(9254), EscapeSqlText(ObjectID));
					break;
				case ObjectTypes.User:
					return HiddenStrings.Get(9788);
			}

			return (string)AdminDa.GetValue(query);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectAuthorizationData GetObjectAuthorizationData(ObjectTypes ObjectType, string ObjectID, string TemplateName)
        {
            string query = string.Empty;

            switch (ObjectType)
            {
                case ObjectTypes.Page:
                    query = string.Format(HiddenStrings.Get(9794), EscapeSqlText(ObjectID));
                    break;
                case ObjectTypes.Zone:
                    query = string.Format(HiddenStrings.Get(10084), EscapeSqlText(ObjectID));
                    break;
                case ObjectTypes.Part:
                    query = string.Format(HiddenStrings.Get(10540), EscapeSqlText(ObjectID));
                    break;
                case ObjectTypes.User:
                    // Users carry no authorization rows, so both arguments are null.
                    return new ObjectAuthorizationData(null, null);
            }

            // The template name is handed to ObjectAuthorizationData together with the query
            // result.
            return new ObjectAuthorizationData(AdminDa.GetData(query), TemplateName);
        }
        #endregion

		#region ------ Utilities ------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLastSortNo(string parentPath, ObjectTypes ObjectType)
        {
            string query = "";

            // Only Page builds a query; every other type gives null at once.
            switch (ObjectType)
            {
                case ObjectTypes.Page:
                    query = string.Format(HiddenStrings.Get(11172));
                    break;
                default:
                    return null;
            }

            return (string)AdminDa.GetValue(query);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void SetClipboardData(string UserName, string ObjectType, string ClipboardData, ClipboardOperationTypes ClipboardOperationType)
        {
            string query = "";

			string[] parameters = new string[7];

			// The seven pieces are joined in this order: stored text, operation, object type,
			// data, stored text, user name, stored text.
			parameters[0] = HiddenStrings.Get(11668);
			// The operation is an enum member name from ToString, so it is not escaped.
			parameters[1] = ClipboardOperationType.ToString();
			parameters[2] = EscapeSqlText(ObjectType);
			parameters[3] = EscapeSqlText(ClipboardData);
			parameters[4] = HiddenStrings.Get(11750);
			parameters[5] = EscapeSqlText(UserName);
			parameters[6] = HiddenStrings.Get(11794);

            query = string.Concat(parameters);

            AdminDa.InsertData(query);
        }

        private static string EscapeSqlText(string value)
        {
            // Doubling each single quote keeps text inside a quoted SQL literal, e.g. it's becomes
            // it''s. Null stays null, and string.Format renders it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

    }
}
