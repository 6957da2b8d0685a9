/*
 * Turns a DecodedDictionary back into INI text. Top-level plain values come first as bare keys,
 * then each top-level dictionary becomes a section preceded by a blank line. Dictionaries inside a
 * section are flattened into dotted keys, so {"main": {"a": {"b": 1}}} gives [main] with a.b = 1.
 */
namespace Common.Serialization.Ini
{
	using System.Collections.Generic;
	using System.Text;

	internal sealed class IniDictionarySerializer
	{
		public IniDictionarySerializer()
		{
		}

		public string Serialize(DecodedDictionary propertyValue)
		{
			this.Deserialize(propertyValue, 0, null, string.Empty);
			StringBuilder stringBuilder = new StringBuilder();
			foreach (IniEntry iniEntry in this.iniEntries)
			{
				stringBuilder.AppendLine(IniSerializer.GetString(iniEntry));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Entries accumulate in the instance, so a second Serialize call repeats the first call's
		/// output before its own.
		/// </summary>
		private readonly List<IniEntry> iniEntries = new List<IniEntry>();

		private void Deserialize(DecodedDictionary data, int depth = 0, object key = null, string composedKey = "")
		{
			if (depth > 1)
			{
				string str = key.ToString();
				composedKey = (!string.IsNullOrEmpty(composedKey) ? composedKey + "." + str : str);
			}
			else if (key != null)
			{
				this.iniEntries.Add(new IniEntry(IniEntry.IniEntryType.WhiteLine));
				this.iniEntries.Add(new IniEntry(IniEntry.IniEntryType.Section, key.ToString()));
			}
			List<string> sectionKeys = new List<string>();
			foreach (string k in data.Keys)
			{
				string currentKey = k;
				object value = data[currentKey];
				DecodedDictionary d1 = value as DecodedDictionary;
				// Sections are deferred so that no plain root key ends up after a section heading,
				// where parsing would read it into that section.
				if (d1 != null && depth == 0)
				{
					sectionKeys.Add(currentKey);
				}
				else if (d1 != null)
				{
					this.Deserialize(d1, depth + 1, currentKey, composedKey);
				}
				else
				{
					this.iniEntries.Add(new IniEntry(IniEntry.IniEntryType.KeyValue, value, (!string.IsNullOrEmpty(composedKey)) ? (composedKey + "." + currentKey) : currentKey));
				}
			}
			foreach (string sectionKey in sectionKeys)
			{
				this.Deserialize((DecodedDictionary)data[sectionKey], depth + 1, sectionKey, composedKey);
			}
		}
	}
}
