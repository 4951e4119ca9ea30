using System.Collections.Generic;
using System.Web.UI;

namespace Esnek.BLL
{
    public partial class SharedControlFactory
    {
        /// <summary>
        /// The outputs handed to this factory; AddOutputsToControls places them in Controls.
        /// </summary>
        public List<IControlFactoryOutput> Outputs { get; set; }

        /// <summary>
        /// Adds the Outputs to Controls: those that are not sortable first, in
        /// list order, then the sortable ones by ascending SortNo, as ControlFactory does.
        /// </summary>
        private void AddOutputsToControls()
        {
            List<ISortableControlFactoryOutput> sortable = new List<ISortableControlFactoryOutput>();

            foreach (IControlFactoryOutput output in Outputs)
            {
                if (output is ISortableControlFactoryOutput)
                    sortable.Add((ISortableControlFactoryOutput)output);
                else
                    Controls.Add(output as Control);
            }

            sortable.Sort(_sort);
            foreach (ISortableControlFactoryOutput output in sortable)
                Controls.Add(output as Control);
        }
    }
}
