/*
 * Builds a container control from one data row. The row's ID selects the rows in the same table
 * whose ControlID points back to it. Each such row names an output type, which is created from
 * that row and added as a child control. Sortable outputs are ordered by SortNo and placed after
 * all the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Data;

namespace Esnek.BLL
{
    public class ControlFactory : Control, IDatabaseMappedPropertyOwner
    {
        /// <summary>
        /// Parameterless constructor leaves ID, ContainerID and the child controls unset.
        /// </summary>
        public ControlFactory()
        {
        }

        public ControlFactory(DataRow CustomProperty)
        {
            string TypeName;
            IControlFactoryOutput inst;
            ISortableControlFactoryOutput instSortable;
            Type t;
            DataRow[] trTypes;
            List<ISortableControlFactoryOutput> outputs;

            ID = CustomProperty["ID"].ToString();
            ContainerID = CustomProperty["ControlID"].ToString();
            // Child rows are looked up only in the DataTable that holds this row, so parent and
            // child rows must share one table.
            trTypes = CustomProperty.Table.Select("ControlID='" + this.ID + "'");
            outputs = new List<ISortableControlFactoryOutput>();

            for (int i = 0; i < trTypes.Length; i++)
            {
                DataRow dr = trTypes[i];

                t = null;
                TypeName = dr["TypeName"].ToString();

                // A name containing ", " is treated as assembly-qualified and has every
                // "Esnek.BLL." occurrence removed. A bare name gets that namespace prepended, so
                // "PagePathV2" becomes "Esnek.BLL.PagePathV2".
                if (TypeName.IndexOf(", ") >= 0)
                {
                    t = Type.GetType(TypeName.Replace("Esnek.BLL.", ""));
                }
                else
                {
                    t = Type.GetType("Esnek.BLL." + TypeName);
                }

                // The type needs a constructor taking one DataRow and must implement
                // IControlFactoryOutput, or creation or the cast throws; an unresolved name leaves
                // t null.
                inst = (IControlFactoryOutput)Activator.CreateInstance(t, (object[])new DataRow[] { dr });
                instSortable = inst as ISortableControlFactoryOutput;

                // Outputs without a sort order are added at once, in row order, ahead of every
                // sortable one.
                if (instSortable == null)
                    Controls.Add(inst as Control);
                else
                    outputs.Add(instSortable);
            }

            if (outputs.Count > 1)
            {
                // Example: rows A (unsortable), B with SortNo 200 and C with SortNo 100 give
                // children A, C, B. List.Sort is not stable, so equal SortNo values may lose row
                // order.
                outputs.Sort(delegate(ISortableControlFactoryOutput a, ISortableControlFactoryOutput b)
                {
                    return a.SortNo.CompareTo(b.SortNo);
                });
            }

            foreach (ISortableControlFactoryOutput op_inst in outputs)
            {
                Controls.Add(op_inst as Control);
            }
        }

        /// <summary>
        /// The outputs built into this factory, in control order.
        /// </summary>
        public IEnumerable<ControlFactoryOutputBase> Outputs { get { return Controls.OfType<ControlFactoryOutputBase>(); } }

        #region IDatabaseMappedPropertyOwner Members

        private string mContainerID;
        /// <summary>
        /// Holds the row's ControlID column, the ID of the row this factory hangs under.
        /// </summary>
        public string ContainerID
        {
            get { return mContainerID; }
            set { mContainerID = value; }
        }

        #endregion
    }
}
