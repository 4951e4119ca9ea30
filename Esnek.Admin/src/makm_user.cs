/*
 * Represents a user account whose password setter converts plain input to a SHA1 hash, and whose
 * login name falls back to Email when none is set. AuthorizedRoles is held in memory only and is
 * excluded from SubSonic mapping.
 */
using System.Text.RegularExpressions;
using System.Web.Security;
using Esnek.BLL;
using SubSonic.SqlGeneration.Schema;

namespace Esnek.Admin
{
    public class makm_user:IGuestObject
    {
        private string username;

        public int ID { get; set; }
        public string UserName { get { if (string.IsNullOrEmpty(username)) return Email; else return username; } set { username = value; } }

        private string password;
        public string Password
        {
            get { return password; }
            set
            {
                // Null or empty input is ignored, so the current password stays unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    // Forty hexadecimal characters match the length of a SHA1 hex digest, so such
                    // input is kept as already hashed.
                    var rx = new Regex("^[0-9a-f-A-F]{40}$");
                    if (!rx.IsMatch(value))
                    {
                        // the password isn't already hashed, so hash it
                        password = FormsAuthentication.HashPasswordForStoringInConfigFile(value, "SHA1");
                    }
                    else password = value;
                }
            }
        }
        public int? OwnerID { get; set; }

        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }

        private string authorizedRoles;
        [SubSonicIgnore]
        public string AuthorizedRoles { get { return authorizedRoles; } set { authorizedRoles = value; } }
    }
}
