/*
 * Supplies SQLite with a two-argument match function. args[0] is a pipe-delimited list of terms
 * and args[1] is text that has HTML tags stripped. The function is true only when every term
 * occurs in that text, ignoring case under Turkish rules.
 */
using System;
using System.Data.SQLite;
using System.Globalization;

namespace Esnek.BLL
{
    [SQLiteFunction(Name = "match", Arguments = 2, FuncType = FunctionType.Scalar)]

    class FunctionMatch : SQLiteFunction 
    {

        CultureInfo turkish;

        public override object Invoke(object[] args)
        {
            // Every pipe-delimited value must occur in the text
            bool found = false;
            // The text is reduced to lowercase plain text once, so each term is searched in the
            // same string.
            string str = this.turkish.TextInfo.ToLower(CommonMethods.StripHtmlTags(args[1].ToString()));
            string[] split={"|"};

            if( args[0].ToString().IndexOf("|") >= 0)
            {
                // Empty pieces are dropped, so "a||b" checks only a and b, and "|" alone leaves no
                // terms and returns false.
                string[] lst = args[0].ToString().Split(split, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lst.Length; i++)
                {
                    found = this.turkish.CompareInfo.IndexOf(str, this.turkish.TextInfo.ToLower(lst[i]), CompareOptions.IgnoreCase) > -1;
                    // The first missing term ends the search with false.
                    if (!found)
                        return false;
                }
            }
            else
                found = this.turkish.CompareInfo.IndexOf(str, this.turkish.TextInfo.ToLower(args[0].ToString()), CompareOptions.IgnoreCase) > -1;

            return found;
        }

        public FunctionMatch()
            :base()
        {
            this.turkish = new CultureInfo("tr-TR");
        }
    }
}
