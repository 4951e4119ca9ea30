/*
 * An attribute type on mapped properties: DatabaseMappedPropertyBinder fills writable properties
 * from the item property that the trimmed ReflectedPropertyName names, and skips empty names.
 */
using System;
using System.Collections.Generic;

namespace Esnek.BLL
{
    public interface IDatabaseMappedProperty
    {
        List<string> ScriptBag { get; set; }
        bool IsRequired { get; }
        Type MemberOf { get; }
        string BoundPropertyName { get; }
        string ReflectedPropertyName { get; }
        string[] AuthorizedRoles { get; }
        string DatabaseResultProperty { get; }
        Type MappedType { get; }
    }
}
