/*
 * Gives parts that host guest objects a default for each hook, all of them empty or returning
 * null, so subclasses override only what they use. The one working method,
 * UpdateReflectedProperties(Page), walks the DBProperty attributes on the page's properties,
 * copies each reflected value into the object behind the bound property, and only after the loop
 * saves each gathered object once through DBMapper.
 */
using System;
using System.Collections.Generic;
using Esnek.DAL;

namespace Esnek.BLL
{
    public abstract class PartWithGuestObjects : Part, IHasGuestObjects
    {
        public virtual void DeleteGuestObjects() { }

        public virtual void UnpublishGuestObjects() { }

        public virtual void PublishGuestObjects() { }

        public virtual void RestoreGuestObjects() { }

        public virtual void Swap() { }

        public virtual void MoveGuestObjects(string NewPath) { }

        /// <summary>
        /// Returns null by default, so callers must allow for a null array.
        /// </summary>
        public virtual string[] CopyGuestObjects(params string[] args) { return null; }

        public virtual void UpdateReflectedProperties() { }

        public virtual void UpdateReflectedProperties(Page page)
        {
            Type pageType = null;
            object boundObject = null;
            object reflectedValue = null;

            System.Reflection.PropertyInfo[] properties = null;
            DBPropertyAttribute dbp = null;

            object[] attributes;

            // Sayfanın tipini ve PropertyInfo setlerini al.
            pageType = page.GetType();
            properties = pageType.GetProperties();

            // Kaydedilecek nesneleri bağlı özellik adına göre topla.
            Dictionary<string, object> cache = new Dictionary<string, object>();

            // Sayfanın PropertyInfo'larında dön
            foreach (System.Reflection.PropertyInfo piPage in properties)
            {
                // PropertyInfo'nun Custom Attribute'larını al.
                attributes = piPage.GetCustomAttributes(typeof(DBPropertyAttribute), false);

                foreach (object attribute in attributes)
                {
                    dbp = (DBPropertyAttribute)attribute;

                    // Eğer ReflectedPropertyName boşsa geç
                    if (dbp.ReflectedPropertyName == null || dbp.ReflectedPropertyName.Trim() == string.Empty)
                        continue;

                    // ReflectedPropertyName isimli özelliğin değerini reflection ile al.
                    reflectedValue = pageType.GetProperty(dbp.ReflectedPropertyName).GetValue(page, null);

                    // Bağlı özelliğin taşıdığı nesneyi al.
                    boundObject = pageType.GetProperty(dbp.BoundPropertyName).GetValue(page, null);
                    // The bound property's value is not the write target itself; its
                    // PropertyNamePlaceholder property yields the object that receives the value.
                    boundObject = boundObject.GetType().GetProperty("PropertyNamePlaceholder").GetValue(boundObject, null);

                    // Alınan değeri nesneye ata.
                    dbp.MemberOf.GetProperty(piPage.Name).SetValue(boundObject, reflectedValue, null);

                    // Only the first object per bound name is kept, so two page properties bound
                    // to the same name lead to a single save.
                    if (!cache.ContainsKey(dbp.BoundPropertyName))
                        cache[dbp.BoundPropertyName] = boundObject;
                }
            }

            // Nesneleri veritabanına kaydet.
            foreach (var item in cache.Values)
            {
                DBMapper.UpdateObject(item);
            }
        }

        public virtual void OnGuestObjectsSaved() { }
    }
}
