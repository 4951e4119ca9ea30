/*
 * Pairs a reflected property with its database mapping and a sort number; the constructor sets
 * none of them.
 */
namespace Esnek.BLL
{
    using System.Reflection;

    public partial class ObjectProperty
    {
        public PropertyInfo Property;
        public IDatabaseMappedProperty DBProperty;
        public int SortNo;

        public ObjectProperty()
        {
            Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();
        }
    }
}
