/*
 * Holds a translation object's own, container, owner, site and default page IDs, plus property
 * values and their numeric IDs, each keyed by property name.
 */
using System;
using System.Collections.Generic;

namespace Esnek.BLL
{
	public class Translation : IObjectType
	{
	public Dictionary<string,object> Properties { get; set; }
	public Dictionary<string,int> PropertyIDs { get; set; }

     public string ID { get; set; }
	 public string Name { get; set; }
	 public string ContainerID { get; set; }
	 public string OwnerID { get; set; }
	 public string DefaultPageID { get; set; }
	 public string SiteID { get; set; }


	 public ObjectTypes ObjectType
	 {
		 // Parses the runtime class name, so a subclass whose name is not an ObjectTypes member
		 // throws here.
		 get { return (ObjectTypes)Enum.Parse(typeof(ObjectTypes), this.GetType().Name); }
	 }

		
		   
			   public Translation()
			   {
             Properties = new Dictionary<string, object>();
				 PropertyIDs = new Dictionary<string, int>(); 
			   }



	}
}
