/*
 * Writes an object graph to a stream as untagged binary values, choosing the format at each step
 * from the declared type. The public Serialize starts from the root's runtime type and hands off
 * to the private dispatcher. The dispatcher writes primitives, strings and enums directly, and
 * recurses through lists, dictionaries, ValueWithType wrappers and the marked fields and then
 * properties of other objects. Every write goes through one BinaryWriter, so the output is a flat
 * sequence with no member names, and its layout depends on member order and declared types.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Common.Serialization.Core;
using Common.Utility;

namespace Common.Serialization.Binary
{
	/// <summary>
	/// Binary serializer
	/// </summary>
	/// <example>
	/// <code>
	/// new BinarySerializer(TargetStream).Serialize(Source)
	/// </code>
	/// </example>
	/// <threadsafety static="true" instance="false"/>
	public class BinarySerializer
	{
		/// <summary>
		/// Shared by every recursive call, so values land in the stream in call order.
		/// </summary>
		private readonly BinaryWriter writer;

		public BinarySerializer(Stream stream)
		{
			writer = new BinaryWriter(stream);
		}

		/// <summary>
		/// Serializes the object to a stream in binary format
		/// </summary>
		/// <exception cref="System.Runtime.Serialization.SerializationException">On serialization error</exception>
		/// <exception cref="System.ArgumentNullException">The object is null</exception>
		/// <param name="obj">The data to serialize to the stream</param>
		public void Serialize(object obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			Type targetType = obj.GetType();

			// Only the root is dispatched by its runtime type; nested members go by their declared
			// type.
			Serialize(obj, targetType);
		}

		private void Serialize(object obj, Type targetType)
		{
			if (targetType.IsPrimitive)
			{
				SerializePrimitive(obj);
				return;
			}

			if (targetType == typeof(string))
			{
				string rvalue = (string)obj;
				// A null string is written as an empty one, so the output does not tell null from
				// empty.
				writer.Write(string.IsNullOrEmpty((string)obj) ? string.Empty : rvalue);
				return;
			}

			if (targetType == typeof(ValueWithType))
			{
				SerializeWithType((ValueWithType)obj);
				return;
			}

			if (typeof(IList).IsAssignableFrom(targetType))
			{
				SerializeList((IList)obj);
				return;
			}

			if (typeof(IDictionary).IsAssignableFrom(targetType))
			{
				SerializeDictionary((IDictionary)obj);
				return;
			}

			if (targetType.IsEnum)
			{
				// Enums are written by their ToString name, not their numeric value.
				writer.Write(obj.ToString());
				return;
			}

			// Failures are wrapped per object level, so an error deep in a nested object arrives
			// as a chain of SerializationExceptions, each naming its type.
			try
			{
				SerializeObject(obj, targetType);
			}
			catch (Exception ex)
			{
				throw new SerializationException(string.Format("Could not serialize object for type {0}", targetType.Name), ex);
			}
		}

		/// <summary>
		/// Writes the entry count, the full names of the key and value types, then each key
		/// followed by its value. Both types come from the first two generic arguments of the
		/// dictionary's own class.
		/// </summary>
		private void SerializeDictionary(IDictionary obj)
		{
			Type keyType = obj.GetType().GetGenericArguments()[0];
			Type valueType = obj.GetType().GetGenericArguments()[1];

			writer.Write(obj.Count);
			writer.Write(keyType.FullName);
			writer.Write(valueType.FullName);

			foreach (object key in obj.Keys)
			{
				// A sealed declared type or a null fixes the format, so the item is written bare.
				// Otherwise the item is wrapped in ValueWithType, whose type name is written
				// before the value.
				if (keyType.IsSealed || key == null)
				{
					Serialize(key, keyType);
				}
				else
				{
					Serialize(new ValueWithType(key));
				}

				object val = obj[key];

				if (valueType.IsSealed || val == null)
				{
					Serialize(val, valueType);
				}
				else
				{
					Serialize(new ValueWithType(val));
				}
			}
		}

		/// <summary>
		/// Writes the count and the item type name, then each item under the same sealed-or-null
		/// rule. For example, int[] {1, 2} writes 2, "System.Int32", 1, 2.
		/// </summary>
		private void SerializeList(IList list)
		{
			Type listType = list.GetType();
			Type listItemType = listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];

			writer.Write(list.Count);
			writer.Write(listItemType.FullName);

			foreach (object val in list)
			{
				if (listItemType.IsSealed || val == null)
				{
					Serialize(val, listItemType);
				}
				else
				{
					Serialize(new ValueWithType(val));
				}
			}
		}

		/// <summary>
		/// Each branch unboxes to the exact type so BinaryWriter picks the matching overload;
		/// IntPtr and UIntPtr pass IsPrimitive but reach the exception.
		/// </summary>
		private void SerializePrimitive(object obj)
		{
			if (obj is bool)
			{
				writer.Write((bool)obj);
			}
			else if (obj is byte)
			{
				writer.Write((byte)obj);
			}
			else if (obj is char)
			{
				writer.Write((char)obj);
			}
			else if (obj is double)
			{
				writer.Write((double)obj);
			}
			else if (obj is float)
			{
				writer.Write((float)obj);
			}
			else if (obj is int)
			{
				writer.Write((int)obj);
			}
			else if (obj is long)
			{
				writer.Write((long)obj);
			}
			else if (obj is sbyte)
			{
				writer.Write((sbyte)obj);
			}
			else if (obj is short)
			{
				writer.Write((short)obj);
			}
			else if (obj is uint)
			{
				writer.Write((uint)obj);
			}
			else if (obj is ulong)
			{
				writer.Write((ulong)obj);
			}
			else if (obj is ushort)
			{
				writer.Write((ushort)obj);
			}
			else
			{
				throw new ArgumentException(string.Format("Unknown primitive type {0}", obj.GetType().Name));
			}
		}

		private void SerializeObject(object obj, Type targetType)
		{
			var fields = SerializationReflectionHelper.GetFields(targetType);

			foreach (FieldInfo field in fields)
			{
				object val = field.GetValue(obj);
				Serialize(val, field.FieldType);
			}

			var properties = SerializationReflectionHelper.GetProperties(targetType);

			foreach (var p in properties)
			{
				object val = p.GetGetMethod().Invoke(obj, null);
				Serialize(val, p.PropertyType);
			}
		}

		/// <summary>
		/// Writes the name from AssemblyHelper, then the value dispatched by that same type.
		/// </summary>
		private void SerializeWithType(ValueWithType obj)
		{
			string type = AssemblyHelper.GetTypeName(obj.Type);
			writer.Write(type);
			Serialize(obj.Value, obj.Type);
		}
	}
}
