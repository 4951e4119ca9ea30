using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using Esnek.BLL;

namespace Esnek.DAL
{
    /// <summary>
    /// Members that ContentDataAccess.ZoneStylesAndParts.cs and ContentDataAccess.PartMoveCopy.cs
    /// call, each handing on to the SQLite helpers of ContentDataAccess.SqlHelpers.cs and
    /// ContentDataAccess.TableUpdates.cs through the names of ContentDataAccess.DataAccessNames.cs.
    /// </summary>
    public partial class ContentDataAccess
    {
        /// <summary>
        /// A row of the TEMPLATES table: where a template item sits (site, page, parent item).
        /// Inside this class the name stands for this row, not for the Esnek.BLL.Templates handler.
        /// </summary>
        public class Templates
        {
            public string SiteID { get; set; }
            public string PageID { get; set; }
            public string ParentID { get; set; }
        }

        /// <summary>
        /// Loads TEMPLATES rows as Templates; Esnek.BLL.ObjectHandlerFactory.CreateTemplateHandler
        /// creates it.
        /// </summary>
        public class TemplateHandler
        {
            public IList<Templates> LoadCollectionByQuery(string query)
            {
                List<Templates> templates = new List<Templates>();
                foreach (DataRow row in DataAccessLayer.ExecuteQueryDataTable(query).Rows)
                    templates.Add(new Templates { SiteID = row["SITEID"].ToString(), PageID = row["PAGEID"].ToString(), ParentID = row["PARENTID"].ToString() });
                return templates;
            }
        }

        /// <summary>
        /// GetTabularData for a statement that takes one value: Value goes to its parameter
        /// @ParameterName (TableManager binds by order, so it must be the only one). As the
        /// one-argument form, null when no row comes back.
        /// </summary>
        public static DataTable GetTabularData(string query, string ParameterName, string Value)
        {
            DataTable table = TableManager.Query(query, Value);
            return table.Rows.Count == 0 ? null : table;
        }

        /// <summary>
        /// The part control its properties name, loaded as GetParts loads it: the template
        /// Factories_BLL_Part_Type under the site's templates path. The part takes its properties
        /// from the current handler's UserControlDataStack while it is built.
        /// </summary>
        private object GetPartObject(Dictionary<string, object> p) =>
            new UserControl().LoadControl(GetTemplatesPath() + "/" + p["Factories_BLL_Part_Type"] + ".ascx");

        /// <summary>
        /// The object type whose table holds a part's rows: that of the nearest page, zone or part
        /// among the container and the controls above it. Without one, the part table.
        /// </summary>
        private static ObjectTypes FindCacheTypeRecursive(object container)
        {
            if (container is IObjectType)
                return ((IObjectType)container).ObjectType;
            Control control = container as Control;
            return control == null ? ObjectTypes.Part : FindCacheTypeRecursive(control.Parent);
        }

        /// <summary>
        /// The ID a copy of the part gets: the NewPartID kept on the part's row (CopyPart2's query).
        /// </summary>
        private string GetNewPartID(string PartID) =>
            Convert.ToString(TableManager.QueryScalar("SELECT NewPartID FROM " + GetTableName(ObjectTypes.Part) + " WHERE ID = @PartID", PartID));

        /// <summary>
        /// Copies a part into a container at a sort position, as CopyPart2 does for a loaded part:
        /// the part's row and the rows that belong to it are read, renumbered by ClonePart against
        /// the part's NewPartID, and written back as new rows. Returns the new part's ID.
        /// </summary>
        private string NewPartRecursive(string SourcePartID, string ContainerID, string SortNo)
        {
            string tableName = GetTableName(ObjectTypes.Part);
            DataTable rows = TableManager.Query("SELECT * FROM " + tableName + " WHERE ID = @PartID OR PartID = @PartID", SourcePartID);

            // Rows added to a table of the same columns are in the Added state, so Update inserts
            // them as copies instead of changing the originals.
            DataTable copy = rows.Clone();
            foreach (DataRow row in rows.Rows)
                copy.Rows.Add(row.ItemArray);

            string newPartID = GetNewPartID(SourcePartID);
            Update(ClonePart(copy, SourcePartID, newPartID, ContainerID, SortNo), tableName);
            return newPartID;
        }

        /// <summary>
        /// The site's data cache while a request runs; null outside a request.
        /// </summary>
        private static System.Web.Caching.Cache CacheRead() =>
            HttpContext.Current == null ? null : HttpContext.Current.Cache;
    }
}
