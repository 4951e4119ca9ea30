using System.Data;

namespace Esnek.DAL
{
    /// <summary>
    /// Options of a drop-down list; implementers take a Dictionary&lt;string, object&gt; of inputs.
    /// </summary>
    public interface IDropDownListDataSource
    {
        string DataValueField { get; }
        string DataTextField { get; }
        DataTable GetData();
    }
}
