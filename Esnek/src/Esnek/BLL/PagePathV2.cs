/*
 * Defines a sortable factory output holding a page URL and a SortNo, constructed from a data row
 * handed to the base class.
 */
using System.Data;

namespace Esnek.BLL
{
    public class PagePathV2 : ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        public PagePathV2() { }
        public PagePathV2(DataRow CustomProperty)
            : base(CustomProperty) { }

        [PageUrlProperty(Title = "Sayfa Konumu :", SortNo = 100)]
        public string PageUrl { get; set; }

        /// <summary>
        /// ControlFactory orders sortable outputs by this value.
        /// </summary>
        [DBProperty]
        public int SortNo { get; set; }
    }
}
