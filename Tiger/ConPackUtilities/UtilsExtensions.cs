/*
 * Converts an arbitrary object to a requested type, with null handling driven by whether the
 * target can hold null and by a NoValueBehavior choice. Enum targets accept values of the enum
 * type itself, names (matched without regard to case) or numbers. Bool targets accept
 * "true"/"false" strings or integer strings, where any nonzero number means true. Everything else
 * goes through Convert.ChangeType. Conversion errors for nullable targets return null rather than
 * throwing.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public static class UtilsExtensions
    {
        public static T ConvertTo<T>(this object value, IFormatProvider provider = null,
            NoValueBehavior noValueBehavior = NoValueBehavior.Throw)
        {
            // A null result could not be cast to a non-nullable T on the next line, so this
            // combination is rejected up front.
            if (noValueBehavior == NoValueBehavior.ReturnNull && !CanHaveNullValue<T>())
                throw new ArgumentException("Cannot return null for a non-nullable value return type.",
                    "noValueBehavior");

            return (T) value.ConvertTo(typeof (T), provider, noValueBehavior);
        }

        public static object ConvertTo(this object value, Type type, IFormatProvider provider = null,
            NoValueBehavior noValueBehavior = NoValueBehavior.Throw)
        {
            // Checked before StripNullable so that int? still counts as nullable.
            var isNullable = CanHaveNullValue(type);

            if (value == null)
            {
                if (isNullable)
                    return null;

                switch (noValueBehavior)
                {
                    default:
                        throw new ArgumentOutOfRangeException("noValueBehavior");

                    case NoValueBehavior.Throw:
                        throw new InvalidCastException("Cannot cast null to a non-nullable value type.");

                    case NoValueBehavior.ReturnNull:
                        return null;

                    case NoValueBehavior.ReturnDefault:
                        // Gives the type's zero value, such as 0 for int or false for bool.
                        return Activator.CreateInstance(type);
                }
            }

            // Turns int? into int so that the enum check and ChangeType work on the underlying
            // type.
            type = StripNullable(type);
            try
            {
                if (type.IsEnum)
                {
                    if (value.GetType() == type)
                        return value;

                    if (value is string)
                        return Enum.Parse(type, value as string, ignoreCase: true);

                    // Numbers map by their underlying value, even when no enum member has that
                    // value.
                    return Enum.ToObject(type, value);
                }

                // for bool we need special processing:
                if (value is string && type == typeof (bool))
                {
                    bool boolValue;
                    if (bool.TryParse(value as string, out boolValue))
                        return boolValue;

                    // Strings that are not "true"/"false" are read as integers: "0" gives false
                    // and "5" gives true; non-numeric text throws.
                    return long.Parse(value as string, provider) != 0;
                }

                return Convert.ChangeType(value, type, provider);
            }
            catch (Exception exception)
            {
                // For reference types and Nullable<T>, any failed conversion becomes null; for
                // other value types the original exception is rethrown.
                if (isNullable)
                    return null;
                else
                    throw;
            }
        }

        #region CanHaveNullValue
        public static bool CanHaveNullValue<T>()
        {
            return CanHaveNullValue(typeof (T));
        }

        public static bool CanHaveNullValue(this Type type)
        {
            // True for reference types and for Nullable<T>; false for plain structs such as int.
            return !type.IsValueType ||
                   Nullable.GetUnderlyingType(type) != null;
        }
        #endregion

        #region ToNullableT
        public static Type StripNullable(this Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        public static T? ToNullable<T>(this T value) where T : struct
        {
            return new T?(value);
        }
        #endregion
    }
}
