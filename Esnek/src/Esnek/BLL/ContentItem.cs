/*
 * Content item that can be sorted, with an ordering number and rich-text content; it can be built
 * empty or from a database row.
 */
namespace Esnek.BLL
{
    public class ContentItem : ControlFactoryOutputBase, ISortableControlFactoryOutput

    {
        
        [DBProperty]
        public int SortNo { get; set; }

        [TextEditor(Title = "İçerik :", Height = "auto", SortNo = 100)]
        public string Content { get; set; }


        public ContentItem() : base() { }
        public ContentItem(System.Data.DataRow CustomProperty) : base(CustomProperty) { }
    }
}
