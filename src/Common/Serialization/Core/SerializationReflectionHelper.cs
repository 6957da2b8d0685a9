/*
 * Supplies reflection lookups for the serializers: cached type names and types, reflection-backed
 * getter and setter delegates, default values, and the marked members to process. GetFields and
 * GetProperties fix member order by sorting names, and BinarySerializer relies on that order
 * because it writes values without names. Both caches are static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Common.Collection;
using Common.Linq;
using Common.Utility;

namespace Common.Serialization.Core
{
    /// <summary>
    /// Uses reflection to provide information about MemberInfo
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public static class SerializationReflectionHelper
    {
        /// <summary>
        /// Maps each type to its assembly-qualified name, filled on first request.
        /// </summary>
        private static readonly SafeDictionary<Type, string> typeNames = new SafeDictionary<Type, string>();
        private static readonly SafeDictionary<string, Type> typeCache = new SafeDictionary<string, Type>();

        public static String GetTypeName(Type type)
        {
            string name;
            if (typeNames.TryGetValue(type, out name)) return name;
            name = type.AssemblyQualifiedName;
            typeNames.Add(type, name);
            return name;
        }

        public static Type GetTypeFromCache(String typeFullName)
        {
            Type type;
            if (typeCache.TryGetValue(typeFullName, out type)) return type;
            // Type.GetType returns null for an unknown name, and that null is cached too, so later
            // calls for the same name return null without another lookup.
            type = Type.GetType(typeFullName);
            typeCache.Add(typeFullName, type);
            return type;
        }

        /// <summary>
        /// The setter returns target so callers keep the changed object; for a boxed struct, the
        /// change is made in that box.
        /// </summary>
        public static GenericSetter CreateSetter(Type type, FieldInfo field)
        {
            return delegate(object target, object value) {
            field.SetValue(target, value);
            return target;
        };
        }

        public static GenericSetter CreateSetter(Type type, PropertyInfo p)
        {
            return delegate(object target, object value) {
            p.SetValue(target, value, null);
            return target;
        };
        }

        public static GenericGetter CreateGetter(Type type, FieldInfo field)
        {
            return delegate(object target) {
            return field.GetValue(target);
        };
        }

        public static GenericGetter CreateGetter(Type type, PropertyInfo p)
        {
            return delegate(object target) {
            return p.GetValue(target, null);
        };
        }       

        /// <summary>
        /// A DefaultValueAttribute declared directly on the property wins; otherwise the default
        /// comes from ValueHelper for the property type.
        /// </summary>
        public static object GetDefaultValue(PropertyInfo p)
        {
            var valueAttribute = p.GetCustomAttributes(typeof(DefaultValueAttribute), false).FirstOrDefault() as DefaultValueAttribute;
            if (valueAttribute != null)
            {
                return valueAttribute.Value;
            }
            return ValueHelper.GetDefault(p.PropertyType);
        }      

        public static object GetDefaultValue(FieldInfo p)
        {
            var valueAttribute = p.GetCustomAttributes(typeof(DefaultValueAttribute), false).FirstOrDefault() as DefaultValueAttribute;
            if (valueAttribute != null)
            {
                return valueAttribute.Value;
            }
            return ValueHelper.GetDefault(p.FieldType);
        }

        public static PropertyAttribute GetPropertyAttribute(MemberInfo member)
        {
            return ReflectionHelper.GetAttribute<PropertyAttribute>(member);
        }

        /// <summary>
        /// Sorts by ordinal name so the order does not depend on reflection order; for example,
        /// "Zeta" comes before "alpha" because uppercase letters sort first. Only fields whose
        /// first PropertyAttribute is present and not Ignore are kept, and the filter runs lazily
        /// when the result is enumerated.
        /// </summary>
        public static IEnumerable<FieldInfo> GetFields(Type type)
        {
            var fields = ReflectionHelper.GetAllFields(type).ToArray();

            Array.Sort(fields, (field1, field2) => String.Compare(field1.Name, field2.Name, StringComparison.Ordinal));

            return fields.Where(field =>
            {
                var atts = field.GetCustomAttributes(typeof (PropertyAttribute), true);
                return atts.Length > 0 && !((PropertyAttribute) atts[0]).Ignore;
            });
        }

        /// <summary>
        /// Same ordering and attribute rule as GetFields; properties without a PropertyAttribute
        /// are dropped.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            var properties = ReflectionHelper.GetAllProperties(type).ToArray();

            Array.Sort(properties, (propertyInfo1, propertyInfo2) => String.Compare(propertyInfo1.Name, propertyInfo2.Name, StringComparison.Ordinal));

            return properties.Where(property =>
            {
                var atts = property.GetCustomAttributes(typeof(PropertyAttribute), true);

                if (atts.Length <= 0)
                {
                    return false;
                }

                return !((PropertyAttribute)atts[0]).Ignore;
            });
        }

        public delegate object GenericGetter(object obj);
        public delegate object GenericSetter(object target, object value);
    }
}
