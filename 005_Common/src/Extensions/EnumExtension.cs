/*
 * Enum helpers: case-insensitive parsing from text, a display text taken from a member's
 * Description attribute or built from its name, and every member of an enum type paired with that
 * text.
 */
using Common.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Common.Extensions
{
    public static class EnumExtension
    {
        public static T ParseEnum<T>(this string value)
        {
            // Throws if the text names no member; a numeric string parses even when no member has
            // that number.
            return (T)Enum.Parse(typeof(T), value, true);
        }

        public static string EnumDescription(this Enum value)
        {
            var memberName = value.ToString();
            // The value must equal one declared member, because its name selects the field.
            var descriptions = value.GetType().GetField(memberName).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (descriptions.Any())
                return (descriptions.First() as DescriptionAttribute).Description;

            // Fallback with the enum part beautified
            var textInfo = CultureInfo.CurrentCulture.TextInfo;
            // For example, Succsess gives Succsess and EngAndFra gives Engandfra, because the text
            // is lowercased before title casing.
            return textInfo.ToTitleCase(textInfo.ToLower(memberName.Replace("_", " ")));
        }

        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions(Type t)
        {
            if (!t.IsEnum)
                throw new ArgumentException($"{nameof(t)} must be an enum type");

            return Enum.GetValues(t).Cast<Enum>().Select((e) => new ValueDescription()
            {
                Value = e,
                Description = e.EnumDescription()
            }).ToList();
        }
    }
}
