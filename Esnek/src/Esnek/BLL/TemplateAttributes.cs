/*
 * Declares two attributes that may only be placed on classes, tagging part and page templates with
 * a name, template name, sort number and allowed roles. The page attribute adds allowed and
 * disallowed parent and child lists, and the part attribute adds an IsDisabled flag.
 */
using System;
using Esnek.BLL;
using System.Web;

namespace Esnek.BLL
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PartTemplateAttribute : System.Attribute
    {
        public PartTemplateAttribute()
        {
            // Name starts as an empty string rather than null, while the array properties get no
            // default and stay null unless set where the attribute is applied.
            this.Name = String.Empty;
        }
        public String Name { get; set; }
        public String TemplateName { get; set; }
        public int SortNo { get; set; }
        public bool IsDisabled { get; set; }
        public String[] AllowedRoles { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PageTemplateAttribute : System.Attribute
    {
        public PageTemplateAttribute()
        {
            this.Name = String.Empty;
        }
        public String Name { get; set; }
        public String TemplateName { get; set; }
        public String[] AllowedRoles { get; set; }
        public String[] AllowedParents { get; set; }
        public String[] AllowedChildren { get; set; }
        public String[] DisallowedParents { get; set; }
        public String[] DisallowedChildren { get; set; }
        public int SortNo { get; set; }
    }

}
