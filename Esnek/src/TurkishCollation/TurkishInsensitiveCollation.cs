/*
 * Registers a SQLite collation, turkish_insensitive, that orders strings by case-insensitive
 * comparison under the tr-TR culture, so dotted and dotless i letters follow Turkish case rules.
 */
using System;
using System.Globalization;
using System.Data.SQLite;

namespace TurkishCollation
{
    [SQLiteFunction(Name = "turkish_insensitive", FuncType = FunctionType.Collation)]
    class TurkishInsensitiveCollation : SQLiteFunction
    {
        private CultureInfo culture = null;
        public override int Compare(string a, string b)
        {
            return String.Compare(a, b, true, culture);
        }

        public TurkishInsensitiveCollation()
        {
            culture = new CultureInfo("tr-TR");
        }
    }
}
