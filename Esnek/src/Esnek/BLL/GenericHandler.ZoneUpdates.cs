/*
 * Applies edits to zone styles, zones, pages and locks, mostly by passing them straight to
 * ContentDataAccess. Style updates load the stored record by ID first and do nothing if none is
 * found. Zone edits branch on the owner key and the frame-zone type. Permission checks stop early
 * before reaching Security.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using Esnek.DAL;


namespace Esnek.BLL
{
    public partial class GenericHandler : IHttpHandler, IObjectHandler
    {
        public void UpdateZoneStyle(CssStyles Style)
        {
            // A missing record makes the update a silent no-op, and no new style is created.
            var rs = CssStylesRecordSet.FetchByID(Style.ID);
            if (rs == null)
                return;

            rs.StyleName = Style.StyleName;
            rs.StyleValue = Style.StyleValue;
            rs.Key = Style.Key;
            // The Key that is saved is the output of GetEncryptedData on the incoming key, which
            // replaces the plain value set just above.
            Kesin plainText = Kesin.Text(Style.Key);
            string cypherText = plainText.GetEncryptedData();
            rs.Key = cypherText;
            rs.Save();
        }

        /// <summary>
        /// For a frame zone whose owner key is not 1984, a zone with sub-zones only has its levels
        /// updated. A zone without sub-zones becomes a normal zone before its owner is written.
        /// </summary>
        public void UpdateZone(Zone theZone, UserProfile Profile)
        {
            // only owner!
            #region Check Ownership
            if ((theZone.OwnerKey != "1984") && (theZone.IsFrameZone != FrameZoneTypes.NormalZone))
            {
                // Sayfa frame tipli zone'a sahipse, sadece seviyeleri ise içindekileri güncelle
                if (ContentDataAccess.HaveThisZoneSubZones(theZone.RecID))
                {
                    ContentDataAccess.UpdateZoneLevel(theZone);
                }
                // Eğer sayfa frame tipli zone'a sahip değilse, o zaman gelen zone olağan bir zone tipidi, ypayım
                else
                {
                    theZone.IsFrameZone = FrameZoneTypes.NormalZone;
                    ContentDataAccess.UpdateZoneOwner(theZone);
                }
            }
            else
            {
                ContentDataAccess.UpdateZoneOwner(theZone);
            }
            #endregion
        }

        public void UpdateZoneWidth(Zone theZone, int ZoneID)
        {
            // Width is scaled as twelfths of MinWidth and rounded: Width 6 with MinWidth 960 gives
            // 480. Dividing by 12d keeps the fraction until rounding.
            theZone.Width = new CssStyle("width", (int)System.Math.Round(((theZone.Width.IntValue * theZone.MinWidth.IntValue) / 12d)));
            ContentDataAccess.UpdateZoneWidth(theZone, ZoneID);
        }

        public void UpdateZoneHeight(Zone theZone)
        {
            // Height is copied into MinHeight before saving.
            theZone.MinHeight = new CssStyle("min-height", theZone.Height);
            ContentDataAccess.UpdateZoneHeight(theZone);
        }

        public void UpdateZoneSortNo(string ZoneKey, int SortNo)
        {
            ContentDataAccess.UpdateZoneSortNo(ZoneKey, SortNo);
        }

        public void DeleteZone(string ZoneKey, bool SendToTrash, bool IsTrashItem)
        {
            ContentDataAccess.DeleteZone(ZoneKey, SendToTrash, IsTrashItem);
        }

        public bool DoesUserHavePermission(string ZoneOwnerKey, UserProfile theUserprofile, ObjectTypes objectType, string ObjectRecID, string ActionCode)
        {
            // only owner!
            if (ZoneOwnerKey != "1984")
                return false;

            return Security.UserHasPermission(ZoneOwnerKey, theUserprofile, objectType, ObjectRecID, ActionCode);
        }

        public void UpdatePageStatus(string PageID, int PageStatus)
        {
            ContentDataAccess.ChangePageStatus(PageID, PageStatus);
        }

        public void ChangeZoneLockStatus(string ZoneID, string LockKey)
        {
            // Ownerlık şartı bulunmuyor, bu metodu istediği locklar için herkes kullanabilmeli
            ContentDataAccess.ChangeZoneLockStatus(ZoneID, LockKey);
        }
    }
}
