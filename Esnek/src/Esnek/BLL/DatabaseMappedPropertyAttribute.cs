/*
 * Attribute that marks a property as mapped to stored data, with its binding names, mapped type,
 * allowed roles and related scripts.
 */
using System;
using System.Collections.Generic;


namespace Esnek.BLL
{

    [AttributeUsage(AttributeTargets.Property)]
    public class DatabaseMappedPropertyAttribute : Attribute, IDatabaseMappedProperty
    {
        #region Properties
        public List<string> ScriptBag { get; set; }
        public bool IsRequired { get; set; }
        public Type MemberOf { get; set; }
        public string BoundPropertyName { get; set; }
        public string ReflectedPropertyName { get; set; }

        public string[] AuthorizedRoles { get; set; }
        public string DatabaseResultProperty { get; set; }
        public Type MappedType { get; set; }

        #endregion


        public DatabaseMappedPropertyAttribute()
        {
            // ScriptBag, AuthorizedRoles and the other reference members stay null until a use
            // sets them.
            IsRequired = false;
        }

    }
}
