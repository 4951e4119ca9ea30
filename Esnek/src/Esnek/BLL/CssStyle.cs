using System;

namespace Esnek.BLL
{
	public class CssStyle : AbstractPropertyType
	{
		public string Value { get; set; }

		public CssStyle() { }

		/// <summary>
		/// Takes the style text, such as "width:50px;". A bare property name such as "min-height"
		/// gives an empty style of that name, "min-height:".
		/// </summary>
		public CssStyle(string style)
		{
			Value = style != null && style.IndexOf(':') < 0 ? style + ":" : style;
		}

		protected override object GetValue()
		{
			return Value;
		}


		public override TypeCode GetTypeCode()
		{
			// This reports String because Value holds the style text.
			return TypeCode.String;
		}


		public override string ToString()
		{
			// This returns the stored style as it is, which may be null.
			return Value;
		}
	}
}
