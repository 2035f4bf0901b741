using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace RalroVan.Common
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's [Display(Name)], or its own name where it has none.
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            return member?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
        }
    }
}
