namespace Esnek.BLL
{
    /// <summary>
    /// An object stored in a table of its own and owned by a page or part.
    /// </summary>
    public interface IGuestObject
    {
        int ID { get; set; }
        int? OwnerID { get; set; }
    }
}
