/*
 * Text of an enum member's Description attribute; a member without one gives its name.
 */
using System;
using System.ComponentModel;

namespace TelveBex.Models.ToolsItems
{
    public static class EnumDescription
    {
        public static string ToDescription(this Enum value)
        {
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attrs = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return (attrs != null && attrs.Length > 0) ? attrs[0].Description : value.ToString();
        }
    }
}
