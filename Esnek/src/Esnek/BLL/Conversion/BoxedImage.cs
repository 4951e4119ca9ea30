/*
 * Declares the editable settings of an image box part: a title, an image URL, a link URL, a width
 * and height, and two flags. Every property reads and writes through the base Part's
 * GetPropertyValue and SetPropertyValue under a string key equal to its own name, so no field of
 * this class holds the values. The attributes give each setting an editor title and a SortNo that
 * orders it among the others.
 */
using System.Web;
using System.Web.UI;
using System.Runtime.CompilerServices;

namespace Esnek.BLL.Conversion
{
    public class BoxedImage : Part
    {
        /// <summary>
        /// The getter and setter pass the same literal key, so renaming a property means changing
        /// both strings, or the getter stops reading what was saved under the old key.
        /// </summary>
        [TextEditor(Title = "Başlık :", SortNo = 100, Height = "auto")]
        public string TitleHtml
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("TitleHtml"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue<string>("TitleHtml", value); }
        }

        [ImageUrlProperty(Title = "Resim Konumu :", SortNo = 200)]
        public string ImageUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ImageUrl"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue<string>("ImageUrl", value); }
        }

        [UrlProperty(Title = "Bağlantı Konumu :", SortNo = 300)]
        public string TitleUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("TitleUrl"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue<string>("TitleUrl", value); }
        }
        /// <summary>
        /// Width and height are kept as text and nothing here parses them, so any string is stored
        /// as given; SortNo jumps from 300 to 500, leaving 400 unused.
        /// </summary>
        [TitledTextBox(Title = "Resim Genişliği :", SortNo = 500)]
        public string ImageWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ImageWidth"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue<string>("ImageWidth", value); }
        }

        [TitledTextBox(Title = "Resim Yüksekliği :", SortNo = 600)]
        public string ImageHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ImageHeight"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue<string>("ImageHeight", value); }
        }

        /// <summary>
        /// The bool settings use GetPropertyValue&lt;bool&gt;, so what they return when nothing was
        /// stored depends on that base method.
        /// </summary>
        [CheckBox(Title = "Fancybox Etkin :", SortNo = 700)]
        public bool FancyboxEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("FancyboxEnabled"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue<bool>("FancyboxEnabled", value); }
        }

        [CheckBox(Title = "Başlık Altta :", SortNo = 800)]
        public bool ImageAlignLeft
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ImageAlignLeft"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue<bool>("ImageAlignLeft", value); }
        }

        /// <summary>
        /// The box's border setting; a zone converted to an image box gets "0".
        /// </summary>
        public string Boundaries
        {
            // Unlike the other settings, this one has no editor attribute and no NoInlining mark,
            // but it uses the same keyed store.
            get { return GetPropertyValue<string>("Boundaries"); }
            set { SetPropertyValue<string>("Boundaries", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BoxedImage()
        {
        }
    }
}
