namespace Common.Serialization.Json
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Text;
	using Common.Collection;
	using Common.Serialization.Core;

	/// <summary>
	/// Writes objects as JSON by reflection over the same members ObjectDeserializer reads: public
	/// and non-public instance properties and fields, named by their PropertyAttribute.
	/// </summary>
	internal sealed class JsonObjectSerializer
	{
		private static readonly SafeDictionary<Type, List<Member>> memberCache = new SafeDictionary<Type, List<Member>>();

		private readonly Options options;
		private readonly SafeDictionary<Type, Serialize> customSerializer;
		private readonly StringBuilder output = new StringBuilder();

		public JsonObjectSerializer(Options options, SafeDictionary<Type, Serialize> customSerializer)
		{
			this.options = options;
			this.customSerializer = customSerializer;
		}

		public static void ClearReflectionCache()
		{
			memberCache.Clear();
		}

		public string Serialize(object value)
		{
			output.Length = 0;
			WriteValue(value);
			return output.ToString();
		}

		private void WriteValue(object value)
		{
			Serialize custom;
			if (value == null)
			{
				output.Append("null");
			}
			else if (customSerializer != null && customSerializer.TryGetValue(value.GetType(), out custom))
			{
				WriteString(custom(value));
			}
			else if (value is string || value is char || value is Guid)
			{
				WriteString(value.ToString());
			}
			else if (value is bool)
			{
				output.Append((bool)value ? "true" : "false");
			}
			else if (value is Enum)
			{
				WriteString(value.ToString());
			}
			else if (value is DateTime)
			{
				DateTime dateTime = (DateTime)value;
				WriteString(options.UseUTCDateTime
					? dateTime.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
					: dateTime.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
			}
			else if (value is byte[])
			{
				WriteString(Convert.ToBase64String((byte[])value));
			}
			else if (value is IConvertible)
			{
				output.Append(value is double || value is float
					? ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture)
					: ((IConvertible)value).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				WriteDictionary(((IDictionary)value).GetEnumerator());
			}
			else if (value is IDictionary<string, object>)
			{
				WriteDictionary(new DictionaryAdapter((IDictionary<string, object>)value));
			}
			else if (value is IEnumerable)
			{
				output.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
					{
						output.Append(',');
					}
					first = false;
					WriteValue(item);
				}
				output.Append(']');
			}
			else
			{
				WriteObject(value);
			}
		}

		private void WriteDictionary(IDictionaryEnumerator entries)
		{
			output.Append('{');
			bool first = true;
			while (entries.MoveNext())
			{
				if (entries.Value == null && !options.SerializeNullValues)
				{
					continue;
				}
				if (!first)
				{
					output.Append(',');
				}
				first = false;
				WriteString(Convert.ToString(entries.Key, CultureInfo.InvariantCulture));
				output.Append(':');
				WriteValue(entries.Value);
			}
			output.Append('}');
		}

		private void WriteObject(object value)
		{
			output.Append('{');
			bool first = true;
			foreach (Member member in GetMembers(value.GetType()))
			{
				if (!member.HasAttribute && !options.IncludePropertiesWithoutAttribute)
				{
					continue;
				}
				if (member.ReadOnly && options.SkipReadOnlyProperties)
				{
					continue;
				}
				object memberValue = member.Getter(value);
				if (!member.Always)
				{
					if (memberValue == null && !options.SerializeNullValues)
					{
						continue;
					}
					if (memberValue != null && !options.SerializeDefaultValues && memberValue.Equals(member.DefaultValue))
					{
						continue;
					}
				}
				if (!first)
				{
					output.Append(',');
				}
				first = false;
				WriteString(member.Name);
				output.Append(':');
				WriteValue(memberValue);
			}
			output.Append('}');
		}

		private void WriteString(string text)
		{
			output.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"': output.Append("\\\""); break;
					case '\\': output.Append("\\\\"); break;
					case '\b': output.Append("\\b"); break;
					case '\f': output.Append("\\f"); break;
					case '\n': output.Append("\\n"); break;
					case '\r': output.Append("\\r"); break;
					case '\t': output.Append("\\t"); break;
					default:
						if (c < ' ' || (c > '~' && options.UseEscapedUnicode))
						{
							output.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							output.Append(c);
						}
						break;
				}
			}
			output.Append('"');
		}

		private static List<Member> GetMembers(Type type)
		{
			List<Member> members;
			if (memberCache.TryGetValue(type, out members))
			{
				return members;
			}
			members = new List<Member>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (PropertyInfo property in type.GetProperties(flags))
			{
				if (property.GetGetMethod(true) != null && property.GetIndexParameters().Length == 0)
				{
					AddMember(members, property, property.PropertyType, !property.CanWrite, SerializationReflectionHelper.CreateGetter(type, property));
				}
			}
			foreach (FieldInfo field in type.GetFields(flags))
			{
				if (!field.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
				{
					AddMember(members, field, field.FieldType, false, SerializationReflectionHelper.CreateGetter(type, field));
				}
			}
			memberCache.Add(type, members);
			return members;
		}

		private static void AddMember(List<Member> members, MemberInfo info, Type memberType, bool readOnly, SerializationReflectionHelper.GenericGetter getter)
		{
			PropertyAttribute attribute = SerializationReflectionHelper.GetPropertyAttribute(info);
			if (attribute != null && attribute.Ignore)
			{
				return;
			}
			members.Add(new Member
			{
				Name = attribute != null && !string.IsNullOrEmpty(attribute.PropertyName) ? attribute.PropertyName : info.Name,
				HasAttribute = attribute != null,
				Always = attribute != null && attribute.Serialize == SerializeMode.Always,
				ReadOnly = readOnly,
				DefaultValue = memberType.IsValueType ? Activator.CreateInstance(memberType) : null,
				Getter = getter
			});
		}

		private sealed class Member
		{
			public string Name;
			public bool HasAttribute;
			public bool Always;
			public bool ReadOnly;
			public object DefaultValue;
			public SerializationReflectionHelper.GenericGetter Getter;
		}

		private sealed class DictionaryAdapter : IDictionaryEnumerator
		{
			private readonly IEnumerator<KeyValuePair<string, object>> entries;

			public DictionaryAdapter(IDictionary<string, object> dictionary)
			{
				entries = dictionary.GetEnumerator();
			}

			public object Key { get { return entries.Current.Key; } }
			public object Value { get { return entries.Current.Value; } }
			public DictionaryEntry Entry { get { return new DictionaryEntry(Key, Value); } }
			public object Current { get { return Entry; } }
			public bool MoveNext() { return entries.MoveNext(); }
			public void Reset() { entries.Reset(); }
		}

		public sealed class Options
		{
			public bool IncludePropertiesWithoutAttribute;

			public bool UseEscapedUnicode = true;

			public bool UseUTCDateTime = true;

			public bool SerializeDefaultValues;

			public bool SerializeNullValues;

			public bool SkipReadOnlyProperties;
		}
	}
}
