/*
 * Describes a carousel item as five string properties. Each property is tagged with an attribute
 * that carries a Turkish label and a SortNo. The parameterless constructor leaves every property
 * null, and the DataRow constructor hands its row to ControlFactoryOutputBase.
 */
using System;
using System.Data;
using System.Web;

namespace Esnek.BLL
{
    public class ContentCarouselItem : ControlFactoryOutputBase
    {

        public ContentCarouselItem()
        {

        }

        /// <summary>
        /// The row goes straight to the base constructor; nothing in this class reads it.
        /// </summary>
        public ContentCarouselItem(DataRow CustomProperty)
            : base(CustomProperty)
        {

        }

        [TitledTextBox
            (
                Title = "Başlık :",
                SortNo = 50
            )]
        public String Title { get; set; }

        [TitledTextBox
            (
                Title = "Özet :",
                SortNo = 100
            )]
        public String Summary { get; set; }

        /// <summary>
        /// ImageUrl is the only property here whose attribute sets IsRequired to true.
        /// </summary>
        [ImageUrlProperty
           (
               Title = "Resim Konumu :",
               IsRequired = true,
               SortNo = 200
           )]
        public string ImageUrl { get; set; }

        [UrlProperty
            (
                Title = "Bağlantı Adresi :",
                SortNo = 300
            )]
        public String ImageLink { get; set; }

        [TextEditor
            (
                Title = "Metin :",
                SortNo = 400,
                Height = "100px"
            )]
        public String Text { get; set; }
    }
}
