/*
 * Holds a dynamic content item identified by its public string ID.
 */
using System.Runtime.CompilerServices;

namespace Esnek.BLL
{
	public class DynamicContent
	{
		public DynamicContent()
		{
		}

		public string ID;
	}
}
