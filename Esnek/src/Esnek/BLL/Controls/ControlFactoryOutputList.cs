/*
 * Exposes a string array as a property value by joining its entries with commas, and reports its
 * type code as String so that conversions treat it as text.
 */
using System;
using System.Linq;
using System.Web;

namespace Esnek.BLL.Controls
{
    public class ControlFactoryOutputList : AbstractPropertyType
    {
        public string[] Items
        {
            get;
            set;
        }

        protected override object GetValue()
        {
            // For example, {"a","b"} yields "a,b"; a null Items array makes string.Join throw
            // ArgumentNullException.
            return string.Join(",", Items);
        }

        public override TypeCode GetTypeCode()
        {
            return TypeCode.String;
        }

        public override string ToString()
        {
            return (string)GetValue();
        }
    }
}
