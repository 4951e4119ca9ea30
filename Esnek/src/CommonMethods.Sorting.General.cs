using System;
using Esnek.BLL;

partial class CommonMethods
{
    /// <summary>
    /// Sorts zones in ascending SortNo. Pass it to List&lt;Zone&gt;.Sort.
    /// </summary>
    static Comparison<Zone> ZoneSortOrder = new Comparison<Zone>(
    delegate(Zone x, Zone y)
    {
        return x.SortNo.CompareTo(y.SortNo);
    });

}
