/*
 * Decides whether a user may perform an action on objects by matching the user's roles against
 * template and object authorization strings. The strings hold role names between '$' delimiters,
 * and a role may be followed by a bracketed letter list that limits which actions it allows. On
 * first use, action types are read from the database into a static list, and the table is seeded
 * from the BLL.ActionTypes enum names if it is empty. Every denial path returns false, including
 * an empty object ID list in the per-object branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Esnek.DAL;
using SubSonic.Repository;

namespace Esnek.Admin
{
    /// <summary>
    /// Provides methods for checking permissions
    /// </summary>
    public static class Security
    {
        /// <summary>
        /// Checks the user whether he/she has permission to perform the specified action
        /// </summary>
        /// <param name="actionType">Action type name</param>
        /// <param name="user">Current User</param>
        /// <param name="objectType">Type of the modified Object</param>
        /// <param name="pageID">ID of the page which contains author settings. Used when viewing and modifing pages' content</param>
        /// <param name="objectIDs">IDs of the modified objects</param>
        /// <param name="templateName">Name of the template that the modified objects use</param>
        /// <returns>True if the user has the given permission for modifying the specified objects</returns>
        public static bool UserHasPermission(string actionType, BLL.UserProfile user, BLL.ObjectTypes objectType, string pageID, string[] objectIDs, string templateName)
        {
            // The list is loaded once per process and then reused by every later call, so database
            // changes made after that are not seen.
            if (ActionTypes == null)
            {
                SimpleRepository rep = new SimpleRepository("esn", SimpleRepositoryOptions.RunMigrations);
                ActionTypes = rep.All<ActionType>().ToList();
                // An empty table is filled with one ActionType per enum name, and the filled list
                // is kept in memory.
                if (ActionTypes.Count == 0)
                {
                    foreach (string name in Enum.GetNames(typeof(BLL.ActionTypes)))
                    {
                        ActionTypes.Add(new ActionType(name));
                    }
                    rep.AddMany<ActionType>(ActionTypes);
                }
            }
            if (ActionTypes.Count > 0)
            {
                #region Control whether the actions are allowed for all objects
                // Control whether the actions are allowed for all objects
                bool allObjectsSelected = false;
                // A Page check with exactly one null ID means "all pages". It takes the
                // template-only branch further down.
                if (objectType == BLL.ObjectTypes.Page && objectIDs.Length == 1 && objectIDs[0] == null)
                {
                    allObjectsSelected = true;
                }
                else
                {
                    foreach (string objectID in objectIDs)
                    {
                        // Any other null or whitespace-only ID denies the whole request at once.
                        if (objectID == null || objectID.Trim() == "")
                            return false;
                    }
                }
                #endregion
                #region Check Section or Template Specific Permission
                // Check Section or Template Specific Permission
                List<string> allowedRoles = new List<string>();
                // Only roles whose permission entry contains actionType take part in the matching
                // below. If there are none, the method falls through to return false.
                foreach (string roleName in user.Roles.Keys)
                {
                    if (user.Roles[roleName].Contains(actionType))
                    {
                        allowedRoles.Add(roleName);
                    }
                }
                if (allowedRoles.Count > 0)
                {
                    // The extra "?" name is matched like any role. A template or object string
                    // that contains "$?$" therefore accepts every user who already holds the
                    // action through some role.
                    allowedRoles.Add("?");
                    ContentDataAccess access = new ContentDataAccess();
                    bool result = false;
                    if (!allObjectsSelected)
                    {
                        foreach (string objectID in objectIDs)
                        {
                            result = false;
                            string ObjectPermission = string.Empty;
                            string TemplatePermission = string.Empty;
                            BLL.ObjectAuthorizationData data = null;
                            // When a pageID is given, each object is judged by that page's
                            // authorization data rather than its own. This happens once for every
                            // object ID.
                            if (pageID == null)
                                data = access.GetObjectAuthorizationData(objectType, objectID, templateName);
                            else
                                data = access.GetObjectAuthorizationData(BLL.ObjectTypes.Page, pageID, templateName);
                            // Wrapping the stored string in '$' makes every role name delimited on
                            // both sides. For example, "editor$[wn]$admin" becomes
                            // "$editor$[wn]$admin$".
                            TemplatePermission = string.Format("${0}$", data.TemplateAuthorizationString);
                            foreach (string roleName in allowedRoles)
                            {
                                // An empty template authorization string grants the template step
                                // to any allowed role.
                                if (TemplatePermission == "$$")
                                {
                                    result = true;
                                    break;
                                }
                                if (TemplatePermission.Contains(string.Format("${0}$", roleName)))
                                {
                                    string roleRestriction = null;
                                    // Splitting on "role$" leaves the text after the role in
                                    // roleParts[1]. In the example, "editor" gives "[wn]$admin$".
                                    string[] roleParts = TemplatePermission.Split(new string[] { roleName + "$" }, StringSplitOptions.RemoveEmptyEntries);

                                    if (roleParts.Length > 1)
                                    {
                                        string rest = roleParts[1];
                                        if (rest.StartsWith("["))
                                        {
                                            // The letters between '[' and the first ']' become the
                                            // restriction, for example "wn".
                                            rest = rest.Substring(1, rest.IndexOf(']') - 1);
                                            roleRestriction = rest;
                                        }
                                    }
                                    if (roleRestriction == null)
                                        result = true;
                                    else
                                    {
                                        // Removing the object type name leaves the verb, so
                                        // "PageEdit" with ObjectTypes.Page gives "Edit". Edit
                                        // needs 'w', New 'n', Delete 'd', Publish 'p' and
                                        // Unpublish 'u'. Any other verb leaves result false for
                                        // that role.
                                        string action = actionType.Replace(objectType.ToString(), "");
                                        if (action == "Edit")
                                            result = roleRestriction.IndexOf('w') >= 0;
                                        else if (action == "New")
                                            result = roleRestriction.IndexOf('n') >= 0;
                                        else if (action == "Delete")
                                            result = roleRestriction.IndexOf('d') >= 0;
                                        else if (action == "Publish")
                                            result = roleRestriction.IndexOf('p') >= 0;
                                        else if (action == "Unpublish")
                                            result = roleRestriction.IndexOf('u') >= 0;
                                    }

                                    if (result) break;
                                }
                            }

                            // Passing the template step is not enough. The object's own
                            // authorization string must also name one of the allowed roles, and
                            // unlike the template step, an empty object string grants nothing.
                            if (result)
                            {
                                result = false;
                                ObjectPermission = string.Format("${0}$", data.ObjectAuthorizationString);
                                foreach (string roleName in allowedRoles)
                                {
                                    if (ObjectPermission.Contains(string.Format("${0}$", roleName)))
                                    {
                                        result = true;
                                        break;
                                    }
                                }
                            }

                            // One denied object denies the whole request. Reaching the end means
                            // the last object, and therefore every object, passed.
                            if (!result)
                                return false;
                        }
                    }
                    else
                    {
                        // In this branch the template string is searched exactly as returned,
                        // without the '$' wrapping used per object, and no object strings are
                        // checked.
                        string TemplatePermission = Esnek.BLL.Security.GetTemplateAuthorizationString(templateName);
                        if (TemplatePermission == string.Empty) // Herkesin Görmesine Açık Template
                            return true;
                        foreach (string roleName in allowedRoles)
                        {
                            if (TemplatePermission.Contains(string.Format("${0}$", roleName)))
                            {
                                string roleRestriction = null;
                                string[] roleParts = TemplatePermission.Split(new string[] { roleName + "$" }, StringSplitOptions.RemoveEmptyEntries);

                                if (roleParts.Length > 1)
                                {
                                    string rest = roleParts[1];
                                    if (rest.StartsWith("["))
                                    {
                                        rest = rest.Substring(1, rest.IndexOf(']') - 1);
                                        roleRestriction = rest;
                                    }
                                }
                                if (roleRestriction == null)
                                    result = true;
                                else
                                {
                                    string action = actionType.Replace(objectType.ToString(), "");
                                    if (action == "Edit")
                                        result = roleRestriction.IndexOf('w') >= 0;
                                    else if (action == "New")
                                        result = roleRestriction.IndexOf('n') >= 0;
                                    else if (action == "Delete")
                                        result = roleRestriction.IndexOf('d') >= 0;
                                    else if (action == "Publish")
                                        result = roleRestriction.IndexOf('p') >= 0;
                                    else if (action == "Unpublish")
                                        result = roleRestriction.IndexOf('u') >= 0;
                                }

                                if (result) break;
                            }
                        }
                    }
                    // If no role matched in the template-only branch, result is still false.
                    return result;
                }
                #endregion
            }
            // Reached when no action types exist or when none of the user's roles includes
            // actionType.
            return false;
        }

        /// <summary>
        /// Shared static cache filled lazily by UserHasPermission.
        /// </summary>
        private static List<ActionType> ActionTypes = null;
    }
}
