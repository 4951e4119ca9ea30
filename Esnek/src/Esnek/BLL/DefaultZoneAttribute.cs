/*
 * Acts as a database-mapped property attribute that also carries a container ID string, which it
 * stores and returns unchanged.
 */
using System.Runtime.CompilerServices;

namespace Esnek.BLL
{
	public class DefaultZoneAttribute : DatabaseMappedPropertyAttribute
	{
		private string _containerId;

		public string ContainerID { get { return _containerId; } set { _containerId = value; } }
	}
}
