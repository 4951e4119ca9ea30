/*
 * Describes a text-and-image item with a title, image URL, two links and editor text, each tagged
 * with a labelled attribute. It also has a SortNo marked with DBProperty. The class implements
 * ISortableControlFactoryOutput and passes an optional DataRow to the ControlFactoryOutputBase
 * constructor.
 */
using Esnek.BLL;
using System;
using System.Data;
using System.Web;

namespace Esnek.BLL
{
    public class TextImageV3 : ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        public TextImageV3()
        {

        }

        public TextImageV3(DataRow CustomProperty)
            : base(CustomProperty)
        {

        }

        [TitledTextBox
            (
                Title = "Başlık :",
                SortNo = 100
            )]
        public String Title { get; set; }

        /// <summary>
        /// Unlike the ImageUrl on ContentCarouselItem, this attribute does not set IsRequired.
        /// </summary>
        [ImageUrlProperty
           (
               Title = "Resim Konumu :",
               SortNo = 200
           )]
        public string ImageUrl { get; set; }

        [UrlProperty
            (
                Title = "Bağlantı Adresi :",
                SortNo = 300
            )]
        public String ImageLink { get; set; }

        [UrlProperty
            (
                Title = "İkincil Bağlantı Adresi :",
                SortNo = 350
            )]
        public String SecondaryImageLink { get; set; }

        /// <summary>
        /// Height is "auto" here, where the carousel item's editor uses a fixed "100px".
        /// </summary>
        [TextEditor
            (
                Title = "Metin :",
                SortNo = 400,
                Height = "auto"
            )]
        public String Text { get; set; }

        /// <summary>
        /// SortNo carries only DBProperty and has no titled editing attribute, so no label is given
        /// for it.
        /// </summary>
        [DBProperty]
        public int SortNo { get; set; }
    }
}
