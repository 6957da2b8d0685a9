namespace Common.Utility
{
	#region

	using System;
    using System.Globalization;

    #endregion

    /// <summary>
    /// Value helper class.
    /// </summary>
    public static class ValueHelper
    {
        /// <summary>
        /// Check if two objects are equal.
        /// </summary>
        /// <param name="value">First value.</param>
        /// <param name="of">The other object to compare.</param>
        /// <returns>True if equal.</returns>
        public static bool AreEqual(object value, object of)
        {
            if (value == null && of == null)
            {
                return true;
            }

            if (value != null && of == null)
            {
                return false;
            }

            if (value == null && of != null)
            {
                return false;
            }

            // Values of different types are equal only when both are numeric; same-type values use
            // their own Equals.
            if (value.GetType() != of.GetType())
            {
                // Mixed integral types are compared exactly as decimals, so an int 5 equals a long
                // 5.
                if (IsNumericType(value.GetType()) &&
                    IsNumericType(of.GetType()))
                {
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture).Equals(
                        Convert.ToDecimal(of, CultureInfo.InvariantCulture));
                }

                // Mixed floating types are compared as doubles with a relative tolerance; a mix of
                // integral and floating types never gets here and returns false.
                if ((value is double || value is float || value is decimal) 
                    && (of is double || of is float || of is decimal))
                {
                    return AreEqual(
                        Convert.ToDouble(value, CultureInfo.InvariantCulture),
                        Convert.ToDouble(of, CultureInfo.InvariantCulture));
                }

                return false;
            }

            return value.Equals(of);
        }

        /// <summary>
        ///     Check if two doubles values are equal.
        /// </summary>
        /// <param name="f1">First value to check.</param>
        /// <param name="f2">Second value to check.</param>
        /// <returns>True if two doubles values are equal.</returns>
        public static bool AreEqual(double f1, double f2)
        {
            if (f1 == f2)
            {
                return true;
            }

            // The tolerance is about one double epsilon scaled by the sizes of both values plus
            // 10, so values near zero still get an absolute margin of about 2.2e-15.
            var tolerance = (Math.Abs(f1) + Math.Abs(f2) + 10.0) * 2.2204460492503131E-16;
            var difference = f1 - f2;

            return -tolerance < difference && tolerance > difference;
        }

        /// <summary>Determines whether the specified type is an integral numeric type.</summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if the specified type is an integral numeric type; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNumericType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        ///     Check for empty-based value (if it is false or 0).
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Value of default type</returns>
        public static object GetDefault( Type type )
        {
            // Reference types, including string, get null.
            if ( !type.IsValueType )
            {
                return null;
            }

            switch ( Type.GetTypeCode( type ) )
            {
                case TypeCode.Boolean:
                    return false;

                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Char:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.Int16:
                case TypeCode.Int32:
                    // Small integral types all return a boxed int, not a value of their own type.
                    return 0;

                case TypeCode.UInt64:
                case TypeCode.Int64:
                    return 0L;
                case TypeCode.Single:
                    return 0.0F;
                case TypeCode.Double:
                    return 0.0D;
                case TypeCode.Decimal:
                    return 0M;
                case TypeCode.DateTime:
                    return new DateTime();
                default:
                    if ( type == typeof( Guid ) )
                    {
                        return Guid.Empty;
                    }

                    if ( type == typeof( DateTimeOffset ) )
                    {
                        return new DateTimeOffset();
                    }

                    // Other value types, such as custom structs and enums, get null rather than a
                    // default instance.
                    return null;
            }
        }
    }
}
