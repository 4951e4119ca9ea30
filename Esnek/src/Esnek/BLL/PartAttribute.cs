/*
 * Settings for a part, kept as plain properties on a database-mapped attribute. Name has no
 * storage of its own and reads and writes PartTemplate.
 */
using System.Web.UI.WebControls.WebParts;

namespace Esnek.BLL
{
   public class PartAttribute : DatabaseMappedPropertyAttribute{
      public PartAttribute() { }      
      public string PartTemplate { get; set; }
      public string ZoneID { get; set; }
      public string ZoneContainerID { get; set; }
      public string ZoneName { get; set; }
      public string BoundObjectName { get; set; }
      public string Title { get; set; }
      public string Name { get { return PartTemplate; } set { PartTemplate = value; } }
   }
}
