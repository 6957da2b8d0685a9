/*
 * Renders one IniEntry as INI text: one line, or several lines for a value that contains line
 * breaks. It is the counterpart of what IniParser reads. The brackets, separators and format
 * strings around names and values come from DmgTranslation.
 */
namespace Common.Serialization.Ini
{
	using System;
	using System.Globalization;
	using System.Text;
	using Common.Utility;

	internal sealed class IniSerializer
	{
		internal static string GetString(IniEntry entry)
		{
			var result = string.Empty;

			string keyValue = entry.Name;
			object value = entry.Value;
			var entryType = entry.Type;

			// WhiteLine and any type not handled below fall to the default case and give an empty
			// string.
			switch (entryType)
			{
				case IniEntry.IniEntryType.Section:
					result = DmgTranslation.bhw.DA() + value + DmgTranslation.bhw.Da();
					break;

				case IniEntry.IniEntryType.Comment:
					result = DmgTranslation.bhw.Q() + value;
					break;

				case IniEntry.IniEntryType.KeyValue:
					switch (value)
					{
						// A null value writes the key with a fixed suffix and no value text.
						case null:
							result = keyValue + DmgTranslation.bhw.DB();
							break;
						case System.Boolean _:
						{
							var jsonValue = ((bool) value) ? DmgTranslation.bhw.Db() : DmgTranslation.bhw.DC();
							result = keyValue + DmgTranslation.bhw.Dc() + jsonValue;
							break;
						}
						default:
						{
							var valueString = entry.Value.ToString();

							// Values containing '\n' are split on it. The first segment is
							// formatted together with the key, then each further segment gets its
							// own formatted piece; the capacity is only a size hint.
							if (valueString.IndexOf('\n') > -1)
							{
								//Value contains new lines so we escape it. 
								var temp = new StringBuilder(keyValue.Length + 6 + valueString.Length * 6);

								string[] segments = valueString.Split('\n');

								temp.AppendFormat(DmgTranslation.bhw.DD(), keyValue, segments[0]);

								for (int i = 1; i < segments.Length; i++)
								{
									temp.AppendFormat(DmgTranslation.bhw.Dd(), segments[i]);
								}

								result = temp.ToString();
							}
							else
							{
								// Only non-value types such as strings go through escaping, and
								// only when they contain a tab, space, backslash, quote, bracket,
								// ';' or '='. Numbers and other value types skip this path.
								bool requireEscape = !value.GetType().IsValueType &&
								                     valueString.IndexOfAny(new[]
								                     {
									                     '\t', ' ', '\\', '"', '[', ']', ';', '='
								                     }) > -1;

								if (requireEscape)
									result = string.Format(DmgTranslation.bhw.DD(), keyValue,
										valueString.Replace(DmgTranslation.bhw.ACo(), DmgTranslation.bhw.DE()));
								else
								{
									// Formatted with the invariant culture, so a double does not
									// pick up the current culture's decimal separator.
									result = string.Format(CultureInfo.InvariantCulture, DmgTranslation.bhw.De(), keyValue, value);
								}
							}

							break;
						}
					}

					break;
				default:
					result = string.Empty;
					break;
			}

			return result;
		}
	}
}
