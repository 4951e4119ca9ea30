using System;
using Esnek.BLL;

namespace Esnek.DAL
{
    /// <summary>
    /// Members the live-edit actions of Esnek.Web.InitializerModule call, on the SQLite helpers of
    /// ContentDataAccess.SqlHelpers.cs and ContentDataAccess.TableUpdates.cs through the names of
    /// ContentDataAccess.DataAccessNames.cs. Parts are the rows of the parts table that DeletePart
    /// keeps: a set trashDate sends a row to the trash; the rows of one CollectionKey are the
    /// versions of one part.
    /// </summary>
    public partial class ContentDataAccess
    {
        /// <summary>
        /// The name of the page an address or file name points to ("hakkimizda" for
        /// "http://host/hakkimizda.aspx?x=1" or "hakkimizda.aspx"); empty when no page has that path.
        /// </summary>
        public string GetPageName(string Url)
        {
            return Convert.ToString(TableManager.QueryScalar("SELECT Name FROM PageZone WHERE Type = 'Page' AND Path = @Path", GetPagePathFromUrl(Url)));
        }

        /// <summary>
        /// Deletes the page's rows of the given view, without a trash copy.
        /// </summary>
        public void DeleteView(string ID, ViewMode ViewMode, bool DeleteSubPages)
        {
            DeletePage(ID, ViewMode, DeleteSubPages, false, false);
        }

        /// <summary>
        /// Deletes the zones whose page no longer exists.
        /// </summary>
        public void DeleteOrphanZones()
        {
            TableManager.Execute("DELETE FROM Zone WHERE PageID NOT IN (SELECT ID FROM PageZone)");
        }

        /// <summary>
        /// Records the user's editing state (2: the user has changes not yet published).
        /// </summary>
        public void UpdateUserState(string UserName, int State)
        {
            TableManager.Execute("INSERT OR REPLACE INTO UserState (UserName, State) VALUES (@UserName, @State)", UserName, State);
        }

        /// <summary>
        /// The user the part belongs to; empty when the part is unknown.
        /// </summary>
        public string GetPartOwner(string PartID)
        {
            return Convert.ToString(TableManager.QueryScalar("SELECT Owner FROM parts WHERE controlID = @controlID", PartID));
        }

        /// <summary>
        /// Keeps the given version of a part in use: the other versions of its collection that are
        /// still in use go to the trash.
        /// </summary>
        public void DeleteExisting(string CollectionKey, string ObjectID)
        {
            TableManager.Execute("UPDATE parts SET trashDate = @trashDate WHERE CollectionKey = @CollectionKey AND controlID <> @controlID AND trashDate IS NULL",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), CollectionKey, ObjectID);
        }

        /// <summary>
        /// Takes the given version of a part back into use.
        /// </summary>
        public void EnableUseEndrevize(string ObjectID)
        {
            TableManager.Execute("UPDATE parts SET trashDate = NULL WHERE controlID = @controlID", ObjectID);
        }

        /// <summary>
        /// Deletes for good the versions of the collection that are in the trash.
        /// </summary>
        public void HardDeleteExisting(string CollectionKey)
        {
            TableManager.Execute("DELETE FROM parts WHERE CollectionKey = @CollectionKey AND trashDate IS NOT NULL", CollectionKey);
        }

        /// <summary>
        /// Takes every version of the collection back out of the trash.
        /// </summary>
        public void RestoreExisting(string CollectionKey)
        {
            TableManager.Execute("UPDATE parts SET trashDate = NULL WHERE CollectionKey = @CollectionKey", CollectionKey);
        }

        /// <summary>
        /// Whether the page an address points to is kept on the site in the given view, that is,
        /// whether that view of it exists.
        /// </summary>
        public bool HasKeepOnSiteFlag(string Url, ViewMode ViewMode)
        {
            return PageExists(GetPagePathFromUrl(Url), ViewMode);
        }

        /// <summary>
        /// The title of the zone of the given name (its BlockName), from the zone property rows.
        /// </summary>
        public string GetZoneTitle(string ZoneName)
        {
            return Convert.ToString(TableManager.QueryScalar("SELECT Value FROM Zone_Property WHERE Name = 'Title' AND OwnerID IN " +
                "(SELECT OwnerID FROM Zone_Property WHERE Name = 'BlockName' AND Value = @ZoneName)", ZoneName));
        }

        /// <summary>
        /// The stored page path of an address: its path without ".aspx" ("/hakkimizda").
        /// </summary>
        private static string GetPagePathFromUrl(string Url)
        {
            string path = new Uri(new Uri("http://localhost/"), Url).AbsolutePath;
            return path.EndsWith(Constants.PAGE_NAME, StringComparison.OrdinalIgnoreCase) ? path.Substring(0, path.Length - Constants.PAGE_NAME.Length) : path;
        }
    }
}
