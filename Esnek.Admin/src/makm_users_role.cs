/*
 * Links a user ID to a role name, with SubSonic keying the record on Role.
 */
namespace Esnek.Admin
{
    public class makm_users_role
    {
        public int UserID { get; set; }
        [SubSonic.SqlGeneration.Schema.SubSonicPrimaryKey]
        public string Role { get; set; }
    }
}
