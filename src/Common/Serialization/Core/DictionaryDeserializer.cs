/*
 * Turns decoded values into dictionaries and lists of requested types. Deserialize dispatches on
 * the decoded shape: dictionaries go to DictionaryDeserialize, and decoded lists become new list
 * instances whose entries are converted one by one. Anything else is returned unchanged. Value
 * conversion reuses the base Convert and the IgnoreCase option.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Collection;
using Common.Linq;
using Common.Utility;

namespace Common.Serialization.Core
{
    using System.Reflection;

    internal sealed class DictionaryDeserializer : DeserializerBase
    {
        public DictionaryDeserializer(Options options, SafeDictionary<Type, Deserialize> customDeserializer = null)
            : base(options, customDeserializer)
        {
        }

        public override object Deserialize(object obj, Type targetType)
        {
            Assertion.AssertNotNull(targetType, "targetType");

            // A null input gives null whatever the target type.
            if (obj == null)
            {
                return null;
            }

            var dictionary = obj as DecodedDictionary;

            if (dictionary != null)
            {
                return DictionaryDeserialize(dictionary, targetType, null);
            }
            else if (obj is DecodedList && ReflectionHelper.IsAssignableFrom(targetType, typeof (IList)))
            {
                // Dictionary elements are deserialized as dictionaries; other entries are
                // converted to the element type.
                Type[] gtypes = targetType.GetGenericArguments();
                Type elementType = gtypes.Length > 0 ? gtypes[0] : typeof(Object);

                var o = (IList)ReflectionHelper.CreateInstance(targetType);

                foreach (var entry in (IList)obj)
                {
                    var instance = (entry == null || entry is DecodedDictionary)
                        ? DictionaryDeserialize(entry as DecodedDictionary, elementType, null)
                        : (elementType == typeof(Object) ? entry : Convert(entry, elementType));
                    
                    o.Add(instance);
                }
                return o;
            }

            // Values that are neither decoded dictionaries nor decoded lists matched to a list
            // type come back without conversion.
            return obj;
        }

        /// <summary>
        /// The target's runtime type picks the value type. If target is not an IDictionary, a new
        /// instance is filled and returned, and target is left untouched.
        /// </summary>
        public override object Deserialize(object target, DecodedDictionary result)
        {
            return DictionaryDeserialize(result, target.GetType(), target as IDictionary);
        }
        
        private object DictionaryDeserialize(DecodedDictionary dic, Type type, IDictionary target)
        {
            var instance = target;

            if (instance == null)
            {
                // With no target, a type fitting IDictionary<String, Object> gets the decoded
                // dictionary itself, so neither IgnoreCase nor value conversion is applied.
                if (ReflectionHelper.IsAssignableFrom(type, typeof(IDictionary<String, Object>)))
                {
                    return dic;
                }
            }

            if (instance == null)
            {
                instance = (IDictionary)ReflectionHelper.CreateInstance(type);
            }

            // The last generic argument is used as the value type, so this suits dictionaries
            // with one or two type arguments, and a non-generic type gives null here.
            Type[] valueArgs = type.GetGenericArguments();
            Type valueType = valueArgs.Length > 0 ? valueArgs[valueArgs.Length - 1] : null;

            foreach (var entry in dic)
            {

                string key = entry.Key;
                object value = entry.Value;

                if (DeserializeOptions.IgnoreCase)
                {
                    key = key.ToLower();
                }

                // Object-typed values stay as decoded; others go through Convert, so a boxed long
                // 3 becomes int 3 for Dictionary<string, int>.
                if (valueType != typeof(Object))
                {
                    value = Convert(value, valueType);
                }

                // IDictionary.Add rejects a key already present, so with IgnoreCase, keys such as
                // "Id" and "ID" collide here.
                instance.Add(key, value);
            }
            return instance;
        }
    }
}
