/*
 * A control holding a list of factory outputs, which it fills while being constructed, plus two
 * output types. PagePath and AvailableMenus each expose one string property whose attribute
 * describes it: a title and sort number for the page URL, or input properties and a data-source
 * type for the menu list. Both output types can be built empty or from a DataRow handed to their
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

using System.Web.UI.HtmlControls;
using System.Data.SQLite;
using Esnek.DAL;

using Esnek.BLL;
using System.Data;
using System.Runtime.CompilerServices;

namespace Esnek.BLL
{
    public partial class SharedControlFactory : Control, IDatabaseMappedPropertyOwner
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SharedControlFactory() 
        {
            // The list has to exist before the next call runs, because that call is made from the
            // constructor.
            Outputs = new List<IControlFactoryOutput>();

            AddOutputsToControls();
        }

        /// <summary>
        /// Orders sortable outputs by ascending SortNo, so an item numbered 100 sorts before one
        /// numbered 200; the comparison is static and shared by every instance.
        /// </summary>
        private static Comparison<ISortableControlFactoryOutput> _sort = delegate(ISortableControlFactoryOutput a, ISortableControlFactoryOutput b) 
        { return a.SortNo.CompareTo(b.SortNo); };
    }

	public class PagePath :
		ControlFactoryOutputBase   //<- zorunlu self describing class inheritance
	{
		public PagePath() : base() { }
		/// <summary>
		/// The DataRow is passed to the base class unchanged, and this class reads no values from
		/// it itself.
		/// </summary>
		public PagePath(DataRow CustomProperty) : base(CustomProperty) { }

		private string _pageUrl;

		[PageUrlProperty(Title = "Sayfa Konumu :", SortNo = 100)]
		public string PageUrl { get { return _pageUrl; } set { _pageUrl = value; } }

	}

	public class AvailableMenus: 
		ControlFactoryOutputBase   //<- zorunlu self describing class inheritance
	{
		public AvailableMenus() : base() { }
		public AvailableMenus(DataRow CustomProperty) : base(CustomProperty) { }

		private string _menuID;

		[MenuList(
			InputProperties = new string[] { "ObjectID" }, 
			DataSource = typeof(AvailableMenusDataSource)
		)]
		public string MenuID { get { return _menuID; } set { _menuID = value; } }

	}


}
