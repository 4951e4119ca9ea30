/*
 * Adjusts part rows in a DataTable when parts are inserted or imported, and stores or reads
 * per-part-type zone settings. ClonePart shifts SortNo and PartID on rows to make room for a
 * copied block and fills blank ContainerIDs. CloneImportedPart offsets ZoneID by a given
 * difference. Both change the rows of the table they are given and return that same table. The
 * mapping methods build a setting name through BusinessController and either write a setting or
 * look the name up in HttpRuntime.Cache.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Drawing.Imaging;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {

        #region ClonePart Function
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable ClonePart(DataTable dt, string PartID,string LastID, string ContainerID, string SortNo)
        {
            //bu dtSource PartID > kopyalanacak olan parçalar id si içerir lastİd ile partid aralığı alınan parça miktarıdır.
            DataRow[] distLivePartIdsArr = dt.Select("", "PartID");
            // The block size is inclusive: PartID "1" and LastID "4" give 4 + 1 - 1 = 4 parts.
            // Non-numeric text throws here.
            int cntPartCountCalc = (Convert.ToInt32(LastID) + 1 - Convert.ToInt32(PartID));//1-4 > 4  (1,2,3,4)
            // Since rows are sorted, the last row holds the highest PartID, taken before any row
            // is changed. An empty table gives 0.
            int distMaxPartIDLive = distLivePartIdsArr.Length > 0 ? Convert.ToInt32(distLivePartIdsArr[(distLivePartIdsArr.Length - 1)]["PartID"]) : 0;
        
            int i = 0;
            // Once a row fails the SortNo test, this stays false, so only the leading run of rows
            // in PartID order gets shifted.
            bool scanNextPid = true;
            foreach (DataRow r in distLivePartIdsArr)
            {
                //upd 10.02.2011 eklemek istediğin yerden sonraki parçaların değerlerini güncelliyorum.
                if ((Convert.ToInt32(SortNo) + 1 > Convert.ToInt32(r["SortNo"])) && scanNextPid) 
                {
                    // Every qualifying row gets the same value: SortNo "2" with 4 parts gives 6.
                    r["SortNo"] = Convert.ToInt32(SortNo) + cntPartCountCalc;                    
                }
                else 
                {
                    scanNextPid = false;
                }
                // The PartID argument is compared as text, so the row matching it keeps its id.
                // All other rows in the leading run move up by the block size.
                if (PartID != r["PartID"].ToString() && scanNextPid == true ) { r["PartID"] = Convert.ToInt32(r["PartID"]) + cntPartCountCalc; }
                #region Düzeleme#3
                // The last row in sort order is never checked here.
                if (i < distLivePartIdsArr.Length - 1)
                {
                    // This compares with the maximum taken before the loop, so a row whose PartID
                    // was just shifted can match it.
                    if (distMaxPartIDLive == Convert.ToInt32(r["PartID"]) && r["ContainerID"] != System.DBNull.Value && r["ContainerID"].ToString() != "")
                    {
                        r["ContainerID"] = ContainerID;
                    }
                }

                #endregion
                // A DBNull ContainerID also prints as "", so null cells are filled as well.
                if (r["ContainerID"].ToString() == "") { r["ContainerID"] = ContainerID.ToString(); }
                i++;
            }
            return dt;
        }
        #endregion
        #region Import Sonucu Parçaları düzenle

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable CloneImportedPart(DataTable dt, int DifferenceZone, int DifferencePart)
        {
            DataRow[] distLivePartIdsArr = dt.Select("", "PartID");
            foreach (DataRow r in distLivePartIdsArr)
            {
                // Rows with a null or empty ZoneID keep it unchanged.
                if (r["ZoneID"] != System.DBNull.Value && r["ZoneID"].ToString()!="")
                {
                    // For example, ZoneID 3 with DifferenceZone 10 becomes 13.
                    r["ZoneID"] = (Convert.ToInt32(r["ZoneID"]) + DifferenceZone);
                }
            }

            return dt;
        }

        #endregion
        #region Part Zone Mapping v1.0.2+
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetDefaultPartZoneMapping(string PartType, string ZoneID)
        {
            // An empty PartType writes nothing.
            if (PartType != string.Empty) { 
                string s = BusinessController.CreateSettingName("PartType", ZoneID, PartType);
                BusinessController.UpdateModuleSetting(s, SerializeObject.doSerializeObject());

            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetDefaultPartZoneMapping(string PartType)
        {
            #region v1.0.1 below
            string name = "";

            // Authenticated requests use a module-scoped setting name, and the rest use the
            // general one. This needs HttpContext.Current to be set.
            if (HttpContext.Current.Request.IsAuthenticated){
                name = BusinessController.CreateModuleSettingName("ZonePart", PartType);
            }else{
                name = BusinessController.CreateSettingName("ZonePart", PartType);
            }
            try
            {
                // If the cached value is not a string, the cast throws and control goes to the
                // catch block.
                string o = (string)HttpRuntime.Cache.Get(name);
                if (o != string.Empty) { return o; } else { return string.Empty; };
            }
            catch
            {
                string Tmp = "PartTypeTempZoneDefaultCache";
                if ((string)HttpRuntime.Cache.Get(Tmp) == string.Empty)
                {
                  string s = BusinessController.CreateSettingName("PartTypeTempZoneDefaultCache");
                  s = SerializeObject.doSerializeObject();
                  BusinessController.UpdateSetting(s);
                }
            }
            return string.Empty;
            #endregion

        }
        #endregion
    }

}
