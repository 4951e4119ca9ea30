/*
 * Rewrites the rows of a zone table in place so that a zone subtree can be inserted somewhere
 * else, renumbering IDs by an offset and pointing container, page and parent links at the new
 * location. Both methods select every row and skip any row whose containerID isn't "29". Rows with
 * zoneID "0" are treated as the root, and all other rows are shifted by the offset. CloneZone
 * works out the offset itself and maps the container through InheritanceRoots, while
 * CloneImportedZone takes zone and page offsets from the caller. Both return the same DataTable
 * they were given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        public DataTable CloneZone(DataTable dt, string ZoneID, string LastID, string ContainerID, string SortNo, string ZoneContainerID, string PageID, ref Dictionary<string, string> InheritanceRoots)
        {
            //artık zone'un ait olduğu page'de değil, başka
            //bir page'de kullanıldığı için, "inceptionundan" container alınmalı
            DataRow[] drs = dt.Select();

            // Offset that moves the source zone's IDs past LastID: for example, ZoneID 10 and
            // LastID 40 give 41 - 10 = 31, so row ID 12 becomes 43.
            int difference = Convert.ToInt32(LastID) + 1 - Convert.ToInt32(ZoneID);

            int i = 0;

            // Swaps the target container for its mapped root when one is registered; a null
            // dictionary or a missing key leaves ContainerID unchanged.
            if (InheritanceRoots != null && InheritanceRoots.ContainsKey(ContainerID))
            {
                ContainerID = InheritanceRoots[ContainerID];
            }

            DataRow dr;

            for (i = 0; i < drs.Length; i++)
            {
                dr = drs[i];
                // Only rows in container "29" are rewritten; all other rows stay unchanged in the
                // returned table.
                if (dr["containerID"].ToString() != "29")
                {
                    continue;
                }

                dr["containerID"] = ContainerID;
                // These boolean columns are replaced with "1"/"0" strings, and the cast throws if
                // a column holds DBNull or a non-bool value.
                dr["OnDemand"] = (bool)dr["OnDemand"] ? "1" : "0";
                dr["HiddenBlock"] = (bool)dr["HiddenBlock"] ? "1" : "0";
                dr["OnTop"] = (bool)dr["OnTop"] ? "1" : "0";
                dr["IsCloned"] = "1";
                if (dr["zoneID"].ToString() != "0")
                {
                    // A parentID of "0" is left as it is, so only real parent links are shifted.
                    if (dr["parentID"].ToString() != "0")
                    {
                        dr["parentID"] = (Convert.ToInt32(dr["parentID"]) + difference).ToString();
                    }


                    if (dr["zoneID"].ToString() == "1" || dr["IsFixed"].ToString() == "1")
                    {
                        dr["zoneContainerID"] = ZoneContainerID;
                    }

                    // zoneID is shifted after the zoneID "1" check above, so that check still sees
                    // the original value.
                    dr["zoneID"] = Convert.ToInt32(dr["zoneID"]) + difference;

                    // parentZoneID values 0 and 1 are kept, and larger values are shifted like
                    // zoneID.
                    if (Convert.ToInt32(dr["parentZoneID"]) > 1)
                    {
                        dr["parentZoneID"] = Convert.ToInt32(dr["parentZoneID"]) + difference;
                    }



                    // When HasDifferentPage is "1" or missing, the row is sent to PageID; any
                    // other value shifts the row's own PageID by the offset.
                    if (dr["HasDifferentPage"] != null && dr["HasDifferentPage"] != DBNull.Value)
                        if (dr["HasDifferentPage"].ToString() == "1")
                        {
                            dr["PageID"] = PageID;
                        }
                        else
                        {

                            dr["PageID"] = Convert.ToInt32(dr["PageID"]) + difference;
                        }
                    else
                    {
                        dr["PageID"] = PageID;
                    }
                    dr["SortNo"] = SortNo;
                    dr["ID"] = Convert.ToInt32(dr["ID"]) + difference;
                }
                else
                {
                    // The root row gets ZoneID plus the row count (for example, 10 + 5 rows = 15)
                    // and is placed under ZoneID itself.
                    dr["ID"] = Convert.ToInt32(ZoneID) + drs.Length;

                    if (dr["zonetype"].ToString() != "-100") //layout zone'u ise, pageid aynen alınmalı
                        dr["PageID"] = PageID;

                    dr["parentID"] = ZoneID;
                    dr["parentZoneID"] = "1";
                    dr["SortNo"] = "1";
                    dr["zoneContainerID"] = ZoneContainerID;
                }


                dr["ContentID"] = "0";
            }
            return dt;
        }

        public DataTable CloneImportedZone(DataTable dt, int DifferenceZone, string ZoneContainerID, int DifferencePage)
        {
            // Passes null PageID and OwnerID, so page and owner values are only shifted or left as
            // they are.
            return CloneImportedZone(dt, DifferenceZone, ZoneContainerID, DifferencePage, null, null);
        }

        public DataTable CloneImportedZone(DataTable dt, int DifferenceZone, string ZoneContainerID, int DifferencePage, string PageID, string OwnerID)
        {
            DataRow[] drs = dt.Select();

            DataRow dr;

            for (int i = 0; i < drs.Length; i++)
            {
                dr = drs[i];
                if (dr["containerID"].ToString() != "29")
                {
                    continue;
                }

                dr["containerID"] = ZoneContainerID;

                if (dr["zoneID"].ToString() != "0")
                {
                    // Unlike CloneZone, this tolerates a DBNull parentID and leaves it null.
                    if (dr["parentID"] != DBNull.Value)
                    {
                        if (dr["parentID"].ToString() != "0")
                        {
                            dr["parentID"] = Convert.ToInt32(dr["parentID"]) + DifferenceZone;
                        }
                    }

                    dr["zoneID"] = Convert.ToInt32(dr["zoneID"]) + DifferenceZone;

                    if (Convert.ToInt32(dr["parentZoneID"]) > 1)
                    {
                        dr["parentZoneID"] = Convert.ToInt32(dr["parentZoneID"]) + DifferenceZone;
                    }

                    if (dr["HasDifferentPage"] != null && dr["HasDifferentPage"] != DBNull.Value)
                        if (dr["HasDifferentPage"].ToString() == "1")
                        {
                            dr["PageID"] = PageID;
                        }
                        else
                        {
                            dr["PageID"] = Convert.ToInt32(dr["PageID"]) + DifferencePage;
                        }
                    else if (PageID != null)
                    {
                        dr["PageID"] = PageID;
                    }



                    if (OwnerID != null)
                    {
                        // Every non-root row gets the same shifted OwnerID, taken from the
                        // argument rather than from the row.
                        dr["OwnerID"] = Convert.ToInt32(OwnerID) + DifferenceZone;
                    }
                }
                else
                {
                    // The root row's zoneID becomes the numeric ZoneContainerID, so that string
                    // must parse as an integer.
                    dr["zoneID"] = Convert.ToInt32(ZoneContainerID);
                    dr["parentID"] = PageID;


                    if (dr["zonetype"].ToString() != "-100" && PageID != null) //layout zone'u ise, pageid aynen alınmalı
                        dr["PageID"] = PageID;

                    if (OwnerID != null)
                    {
                        dr["OwnerID"] = OwnerID;
                    }

                    dr["parentZoneID"] = "1";
                    dr["isLayoutZone"] = true;
                }

                // Here ID is shifted for root and non-root rows alike, after the branch.
                dr["ID"] = Convert.ToInt32(dr["ID"]) + DifferenceZone;

                dr["ContentID"] = 0;
            }

            return dt;
        }
    }
}
