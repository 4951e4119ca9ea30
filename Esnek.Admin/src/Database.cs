/*
 * Loads one makm_user by its key through a new SubSonic SimpleRepository on the "esn" connection.
 * Convert.ToInt32 throws if the ID string is not numeric.
 */
using System;
using System.Linq;
using SubSonic.Repository;

namespace Esnek.Admin
{
    public static class Database
    {
        private static SimpleRepository NewRepository()
        {
            return new SimpleRepository("esn", SimpleRepositoryOptions.RunMigrations);
        }

        public static makm_user GetUser(string UserID)
        {
            SimpleRepository rep = NewRepository();
            return rep.Single<makm_user>(Convert.ToInt32(UserID));
        }

    }
}
