/*
 * Renders a toolbar of link buttons. ButtonListItem holds each button's text, its two CSS classes,
 * an argument and an optional URL. ButtonList gathers items through Add. During Render it builds a
 * div containing one anchor per item, each wrapping an image and a text span. It then attaches the
 * div as a child control and writes its children.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Runtime.CompilerServices;

namespace Esnek.BLL.WebControls
{
	public class ButtonListItem
	{
		public string ButtonText;
		public string ButtonImageClass; 
		public string ButtonTextClass;
		public string ButtonArgument;
		/// <summary>
		/// The constructor does not set this, so it stays null unless it is assigned afterwards,
		/// and the link then points to "#".
		/// </summary>
		public string ButtonUrl;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ButtonListItem(string buttonText, string buttonImageClass, string buttonTextClass, string buttonArgument)
		{
			ButtonText = buttonText;
			ButtonImageClass = buttonImageClass;
			ButtonTextClass = buttonTextClass;
			ButtonArgument = buttonArgument;
		}
	}

	public class ButtonList : System.Web.UI.Control
	{
		public List<ButtonListItem> Items;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ButtonList()
		{
			Items = new List<ButtonListItem>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Add(ButtonListItem item)
		{
			Items.Add(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Render(HtmlTextWriter writer)
		{
			// The toolbar tree is rebuilt from Items each time Render runs, so changes made to
			// Items before rendering appear in the output.
			HtmlGenericControl container = new HtmlGenericControl("div");
			container.Attributes.Add("class", "anytime-toolbarBox");
			
			foreach (var item in Items)
			{
				HtmlGenericControl link = new HtmlGenericControl("a");
				// The href is the button's address, or a placeholder when it has none; its meaning
				// also travels in data-argument, which client script is expected to read.
				link.Attributes.Add("href", item.ButtonUrl ?? "#");
				link.Attributes.Add("data-argument", item.ButtonArgument);
				
				HtmlGenericControl image = new HtmlGenericControl("img");
				image.Attributes.Add("class", item.ButtonImageClass);
				// The image is added before the span, so the icon is written ahead of the button
				// text inside the anchor.
				link.Controls.Add(image); 

				HtmlGenericControl buttonText = new HtmlGenericControl("span");
				// InnerText HTML-encodes the value, so markup in the button text appears as
				// literal text.
				buttonText.InnerText = item.ButtonText;
				buttonText.Attributes.Add("class", item.ButtonTextClass);

				link.Controls.Add(buttonText);
				container.Controls.Add(link);
			}

			// The container is added as a child here, during rendering, and RenderChildren then
			// writes it along with any other child controls.
			this.Controls.Add(container);
			this.RenderChildren(writer); 
		}
	}
}
