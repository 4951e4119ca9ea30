using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SubSonic.Query;

namespace Esnek.Admin
{
    /// <summary>
    /// Provides method for building search queries
    /// </summary>
    public class SearchQueryBuilder
    {
        /// <summary>
        /// Sets the prefix of column name if used
        /// </summary>
        public string TableNamePrefix;

        /// <summary>
        /// Adds a new SearchCriteria to collection
        /// </summary>
        /// <param name="SearchCriteria"></param>
        public void Add(SearchCriteria SearchCriteria)
        {
            if (!object.Equals(SearchCriteria.Value, SearchCriteria.InitialValue))
                items.Add(SearchCriteria);
        }

        /// <summary>
        /// Gets the query from the search criterias
        /// </summary>
        /// <param name="q">Query that will be used</param>
        /// <returns></returns>
        public string GetQuery(QueryCommand q)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < items.Count; i++)
            {
                SearchCriteria c = items[i];
                if (i < items.Count - 1 && items[i + 1].LogicalOperator != null)
                    this.LogicalOperator = items[i + 1].LogicalOperator;

                if (c.OpenParenthesis)
                    sb.Append("(");

                if (TableNamePrefix != null) sb.Append(TableNamePrefix);
                sb.Append(c.ColumnName);
                sb.Append(c.ComparisonType);
                string paramName = c.ColumnName + i.ToString();
                sb.Append("@" + paramName);

                if (!c.DbType.HasValue)
                    q.AddParameter(paramName, c.Value);
                else
                    q.AddParameter(paramName, c.Value, c.DbType.Value);

                if (c.CloseParenthesis)
                    sb.Append(")");
                if (i < items.Count - 1)
                    sb.Append(this.LogicalOperator);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Clears the SearchCriterias
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        List<SearchCriteria> items = new List<SearchCriteria>();
        private string LogicalOperator = Esnek.Admin.LogicalOperator.And;
    }
}
