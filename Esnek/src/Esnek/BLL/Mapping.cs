using System;
using System.Collections.Generic;

namespace Esnek.BLL
{
    public class Mapping:IObjectType
    {
        public string ID { get; set; }
        public string ContainerID { get; set; }
        public string OwnerID { get; set; }
        public Dictionary<string, object> Properties { get; set; }
        public Dictionary<string, int> PropertyIDs { get; set; }
        /// <summary>
        /// Derived from the runtime class name, so every subclass must have a matching ObjectTypes
        /// member or Enum.Parse throws.
        /// </summary>
        public ObjectTypes ObjectType { get { return (ObjectTypes)Enum.Parse(typeof(ObjectTypes), this.GetType().Name); } }

        public Mapping()
        {
            Properties = new Dictionary<string, object>();
            PropertyIDs = new Dictionary<string, int>();
        }

        /// <summary>
        /// Points the mapping at the stored record with this ID; subclasses read their record
        /// through ID (as UserBase does) or override this to load more.
        /// </summary>
        public virtual void Load(string id)
        {
            ID = id;
        }
    }
}
