/*
 * Abstract mapped-property attribute that also knows its tab, sort order and data type, and can
 * build an editing control.
 */
using System;
using System.Web.UI;



namespace Esnek.BLL
{

    [AttributeUsage(AttributeTargets.Property)]
    public abstract class DisplayablePropertyAttribute : DatabaseMappedPropertyAttribute, IDisplayable
    {
        #region Implicit Properties Implementation
        public TabNames TabName { get; set; }
        public int SortNo { get; set; }
        /// <summary>
        /// Subclasses build the control from the owning object, the current value and a name.
        /// </summary>
        public abstract Control CreateControl(object PropertyOwner, object value, string name);
        public TypeCode DataType { get; set; }
        #endregion
        protected DisplayablePropertyAttribute() : base() { }
    }
}
