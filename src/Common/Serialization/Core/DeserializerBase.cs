/*
 * Converts decoded tokens to target types for the deserializers built on it. Convert tries cases
 * in order: integers, string, Guid, enum, a registered custom deserializer, then
 * Convert.ChangeType. The options and the custom table are fixed at construction and shared with
 * subclasses.
 */
using Common.Collection;

namespace Common.Serialization.Core
{
    using System;
    using System.Globalization;

    internal abstract class DeserializerBase
    {
        protected readonly Options DeserializeOptions;
        /// <summary>
        /// May be null, in which case only the built-in conversions apply.
        /// </summary>
        protected readonly SafeDictionary<Type, Deserialize> CustomDeserializer;

        public DeserializerBase(Options options, SafeDictionary<Type, Deserialize> customDeserializer = null)
        {
            DeserializeOptions = options;
            CustomDeserializer = customDeserializer;
        }

        public abstract object Deserialize(object result, Type type);
        public abstract object Deserialize(object target, DecodedDictionary result);

        /// <summary>
        /// Non-string tokens for int, uint and long must be boxed longs, since unboxing needs the
        /// exact type; for example, 7L to int gives 7. Custom entries are reached only when no
        /// earlier case matched, so they never replace string, Guid or enum handling.
        /// </summary>
        protected object Convert(object token, Type targetType)
        {
            if (targetType == typeof(int) && !(token is string))
            {
                return (int)(long)token;
            }
            else if (targetType == typeof(uint) && !(token is string))
            {
                return (uint)(long)token;
            }
            else if (targetType == typeof(long) && !(token is string))
            {
                return (long)token;
            }
            else if (targetType == typeof(string))
            {
                return (string)token;
            }
            else if (targetType == typeof(Guid))
            {
                return CreateGuid((string)token);
            }
            else if (targetType.IsEnum)
            {
                return CreateEnum(targetType, token);
            }
            else if (CustomDeserializer != null && CustomDeserializer.ContainsKey(targetType))
            {
                return CustomDeserialize((string)token, targetType);
            }
            else
            {
                return System.Convert.ChangeType(token, targetType, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Convert has already checked the key with ContainsKey, so d is set before it is called.
        /// </summary>
        protected object CustomDeserialize(string token, Type targetType)
        {
            Deserialize d;
            CustomDeserializer.TryGetValue(targetType, out d);
            return d(token);
        }

        /// <summary>
        /// Builds the value digit by digit in base ten. A sign anywhere sets the sign and the last
        /// one wins, so "-12" gives -12 and "+-3" gives -3.
        /// </summary>
        protected long ParseInt(string s)
        {
            long magnitude = 0;
            bool neg = false;
            foreach (char cc in s)
            {
                switch (cc)
                {
                    case '-':
                        neg = true;
                        break;
                    case '+':
                        neg = false;
                        break;
                    default:
                        magnitude *= 10;
                        magnitude += cc - '0';
                        break;
                }
            }

            return neg ? -magnitude : magnitude;
        }

        /// <summary>
        /// Strings are parsed by name, ignoring case; any other token is taken as the numeric
        /// value.
        /// </summary>
        protected object CreateEnum(Type targetType, object token)
        {
            if (token is string)
            {
                return Enum.Parse(targetType, (string)token, true);
            }
            else
            {
                return Enum.ToObject(targetType, token);
            }
        }

        /// <summary>
        /// Strings over 30 characters are read as Guid text, such as the 36-character hyphenated
        /// form. Shorter ones are taken as Base64 of the 16 raw bytes, which is 24 characters.
        /// </summary>
        protected Guid CreateGuid(string str)
        {
            if (str.Length > 30)
            {
                return new Guid(str);
            }
            else
            {
                return new Guid(System.Convert.FromBase64String(str));
            }
        }

        public sealed class Options
        {
            /// <summary>
            /// When set, DictionaryDeserializer lower-cases keys before adding them.
            /// </summary>
            public bool IgnoreCase;

            public bool UseUTCDateTime = true;

            public bool IgnorePropertiesWithoutAttribute = true;
        }
    }
}
