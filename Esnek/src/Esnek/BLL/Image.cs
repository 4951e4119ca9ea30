/*
 * Holds one image entry made of a title, an image URL, a link address and a sort number. Each of
 * the first three properties carries an attribute with a Turkish label and a `SortNo` that orders
 * its control. Only the image URL is flagged as required.
 */
namespace Esnek.BLL
{
    public class Image : ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        private string _Title;
        [TitledTextBox(Title = "Başlık :", SortNo = 100)]
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
            }
        }

        private string _ImageUrl;
        [ImageUrlProperty(Title = "Resim Konumu :", IsRequired = true, SortNo = 200)]
        public string ImageUrl
        {
            get
            {
                return _ImageUrl;
            }
            set
            {
                _ImageUrl = value;
            }
        }

        private string _ImageLink;
        [UrlProperty(Title = "Bağlantı Adresi :", SortNo = 300)]
        public string ImageLink
        {
            get
            {
                return _ImageLink;
            }
            set
            {
                _ImageLink = value;
            }
        }

        /// <summary>
        /// Unlike the other three properties, `SortNo` is tagged only with `DBProperty` and gets no
        /// label or order.
        /// </summary>
        private int _SortNo;
        [DBProperty]
        public int SortNo
        {
            get
            {
                return _SortNo;
            }
            set
            {
                _SortNo = value;
            }
        }

        public Image() : base() { }
        /// <summary>
        /// Hands the `DataRow` straight to the base constructor; this class reads no columns
        /// itself.
        /// </summary>
        public Image(System.Data.DataRow CustomProperty) : base(CustomProperty) { }
    }
}
