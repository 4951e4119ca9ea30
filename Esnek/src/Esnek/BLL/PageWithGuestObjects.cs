/*
 * Base page whose guest-object lifecycle hooks do nothing until a subclass overrides them.
 * UpdateReflectedProperties(Page) scans the page type's properties for
 * DatabaseMappedPropertyAttribute, copies each named page value onto the GuestObject of a bound
 * page property, then saves each touched guest object once through DBMapper.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Esnek.DAL;
using System.Reflection;

namespace Esnek.BLL
{
	public abstract class PageWithGuestObjects : Page, IHasGuestObjects
	{
		private const string GuestObjectPropertyName = "GuestObject";

		public virtual void DeleteGuestObjects()
		{

		}

		public virtual void UnpublishGuestObjects()
		{

		}

		public virtual void PublishGuestObjects()
		{

		}

		public virtual void MoveGuestObjects(string NewPath)
		{

		}

		public virtual void RestoreGuestObjects()
		{

		}

		public virtual void Swap()
		{

		}

		public virtual string[] CopyGuestObjects(params string[] args)
		{
			// The base version returns null rather than an empty array.
			string[] files = null;
			return files;
		}

        public virtual void UpdateReflectedProperties()
        {
            
        }

		public virtual void UpdateReflectedProperties(Page page)
		{
			Type ThisType = page.GetType();
			PropertyInfo[] ThisProperties = ThisType.GetProperties();
			Dictionary<string, object> CustomProperties = new Dictionary<string, object>();

			foreach (PropertyInfo prop in ThisProperties)
			{
				// Inherited attributes are not considered, and one property may carry several
				// mappings.
				object[] customs = prop.GetCustomAttributes(typeof(DatabaseMappedPropertyAttribute), false);

				for (int i = 0; i < customs.Length; i++)
				{
					object custom = customs[i];
					DatabaseMappedPropertyAttribute dbp = (DatabaseMappedPropertyAttribute)custom;

					string pr = dbp.ReflectedPropertyName;

					if (pr == null)
						continue;

					pr = pr.Trim();

					if (pr == string.Empty)
						continue;

					// The value is read from the page argument through the page's own type.
					object val = ThisType.GetProperty(dbp.ReflectedPropertyName).GetValue(page, null);
					object obj = ThisType.GetProperty(dbp.BoundPropertyName).GetValue(page, null);
					// The bound property holds a wrapper; the target is its GuestObject, reached
					// by reflection on the wrapper's runtime type.
					obj = obj.GetType().GetProperty(GuestObjectPropertyName).GetValue(obj, null);

					dbp.MemberOf.GetProperty(prop.Name).SetValue(obj, val, null);

					// Keyed by bound property name, so a guest object fed by several mappings is
					// saved only once.
					if (!CustomProperties.ContainsKey(dbp.BoundPropertyName))
						CustomProperties[dbp.BoundPropertyName] = obj;
				}
			}

			if (CustomProperties.Count != 0)
			{
				foreach (object val in CustomProperties.Values)
				{
					DBMapper.UpdateObject(val);
				}
			}
		}

		public virtual void OnGuestObjectsSaved()
		{

		}
    }
}
