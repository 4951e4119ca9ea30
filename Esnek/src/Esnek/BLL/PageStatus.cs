namespace Esnek.BLL
{
    /// <summary>
    /// Page status numbers: 0 unpublished, 1 approved (published), 2 changed since publishing.
    /// </summary>
    public static class PageStatus
    {
        public const int Approved = 1;
    }
}
