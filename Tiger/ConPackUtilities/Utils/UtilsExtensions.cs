using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    /// <summary>
    /// Conversion helpers that also cover long-to-enum and numeric-string-to-bool, which
    /// Convert.ChangeType alone does not.
    /// </summary>
    public static class UtilsExtensions
    {
        /// <summary>
        /// Converts <paramref name="value"/> to a new value of the specified type, <typeparamref name="T"/>, based
        /// on the specified <paramref name="provider"/> if necessary.
        /// </summary>
        /// <remarks>If <paramref name="value"/> represents an enumerated type, this will handle conversion either
        /// in the direction of <see cref="String"/> --> <see cref="Enum"/>, which is handled by normal library methods,
        /// or in the direction of long --> Enum, which is not.
        /// </remarks>
        /// <typeparam name="T">The type to convert to.</typeparam>
        /// <param name="value">The value to convert.</param>
        /// <param name="provider">The format provider to use when converting. This can be null.</param>
        /// <param name="noValueBehavior">Determines the behavior to use if <paramref name="value"/> is null.</param>
        /// <returns>A new value with the specified type and the same value as <paramref name="value"/>, according
        /// to the specified <paramref name="provider"/>.</returns>
        public static T ConvertTo<T>(this object value, IFormatProvider provider = null, NoValueBehavior noValueBehavior = NoValueBehavior.Throw)
        {
            // ReturnNull is only meaningful when T can hold null, so this is rejected up front
            // rather than failing on the cast below.
            if (noValueBehavior == NoValueBehavior.ReturnNull && !CanHaveNullValue<T>())
                throw new ArgumentException("Cannot return null for a non-nullable value return type.", "noValueBehavior");
            return (T)ConvertTo(value, typeof(T), provider, noValueBehavior);
        }

        /// <summary>
        /// Converts <paramref name="value"/> to a new value of type <paramref name="type"/>, based on the
        /// specified <paramref name="provider"/> if necessary.
        /// </summary>
        /// <remarks>If <paramref name="value"/> represents an enumerated type, this will handle conversion either
        /// in the direction of <see cref="String"/> --> <see cref="Enum"/>, which is handled by normal library methods,
        /// or in the direction of long --> Enum, which is not.
        /// </remarks>
        /// <param name="value">The value to convert.</param>
        /// <param name="type">The type to convert to.</param>
        /// <param name="provider">The format provider to use when converting. This can be null.</param>
        /// <param name="noValueBehavior">Determines the behavior to use if <paramref name="value"/> is null.</param>
        /// <returns>A new value with the specified type and the same value as <paramref name="value"/>, according
        /// to the specified <paramref name="provider"/>.</returns>
        public static object ConvertTo(this object value, Type type, IFormatProvider provider = null, NoValueBehavior noValueBehavior = NoValueBehavior.Throw)
        {
            // Computed before the Nullable wrapper is stripped, so for int? this stays true and a
            // failed conversion returns null instead of throwing.
            bool isNullable = CanHaveNullValue(type);
            if (value == null)
            {
                // A null input for a reference or Nullable target is always returned as null,
                // whatever noValueBehavior says.
                if (isNullable)
                    return null;
                switch (noValueBehavior)
                {
                    case NoValueBehavior.Throw: throw new InvalidCastException("Cannot cast null to a non-nullable value type.");
                    // Reachable through this overload with a value type such as int, where the
                    // caller receives a boxed null.
                    case NoValueBehavior.ReturnNull: return null;
                    // Activator.CreateInstance on a value type yields its default, for example 0
                    // for int or false for bool.
                    case NoValueBehavior.ReturnDefault: return Activator.CreateInstance(type);
                    default: throw new ArgumentOutOfRangeException("noValueBehavior");
                }
            }
            // Enum and ChangeType checks must see the underlying type; Convert.ChangeType does not
            // accept Nullable<T> as a target.
            type = type.StripNullable();
            try
            {
                if (type.IsEnum)
                {
                    if (value.GetType() == type)
                        return value;
                    // Name parsing ignores case, so "open" and "OPEN" give the same member;
                    // numeric strings such as "2" are also accepted by Enum.Parse.
                    if (value is string)
                        return Enum.Parse(type, value as string, ignoreCase: true);
                    // Any integral value is mapped to the enum, even one with no defined member.
                    return Enum.ToObject(type, value);
                }
                if (value is string && type == typeof(bool))
                {
                    bool parseBool;
                    // Accepts "true"/"false" in any case; anything else is read as an integer
                    // where zero is false, so "0" gives false and "5" gives true.
                    if (bool.TryParse(value as string, out parseBool))
                        return parseBool;
                    // A string that is neither a bool nor an integer throws FormatException here.
                    return long.Parse(value as string, provider) != 0;
                }
                return Convert.ChangeType(value, type, provider);
            }
            catch (Exception)
            {
                // Every conversion failure, including parse errors, becomes null for nullable
                // targets and is rethrown otherwise.
                if (isNullable)
                    return null;
                throw;
            }
        }

        public static bool CanHaveNullValue<T>()
        {
            return CanHaveNullValue(typeof(T));
        }

        public static bool CanHaveNullValue(this Type type)
        {
            // True for classes, interfaces and Nullable<T>; false for plain structs and enums.
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }

        public static Type StripNullable(this Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        public static T? ToNullable<T>(this T value) where T : struct
        {
            return new T?(value);
        }
    }
}
