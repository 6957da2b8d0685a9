/*
 * Reads and writes INI content. Reads from a string, stream or char array first parse the source
 * into an IniDictionary tree through IniAdvancedParser. The Deserialize<T> overloads hand that
 * tree to DictionaryDeserializer, while BaseDeserialize and the overloads that take a Type hand it
 * to ObjectDeserializer. Writing goes the other way: IniEntry sequences or an IniDictionary become
 * text, or UTF-8 stream output, through IniSerializer.
 */
namespace Common.Serialization
{
	using Common.Exceptions;
	using Common.Serialization.Core;
	using Common.Serialization.Ini;
	using Common.Utility;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Collections;

	public sealed class IniHandler
	{
		/// <summary>
		/// IgnoreCase is always on. Parsed dictionaries get the ignore-case comparer, and
		/// ObjectDeserializer matches member names in lower case.
		/// </summary>
		private readonly DeserializerBase.Options deserializerOptions = new DeserializerBase.Options
		{
			IgnoreCase = true
		};

		public void Serialize(IEnumerable<IniEntry> iniEntries, Stream originalStream)
		{
			foreach (IniEntry iniEntry in iniEntries)
			{
				// Each entry ends with a line break, as in the string overload.
				StreamHelper.WriteUTF8(originalStream, IniSerializer.GetString(iniEntry) + Environment.NewLine);
			}
		}

		/// <summary>
		/// AppendLine ends each entry with Environment.NewLine.
		/// </summary>
		public string Serialize(IEnumerable<IniEntry> iniEntries)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (IniEntry iniEntry in iniEntries)
			{
				stringBuilder.AppendLine(IniSerializer.GetString(iniEntry));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// A new IniDictionarySerializer for each call, because it keeps its entries between calls.
		/// </summary>
		public string Serialize(IniDictionary iniDictionary)
		{
			IniDictionarySerializer iniSerializer = new IniDictionarySerializer();
			return iniSerializer.Serialize(iniDictionary);
		}

		/// <summary>
		/// Reads the parsed tree as a list of IniDictionary through DictionaryDeserializer.
		/// </summary>
		public List<IniDictionary> DeserializeList(string source)
		{
			return this.Deserialize<List<IniDictionary>>(source);
		}

		public IniDictionary Deserialize(string source)
		{
			return this.Deserialize<IniDictionary>(source);
		}

		public T Deserialize<T>(string source)
		{
			// Each call creates its own deserializer from the shared options.
			DictionaryDeserializer deserializer = new DictionaryDeserializer(this.deserializerOptions, null);
			return (T)((object)deserializer.Deserialize(this.Parse(source), typeof(T)));
		}

		public List<IniDictionary> DeserializeList(Stream source)
		{
			return this.Deserialize<List<IniDictionary>>(source);
		}

		public IniDictionary Deserialize(Stream source)
		{
			return this.Deserialize<IniDictionary>(source);
		}

		public T Deserialize<T>(Stream source)
		{
			DictionaryDeserializer deserializer = new DictionaryDeserializer(this.deserializerOptions, null);
			return (T)((object)deserializer.Deserialize(this.Parse(source), typeof(T)));
		}

		public List<IniDictionary> DeserializeList(char[] source)
		{
			return this.Deserialize<List<IniDictionary>>(source);
		}

		public IniDictionary Deserialize(char[] source)
		{
			return this.Deserialize<IniDictionary>(source);
		}

		public T Deserialize<T>(char[] source)
		{
			DictionaryDeserializer deserializer = new DictionaryDeserializer(this.deserializerOptions, null);
			return (T)((object)deserializer.Deserialize(this.Parse(source), typeof(T)));
		}

		/// <summary>
		/// BaseDeserialize goes through ObjectDeserializer, not DictionaryDeserializer.
		/// </summary>
		public T BaseDeserialize<T>(string source)
		{
			return (T)((object)this.Deserialize(source, typeof(T)));
		}

		public object Deserialize(string source, Type type)
		{
			return this.Deserialize(this.Parse(source), type);
		}

		public T BaseDeserialize<T>(Stream source)
		{
			return (T)((object)this.Deserialize(source, typeof(T)));
		}

		public object BaseDeserialize(Stream source)
		{
			return this.Deserialize(source, null);
		}

		public object Deserialize(Stream source, Type type)
		{
			return this.Deserialize(this.Parse(source), type);
		}

		public T BaseDeserialize<T>(char[] source)
		{
			return (T)((object)this.Deserialize(source, typeof(T)));
		}

		public object Deserialize(char[] source, Type type)
		{
			return this.Deserialize(this.Parse(source), type);
		}

		/// <summary>
		/// Converts a tree that is already parsed. An overflow during conversion comes out as a
		/// ParseException that holds the original exception.
		/// </summary>
		public object Deserialize(object reader, Type type)
		{
			object @object;
			try
			{
				ObjectDeserializer deserializer = new ObjectDeserializer(this.deserializerOptions, null);
				@object = deserializer.Deserialize(reader, type);
			}
			catch (OverflowException ex)
			{
				throw new ParseException(ex.Message, ex);
			}
			return @object;
		}

		public object Parse(Stream source)
		{
			// The whole stream is read to its end. Disposing the reader
			// also closes source.
			char[] buffer;
			object result;
			using (StreamReader sr = new StreamReader(source))
			{
				buffer = sr.ReadToEnd().ToCharArray();
				IniAdvancedParser iNIParser = new IniAdvancedParser(this.deserializerOptions.IgnoreCase, new char[][]
				{
					buffer
				});
				result = iNIParser.Parse();
			}
			return result;
		}

		public object Parse(string source)
		{
			// The string becomes the only source, and the result is the root IniDictionary.
			IniAdvancedParser iNIParser = new IniAdvancedParser(this.deserializerOptions.IgnoreCase, new char[][]
			{
				source.ToCharArray()
			});
			return iNIParser.Parse();
		}

		public object Parse(char[] source)
		{
			IniAdvancedParser iNIParser = new IniAdvancedParser(this.deserializerOptions.IgnoreCase, new char[][]
			{
				source
			});
			return iNIParser.Parse();
		}
	}
}
