/*
 * Outputs SharedControlFactory adds to Controls, with their ids; PropertyIDs holds the property
 * rows' own ID values, as DBTables notes.
 */
using System.Collections.Generic;

namespace Esnek.BLL
{
    public interface IControlFactoryOutput
    {
        string ID { get; set; }
        string ContainerID { get; set; }
        string OwnerID { get; set; }
        string ObjectID { get; set; }
        Dictionary<string, int> PropertyIDs { get; }
    }
}
