/*
 * Sortable control-factory output holding an image, an optional link, text and a flag for which
 * side the text sits on; the attributes supply editor titles, required flags and the order in
 * which the fields appear.
 */
using Esnek.BLL;
using System.Data;
using Esnek.DAL;

namespace Esnek.BLL
{
	public class TextImageV2 : ControlFactoryOutputBase, ISortableControlFactoryOutput
	{
		private string _imageUrl, _imageLink;
		private int _sortNo;
		private bool _textOnRight;
		private string _text;

		public TextImageV2()
		{

		}

		public TextImageV2(DataRow CustomProperty)
			: base(CustomProperty)
		{

		}

		[ImageUrlProperty(Title = "Resim Konumu :", IsRequired = true, SortNo = 100)]
		public string ImageUrl
		{
			get { return _imageUrl; }
			set { _imageUrl = value; }
		}

		[UrlProperty(Title = "Bağlantı Adresi :", SortNo = 200)]
		public string ImageLink
		{
			get { return _imageLink; }
			set { _imageLink = value; }
		}

		[CheckBoxAttribute(Title = "Metin Sağda :", SortNo = 300)]
		public bool TextOnRight
		{
			get { return _textOnRight; }
			set { _textOnRight = value; }
		}

		[TextEditor(Title = "Metin :", Height="auto", SortNo = 400)]
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		/// <summary>
		/// Unlike the editor fields, SortNo carries only DBProperty, with no title or editor order.
		/// </summary>
		[DBProperty]
		public int SortNo
		{
			get { return _sortNo; }
			set { _sortNo = value; }
		}
	}
}
