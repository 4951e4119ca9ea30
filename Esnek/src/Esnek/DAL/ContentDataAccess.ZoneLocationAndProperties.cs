/*
 * Maintains the tree of rows in the Zone table and reads and writes name/value properties attached
 * to objects. Zones nest through Location, which DeleteZone2 follows to trash or delete a zone
 * together with everything beneath it. Siblings sharing an OwnerID are ordered by an integer
 * SortNo, and SetZoneLocation shifts that order to open a slot for a new zone. Property rows live
 * in a table named after the ObjectTypes value plus "_Property" and are matched by owner ID and
 * property name. UpdateInsertObjectProperty chains the update, the existence check and the insert,
 * so one call works whether or not the property row exists yet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;

using Esnek.BLL;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteZone2(string ID, bool SendToTrash, bool IsTrashItem)
		{
            List<string> lstIDs;
            int lstilen;
            string Zone_ID;
            int i;
            string IDs;
            string sql;

            // For a trash item, the zone's owner is looked up as a Page zone; if its ReferenceID
            // comes back as an empty string, the call returns without changing anything.
            if (IsTrashItem)
            {
                string s = (string)TableManager.QueryScalar("select ReferenceID from Zone where Type='Page' and ID in(select OwnerID from Zone where ID=@ID)", ID);
                if (s == String.Empty)
                {
                    return;
                }
            }

            // Breadth-first walk: the list grows while it is being read, so every zone whose
            // Location equals an already collected ID is visited in turn. Example: deleting A,
            // where B and C have Location A and D has Location B, collects A, B, C, D.
            lstIDs = new List<string>();
            lstIDs.Add(ID);
            for (lstilen = 0; lstilen < lstIDs.Count; lstilen++)
            {
                Zone_ID = lstIDs[lstilen];
                DataTable dt = TableManager.Query("select ID, Location from Zone where Location=@Location", Zone_ID);
                if (dt != null)
                {
                    for (i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        if (dr["Location"].ToString() == Zone_ID)
                        {
                            lstIDs.Add(dr["ID"].ToString());
                        }
                    }
                }
            }

            // Single quotes are doubled so each ID stays one literal after joining; for A and B
            // the joined text is A','B, which the statements below wrap as in('A','B').
            for (lstilen = 0; lstilen < lstIDs.Count; lstilen++)
            {
                if (lstIDs[lstilen] != null)
                {
                    lstIDs[lstilen] = lstIDs[lstilen].Replace("'", "''");
                }
            }
            IDs = String.Join("','", lstIDs.ToArray());

            // Trashing keeps the rows and stamps every collected zone with the root ID as
            // ReferenceID and the current local time as CreationDate.
            if (SendToTrash)
            {
                TableManager.Execute("update [Zone] set ReferenceID=@ReferenceID, CreationDate=@CreationDate where ID in('" + IDs + "')",
                    ID,
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                sql = "delete from [Zone] where ID in('" + IDs + "')";
                // Property rows are removed only when the zones are not already trash items, so
                // deleting a trash item leaves its Zone_Property rows in place.
                if (IsTrashItem == false)
                {
                    sql = sql + ";delete from Zone_Property where OwnerID in('" + IDs + "')";
                }
                TableManager.Execute(sql);
            }
		}
		
		/// <summary>
		/// Works out OwnerID and SortNo for a new zone placed after ReferenceID, before it, or as
		/// its last child, shifting siblings so that SortNo is free. Any other option leaves both
		/// outputs null and writes nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetZoneLocation(string ReferenceID, int ZoneLocationOption, out string OwnerID, out string SortNo)
		{
            string query;
            string owner, start;
            DataTable dt;
            DataRow dr;
            DataRow[] drs;
            DataRow nDr;
            int i, m;

            // ZoneLocationOption == 0: NextSibling
            // ZoneLocationOption == 1: PrevSibling
            // ZoneLocationOption == 2: Last Item

            query = String.Empty;
            owner = String.Empty;
            start = String.Empty;
            SortNo = null;
            OwnerID = null;
            dt = new DataTable();

            switch (ZoneLocationOption)
            {
                case 0:
                case 1:
                    // Seçilen model için bilgi alalım
                    query = "select OwnerID from [Zone] where ID=@ID";
                    // A null OwnerID comes back as DBNull, whose ToString is an empty string, so a
                    // top-level zone takes the else branch.
                    owner = TableManager.QueryScalar(query, ReferenceID).ToString();
                    // A region with an owner has its siblings read by that OwnerID; one without
                    // is among the top-level regions (OwnerID null).
                    if (owner != String.Empty)
                    {
                        query = "select ID, SortNo from Zone where OwnerID=@OwnerID";
                        OwnerID = owner;
                        dt = TableManager.Query(query, owner);
                    }
                    else
                    {
                        query = "select ID, SortNo from Zone where OwnerID is null";
                        OwnerID = null;
                        dt = TableManager.Query(query);
                    }
                    // The ID is quote-escaped for the DataTable filter expression; the reference
                    // row is expected among the siblings just read, and its SortNo becomes the
                    // insertion point.
                    drs = dt.Select("ID='" + ReferenceID.Replace("'", "''") + "'");
                    dr = drs[0];
                    start = dr["SortNo"].ToString();
                    break;
                case 2:
                    query = "select MAX(SortNo) from Zone where OwnerID=@OwnerID";
                    // With no children, MAX returns DBNull, taken as 0, so the first child gets
                    // SortNo 1.
                    object max = TableManager.QueryScalar(query, ReferenceID);
                    m = max is DBNull ? 0 : Convert.ToInt32(max);
                    SortNo = (m + 1).ToString();
                    OwnerID = ReferenceID;
                    break;
            }

            // Next sibling: only rows after the reference move up. Example: SortNos 1, 2, 3 with
            // reference 2 become 1, 2, 4, and the new zone gets 3.
            if (ZoneLocationOption == 0)
            {
                drs = dt.Select(String.Empty);
                for (i = 0; i < drs.Length; i++)
                {
                    nDr = drs[i];
                    m = int.Parse(nDr["SortNo"].ToString());
                    if (m > int.Parse(start))
                    {
                        nDr["SortNo"] = (m + 1).ToString();
                    }
                }
                SortNo = (int.Parse(start) + 1).ToString();
            }
            else if (ZoneLocationOption == 1)
            {
                // Previous sibling: the reference row moves as well. With the same 1, 2, 3 and
                // reference 2, the rows become 1, 3, 4, and the new zone takes 2.
                drs = dt.Select(String.Empty);
                for (i = 0; i < drs.Length; i++)
                {
                    nDr = drs[i];
                    m = int.Parse(nDr["SortNo"].ToString());
                    if (m >= int.Parse(start))
                    {
                        nDr["SortNo"] = (m + 1).ToString();
                    }
                }
                SortNo = start;
            }

            // Only options 0 and 1 fill dt, so the last-child case and unknown options skip this
            // write; for the others, the shifted SortNo values are passed to Update for the Zone
            // table.
            if (dt.Rows.Count > 0)
            {
                Update(dt, "Zone");
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateInsertObjectProperty(string ObjectID, string PropertyName, string Value, string DataType, ObjectTypes ObjectType, string ContainerID, string OwnerID)
        {
            // * Eleman "Update" edilirse ve eleman henüz veritabanına eklenmemişse
            // propertyleri kaydedemiyor. Bu metot, o hatayı engeleyen yeni bir Insert metodudur.

            UpdateObjectProperty(ObjectID, PropertyName, Value, ObjectType);

            // Bu noktada bu özelliğin var olup olmadığını kontrol edelim
            bool isExists = ObjectPropertyExists(ObjectID, PropertyName, ObjectType);
            if (isExists == false) // Eğer bu özellik yoksa
            {
                // Eğer ContainerID ve OwnerID değeri girilmemişse otomatik olarak hesapla
                if (ContainerID == null || OwnerID == null)
                {
                    // When either value is missing, both are replaced from the object's own row in
                    // the table named after ObjectType; Rows[0] expects that row to exist.
                    DataRow dr = TableManager.Query("select * from " + ObjectType.ToString() + " where ID=@ID", ObjectID).Rows[0];
                    ContainerID = dr["ContainerID"].ToString();
                    OwnerID = dr["OwnerID"].ToString();
                }

                InsertObjectProperty(ObjectID, PropertyName, Value, ObjectType, DataType, ContainerID, OwnerID);
            }
        }


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateObjectProperty(string ObjectID, string PropertyName, string Value, ObjectTypes ObjectType)
		{
			#region Source

			string table;
			string sql;

			table = ObjectType.ToString() + "_Property";
			sql = "update " + table + " set Value=@Value where OwnerID=@ObjectID and Name=@PropertyName";

			// An UPDATE that matches no row changes nothing and is not an error in SQL, so callers
			// cannot tell from this call whether the property existed.
			TableManager.Execute(sql, Value, ObjectID, PropertyName);
			
			#endregion
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InsertObjectProperty(string ObjectID, string PropertyName, string Value, ObjectTypes ObjectType, string ValueType, string ContainerID, string OwnerID)
        {
            string table;
            string sql;

            table = ObjectType.ToString() + "_Property";
            // No column list is given, so the values fill the table's columns in their declared
            // order: name, value, value type, container, owner, object.
            sql = "insert into " + table + " values (@PropertyName, @Value, @ValueType, @ContainerID, @OwnerID, @ObjectID)";

            TableManager.Execute(sql, PropertyName, Value, ValueType, ContainerID, OwnerID, ObjectID);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ObjectPropertyExists(string ObjectID, string PropertyName, ObjectTypes ObjectType)
		{
			string table;
			string sql;

			table = ObjectType.ToString() + "_Property";
			sql = "select * from " + table + " where OwnerID=@ObjectID and Name=@PropertyName";

			// Returns true only when the returned scalar equals PropertyName; Equals with a null
			// result, as when no row matches, gives false.
			return PropertyName.Equals(TableManager.QueryScalar(sql, ObjectID, PropertyName));
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetObjectProperty(string ObjectID, string PropertyName, ObjectTypes ObjectType)
        {
            #region Source

            string table;
            string sql;

            table = ObjectType.ToString() + "_Property";
            sql = "select Value from " + table + " where OwnerID=@ObjectID and Name=@PropertyName";

            // The scalar is cast rather than converted, so the stored Value must come back as a
            // string or null.
            return (string)TableManager.QueryScalar(sql, ObjectID, PropertyName);

            #endregion
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveObjectProperty(string ObjectID, string PropertyName, ObjectTypes ObjectType)
		{
			#region Source

			string table;
			string sql;

			table = ObjectType.ToString() + "_Property";
			sql = "delete from " + table + " where OwnerID=@ObjectID and Name=@PropertyName";

			TableManager.Execute(sql, ObjectID, PropertyName);
			#endregion
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateZoneOwner(Zone zone)
		{
            // Changes only the owner; SortNo is left as it is, and in this file only
            // SetZoneLocation renumbers siblings.
            TableManager.Execute("update [Zone] set OwnerID=@OwnerID where ID=@ID",
                zone.OwnerID,
                zone.ID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveZoneProperty(string PropertyID)
		{
			// Removes a single property row by its own ID, not by owner and name as
			// RemoveObjectProperty does.
			TableManager.Execute("delete from Zone_Property where ID=@ID", PropertyID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateControlFactoryProperty(string PropertyID, string PropertyName, string Value)
		{
			TableManager.Execute("update ControlFactory_Property set Value=@Value where ID=@ID", Value, PropertyID, PropertyName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveControlFactoryProperty(string PropertyID)
		{
			TableManager.Execute("delete from ControlFactory_Property where ID=@ID", PropertyID);
		}
	}
}
