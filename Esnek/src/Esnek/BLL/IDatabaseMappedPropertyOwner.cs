namespace Esnek.BLL
{
    /// <summary>
    /// Marks a control whose properties are stored through IDatabaseMappedProperty attributes.
    /// </summary>
    public interface IDatabaseMappedPropertyOwner
    {
    }
}
