using System;

namespace Esnek.BLL
{
	public class CssStyle : AbstractPropertyType
	{
		public string Value { get; set; }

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
