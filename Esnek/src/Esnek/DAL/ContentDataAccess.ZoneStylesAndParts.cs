/*
 * Reads and writes zone templates, CSS style properties, zone lock state, zone sort numbers and
 * parts, using the TEMPLATES and PROPERTIES tables and the current HTTP handler. Most SQL is built
 * as text, with each quoted value passed through EscapeSql first. Other reads go through named
 * commands given to GetTabularData. The part loaders turn the matching rows into property
 * dictionaries with LoadProperties, push both dictionaries onto the handler's UserControlDataStack
 * and then build the Part, so whatever builds the part can read them from the stack. GetParts also
 * takes the rows of its zone out of a list owned by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Web.UI;
using Esnek.BLL;
using System.Web;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        #region AddCssStyle

        /// <summary>
        /// Takes a Zone, ControlFactoryID, StyleNameand StyleValue and adds 
        /// StyleValue to this zone's control of this ControlFactoryID with the 
        /// StyleName.
        /// </summary>
        /// <param name="zn"></param>
        /// <param name="ControlFactoryID"></param>
        /// <param name="StyleName"></param>
        /// <param name="StyleValue"></param>
        public void AddCssStyle(Zone zn, string ControlFactoryID, string StyleName, string StyleValue)
        {
            string query = "";
            // Every branch below replaces this -1 with a real property ID before the final UPDATE
            // runs.
            int PropertiesId = -1;

            // Checks whether the page's CSS class already appears as a property VALUE on some
            // template. The result only decides which of the two lookup queries is built next.
            IList<Templates> tpList = Esnek.BLL.ObjectHandlerFactory.CreateTemplateHandler().LoadCollectionByQuery("SELECT * FROM TEMPLATES WHERE PROPERTIESID IN (SELECT ID FROM PROPERTIES WHERE VALUE = '" + EscapeSql(zn.PageCssClass) + "')");
            if (tpList.Count == 0)
            {
                // if page doesn't have the control -> zone controller 
                query = @"SELECT * FROM TEMPLATES WHERE PROPERTIESID IN (SELECT ID FROM PROPERTIES WHERE VALUE = '" + EscapeSql(ControlFactoryID) + "') AND PARENTID IN (SELECT ID FROM PROPERTIES WHERE VALUE = '" + EscapeSql(zn.ZoneCssClass) + "') AND ID IN ( SELECT PARENTID FROM TEMPLATES WHERE ID IN ( SELECT PARENTID FROM TEMPLATES WHERE ID IN (SELECT PARENTID FROM TEMPLATES WHERE id in (SELECT PARENTID FROM TEMPLATES WHERE ID IN (SELECT parentid FROM TEMPLATES WHERE PROPERTIESID IN (SELECT ID FROM PROPERTIES WHERE VALUE = '" + EscapeSql(zn.PageCssClass) + "'))))))";
            }
            else
            {
                // if page have the control
                query = @"SELECT * FROM TEMPLATES WHERE PARENTID IN (SELECT ID FROM PROPERTIES WHERE VALUE = '" + EscapeSql(zn.ZoneCssClass) + "') AND PARENTID IN (SELECT id FROM TEMPLATES WHERE PROPERTIESID IN (SELECT ID FROM PROPERTIES WHERE VALUE = '" + EscapeSql(ControlFactoryID) + "')) AND ID IN ( SELECT PARENTID FROM TEMPLATES WHERE ID IN ( SELECT PARENTID FROM TEMPLATES WHERE ID IN (SELECT PARENTID FROM TEMPLATES WHERE id in (SELECT PARENTID FROM TEMPLATES WHERE ID IN (SELECT parentid FROM TEMPLATES WHERE PROPERTIESID IN (SELECT ID FROM PROPERTIES WHERE VALUE = '" + EscapeSql(zn.PageCssClass) + "'))))))";
            }
            // Both queries keep only templates that sit under the zone's CSS class and link back,
            // through a chain of nested PARENTID lookups, to the template holding the page CSS
            // class. Only the first match, ztp[0], is used below.
            IList<Templates> ztp = Esnek.BLL.ObjectHandlerFactory.CreateTemplateHandler().LoadCollectionByQuery(query);
            if (ztp.Count == 0)
            {
                // With no matching template, only a new PROPERTIES row is created, with type 4,
                // name 'Css' and value "StyleName:StyleValue;". Its autonumber ID becomes
                // PropertiesId.
                string newProperties = "INSERT INTO PROPERTIES(PROPERTIESTYPEID,PROPERTIERSNAME,VALUE) VALUES(4,'Css','" + EscapeSql(StyleName) + ":" + EscapeSql(StyleValue) + ";')";
                PropertiesId = DataAccessLayer.ExecuteAutoNumberQuery(newProperties);
            }
            else
            {
                // Looks for one property that is shared by the parent, page and site templates of
                // the first match.
                query = @"SELECT * FROM PROPERTIES WHERE ID IN (SELECT PROPERTIESID FROM TEMPLATES WHERE ID = '" + ztp[0].ParentID.ToString() + "') AND ID IN (SELECT PROPERTIESID FROM TEMPLATES WHERE ID = '" + ztp[0].PageID.ToString() + "') AND ID IN(SELECT PROPERTIESID FROM TEMPLATES WHERE ID = '" + ztp[0].SiteID.ToString() + "')";
                DataTable controlProp = DataAccessLayer.ExecuteQueryDataTable(query);
                if (controlProp.Rows.Count == 0)
                {
                    // like <span class="subMenu" >
                    // this control is not in the template
                    query = @"SELECT * FROM PROPERTIES WHERE VALUE =  '" + EscapeSql(ControlFactoryID) + "'";
                    // Falls back to the property whose VALUE is the ControlFactoryID. Rows[0]
                    // below throws if no such property exists.
                    controlProp = DataAccessLayer.ExecuteQueryDataTable(query);
                    // get control id of the properties
                    string controlPropId = controlProp.Rows[0]["ID"].ToString();
                    // insert new properties
                    string newProp = "INSERT INTO PROPERTIES(PROPERTIESTYPEID,PROPERTIERSNAME,VALUE) VALUES(4,'Css','" + EscapeSql(StyleName) + ":" + EscapeSql(StyleValue) + ";')";
                    // set new properties id;
                    PropertiesId = DataAccessLayer.ExecuteAutoNumberQuery(newProp);
                    // one more insert for template table
                    // this property is added zone control style template
                    string insertTemplateQuery = @"INSERT INTO TEMPLATES(SITEID, PAGEID,PARENTID,PROPERTIESID,SORT) VALUES (" + ztp[0].SiteID.ToString() + "," + ztp[0].PageID.ToString() + "," + ztp[0].ParentID.ToString() + "," + PropertiesId.ToString() + ",0)";
                    // Links the new Css property into TEMPLATES under the same site, page and
                    // parent as the first match, with SORT 0.
                    DataAccessLayer.ExecuteNonQuery(insertTemplateQuery);
                }
                else
                {
                    // Looks for an existing style entry by prefix. For example, StyleName "color"
                    // matches a stored value "color:red;".
                    query = @"SELECT * FROM TEMPLATES WHERE PARENTID = '" + ztp[0].ParentID.ToString() + "' AND PAGEID = '" + ztp[0].PageID.ToString() + "' AND SITEID = '" + ztp[0].SiteID.ToString() + "' AND PROPERTIESID IN (SELECT ID FROM PROPERTIES WHERE VALUE LIKE '" + EscapeSql(StyleName) + "%')";
                    DataTable styleProp = DataAccessLayer.ExecuteQueryDataTable(query);
                    if (styleProp.Rows.Count == 0)
                    {
                        // Reads the shared control property again by its own ID.
                        query = @"SELECT * FROM PROPERTIES WHERE ID = '" + controlProp.Rows[0]["ID"].ToString() + "'";
                        controlProp = DataAccessLayer.ExecuteQueryDataTable(query);
                        // get control id of the properties
                        string controlPropId = controlProp.Rows[0]["ID"].ToString();
                        // insert new properties
                        string newProp = "INSERT INTO PROPERTIES(PROPERTIESTYPEID,PROPERTIERSNAME,VALUE) VALUES(4,'Css','" + EscapeSql(StyleName) + ":" + EscapeSql(StyleValue) + ";')";
                        // set new properties id;
                        PropertiesId = DataAccessLayer.ExecuteAutoNumberQuery(newProp);
                        // one more insert for template table
                        // this property is added zone control style template
                        string insertTemplateQuery = @"INSERT INTO TEMPLATES(SITEID, PAGEID,PARENTID,PROPERTIESID,SORT) VALUES (" + ztp[0].SiteID.ToString() + "," + ztp[0].PageID.ToString() + "," + ztp[0].ParentID.ToString() + "," + PropertiesId.ToString() + ",0)";
                        DataAccessLayer.ExecuteNonQuery(insertTemplateQuery);
                    }
                    else
                    {
                        //property is exist need to update
                        PropertiesId = Convert.ToInt32(styleProp.Rows[0]["PROPERTIESID"].ToString());
                    }
                }
            }
            // PropertiesId is set. Now need to update
            string updateProperies = @"UPDATE PROPERTIES SET VALUE='" + EscapeSql(StyleName) + ":" + EscapeSql(StyleValue) + ";' WHERE ID = " + PropertiesId.ToString();
            // Runs in every branch. It rewrites a newly inserted row with the same text, or
            // replaces the old value of an existing style entry. For example, color and blue give
            // "color:blue;".
            DataAccessLayer.ExecuteNonQuery(updateProperies);
        }

        #endregion

        private static string EscapeSql(string value)
        {
            // Doubles single quotes, so O'Neil becomes O''Neil. Null stays null, and C# string
            // concatenation turns null into empty text, so a null value becomes '' in the SQL.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Lock or unlock Zone
        /// </summary>
        /// <param name="ZoneID"></param>
        /// <param name="NewStatus">on/off</param>
        public void ChangeZoneLockStatus(string ZoneID, string NewStatus)
        {
            string query = "";
            bool is_on = false;
            // Maps the requested status before writing. Any value containing "of", such as "off",
            // becomes "on" with is_on true. A value starting with "on" becomes "of" with is_on
            // false. Any other value is kept as given, with is_on false.
            if (NewStatus.IndexOf("of") >= 0)
            {
                NewStatus = "on";
                is_on = true;
            }
            else if (NewStatus.IndexOf("on") == 0)
            {
                NewStatus = "of";
                is_on = false;
            }

            // Writes the mapped value into the properties named 'lock' that the nested selects tie
            // to the ZoneID template through TEMPLATES.PARENTID. Properties of type 1 are left
            // out.
            query = @"UPDATE PROPERTIES SET VALUE = '" + EscapeSql(NewStatus) + "'  WHERE ID IN (SELECT PROPERTIESID FROM TEMPLATES WHERE PROPERTIESID NOT IN (SELECT ID FROM PROPERTIES WHERE PROPERTIESTYPEID = 1 ) AND PROPERTIESID IN (SELECT id FROM PROPERTIES WHERE PROPERTIERSNAME = 'lock') AND ID IN (SELECT PARENTID FROM TEMPLATES WHERE  PARENTID IN (SELECT ID FROM TEMPLATES WHERE ID ='" + EscapeSql(ZoneID) + "') AND PROPERTIESID IN (SELECT ID FROM PROPERTIES WHERE VALUE = '" + EscapeSql(NewStatus) + "')));";
            DataAccessLayer.ExecuteNonQuery(query);
            // handle code below
            // if zone lock on than all layer of controls in zone must be locked on

            if (is_on)
            {
                // The second phase uses the full words: true gives "off" and false gives "on".
                // This value is written to the layers of controls inside the zone.
                NewStatus = "off";
            }
            else
            {
                NewStatus = "on";
            }

            // Sets every property that is not a 'lock' property, on templates one level below the
            // ZoneID template.
            query = @"UPDATE PROPERTIES SET VALUE = '" + EscapeSql(NewStatus) + "'  WHERE ID IN (SELECT PROPERTIESID FROM TEMPLATES WHERE ID IN (SELECT ID FROM TEMPLATES WHERE PARENTID IN (SELECT ID FROM TEMPLATES WHERE ID = '" + EscapeSql(ZoneID) + "' AND PROPERTIESID NOT IN (SELECT ID FROM PROPERTIES WHERE PROPERTIESTYPEID = 1 ) ) AND PROPERTIESID NOT IN (SELECT id FROM PROPERTIES WHERE PROPERTIERSNAME = 'lock')));";
            DataAccessLayer.ExecuteNonQuery(query);

            // Goes one more level down. It only reaches templates whose parent already has a
            // property equal to the new value.
            query = @"UPDATE PROPERTIES SET VALUE = '" + EscapeSql(NewStatus) + "'  WHERE ID IN (SELECT PROPERTIESID FROM TEMPLATES WHERE ID IN( SELECT ID FROM TEMPLATES WHERE PARENTID IN( SELECT ID FROM TEMPLATES WHERE ID IN(SELECT ID FROM TEMPLATES WHERE PARENTID IN (SELECT ID FROM TEMPLATES WHERE ID = '" + EscapeSql(ZoneID) + "' AND PROPERTIESID NOT IN (SELECT ID FROM PROPERTIES WHERE PROPERTIESTYPEID = 1 ) ) AND PROPERTIESID IN (SELECT ID FROM PROPERTIES WHERE VALUE = '" + EscapeSql(NewStatus) + "')))));";
            DataAccessLayer.ExecuteNonQuery(query);

            // Reads the width, height, left and top columns of the properties under the zone
            // template. Only the first row is used.
            query = @"SELECT width, height, left, top FROM PROPERTIES WHERE ID IN (SELECT PROPERTIESID FROM TEMPLATES WHERE PARENTID IN (SELECT ID FROM TEMPLATES WHERE ID = '" + EscapeSql(ZoneID) + "'))";
            DataTable dt = DataAccessLayer.ExecuteQueryDataTable(query);
            int i = 0;
            int j = 0;
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                // For example, width 100, height 50, left 0 and top 0 give
                // "width:100;height:50;left:0;top:0;".
                string OurStyle = @"width:" + dr["width"].ToString() + ";height:" + dr["height"].ToString() + ";left:" + dr["left"].ToString() + ";top:" + dr["top"].ToString() + ";";
                // Finds the 'Style' property under the same zone template. Its other declarations
                // are kept after the four position values.
                query = @"SELECT VALUE,ID FROM PROPERTIES WHERE PROPERTIERSNAME = 'Style' AND ID IN (SELECT PROPERTIESID FROM TEMPLATES WHERE PARENTID IN (SELECT ID FROM TEMPLATES WHERE ID = '" + EscapeSql(ZoneID) + "'))";
                dt = DataAccessLayer.ExecuteQueryDataTable(query);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        dr = dt.Rows[0];
                        string TheStyleLine = dr["VALUE"].ToString();
                        string TheOldStyle = "";
                        string targetID = dr["ID"].ToString();
                        i = -1;
                        j = 0;
                        // Each of the four blocks copies text from the match up to and including
                        // the next ';', then deletes that text. For example,
                        // "color:red;height:10px;" becomes "color:red;".
                        i = TheStyleLine.IndexOf("height:");
                        if (i >= 0)
                        {
                            for (int l = i; l < TheStyleLine.Length; l++)
                            {
                                TheOldStyle += TheStyleLine.Substring(l, 1);
                                if (TheStyleLine.Substring(l, 1) == ";")
                                { break; }
                            }
                            // Replace deletes every copy of that declaration text, not only the
                            // copy found at i.
                            TheStyleLine = TheStyleLine.Replace(TheOldStyle, "");
                        }
                        i = TheStyleLine.IndexOf("width:");
                        if (i >= 0)
                        {
                            TheOldStyle = "";
                            for (int l = i; l < TheStyleLine.Length; l++)
                            {
                                TheOldStyle += TheStyleLine.Substring(l, 1);
                                if (TheStyleLine.Substring(l, 1) == ";")
                                { break; }
                            }
                            TheStyleLine = TheStyleLine.Replace(TheOldStyle, "");
                        }
                        i = TheStyleLine.IndexOf("left:");
                        if (i >= 0)
                        {
                            TheOldStyle = "";
                            for (int l = i; l < TheStyleLine.Length; l++)
                            {
                                TheOldStyle += TheStyleLine.Substring(l, 1);
                                if (TheStyleLine.Substring(l, 1) == ";")
                                { break; }
                            }
                            TheStyleLine = TheStyleLine.Replace(TheOldStyle, "");
                        }
                        i = TheStyleLine.IndexOf("top:");
                        if (i >= 0)
                        {
                            TheOldStyle = "";
                            for (int l = i; l < TheStyleLine.Length; l++)
                            {
                                TheOldStyle += TheStyleLine.Substring(l, 1);
                                if (TheStyleLine.Substring(l, 1) == ";")
                                { break; }
                            }
                            TheStyleLine = TheStyleLine.Replace(TheOldStyle, "");
                        }
                        // The new position values come first and the remaining declarations
                        // follow. For example: "width:100;height:50;left:0;top:0;color:red;".
                        OurStyle += "" + TheStyleLine;
                        query = "UPDATE PROPERTIES SET VALUE = '" + EscapeSql(OurStyle) + "' WHERE ID = '" + EscapeSql(targetID) + "'";
                    }

                }
                DataAccessLayer.ExecuteNonQuery(query);

            }
        }
        /// <summary>
        /// Sets the sort number of a zone
        /// </summary>
        /// <param name="ZoneID"></param>
        /// <param name="SortNo"></param>
        public void UpdateZoneSortNo(string ZoneID, int SortNo)
        {
            // The UPDATE is run through ExecuteQueryDataTable.
            string query = "UPDATE TEMPLATES SET SORT = " + SortNo.ToString() + " WHERE ID = '" + EscapeSql(ZoneID) + "'";
            DataAccessLayer.ExecuteQueryDataTable(query);

            // The row is read back after the update so that the cache, keyed by ID, gets the new
            // SORT value.
            DataTable dt = DataAccessLayer.ExecuteQueryDataTable(@"SELECT * FROM TEMPLATES WHERE ID = '" + EscapeSql(ZoneID) + "'");
            DataAccessLayer.UpdateDataCache(dt, "ID");
        }


        /// <summary>
        /// Fina a Part by ID
        /// </summary>
        /// <param name="PartID">ID</param>
        /// <returns>The Part</returns>
        public Part GetPart(string PartID)
        {
            // Uses the site lookup when the current handler is a PHSite. Any other handler goes
            // through GetPart_PH.
            PHSite currentSite = HttpContext.Current.CurrentHandler as PHSite;
            if (currentSite != null)
            {
                return GetPart_Site(PartID);
            }
            return GetPart_PH(PartID);
        }

        public Part GetPart_PH(string PartID)
        {
            Part part = null;

            string containerID = GetZoneIDByPartID(PartID);

            IObjectHandler obj = HttpContext.Current.CurrentHandler as IObjectHandler;

            // When the part has no zone, the container falls back to the handler's TemplateID
            // property, read by reflection. A new Templates object stands in when the handler is
            // not an IObjectHandler.
            if (containerID == null)
            {
                if (obj == null)
                {
                    obj = new BLL.Templates();
                }

                containerID = (string)obj.GetType().GetProperty("TemplateID").GetValue(obj, null);
            }

            DataTable dt = new DataTable();
            // Sends the command text "GetPart container,part" and keeps only the rows whose ID is
            // the part's ID.
            dt = GetTabularData("GetPart " + containerID + "," + PartID);
            DataRow[] rows = dt.Select("[ID] = '" + EscapeSql(PartID) + "'");

            Dictionary<string, int> propertyIDs;
            Dictionary<string, object> propertyValues;

            propertyValues = LoadProperties(rows, out propertyIDs);
            // Property values are pushed first and the property IDs second, so the ID dictionary
            // ends up on top of the stack.
            obj.UserControlDataStack.Push(propertyValues);
            obj.UserControlDataStack.Push(propertyIDs);
            part = (Part)GetPartObject(propertyValues);

            return part;
        }

        public Part GetPart_Site(string PartID)
        {
            Part part = null;

            string containerID = GetZoneIDByPartID(PartID);

            IObjectHandler obj = HttpContext.Current.CurrentHandler as IObjectHandler;

            if (containerID == null)
            {
                if (obj == null)
                {
                    return null;
                }
            }

            DataTable dt = new DataTable();
            // Builds the command path from the current site's ID and passes the part ID as a
            // parameter.
            dt = GetTabularData("tpl://" + GetCurrentSite().ID + "/Controls/Part.SelectOne&PartId=" + PartID);
            DataRow[] rows = dt.Select("[ID] = '" + EscapeSql(PartID) + "'");

            Dictionary<string, int> propertyIDs;
            Dictionary<string, object> propertyValues;

            propertyValues = LoadProperties(rows, out propertyIDs);
            obj.UserControlDataStack.Push(propertyValues);
            obj.UserControlDataStack.Push(propertyIDs);
            part = (Part)GetPartObject(propertyValues);

            return part;
        }

        public Part GetPartBase(string PartID)
        {
            Part part = null;
            // The first row decides the class of the part. Later rows whose Type differs from the
            // first row's set SortNo from Sort. Rows with the same Type set OwnerID from Owner.
            DataTable dt = GetTabularData("CALL.Controls.Part.SelectOneBasic", "PartID", PartID);
            string type = "";
            foreach (DataRow dr in dt.Rows)
            {
                if (part == null)
                {
                    type = dr["Type"].ToString();
                    // The row's Type is used as the assembly part of the name "BLL.Part". If that
                    // type cannot be found or is not a Part, a plain Part is used instead.
                    Type partType = Type.GetType("BLL.Part," + type);
                    if (partType != null)
                    {
                        part = System.Activator.CreateInstance(partType) as Part;
                    }
                    if (part == null)
                    {
                        part = new Part();
                    }
                    part.ID = PartID;
                }
                if (type != dr["Type"].ToString())
                {
                    part.SortNo = Convert.ToInt32(dr["Sort"]);
                }
                else
                {
                    part.OwnerID = dr["Owner"].ToString();
                }
            }
            return part;
        }

        public List<Part> GetPartBaseList(string ZoneID)
        {
            List<Part> parts = new List<Part>();
            string q = string.Format("CALL.Controls.Part.SelectByOwner={0}", ZoneID);
            DataTable dt = GetTabularData(q);
            // Each Type 38 row names one part through its ChildID. The rows whose ContainerID
            // equals that ChildID carry the part's fields, matched by the type codes labelled
            // below.
            DataRow[] rows = dt.Select("[Type] = '38'"); //ChildsType
            foreach (DataRow dr1 in rows)
            {
                DataRow[] rows2 = dt.Select(string.Format("[ContainerID] = '{0}'", dr1["ChildID"].ToString()));

                Part pr = new Part();
                pr.ID = dr1["ChildID"].ToString();

                foreach (DataRow dr in rows2)
                {
                    string type = dr["Type"].ToString();
                    if (type == "7508") //type
                    {
                        pr.ContainerID = dr["ChildID"].ToString();
                    }
                    else if (type == "7507") //owner
                    {
                        pr.OwnerID = dr["ChildID"].ToString();
                    }
                    else if (type == "7509") //sort
                    {
                        // Convert.ToInt32 throws if the sort value is not numeric.
                        pr.SortNo = Convert.ToInt32(dr["ChildID"]);
                    }
                }
                parts.Add(pr);
            }

            return parts;
        }

        public void MovePartBase(Part part, string containerID, int sortNo)
        {
            // The part is put into the command through its ToString(), together with the target
            // container and sort number.
            string q = string.Format("CALL.Controls.Part.SetContainer:PartID={0}:ContainerID={1}:SortNo={2}", part.ToString(), containerID, sortNo.ToString());

            DataAccessLayer.ExecuteQueryDataTable(q);

        }

        #region GetParts

        /// <summary>
        /// Cut list that may start from Whatever to Whatever. 
        /// </summary>
        /// <param name="ZoneID">ZoneID</param>
        /// <param name="partsTableList">It is List of datarow. Not a table because we need to count it. It must be it. It will remove rows from it after the List is formed so it must be a List of DataRow, not List of datarow "At Nodata Level Parts the program will not delete the part", said the guy who don't know about it jet.</param>
        /// <param name="PartsTable">Only copy</param>
        /// <param name="ViewMode">SEE?</param>
        /// <returns></returns>
        public List<Part> GetParts(string ZoneID, List<DataRow> partsTableList, DataTable PartsTable, ViewMode ViewMode)
        {
            // Returns null, not an empty list, when there is no table, when no rows match or when
            // there are no Type 38 rows.
            if (PartsTable == null) { return null; }

            ///Copy the table. 

            DataTable dtCopy = null;

            ///Actually last table but it's only copy.

            dtCopy = PartsTable.Clone();

            ///I just want to import it.

            List<DataRow> rowsOfTheZone = new List<DataRow>();

            bool RecordStarted;

            //Start counting from the last Row.

            int i = BinarySearch(partsTableList, "ZoneID", Convert.ToInt32(ZoneID));

            //Don't start counting from first. We don't have to count all exist Rows bcs maybe some of them is ours, some of them is others'

            //Reason why we use RecordStarted is that we are counting from back. We need to record our Rows but not others. Last ones is mine, record it then when we find others' stop. If there is no Row that is mine, RecordStarted'll still be false and whole delete operation won't be proceed.

            RecordStarted = false;

            // Collects the run of matching rows that ends at index i, walking down through the
            // list. Removing at i does not shift the lower indexes that are still to be visited.
            // Rows are collected in reverse list order. If i is negative, nothing is taken.
            while (i >= 0)
            {
                DataRow row = partsTableList[i];

                if (row["ZoneID"].ToString() == ZoneID)
                {
                    RecordStarted = true;
                    rowsOfTheZone.Add(row);
                    partsTableList.RemoveAt(i);
                }
                else { if (RecordStarted) { break; } }
                i--;
            }


            DataRow[] rows = rowsOfTheZone.ToArray();

            //Put'em into the copy data.

            foreach (DataRow row in rows)
            {
                dtCopy.ImportRow(row);
            }

            //Now everything above is about counting Rows and determining which Rows are mine. And put'em to the copy.

            #region Normal Select Part

            if (dtCopy == null) { return null; }

            //Lets select all rows from the copy

            DataRow[] rows2 = dtCopy.Select("[Type] = '38' ");

            // A zone whose rows include no Type 38 row gives null.
            if (rows2.Length == 0) { return null; }

            //Start collecting Parts

            List<Part> parts = new List<Part>();

            //Now we are creating a Part instance for every row in rows2

            foreach (DataRow dr1 in rows2)
            {
                Esnek.BLL.Page c = HttpContext.Current.CurrentHandler as Esnek.BLL.Page;

                //Again we need to take Rows of our Row of interest.

                DataRow[] rows3 = dtCopy.Select(string.Format("[ContainerID] = '{0}'", dr1["ChildID"].ToString()));

                //After all rows of our interest taken, import'em to a new copy so we can only get Roles.

                DataTable dt0 = dtCopy.Clone();

                foreach (DataRow dr in rows3)
                {
                    dt0.ImportRow(dr);
                }

                // A role row is a Type 39 row whose ParentID equals its own ID. Only the first one
                // is read.
                DataRow[] roleRows = dt0.Select("[Type] = '39'  AND ([ParentID] = ID )");

                //Is it visible? Only look if we have any Row. If we don't have, lets call that we are visible.

                bool v = false;

                if (roleRows.Length == 0)
                {
                    v = true;
                }
                else
                {
                    // Roles are a '$'-separated list. For example, "a$b" makes the part visible
                    // when the profile holds role a or role b. The code 7501 means no restriction.
                    string roles = roleRows[0]["ChildID"].ToString();

                    if (roles == "7501") //["Nothing"] 
                    {
                        v = true;
                    }
                    else
                    {
                        // The profile cached in the request items is used first. Otherwise it is
                        // loaded by the signed-in user's name.
                        UserProfile profile = HttpContext.Current.Items["EHUserProfileKey"] as UserProfile;
                        if (profile == null)
                        {
                            profile = GetUserProfile(HttpContext.Current.User.Identity.Name);
                        }

                        List<string> list = new List<string>(roles.Split(new char[] { '$' }));

                        foreach (string roleID in list)
                        {
                            v = profile.Roles.ContainsKey(roleID);
                            if (v) { break; }
                        }
                    }
                }

                if (!v)
                {
                    continue;
                }

                Dictionary<string, int> propertyIDs;

                Dictionary<string, object> propertyValues = LoadProperties(rows3, out propertyIDs);

                // The IDs are pushed first and the values second, so the value dictionary is on
                // top when LoadControl runs. This is the reverse of the push order in GetPart_PH
                // and GetPart_Site.
                c.UserControlDataStack.Push(propertyIDs);
                c.UserControlDataStack.Push(propertyValues);
                // The control path is the templates path plus the part's Factories_BLL_Part_Type
                // value plus ".ascx".
                parts.Add((Part)c.LoadControl(GetTemplatesPath()
                    + @"/"
                    + propertyValues["Factories_BLL_Part_Type"]
                    + @".ascx"));
            }

            // Parts are ordered by ascending SortNo, because the collected rows arrive in reverse
            // order.
            parts.Sort((Part p1, Part p2) => (p1.SortNo.CompareTo(p2.SortNo)));

            return parts;

            #endregion
        }

        #endregion
    }
}
