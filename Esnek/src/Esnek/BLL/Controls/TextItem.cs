/*
 * Defines a content item with an editable text body and a sort order, created either empty or from
 * a data row passed to the base class.
 */
using System.Web;
using Esnek.DAL;

namespace Esnek.BLL.Controls
{
    public class TextItem : ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        public TextItem()
        {
        }

        public TextItem(System.Data.DataRow CustomProperty) : base(CustomProperty)
        {
        }

        /// <summary>
        /// The attribute gives Text a 100px-high editor with the label shown, placed at sort
        /// position 100.
        /// </summary>
        [TextEditor(Title = "Metin :", Height = "100px", SortNo = 100)]
        public string Text
        {
            get;
            set;
        }

        #region ISortableControlFactoryOutput SortNo

        [DBProperty]
        public int SortNo
        {
            get;
            set;
        }

        #endregion
    }
}
