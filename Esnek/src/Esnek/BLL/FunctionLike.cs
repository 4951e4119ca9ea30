/*
 * Replaces SQLite's two-argument like with a Turkish-aware match where args[0] is the pattern and
 * args[1] the value. Only a leading or trailing % acts as a wildcard. Patterns with neither are
 * compared for whole equality.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Web;
using System.Security.Permissions;

namespace Esnek.BLL
{
    [SQLiteFunction(Name = "like", Arguments = 2, FuncType = FunctionType.Scalar)]
    
    class FunctionLike : SQLiteFunction 
    {
        CultureInfo turkish;

        public override object Invoke(object[] args)
        {
            string lval, rval;
            bool beginPertinent, endPertinent;

            rval = this.turkish.TextInfo.ToLower(args[0].ToString());
            lval = this.turkish.TextInfo.ToLower(args[1].ToString());

            // Without any % the pattern must equal the value, ignoring case.
            if (!(rval.IndexOf('%') >= 0))
                return this.turkish.CompareInfo.Compare(lval, rval, CompareOptions.IgnoreCase) == 0;

            // The pertinent flags are true when that end has no wildcard and so must match
            // exactly.
            beginPertinent = !(rval.IndexOf('%') == 0);
            if (!beginPertinent)
                rval = rval.Remove(0, 1);

            // For the pattern "%", stripping the first % leaves an empty string, so endPertinent
            // stays true and the pattern reduces to a suffix test for "", which is true.
            endPertinent = !(rval.Length > 0 && rval.LastIndexOf('%') == (rval.Length - 1));
            if (!endPertinent)
                rval = rval.Remove(rval.Length - 1, 1);

            // "%ab%" becomes "ab" and matches any value containing it.
            if (!beginPertinent && !endPertinent)
                return this.turkish.CompareInfo.IndexOf(lval, rval, CompareOptions.IgnoreCase) >= 0;

            if (beginPertinent && endPertinent)
                return this.turkish.CompareInfo.Compare(lval, rval, CompareOptions.IgnoreCase) == 0;

            // "ab%" matches only when "ab" starts the value.
            if (beginPertinent)
                return this.turkish.CompareInfo.IndexOf(lval, rval, CompareOptions.IgnoreCase) == 0;

            // The remaining case, "%ab", requires the value to end with "ab".
            return this.turkish.CompareInfo.IsSuffix(lval, rval, CompareOptions.IgnoreCase);
        }
        
        public FunctionLike()
            :base()
        {
            this.turkish = new CultureInfo("tr-TR");
        }
    }
}
