/*
 * Formats values as text, writing a bool as Evet or Hayır when the format string is evet in any
 * case with any surrounding spaces; GetFormat returns this object only for ICustomFormatter
 * requests.
 */
using System;

namespace Esnek.BLL {
    /// <summary>
    /// Özel stringlerle formatlanan (<see cref="CommonMethods.EvalWithFormat"/> metodu ile) veriyi string'e çeviren kod (formatProvider değeri olarak kullanılır).
    /// </summary>
    public class BoolFormatProvider : IFormatProvider, ICustomFormatter {
        #region IFormatProvider Members
        public string Format(string format, object arg, IFormatProvider formatProvider) {            
            bool dataBool = false;
            string value=null, boolFormat=null;

            if (!String.IsNullOrEmpty(format))
                boolFormat = format.Trim().ToLower();

            // Other formats, null and empty included, pass through to the value's own
            // IFormattable.ToString or to Convert.ToString.
            if(boolFormat!="evet") {
                if (arg is IFormattable)                
                    return ((IFormattable)arg).ToString(format, formatProvider);
                // A null arg gives empty text.
                value = Convert.ToString(arg);
                return value;
            }

            // Under format evet, an argument that is not a bool makes this cast throw.
            dataBool = (bool)arg;
            if(dataBool)
                value="Evet";
            else
                value="Hayır";

            return value;
        }

        public object GetFormat(Type formatType) {
            if (formatType != typeof(ICustomFormatter))
                return null;
            return this;
        }
        #endregion
    }
}
