namespace Esnek.DAL
{
    /// <summary>
    /// Names of the parts table: CollectionKey is the column, and the request name, that holds a
    /// part's key.
    /// </summary>
    public static class PartsTable
    {
        public static class Name
        {
            public const string CollectionKey = "CollectionKey";
        }
    }
}
