using System;
using System.Data;

namespace Esnek.Admin
{
    /// <summary>
    /// Inner comparison types
    /// </summary>
    public struct ComparisonType
    {
        /// <summary>
        /// Equals to sign (=)
        /// </summary>
        public const string Eq = " = ";

        /// <summary>
        /// Greater-than-Equal-To sign >=
        /// </summary>
        public const string Gte = " >= ";

        /// <summary>
        /// Less-than-Equal-To sign <=
        /// </summary>
        public const string Lte = " <= ";

        /// <summary>
        /// Greater than sign (>)
        /// </summary>
        public const string Gt = " > ";

        /// <summary>
        /// Less than sign (<)
        /// </summary>
        public const string Lt = " < ";

        /// <summary>
        /// Like operator
        /// </summary>
        public const string Like = " like ";

        /// <summary>
        /// Begins with
        /// </summary>
        public const string BeginsWith = "1"; // Begins with

        /// <summary>
        /// Contains
        /// </summary>
        public const string Contains = "2"; // Contains
    }

    /// <summary>
    /// Represents a search criteria that can be used for building a Sql Query (where clause)
    /// </summary>
    public class SearchCriteria
    {
        /// <summary>
        /// Constructs a search criteria with a "=" inner comparision type and without a logical operator
        /// </summary>
        /// <param name="ColumnName">Name of the column which will be compared</param>
        /// <param name="Value">Value that will be compared compared with the column</param>
        public SearchCriteria(string ColumnName, object Value)
            : this(ColumnName, Value, Esnek.Admin.ComparisonType.Eq)
        {
        }

        /// <summary>
        /// Constructs a search criteria without a logical operator
        /// </summary>
        /// <param name="ColumnName">Name of the column which will be compared</param>
        /// <param name="Value">Value that will be compared compared with the column</param>
        /// <param name="ComparisonType">Comparison type used in comparison</param>
        public SearchCriteria(string ColumnName, object Value, string ComparisonType)
            : this(ColumnName, Value, ComparisonType, null)
        {
        }

        /// <summary>
        /// Constructs a search criteria without a logical operator
        /// </summary>
        /// <param name="ColumnName">Name of the column which will be compared</param>
        /// <param name="Value">Value that will be compared compared with the column</param>
        /// <param name="ComparisonType">Comparison type used in comparison</param>
        /// <param name="DbType">Column type of Sql Server</param>
        public SearchCriteria(string ColumnName, object Value, string ComparisonType, DbType? DbType)
            : this(ColumnName, Value, ComparisonType, DbType, null)
        {
        }

        public object InitialValue = string.Empty;
        /// <summary>
        /// Constructs a search criteria with a specified logical operator
        /// </summary>
        /// <param name="ColumnName">Name of the column which will be compared</param>
        /// <param name="Value">Value that will be compared compared with the column</param>
        /// <param name="ComparisonType">Comparison type used in comparison</param>
        /// <param name="DbType">Column type of Sql Server</param>
        /// <param name="LogicalOperator">Logical operator that will be used while combining this criteria with the previous one</param>
        public SearchCriteria(string ColumnName, object Value, string ComparisonType, DbType? DbType, string LogicalOperator)
        {
            this.ColumnName = ColumnName;
            this.Value = Value;

            if (ComparisonType == Esnek.Admin.ComparisonType.BeginsWith)
            {
                if (!object.Equals(this.Value, InitialValue))
                    this.Value = this.Value.ToString() + "%";
                ComparisonType = Esnek.Admin.ComparisonType.Like;
            }
            else if (ComparisonType == Esnek.Admin.ComparisonType.Contains)
            {
                if (!object.Equals(this.Value, InitialValue))
                    this.Value = "%" + this.Value.ToString() + "%";
                ComparisonType = Esnek.Admin.ComparisonType.Like;
            }
            this.ComparisonType = ComparisonType;
            this.DbType = DbType;
            this.LogicalOperator = LogicalOperator;
        }

        /// <summary>
        /// Comparison Type Used in comparison 
        /// </summary>
        public string ComparisonType;
        /// <summary>
        /// The column that will be compared
        /// </summary>
        public string ColumnName;
        /// <summary>
        /// The value that will be used to compare
        /// </summary>
        public object Value;
        /// <summary>
        /// The type of column of SqlType
        /// </summary>
        public DbType? DbType;
        /// <summary>
        /// True if Opening Parenthesis
        /// </summary>
        public bool OpenParenthesis;
        /// <summary>
        /// True if Closing Parenthesis
        /// </summary>
        public bool CloseParenthesis;
        /// <summary>
        /// Logical Operator that will be used when adding this criteria to 
        /// </summary>
        public string LogicalOperator;
    }
}
