namespace Esnek.DAL
{
    internal static class SecurityData
    {
        /// <summary>
        /// The AggregatedRights value of a page that every visitor may see.
        /// </summary>
        public const string Everyone = "*";
    }
}
