namespace Esnek.Admin
{
    /// <summary>
    /// Logical operator types
    /// </summary>
    public struct LogicalOperator
    {
        /// <summary>
        /// And operator sign (and)
        /// </summary>
        public const string And = " and ";
        /// <summary>
        /// Or operator sign (or)
        /// </summary>
        public const string Or = " or ";
    }

}
