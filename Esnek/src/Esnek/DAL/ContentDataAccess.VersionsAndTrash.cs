/*
 * Saves part text, manages page versions, and inspects and restores trashed items. Each method
 * builds command text and runs it through the shared execute helpers, except SaveAsVersion, which
 * opens its own SQLite connection on connectionString. Saving a part first passes the text through
 * SaveBase64String. Editing a version first deletes the preview page. Saving a version first
 * gathers the existing version IDs and the last version ID. RestoreTrashItem picks a restore
 * method by object type, and GetMappedPart creates Mapping objects by reflection from a type name.
 */
using System;
using System.Data;
using System.Web.Profile;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Data.SQLite;
using System.Net.Mail;
using System.Security.Cryptography;
using System.IO.Compression;
using Esnek;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using HtmlAgilityPack;
using Esnek.BLL;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        public string SavePartText(string ID, string Text, HttpContext context)
        {
            // SaveBase64String sets this flag, and it decides only whether the saved text or null
            // is returned.
            bool IsValid;

            // Any "&#27;" in the text is removed before saving, so that sequence never reaches
            // storage or the returned text.
            Text = Text.Replace("&#27;", "");

            Text = SaveBase64String(ID, ObjectTypes.Part, Text, context, out IsValid);

            // Single quotes are doubled, which is the SQL string-literal escape for apostrophes.
            string escapedText = Text.Replace("'", "''");

            string xml = string.Format("SavePart", escapedText, ID);

            ExecuteNonQuery(xml);

            // The write above has already run by this point, whether or not the text is valid.
            if (IsValid)
                return Text;

            return null;
        }

        public DataTable GetPartTemplates()
        {
            return (DataTable)ExecuteDataTable("GetPartTemplates");
        }

        public Mapping GetMappedPart(string MappingType)
        {
            return GetMappedPart(null, MappingType);
        }

        public Mapping GetMappedPart(string MappingID, string MappingType)
        {
            Type mappingType = null;
            Mapping mapping = null;

            try
            {
                // The type is looked up under Esnek.BLL first, so MappingType "Menu" tries
                // "Esnek.BLL.MenuMapping". A null type makes CreateInstance throw, and the catch
                // then retries under Esnek.BLL.Mappings. If the retry also fails, the exception
                // reaches the caller.
                mappingType = Type.GetType("Esnek.BLL." + MappingType + "Mapping");
                mapping = (Mapping)Activator.CreateInstance(mappingType);
            }
            catch
            {
                mappingType = Type.GetType("Esnek.BLL.Mappings." + MappingType + "Mapping");
                mapping = (Mapping)Activator.CreateInstance(mappingType);
            }

            // When the ID is null, as in the one-argument overload, the new instance is returned
            // without loading.
            if (MappingID != null)
                mapping.Load(MappingID);

            return mapping;
        }

        public void EditVersion(string PageID, string VersionID)
        {
            // The preview page is removed before the copy statements run.
            DeletePage(PageID, ViewMode.Preview, false);

            string xml = string.Format("CopyVersionToPage", VersionID);
            xml += string.Format("CopyVersionZonesToPage", VersionID);
            xml += string.Format("CopyVersionPartsToPage", VersionID);

            // All three statements are concatenated and sent in a single ExecuteNonQuery call.
            ExecuteNonQuery(xml);
        }

        public void SaveAsVersion(string PageID)
        {
            string xml = string.Format("<SavePageResult", PageID);

            DataTable data = (DataTable)ExecuteDataTable(string.Format("GetVersions", PageID));

            List<string> VersionIDs = new List<string>();

            // Every existing version ID for the page is gathered so that GetUnusedID can pick one
            // that is not in the list.
            foreach (DataRow dataRow in data.Rows)
            {
                VersionIDs.Add(dataRow["ID"].ToString());
            }

            string NextVersionName = "Üretim #e" + Utility.GetUnusedID(VersionIDs);

            xml += string.Format("CopyPageAsVersion", NextVersionName);
            xml += string.Format("CopyPartsAsVersion", NextVersionName);

            using (SQLiteConnection dbcon = new SQLiteConnection(connectionString))
            {
                dbcon.Open();

                using (SQLiteCommand dbcom = dbcon.CreateCommand())
                {
                    dbcom.CommandText = "GetLastVersionID";

                    string result = dbcom.ExecuteScalar().ToString();

                    // Each "<Versions>" token in the batch is replaced with the scalar result. The
                    // batch then gets its closing " />" and runs on the same open connection.
                    xml = xml.Replace("<Versions>", result);
                    xml += " />";

                    dbcom.CommandText = xml;
                    dbcom.ExecuteNonQuery();
                }
            }
        }

        public void DeleteVersion(string VersionID)
        {
            string xml = string.Format("DeleteVersion", VersionID);
            ExecuteNonQuery(xml);
        }

        public DataTable GetVersions(string PageID)
        {
            return (DataTable)ExecuteDataTable(string.Format("GetVersions", PageID));
        }

        public bool IsTrashItem(string ID, ObjectTypes ObjectType)
        {
            // The type name is lowercased, so ObjectTypes.Part becomes "part". The result is true
            // only when the scalar's text is exactly "1".
            return ExecuteScalar(string.Format("IsTrashItem", ObjectType.ToString().ToLower(), ID)).ToString() == "1";
        }

        public DataTable GetTrashItems(string rootID, ObjectTypes ObjectType)
        {
            DataTable data = null;
            string command, tableName = GetTableName(ObjectType);

            // A null rootID selects the command variant that takes no root argument.
            if (rootID != null)
                command = string.Format("GetTrashItems", tableName, rootID, ObjectType.ToString());
            else
                command = string.Format("GetTrashItems", tableName, ObjectType.ToString());

            data = (DataTable)ExecuteDataTable(command);

            return data;
        }

        public bool TrashItemHasChildren(string TrashItemID, ObjectTypes ObjectType)
        {
            bool children = false;
            bool zonePagesHaveChildren = true;

            // Parts always report no children. Zones and pages run a query in which any non-empty
            // scalar text counts as having children.
            if (ObjectType == ObjectTypes.Part)
                zonePagesHaveChildren = false;

            if (zonePagesHaveChildren)
            {
                string tableName = GetTableName(ObjectType);

                children = ExecuteScalar(string.Format("TrashItemHasChildren", tableName, TrashItemID)).ToString() != "";
            }
            else
                children = false;
            return children;
        }

        public bool ParentExists(string TrashItemID, ObjectTypes ObjectType)
        {
            bool ParentExists = false;

            // Each type checks different parent relations. For zones and pages, || skips the
            // second query once the first returns non-empty text. Any other type yields false.
            if (ObjectType == ObjectTypes.Part)
                ParentExists = ExecuteScalar(string.Format("PagesInZone", TrashItemID)).ToString() != "";
            else
                if (ObjectType == ObjectTypes.Zone)
                ParentExists = ExecuteScalar(string.Format("ZoneInSubItems", TrashItemID)).ToString() != "" || ExecuteScalar(string.Format("PageParents", TrashItemID)).ToString() != "";
            else
                if (ObjectType == ObjectTypes.Page)
                ParentExists = ExecuteScalar(string.Format("ZoneParents", TrashItemID)).ToString() != "" || ExecuteScalar(string.Format("PageZoneParents", TrashItemID)).ToString() != "";
            else
                ParentExists = false;

            return ParentExists;
        }

        public string RestoreTrashItem(string TrashItemID, ObjectTypes ObjectType)
        {
            string xml = "";

            // For a type other than Page, Zone or Part, xml stays empty, so the result is only an
            // empty Message element.
            switch (ObjectType)
            {
                case ObjectTypes.Page:
                    xml = RestorePage(TrashItemID);
                    break;
                case ObjectTypes.Zone:
                    xml = RestoreZone(TrashItemID);
                    break;
                case ObjectTypes.Part:
                    xml = RestorePart(TrashItemID);
                    break;
            }

            xml = xml + "<Message>" + (string.Empty) + "</Message>";

            return xml;
        }

        public string RestorePart(string ID)
        {
            string xml;

            // The part's page is restored and its status changed before the part itself is
            // restored. The cast below requires the scalar result to be a string or null,
            // otherwise it throws InvalidCastException.
            ExecuteNonQuery(string.Format("RestorePartPage", ID));

            ChangePageStatus(GetPageIDByPartID(ID), 2);

            xml = (string)ExecuteScalar(string.Format("RestorePart", ID, cm));

            return xml;
        }
    }
}
