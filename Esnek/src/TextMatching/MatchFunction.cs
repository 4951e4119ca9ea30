/*
 * Registers a two-argument SQLite scalar function, match, that reports whether the second
 * argument, after HTML tag stripping, contains the first argument case-insensitively under Turkish
 * culture rules; a first argument containing spaces is treated as separate words that must all
 * appear.
 */
using System;
using System.Data.SQLite;
using System.Globalization;

namespace TextMatching
{
    [SQLiteFunction(Name = "match", FuncType = FunctionType.Scalar, Arguments = 2)]
    class MatchFunction : SQLiteFunction
    {
        private CultureInfo culture = null;
        public override object Invoke(object[] args)
        {
            bool found = false;
            string[] words = null;

            args[1] = CommonMethods.StripHtmlTags(args[1].ToString());

            if (args[0].ToString().IndexOf(" ") >= 0)
            {
                words = args[0].ToString().Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                found = false;

                // Stops at the first missing word; if splitting leaves no words, as for an
                // all-space query, found stays false.
                foreach (string word in words)
                {
                    found = culture.CompareInfo.IndexOf(args[1].ToString(), word, CompareOptions.IgnoreCase) > -1;

                    if (found == false)
                        break;
                }
            }
            else
            {
                found = culture.CompareInfo.IndexOf(args[1].ToString(), args[0].ToString(), CompareOptions.IgnoreCase) > -1;
            }

            return found;
        }

        public MatchFunction()
        {
            culture = new CultureInfo("tr-TR");
        }
    }
}
