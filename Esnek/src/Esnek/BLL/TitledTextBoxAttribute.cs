/*
 * Builds a titled text editor: a div of class titledProp holding a label with Title and a TextBox
 * whose ID is the given name. ModifyEditor shapes the box before its ID and text are set. Literals
 * follow the box when the property is required or DataType is not Empty.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
namespace Esnek.BLL
{
	public class TitledTextBoxAttribute : DisplayablePropertyAttribute
	{
		public int Columns { get; set; }
		public int Rows { get; set; }
		public TextBoxMode TextMode { get; set; }
		public int MaxLength { get; set; }
		public string DefaultValue { get; set; }
		public string Title { get; set; }
		public override Control CreateControl(object PropertyOwner, object value, string name)
		{
			var containerDiv = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			containerDiv.Attributes["class"] = "titledProp";
			var t = new System.Web.UI.WebControls.Label();
			t.Text = Title;
			t.CssClass = "titleInDiv";
			containerDiv.Controls.Add(t);

			TextBox tb = new TextBox();
			// Subclasses can override this hook to reshape the box, and it runs before ID and Text
			// are assigned.
			ModifyEditor(tb);
			tb.ID = name;
			// If ModifyValue yields null, DefaultValue is used, and DefaultValue may itself be
			// null.
			tb.Text = CommonMethods.ModifyValue<string>(value) ?? DefaultValue;
			containerDiv.Controls.Add(tb);

			if (this.IsRequired)
			{
				tb.CssClass += " textEditor";
				var titleCol = new Literal()
				{
					Text = string.Format("<div>", tb.ID, Title)
				};
				containerDiv.Controls.Add(titleCol);
			}

			if (DataType != TypeCode.Empty)
			{
				var l = new Literal()
				{
					Text = string.Format("<div>", tb.ID, DataType.ToString()),
				};
				containerDiv.Controls.Add(l);
			}

			return containerDiv;
		}

		protected virtual void ModifyEditor(TextBox tb)
		{
			// Zero or negative settings leave the TextBox defaults, so an attribute property left
			// unset changes nothing.
			if (MaxLength > 0)
				tb.MaxLength = MaxLength;
			if (Columns > 0)
				tb.Columns = Columns;
			if (Rows > 0)
				tb.Rows = Rows;
			if (Columns > 0)
				tb.Rows = Rows;
			tb.TextMode = TextMode;
			if (tb.TextMode == TextBoxMode.MultiLine)
				tb.Attributes["wrap"] = "soft";
		}
	}
}
