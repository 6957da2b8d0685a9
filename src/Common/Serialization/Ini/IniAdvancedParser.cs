/*
 * Merges one or more INI sources into a single IniDictionary tree. IniParser splits each source
 * into entries. A section entry opens or reopens a nested dictionary under the root, and each
 * key/value entry goes into the open dictionary, or into the root before any section. Dotted keys
 * nest, so "db.port" under [main] lands at root["main"]["db"]["port"].
 */
namespace Common.Serialization.Ini
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using Common.Collection;

	internal sealed class IniAdvancedParser
	{
		private readonly List<IniParser> parsers = new List<IniParser>();

		private readonly bool ignoreCase;

		public IniAdvancedParser(bool ignoreCase, params char[][] charArrays)
		{
			this.ignoreCase = ignoreCase;
			foreach (char[] source in charArrays)
			{
				this.parsers.Add(new IniParser(source));
			}
		}

		public DecodedDictionary Parse()
		{
			DecodedDictionary decodedDictionary = new IniDictionary(this.ignoreCase);
			DecodedDictionary dict = decodedDictionary;
			// dict is not reset between sources, so keys before the first section of a later
			// source go into the section that the previous source left open.
			foreach (IniParser parser1 in this.parsers)
			{
				ICollection<IniEntry> entries = parser1.Decode();
				foreach (IniEntry entry in entries)
				{
					switch (entry.Type)
					{
						case IniEntry.IniEntryType.Section:
						{
							string section = entry.Value.ToString();
							if (!decodedDictionary.ContainsKey(section))
							{
								dict = new DecodedDictionary(this.ignoreCase);
								decodedDictionary.SetValue(section, dict);
							}
							else
							{
								// If the root already holds a non-dictionary under this name, it
								// is replaced by a new dictionary.
								dict = (decodedDictionary[section] as DecodedDictionary);
								if (dict == null)
								{
									dict = new DecodedDictionary(this.ignoreCase);
									decodedDictionary.SetValue(section, dict);
								}
							}
							break;
						}
						case IniEntry.IniEntryType.KeyValue:
						{
							// The constructor does all the work, and the object itself is not
							// kept.
							new IniAdvancedParser.KeyValueParser(entry.Name, entry.Value, dict, this.ignoreCase);
							break;
						}
					}
				}
			}
			return decodedDictionary;
		}

		/// <summary>
		/// Walks a dotted key one part at a time, creating or reusing a dictionary level for each
		/// part, and stores the value under the last part.
		/// </summary>
		private sealed class KeyValueParser
		{
			private readonly char[] chars;

			private readonly bool ignoreCase;

			private readonly StringBuilder stringBuilder = new StringBuilder();

			private int index;

			public KeyValueParser(string key, object value, DecodedDictionary dictionary, bool ignoreCase)
			{
				if (dictionary == null)
				{
					throw new ArgumentNullException("dictionary");
				}
				this.ignoreCase = ignoreCase;
				this.chars = key.ToCharArray();
				SafeDictionary<string, object> curDecodedDictionaryRef = dictionary;
				string parsedKey;
				// An empty part ends the walk. "a..b" creates level a and stores nothing, while
				// "a." stores the value under a.
				while (!string.IsNullOrEmpty(parsedKey = this.Parsechar()))
				{
					if (this.index < this.chars.Length)
					{
						DecodedDictionary t = new DecodedDictionary(this.ignoreCase);
						// When TrySetValue yields no DecodedDictionary for this part, t is stored
						// there, replacing any plain value.
						DecodedDictionary next = (curDecodedDictionaryRef.TrySetValue(parsedKey, t) as DecodedDictionary);
						if (next == null)
						{
							curDecodedDictionaryRef.SetValue(parsedKey, t);
							next = t;
						}
						curDecodedDictionaryRef = next;
					}
					else
					{
						curDecodedDictionaryRef.SetValue(parsedKey, value);
						break;
					}
				}
			}

			private string Parsechar()
			{
				this.stringBuilder.Length = 0;
				while (this.index < this.chars.Length)
				{
					char c = this.chars[this.index++];
					if (c == '.')
					{
						break;
					}
					this.stringBuilder.Append(c);
				}
				return this.stringBuilder.ToString();
			}
		}
	}
}
