using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Lorlemex.Signature.Common
{
	/// <summary>
	/// Reflection helpers that read attributes from enum fields.
	/// </summary>
	public static class EnumExtensions
	{
		/// <summary>
		/// Gets the display name of an enum.
		/// </summary>
		/// <param name="enumValue">The enum value.</param>
		/// <returns>The Display name for the object of type T.</returns>
		public static string GetDisplayName(this System.Enum enumValue)
		{
			// Get the type of the enum
			Type enumType = enumValue.GetType();

			// Get the member info for the enum value
			var memberInfo = enumType.GetMember(enumValue.ToString()).FirstOrDefault(m => m.MemberType == MemberTypes.Field && ((FieldInfo)m).FieldType == enumType);

			// If we found the member info, look for a DisplayAttribute
			var displayAttribute = memberInfo?.GetCustomAttribute<DisplayAttribute>();

			// Get the Name from the DisplayAttribute, or the default ToString if not found
			return displayAttribute?.Name ?? enumValue.ToString();
		}

		/// <summary>
		/// Gets the enum description.
		/// </summary>
		/// <param name="value">The enum value.</param>
		/// <exception cref="System.ArgumentException">Item not found.;value</exception>
		public static string GetEnumDescription(this System.Enum value)
		{
			// An undefined or combined value gives a null field; both that case and a field
			// without DescriptionAttribute throw rather than return a fallback.
			FieldInfo fieldInfo = value.GetType().GetField(value.ToString());

			if (fieldInfo != null && Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
				return attribute.Description;

			throw new ArgumentException("Item not found.", nameof(value));
		}
	}
}
