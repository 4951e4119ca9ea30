namespace Esnek.DAL.Membership
{
    /// <summary>
    /// Messages the providers write to the trace.
    /// </summary>
    public static class Resources
    {
        public const string METODA_NEIMPLEMENTATA = "Method not implemented.";
    }
}
