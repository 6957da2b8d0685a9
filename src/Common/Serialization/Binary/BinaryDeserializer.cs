/*
 * Rebuilds objects from a binary stream by dispatching on the requested type. It handles
 * primitives, strings, enums stored as names, arrays, lists, dictionaries and values that carry
 * their own type name. Any other type is treated as a plain object whose serializable fields, then
 * properties, are read in turn. Collections start with a count and type names; elements of sealed
 * types are read directly, while other elements are each prefixed with a type name so their
 * runtime type can be rebuilt. Every read advances the single shared BinaryReader, so reads must
 * follow the written order exactly.
 */
using Common.Serialization.Core;
using Common.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace Common.Serialization.Binary {
  public class BinaryDeserializer {
    public BinaryDeserializer(Stream stream) {
      reader = new BinaryReader(stream);
    }

    // Read an object instance from the stream
    public T Deserialize<T>() {
      Type objectType = typeof(T);
      return (T)Deserialize(objectType);
    }

    // Read an object from the stream
    public object Deserialize(Type objectType) {
      if (objectType.IsPrimitive) {
        return DeserializePrimitive(objectType);
      }

      if (objectType == typeof(string)) {
        return reader.ReadString();
      }

      // Checked before arrays and plain objects, so a ValueWithType is read as a type name plus a
      // value rather than field by field.
      if (objectType == typeof(ValueWithType)) {
        return DeserializeWithType();
      }

      if (objectType.IsArray) {
        return DeserializeArray();
      }

      if (typeof(IList).IsAssignableFrom(objectType)) {
        IList list = DeserializeList();
        // When the requested type cannot hold the List<T> and is a concrete class, an instance is
        // made with its parameterless constructor and filled item by item.
        if (objectType.IsInstanceOfType(list) || objectType.IsInterface || objectType.IsAbstract) {
          return list;
        }
        IList typedList = (IList)Activator.CreateInstance(objectType);
        foreach (object item in list) {
          typedList.Add(item);
        }
        return typedList;
      }

      if (typeof(IDictionary).IsAssignableFrom(objectType)) {
        // The requested dictionary type is not used; the result is always a
        // Dictionary<TKey,TValue> built from the stored key and value type names.
        return DeserializeDictionary();
      }

      if (objectType.IsEnum == true) {
        // Enums are stored by member name, so Enum.Parse throws if the stored name is not a member
        // of the type.
        return Enum.Parse(objectType, reader.ReadString());
      }
      try {
        return DeserializeObject(objectType);
      } catch (Exception ex) {
        // Failures while reading a plain object, nested ones included, are wrapped with the type's
        // name at each level, so the inner-exception chain traces the path.
        throw new System.Runtime.Serialization.SerializationException(String.Format(S.msgErrorDeserializationObject, objectType.Name), ex);
      }
    }
    #region Internal methods

    private object DeserializeArray() {
      int count = reader.ReadInt32();
      // Layout: Int32 count, element type name, then count elements.
      string elementType = reader.ReadString();
      Type type = ReflectionHelper.GetType(elementType);
      if (type == null) {
        throw new System.Runtime.Serialization.SerializationException(String.Format(S.msgInvalidArrayElementType, elementType));
      }

      Array array = Array.CreateInstance(type, count);
      for (int i = 0; i < count; i++) {
        // A sealed element type cannot hold subclasses, so no per-element type name is stored.
        // Otherwise each element carries one: an object[] holding an int and a string reads two
        // type-name/value pairs.
        if (type.IsSealed == true) {
          array.SetValue(Deserialize(type), i);
        } else {
          ValueWithType haveTypeValue = DeserializeWithType();
          array.SetValue(haveTypeValue.GetValue(), i);
        }
      }

      return array;
    }

    private IDictionary DeserializeDictionary() {
      int count = reader.ReadInt32();
      string keyType = reader.ReadString();
      string valueType = reader.ReadString();
      Type keyObjectType = ReflectionHelper.GetType(keyType);
      Type valueObjectType = ReflectionHelper.GetType(valueType);

      Type dictionaryType = typeof(Dictionary<,>).MakeGenericType(new Type[] { keyObjectType, valueObjectType });
      IDictionary dic = (IDictionary)Activator.CreateInstance(dictionaryType);

      // Each entry is a key then a value, each read directly or with its own type name, depending
      // on whether its type is sealed.
      for (int i = 0; i < count; i++) {
        object key;
        object value;
        if (keyObjectType.IsSealed == true) {
          key = Deserialize(keyObjectType);
        } else {
          ValueWithType ht = DeserializeWithType();
          key = ht.GetValue();
        }

        if (valueObjectType.IsSealed == true) {
          value = Deserialize(valueObjectType);
        } else {
          ValueWithType ht = DeserializeWithType();
          value = ht.GetValue();
        }

        // Add throws on a repeated key, which ends the whole read.
        dic.Add(key, value);
      }

      return dic;
    }

    private IList DeserializeList() {
      int count = reader.ReadInt32();
      string elementType = reader.ReadString();
      Type type = ReflectionHelper.GetType(elementType);
      if (type == null) {
        throw new System.Runtime.Serialization.SerializationException(String.Format(S.msgInvalidArrayElementType, elementType));
      }

      Type listType = typeof(List<>).MakeGenericType(new Type[] { type });
      IList list = (IList)Activator.CreateInstance(listType);
      for (int i = 0; i < count; i++) {
        if (type.IsSealed == true) {
          list.Add(Deserialize(type));
        } else {
          ValueWithType haveTypeValue = DeserializeWithType();
          list.Add(haveTypeValue.GetValue());
        }
      }

      return list;
    }

    private object DeserializePrimitive(Type primitiveType) {
      if (primitiveType == typeof(bool)) {
        return reader.ReadBoolean();
      }

      if (primitiveType == typeof(byte)) {
        return reader.ReadByte();
      }

      if (primitiveType == typeof(char)) {
        return reader.ReadChar();
      }

      if (primitiveType == typeof(double)) {
        return reader.ReadDouble();
      }

      if (primitiveType == typeof(float)) {
        return reader.ReadSingle();
      }

      if (primitiveType == typeof(int)) {
        return reader.ReadInt32();
      }

      if (primitiveType == typeof(long)) {
        return reader.ReadInt64();
      }

      if (primitiveType == typeof(sbyte)) {
        return reader.ReadSByte();
      }

      if (primitiveType == typeof(short)) {
        return reader.ReadInt16();
      }

      if (primitiveType == typeof(uint)) {
        return reader.ReadUInt32();
      }

      if (primitiveType == typeof(ulong)) {
        return reader.ReadUInt64();
      }

      if (primitiveType == typeof(ushort)) {
        return reader.ReadUInt16();
      }

      // Only the twelve primitives listed above are handled; any other primitive type ends here.
      throw new ArgumentException(String.Format(S.msgInvalidPrimitiveType, primitiveType.Name));
    }

    private object DeserializeObject(Type objectType) {
      object obj = Activator.CreateInstance(objectType);
      // Fields are read before properties, in the order the helper returns them, and that order
      // must match the one used when writing.
      foreach (FieldInfo f in SerializationReflectionHelper.GetFields(objectType)) {
        try {
          object value = Deserialize(f.FieldType);
          f.SetValue(obj, value);
        } catch (Exception ex) {
          throw new System.Runtime.Serialization.SerializationException(String.Format(S.msgErrorDeserializationObjectField, objectType.FullName, f.Name), ex);
        }
      }

      foreach (PropertyInfo p in SerializationReflectionHelper.GetProperties(objectType)) {
        try {
          object value = Deserialize(p.PropertyType);
          p.SetValue(obj, value, null);
        } catch (Exception ex) {
          throw new System.Runtime.Serialization.SerializationException(String.Format(S.msgErrorDeserializationObjectProperty, objectType.FullName, p.Name), ex);
        }
      }

      return obj;
    }

    private ValueWithType DeserializeWithType() {
      ValueWithType result = new ValueWithType();
      // The type name comes first and decides how the value after it is read.
      result.SetTypeName(reader.ReadString());
      result.SetValue(Deserialize(result.GetObjectType()));
      return result;
    }
    #endregion Internal methods

    #region Fields

    /// <summary>
    /// Wraps the caller's stream; nothing in this class closes it.
    /// </summary>
    private readonly BinaryReader reader;
    #endregion Fields
  } // class BinaryDeserializer
} // namespace Common.Serialization.Binary
