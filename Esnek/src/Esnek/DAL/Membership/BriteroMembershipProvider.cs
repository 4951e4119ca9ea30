/*
 * Implements ASP.NET membership on top of BriteroMembershipDataAccess. Each operation loads a User
 * record by name, ID or email, checks or changes it, and writes it back with SaveUserData.
 * Passwords are checked by hashing the supplied text with FormsAuthentication's MD5 helper and
 * comparing the result to the stored User.Password. ValidateUser also tracks recent failures per
 * user in a static dictionary shared by all provider instances, and refuses logins while too many
 * of them fall inside the attempt window. Data-access User objects become MembershipUser instances
 * through GetMembershipUser, which is passed the provider's Name.
 */
using System;
using System.Web.Security;
using Esnek.BLL;
using Esnek.DAL.Membership.Items;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Esnek.DAL.Membership {
    public class BriteroMembershipProvider : MembershipProvider {
        #region Private Members

        private string _applicationName;
        /// <summary>
        /// Failure timestamps keyed by user ID. The field is static, so every provider instance and
        /// every request share one lockout history, and all access to it in ValidateUser goes
        /// through a lock on this dictionary. Entries are created on the first validation of an
        /// existing user and are only emptied, never removed.
        /// </summary>
        private static readonly Dictionary<string, List<DateTime>> _failedAttempts = new Dictionary<string, List<DateTime>>();

        #endregion

        #region Constructor


        [MethodImpl(MethodImplOptions.NoInlining)]
        public BriteroMembershipProvider() {
        // Defaults to the root application name until the property is set.
        _applicationName = "/";
        }
        #endregion

        public override string ApplicationName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _applicationName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                _applicationName = value;
            }
        }

        /// <summary>
        /// Processes a request to update the password for a membership user.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ChangePassword(string username, string oldPassword, string newPassword) {
            User user = BriteroMembershipDataAccess.GetUser(username);
            bool result;

            // A missing user and a wrong old password both yield false, so the caller cannot tell
            // the two cases apart. The hash helper returns a hex digest string, and == compares it
            // with the stored value ordinally, including case.
            if (user != null)
                result = user.Password == FormsAuthentication.HashPasswordForStoringInConfigFile(oldPassword, "MD5");
            else
                result = false;

            if (result)
            {
                // The new password is stored in the same hashed form that the comparison above
                // expects, and it is saved immediately.
                user.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword, "MD5");
                BriteroMembershipDataAccess.SaveUserData(user);
                result = true;
            }
            else
                result = false;

            return result;

        }

        /// <summary>
        /// Changes the user name.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="oldUsername">The old username.</param>
        /// <param name="newUserName">New name of the user.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ChangeUserName(string password, string oldUsername, string newUserName) {
            User user;
            bool result;

            user = BriteroMembershipDataAccess.GetUser(oldUsername);

            // The password is checked against the account found under oldUsername. The new name is
            // assigned and saved only after that check passes.
            if (user != null)
                result = user.Password == FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5");
            else
                result = false;

            if (result)
            {
                user.Name =  newUserName;
                BriteroMembershipDataAccess.SaveUserData(user);
                result = true;
            }
            else
                result = false;

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) {
            User user = BriteroMembershipDataAccess.GetUser(username);
            bool result;

            // The same hashed-password check as ChangePassword guards the question and answer
            // update. The new answer is stored exactly as given.
            if (user != null)
                result = user.Password == FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5");
            else
                result = false;

            if (result)
            {
                user.PasswordQuestion = newPasswordQuestion;
                user.PasswordAnswer = newPasswordAnswer;

                user.LastPasswordChangedDate = DateTime.Now;
                BriteroMembershipDataAccess.SaveUserData(user);
                result = true;
            }
            else
                result = false;

            return result;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) {
            // The duplicate check runs first, so an existing name reports DuplicateUserName even
            // when the password is empty. Only after that are an empty username (InvalidUserName)
            // and then an empty password (InvalidPassword) rejected, in that order.
            User user = BriteroMembershipDataAccess.GetUser(username);
            MembershipUser member;

            bool gecersizmi;

            if (user == null)
            {
                gecersizmi = string.IsNullOrEmpty(username);
                if (gecersizmi==false)
                {
                    gecersizmi = string.IsNullOrEmpty(password);
                    if (gecersizmi == false)
                    {
                        // Status is set before the data-access call. The password and the other
                        // arguments are passed on as received, and the stored record is wrapped as
                        // a MembershipUser.
                        status = MembershipCreateStatus.Success;
                        // create user
                        user = BriteroMembershipDataAccess.CreateUser(username, password, email, passwordQuestion, passwordAnswer, isApproved, providerUserKey);
                        member = user.GetMembershipUser(this.Name);
                    }
                    else
                    {
                        status = MembershipCreateStatus.InvalidPassword;
                        member = null;
                    }
                }
                else
                {
                    status = MembershipCreateStatus.InvalidUserName;
                    member = null;
                }
            }
            else
            {
                status = MembershipCreateStatus.DuplicateUserName;
                member = null;
            }
            return member;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool DeleteUser(string username, bool deleteAllRelatedData) {
            User user = BriteroMembershipDataAccess.GetUser(username);
            bool result;

            // The result reports only whether the named user existed and was handed to Delete;
            // deleteAllRelatedData plays no part in the call.
            if (user != null)
            {
                BriteroMembershipDataAccess.Delete(user);
                result = true;
            }
            else
                result = false;

            return result;
        }

        /// <summary>
        /// Both retrieval and reset report as disabled. Because of this, GetPassword and
        /// ResetPassword throw NotSupportedException before any lookup.
        /// </summary>
        public override bool EnablePasswordReset {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return false;
            }
        }

        public override bool EnablePasswordRetrieval {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) {
            MembershipUserCollection users = new MembershipUserCollection();

            IList<User> foundUsers;
            foundUsers = BriteroMembershipDataAccess.GetUsersByEmail(emailToMatch);

            // Every user returned by GetUsersByEmail is added to the collection, and pageIndex and
            // pageSize are not applied. As a result, totalRecords equals the count of what is
            // returned.
            totalRecords = foundUsers.Count;

            foreach (User u in foundUsers) {
                users.Add(u.GetMembershipUser(this.Name));
            }

            return users;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) {
            MembershipUserCollection users = new MembershipUserCollection();

            // The lookup is an exact-name GetUser, so at most one user is found. totalRecords
            // counts that user even when the requested page excludes it. Only pageIndex 0 with a
            // positive pageSize returns it; for example, pageIndex 1 with pageSize 10 gives an
            // empty collection with totalRecords 1.
            User user = BriteroMembershipDataAccess.GetUser(usernameToMatch);
            if (user != null)
            {
                totalRecords = 1;

                bool result;
                if (pageIndex == 0 && pageSize > 0)
                    result = true;
                else
                    result = false;

                if (result)
                    users.Add(user.GetMembershipUser(this.Name));
            }
            else
                totalRecords = 0;

            return users;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) {
            MembershipUserCollection users;

            // The data layer receives the provider Name, and its result is cast to
            // MembershipUserCollection. The full list is returned regardless of pageIndex and
            // pageSize.
            users = (MembershipUserCollection)BriteroMembershipDataAccess.GetAllUsers(this.Name);

            totalRecords = users.Count;

            return users;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetNumberOfUsersOnline() {
            MembershipUserCollection users;
            int numUsersOnline = 0;

            users = (MembershipUserCollection)BriteroMembershipDataAccess.GetAllUsers(this.Name);

            bool result;
            if (users.Count != 0)
            {

                // UserIsOnlineTimeWindow is in minutes. With a window of 15 at 10:00, compareTime
                // is 9:45, and only users whose LastActivityDate is strictly after 9:45 are
                // counted.
                var onlineSpan = new TimeSpan(0, System.Web.Security.Membership.UserIsOnlineTimeWindow, 0);
                var compareTime = DateTime.Now.Subtract(onlineSpan);

                foreach (MembershipUser u in users) {
                    result = u.LastActivityDate > compareTime;

                    if (result)
                        numUsersOnline++;
                }
            }
            else
                numUsersOnline = 0;

            return numUsersOnline;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetPassword(string username, string answer) {
            // EnablePasswordRetrieval is hard-coded false, so this throws on every call.
            if (!EnablePasswordRetrieval)
                throw new NotSupportedException("Password retrieval is not enabled.");
            User user = BriteroMembershipDataAccess.GetUser(username);
            string password;
            bool result;

            if (user != null)
            {
                result = String.Equals(user.PasswordAnswer, answer, StringComparison.InvariantCultureIgnoreCase);
                if (result)
                {
                    password = user.Password;
                }
                else
                    password = null;
            }
            else
                password = null;


            return password;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MembershipUser GetUser(string username, bool userIsOnline) {
            // The userIsOnline flag is passed through to the data layer. A missing user gives null
            // rather than an exception.
            User user = BriteroMembershipDataAccess.GetUser(username, userIsOnline);

            MembershipUser _member;

            if (user != null)
                _member = user.GetMembershipUser(this.Name);
            else
                _member = null;

            return _member;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) {
            int _userId;
            Guid _userGuid;

            // Only int and Guid keys are understood. Any other key, including null, falls through
            // to ID 0.
            if (providerUserKey is int)
            {
                _userId = (int)providerUserKey;
            }
            else
                if (providerUserKey is Guid)
                {
                    _userGuid = (Guid)providerUserKey;

                    // Convert guid to int 4 bytes
                    byte[] _ba = _userGuid.ToByteArray();
                    // The first four bytes of the Guid's byte array are combined little-endian
                    // into an int. For example, bytes 2A 01 00 00 give 0x012A = 298, and a fourth
                    // byte of 0x80 or above yields a negative ID.
                    _userId = _ba[0] | (_ba[1] << 8) | (_ba[2] << 16) | (_ba[3] << 24);
                }
            else
                _userId = 0;

            MembershipUser returnUser;

            // Get user
            User user = BriteroMembershipDataAccess.GetUser(_userId);
            if (user != null)
                returnUser = user.GetMembershipUser(this.Name);
            else
                returnUser = null;
            return returnUser;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUserNameByEmail(string email) {
            IList<User> users;
            // Only the first user in GetUsersByEmail's list supplies the name, and the method
            // returns null when there is no match. The using block disposes the enumerator in both
            // cases.
            using (IEnumerator<User> i = (users = BriteroMembershipDataAccess.GetUsersByEmail(email)).GetEnumerator())
                return i.MoveNext() ? i.Current.Name : null;
        }

        /// <summary>
        /// Works together with PasswordAttemptWindow in ValidateUser: four failures within 20
        /// minutes block further logins until the oldest failure ages out of the window.
        /// </summary>
        public override int MaxInvalidPasswordAttempts {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 4; }
        }

        public override int MinRequiredNonAlphanumericCharacters {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0; }
        }

        public override int MinRequiredPasswordLength {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 5; }
        }

        /// <summary>
        /// Read in ValidateUser as a number of minutes, passed negated to AddMinutes.
        /// </summary>
        public override int PasswordAttemptWindow {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 20; }
        }

        public override MembershipPasswordFormat PasswordFormat {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return MembershipPasswordFormat.Clear; }
        }

        /// <summary>
        /// The pattern is unanchored, so any run of three or more word characters anywhere in the
        /// text satisfies it. For example, "a!bcd" matches on "bcd".
        /// </summary>
        public override string PasswordStrengthRegularExpression {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return @"[_\w]{3,}"; }
        }

        public override bool RequiresQuestionAndAnswer {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return false;
            }
        }

        public override bool RequiresUniqueEmail {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ResetPassword(string username, string answer) {
            // EnablePasswordReset is hard-coded false, so this throws on every call.
            if (!EnablePasswordReset)
                throw new NotSupportedException("Password reset is not enabled.");
            User user = BriteroMembershipDataAccess.GetUser(username);
            string password;
            if (user != null)
            {
                password = user.Password;
            }
            else
                password = null;

            return password;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool UnlockUser(string userName) {
            User user;
            bool result;
            user = BriteroMembershipDataAccess.GetUser(userName);
            if (user != null)
            {
                result = false;
            }
            else
                result = false;

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void UpdateUser(MembershipUser user) {
            if (user == null)
                throw new ArgumentNullException("User cannot be null");

            // The stored record is found by the MembershipUser's UserName. The fields are then
            // copied onto it by UpdateFromMembershipUser and saved.
            User existingUser = BriteroMembershipDataAccess.GetUser(user.UserName);
            if (existingUser == null)
                throw new Exception("User '" + user.UserName + "' cannot be updated because a user with that name doesn't exist.");

            existingUser.UpdateFromMembershipUser(user);
            BriteroMembershipDataAccess.SaveUserData(existingUser);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ValidateUser(string username, string password) {
            User user;
            user = BriteroMembershipDataAccess.GetUser(username);

            bool result;
            if (user != null)
                result = user.Password == FormsAuthentication.HashPasswordForStoringInConfigFile(password, "MD5");
            else
                result = false;

            // Unknown usernames skip the lockout bookkeeping entirely, so no failure history is
            // kept for them.
            if (user != null)
                lock (_failedAttempts)
                {
                    // Failures older than the attempt window are dropped; while the window holds the
                    // maximum number of failures, every attempt is refused.
                    List<DateTime> failures;
                    if (!_failedAttempts.TryGetValue(user.ID, out failures))
                        _failedAttempts[user.ID] = failures = new List<DateTime>();
                    // Pruning happens before the count check, so the limit covers only the last
                    // PasswordAttemptWindow minutes. Example: failures at 9:50, 9:55, 10:00 and
                    // 10:05 give a count of 4 at 10:06, so even the correct password returns
                    // false. At 10:11 the 9:50 entry drops out, the count is 3, and a correct
                    // password clears the list.
                    failures.RemoveAll(t => t < DateTime.Now.AddMinutes(-PasswordAttemptWindow));
                    // An attempt refused here is not itself recorded, so the block lifts as soon
                    // as the stored timestamps age out.
                    if (failures.Count >= MaxInvalidPasswordAttempts)
                        result = false;
                    else if (result)
                        failures.Clear();
                    else
                        failures.Add(DateTime.Now);
                }

            // Only a password match that also passed the lockout check reaches this point. The
            // login stamps LastLoginDate, resets ViewMode to Part and empties ClipboardData, all
            // in one save.
            if (result)
            {
                user.LastLoginDate = DateTime.Now;
                user.ViewMode = ViewMode.Part;
                user.ClipboardData = String.Empty;
                BriteroMembershipDataAccess.SaveUserData(user);
            }

            return result;
        }
    }

}
