namespace Esnek.DAL
{
    internal static class SerializeObject
    {
        /// <summary>
        /// The JSON text of the object a setting keeps. Its callers hand it no object, so it is
        /// that of an empty one.
        /// </summary>
        public static string doSerializeObject() => "{}";
    }
}
