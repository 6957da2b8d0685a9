/*
 * Front end for JSON. Serialize maps a JsonOptions to JsonObjectSerializer options and writes
 * text. The Deserialize and Decode methods parse text with JsonParser and then build a typed
 * object, fill an existing one, or map the data into JsonDictionary results. Each call creates a
 * fresh parser and serializer. The instance itself keeps only its default options and the per-type
 * custom serializer and deserializer maps. RegisterCustomType fills those maps, and they are
 * handed to each serializer and deserializer built here.
 */
namespace Common.Serialization
{
	using System;
	using System.Collections.Generic;
	using Common.Collection;
	using Common.Serialization.Core;
	using Common.Serialization.Json;

	/// <summary>
	/// Provides a method to serialize and deserialize objects to/from json notation. 
	/// </summary>
	public sealed class JsonHandler
	{
		private readonly JsonOptions defaultOptions;
		/// <summary>
		/// Both maps receive the same keys from RegisterCustomType.
		/// </summary>
		private readonly SafeDictionary<Type, Serialize> customSerializer = new SafeDictionary<Type, Serialize>();

		private readonly SafeDictionary<Type, Deserialize> customDeserializer =
			new SafeDictionary<Type, Deserialize>();

		public JsonHandler(JsonOptions options = null)
		{
			defaultOptions = options ?? new JsonOptions();
		}

		/// <summary>
		/// All three arguments must be non-null. The type is then added to both maps, and
		/// afterwards the reflection caches of JsonObjectSerializer and ObjectDeserializer are
		/// cleared.
		/// </summary>
		public void RegisterCustomType(Type type, Serialize serializerMethod, Deserialize deserializerMethod)
		{
			if (type == null)
			{
				throw new ArgumentNullException(DmgTranslation.bhw.Acc());
			}

			if (serializerMethod == null)
			{
				throw new ArgumentNullException(DmgTranslation.bhw.DG());
			}

			if (deserializerMethod == null)
			{
				throw new ArgumentNullException(DmgTranslation.bhw.Dg());
			}

			customSerializer.Add(type, serializerMethod);
			customDeserializer.Add(type, deserializerMethod);

			JsonObjectSerializer.ClearReflectionCache();
			ObjectDeserializer.ClearReflectionCache();
		}

		/// <summary>
		/// Checks only the serializer map, which RegisterCustomType keeps in step with the
		/// deserializer map.
		/// </summary>
		public bool HasCustomType(Type type)
		{
			return customSerializer.ContainsKey(type);
		}

		public Serialize GetCustomTypeSerialization(Type type)
		{
			Serialize mth;
			customSerializer.TryGetValue(type, out mth);
			return mth;
		}

		public string Serialize(object value)
		{
			return Serialize(value, defaultOptions);
		}

		/// <summary>
		/// The DoNot* flags are inverted here, so a default JsonOptions (all false) turns escaped
		/// Unicode and UTC dates on. Unlike the Deserialize overloads, options is not replaced by
		/// the defaults when null, so it must be non-null.
		/// </summary>
		public string Serialize(object value, JsonOptions options)
		{
			var jsonOptions = new JsonObjectSerializer.Options
			{
				IncludePropertiesWithoutAttribute = options.Include(),
				UseEscapedUnicode = !options.DoNotUseEscapedUnicode(),
				UseUTCDateTime = !options.DoNotUseUTCDateTime(),
				SerializeDefaultValues = options.IncludeDefaultValues(),
				SerializeNullValues = options.IncludeNullValues(),
				SkipReadOnlyProperties = options.SkipReadOnlyProperties()
			};

			// A null value returns a fixed string before any serializer is built.
			if (value == null) {
				return DmgTranslation.bhw.DH();
			}

			var serializer = new JsonObjectSerializer(jsonOptions, customSerializer);
			return serializer.Serialize(value);
		}

		public object Deserialize(string value)
		{
			// Untyped parse: returns the parser's raw result and honours only the default
			// IgnoreCase setting.
			return new JsonParser(value, defaultOptions.IgnoreCase()).Decode();
		}

		public string Format(string jsonString)
		{
			return JsonIndentFormatter.Format(jsonString);
		}

		/// <summary>
		/// Builds a new T by serializing t with the default options and deserializing that text
		/// back.
		/// </summary>
		public T Deserialize<T>(T t)
		{
			return Deserialize<T>(Serialize(t));
		}

		public T Deserialize<T>(string value, JsonOptions options = null)
		{
			return (T) Deserialize(value, typeof(T), options);
		}

		public object Deserialize(string jsonString, Type type, JsonOptions options = null)
		{
			JsonOptions tmp = options ?? defaultOptions;

			var json = new JsonParser(jsonString, tmp.IgnoreCase()).Decode();

			return Deserialize(json, type, tmp);
		}

		public object Deserialize(object json, Type type, JsonOptions options = null)
		{
			JsonOptions tmp = options ?? defaultOptions;

			// Include() being true means properties without the attribute are kept, hence the
			// negation.
			var deserializer = new ObjectDeserializer(new DeserializerBase.Options
			{
				IgnorePropertiesWithoutAttribute = !tmp.Include(),
				UseUTCDateTime = !tmp.DoNotUseUTCDateTime(),
				IgnoreCase = (tmp.IgnoreCase() == true)
			}, customDeserializer);

			return deserializer.Deserialize(json, type);
		}

		public List<JsonDictionary> DecodeList(string value, JsonOptions options = null)
		{
			return DecodeAs<List<JsonDictionary>>(value, options);
		}

		public JsonDictionary DecodeDictionary(string value, JsonOptions options = null)
		{
			return DecodeAs<JsonDictionary>(value, options);
		}

		public T DecodeAs<T>(string value, JsonOptions options = null)
		{
			var tmp = options ?? defaultOptions;

			// Only IgnoreCase is set here; the other deserializer options keep their defaults.
			var option = new DeserializerBase.Options
			{
				IgnoreCase = (tmp.IgnoreCase() == true)
			};

			Type type = typeof(T);
			var json = new JsonParser(value, option.IgnoreCase).Decode();
			var deserializer = new DictionaryDeserializer(option, customDeserializer);
			var result = deserializer.Deserialize(json, type);

			return (T) result;
		}

		public object Deserialize(object realObject, string jsonString, JsonOptions options = null)
		{
			var tmp = options == null ? defaultOptions : options;

			var deserializer = new ObjectDeserializer(new DeserializerBase.Options
			{
				IgnorePropertiesWithoutAttribute = !tmp.Include(),
				UseUTCDateTime = !tmp.DoNotUseUTCDateTime(),
				IgnoreCase = (tmp.IgnoreCase() == true)
			}, customDeserializer);

			// If the top-level JSON does not parse into a JsonDictionary, null is returned and
			// realObject is never passed to the deserializer.
			var jsonOb = new JsonParser(jsonString, tmp.IgnoreCase()).Decode() as JsonDictionary;

			return jsonOb == null ? null : deserializer.Deserialize(realObject, jsonOb);
		}
	}
}
