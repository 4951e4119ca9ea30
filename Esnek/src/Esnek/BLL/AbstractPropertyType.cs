/*
 * Gives property types one conversion path. Each subclass exposes its stored value through
 * GetValue, and the IConvertible members pass that value to the matching Convert method, so a
 * property can be used wherever an IConvertible is accepted. The numeric, boolean and character
 * conversions format with the current culture rather than the provider passed in, while ToType
 * passes the provider on. Conversion to DateTime always throws. Subclasses must also supply the
 * type code and the string form.
 */
using System;

namespace Esnek.BLL
{
	/// <summary>
	/// The IConvertible members are explicit, so they are reached only through an IConvertible
	/// reference, for example when the property is handed to Convert.ToInt32(object).
	/// </summary>
	public abstract class AbstractPropertyType : IPropertyType, IConvertible
	{
		/// <summary>
		/// This is the single source for every conversion below. For a null value, the numeric,
		/// boolean and char conversions return zero, false or '\0' instead of throwing.
		/// </summary>
		protected abstract object GetValue();
		#region -------------------- IConvertible --------------------
		bool IConvertible.ToBoolean(IFormatProvider provider)
		{
			return Convert.ToBoolean(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		byte IConvertible.ToByte(IFormatProvider provider)
		{
			return Convert.ToByte(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		char IConvertible.ToChar(IFormatProvider provider)
		{
			return Convert.ToChar(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		DateTime IConvertible.ToDateTime(IFormatProvider provider)
		{
			// This throws for every stored value, even one that would parse as a date.
			throw new InvalidCastException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "InvalidCast_FromTo", new object[] { base.GetType().Name }));
		}

		decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			return Convert.ToDecimal(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		double IConvertible.ToDouble(IFormatProvider provider)
		{
			return Convert.ToDouble(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		short IConvertible.ToInt16(IFormatProvider provider)
		{
			return Convert.ToInt16(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		int IConvertible.ToInt32(IFormatProvider provider)
		{
			return Convert.ToInt32(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		long IConvertible.ToInt64(IFormatProvider provider)
		{
			return Convert.ToInt64(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		sbyte IConvertible.ToSByte(IFormatProvider provider)
		{
			return Convert.ToSByte(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		float IConvertible.ToSingle(IFormatProvider provider)
		{
			return Convert.ToSingle(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		object IConvertible.ToType(Type type, IFormatProvider provider)
		{
			// Converts the stored value, as the members above do; a type it cannot become throws
			// InvalidCastException.
			return Convert.ChangeType(GetValue(), type, provider);
		}

		ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			return Convert.ToUInt16(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			return Convert.ToUInt32(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		ulong IConvertible.ToUInt64(IFormatProvider provider)
		{
			return Convert.ToUInt64(GetValue(), System.Globalization.CultureInfo.CurrentCulture);
		}

		#endregion
		#region --------------------

		/// <summary>
		/// Convert.ChangeType and other callers read this to choose a conversion.
		/// </summary>
		public abstract TypeCode GetTypeCode();

		/// <summary>
		/// Callers that pass a provider get exactly the text of the parameterless ToString().
		/// </summary>
		[Obsolete("The provider argument is not used. Please use ToString().")]
		public string ToString(IFormatProvider provider)
		{
			return ToString();
		}
		/// <summary>
		/// Redeclaring ToString as abstract forces each subclass to override it, and the provider
		/// overload above depends on that override.
		/// </summary>
		public override abstract string ToString();

		#endregion
	}
}
