/*
 * Serves ASP.NET profile values straight from the membership user record rather than from a
 * separate profile store. Reads and writes both go through GetUser, which looks up the user named
 * in the settings context and creates a record for an authenticated name that has none yet. Each
 * profile property is matched by name, through reflection, to a public property of User. Deleting
 * and finding profiles work on whole user records, while the inactive-profile queries only trace a
 * warning and report nothing.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Profile;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;

using Esnek.DAL.Membership.Items;

namespace Esnek.DAL.Membership
{
	public class BriteroProfileProvider : ProfileProvider
	{
		#region Privates
		private string _ApplicationName;
		#endregion

		public BriteroProfileProvider()
		{
			_ApplicationName = Constant.APPLICATION_NAME;
		}

		#region Implementations

		public override string ApplicationName
		{
			get { return _ApplicationName; }
			set { _ApplicationName = value; }
		}

		/// <summary>
		/// Returns null for an empty user name, or for an unknown name whose context does not mark
		/// it authenticated. An authenticated newcomer gets a new record with empty strings in the
		/// other fields, so the first profile read for a logged-in user also creates that user.
		/// </summary>
		private User GetUser(SettingsContext context)
		{
			User result = null;
			string userName = (string)context[Constant.USER];
			if (!String.IsNullOrEmpty(userName))
			{
				result = BriteroMembershipDataAccess.GetUser(userName);
				if (null == result)
				{
					bool? authenticated = (bool?)context[Constant.AUTHENTICATED];
					if (authenticated.GetValueOrDefault())
					{
						result = BriteroMembershipDataAccess.CreateUser(userName, String.Empty, String.Empty, String.Empty, String.Empty, false, null);
					}
				}
			}
			return result;
		}

		public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection requestedProperties)
		{
			SettingsPropertyValueCollection result = new SettingsPropertyValueCollection();

			if (requestedProperties.Count > 0)
			{
				User user = GetUser(context);

				if (user != null)
				{
					foreach (SettingsProperty setting in requestedProperties)
					{
						// A value is read from the user's property of the same name; a property the
						// user does not have keeps its default.
						SettingsPropertyValue value = new SettingsPropertyValue(setting);
						PropertyInfo member = typeof(User).GetProperty(setting.Name);
						if (member != null)
						{
							value.PropertyValue = member.GetValue(user, null);
							value.IsDirty = false;
						}
						result.Add(value);
					}
				}
				else
				{
					// With no user record, only properties whose attributes carry the
					// allow-anonymous flag set to true are returned, each at its default value;
					// the rest are left out of the result.
					foreach (SettingsProperty setting in requestedProperties)
					{
						bool? allowAnonymous = (bool?)setting.Attributes[Constant.ALLOW_ANONYMOUS];

						if (!allowAnonymous.GetValueOrDefault())
							continue;

						result.Add(new SettingsPropertyValue(setting));
					}
				}
			}

			return result;
		}

		public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection propertiesToChange)
		{
			if (propertiesToChange.Count > 0)
			{
				User user = GetUser(context);

				if (null != user)
				{
					// Changed values are copied onto the user's properties of the same name, then the
					// whole user record is saved; nothing is saved when no user can be found or created.
					foreach (SettingsPropertyValue value in propertiesToChange)
					{
						PropertyInfo member = typeof(User).GetProperty(value.Name);
						// Unchanged values are skipped, so a property that was only read does not
						// overwrite the stored field; a name with no matching User property is
						// ignored.
						if (value.IsDirty && member != null)
							member.SetValue(user, value.PropertyValue, null);
					}
					// The save runs once per call, even when no value was dirty.
					BriteroMembershipDataAccess.SaveUserData(user);
				}
			}
		}

		/// <summary>
		/// Only traces a warning and reports that nothing was deleted.
		/// </summary>
		public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
		{
			Trace.TraceWarning(Resources.METODA_NEIMPLEMENTATA);
			return 0;
		}

		/// <summary>
		/// Counts only names that resolve to a user record; unknown names are skipped without
		/// error. A null array throws when its length is read.
		/// </summary>
		public override int DeleteProfiles(string[] usernames)
		{
			int result = 0;
			for (int i = 0; i < usernames.Length; i++)
			{
				String userName = usernames[i];
				User user = BriteroMembershipDataAccess.GetUser(userName);

				if (null != user)
				{
					BriteroMembershipDataAccess.Delete(user);
					result++;
				}
			}
			return result;
		}

		public override int DeleteProfiles(ProfileInfoCollection profiles)
		{
			// Flattens the collection to names and reuses the name-based overload, so the same
			// counting rules apply.
			string[] usernames = new String[profiles.Count];
			int i = 0;
			foreach (ProfileInfo item in profiles)
			{
				usernames[i++] = item.UserName;
			}
			return DeleteProfiles(usernames);
		}

		public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords)
		{
			ProfileInfoCollection result = null;
			Trace.TraceWarning(Resources.METODA_NEIMPLEMENTATA);
			result = new ProfileInfoCollection();
			totalRecords = 0;
			return result;
		}

		private static ProfileInfo GetProfileInfoFromUser(object o)
		{
			User user = (User)o;
			// Profiles built here are never anonymous and report a size of 0.
			return new ProfileInfo(user.Name, false, user.LastActivityDate, user.Updated, 0);
		}

		public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
		{
			ProfileInfoCollection result = new ProfileInfoCollection();
			// The match string is used as an exact user name, not as a pattern, so at most one
			// profile is found.
			User user = BriteroMembershipDataAccess.GetUser(usernameToMatch);
			if(null == user)
			{
				totalRecords = 0;
			}
			else
			{
				totalRecords = 1;
				// The single match only fits on the first page. For example, pageIndex 1 with
				// pageSize 10 returns an empty collection while totalRecords still says 1.
				if (pageSize > 0 && pageIndex == 0)
				{
					result.Add(GetProfileInfoFromUser(user));
				}
			}
			return result;
		}

		public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords)
		{
			ProfileInfoCollection result = null;
			Trace.TraceWarning(Resources.METODA_NEIMPLEMENTATA);
			totalRecords = 0;
			result = new ProfileInfoCollection();
			return result;
		}

		public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords)
		{
			ProfileInfoCollection result = new ProfileInfoCollection();
			totalRecords = 0;
			return result;
		}

		public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
		{
			Trace.TraceWarning(Resources.METODA_NEIMPLEMENTATA);
			return 0;
		}
		#endregion
	}
}
