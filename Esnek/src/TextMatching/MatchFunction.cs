using System;
using System.Data.SQLite;
using System.Globalization;

namespace TextMatching
{
    [SQLiteFunction(Name = "match", FuncType = FunctionType.Scalar, Arguments = 2)]
    class MatchFunction : SQLiteFunction
    {
        private object culture = null;
        public override object Invoke(object[] args)
        {
            bool found = false;
            string[] words = null;

            // HTML is stripped from the stored text before searching, so markup never counts as a
            // match.
            args[1] = CommonMethods.StripHtmlTags((string)args[1].ToString());

            // With a space, every word must occur somewhere in the text; any missing word stops
            // the loop and gives false.
            if (args[0].ToString().IndexOf(" ") >= 0)
            {
                // RemoveEmptyEntries drops runs of spaces, so "a  b" searches for "a" and "b"
                // only.
                words = args[0].ToString().Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                found = false;

                foreach (string word in words)
                {
                    found = ((CultureInfo)culture).CompareInfo.IndexOf((string)args[1].ToString(), word, CompareOptions.IgnoreCase) > -1;

                    if (found == false)
                        break;
                }
            }
            else
            {
                // With no space, the whole term is matched as one substring.
                found = ((CultureInfo)culture).CompareInfo.IndexOf((string)args[1].ToString(), (string)args[0].ToString(), CompareOptions.IgnoreCase) > -1;
            }

            return found;
        }

        public MatchFunction()
        {
            culture = new CultureInfo("tr-TR");
        }
    }
}
