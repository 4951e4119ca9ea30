/*
 * Gives SQLite a collation named turkish_insensitive that orders strings case-insensitively under
 * Turkish (tr-TR) casing rules.
 */
using System;
using System.Data.SQLite;
using System.Globalization;

namespace Esnek.BLL
{
    [SQLiteFunction(Name = "turkish_insensitive", FuncType = FunctionType.Collation)]
    class CultureSensitiveCompare : SQLiteFunction
    {
        private CultureInfo _turkish;

        public override int Compare(string x, string y)
        {
            int result;

            // Both sides are lowercased with Turkish rules before the case-insensitive compare;
            // the sign of the result tells SQLite the order.
            result = String.Compare(this._turkish.TextInfo.ToLower(x), this._turkish.TextInfo.ToLower(y), true, this._turkish);

            return result;

        }

        public CultureSensitiveCompare()
        {
            this._turkish = new CultureInfo("tr-TR");
        }
    }
}
