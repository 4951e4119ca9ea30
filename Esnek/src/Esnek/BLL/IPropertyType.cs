namespace Esnek.BLL
{
    /// <summary>
    /// Marks a value type of its own that a mapped property can hold.
    /// </summary>
    public interface IPropertyType
    {
    }
}
