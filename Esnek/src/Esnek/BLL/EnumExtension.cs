/*
 * Returns an enum value's global resource text, keyed as TypeName_Member, so member Red of enum
 * Color looks up Color_Red.
 */
using System;

namespace Esnek.BLL
{
    public static class EnumExtension
    {
        public static string GetTranslation(this Enum value)
        {
            string translation = CommonMethods.GetGlobalResource(String.Format("{0}_{1}", value.GetType().Name, value.ToString()));            
            return translation;
        }
    }
}
